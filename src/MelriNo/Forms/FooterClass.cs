using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MelriNo.Forms
{
	/// <summary>
	/// The button rows at the bottom of a dialog.
	/// </summary>
	public class FooterClass
	{
		private DialogClass dialog;
		private Panel panel;
		private List<List<Button>> rows;

		internal FooterClass(DialogClass dialog)
		{
			this.dialog = dialog;
			panel = new Panel();
			rows = new List<List<Button>>();
			// There is always at least one row, so inserting never meets an empty row list.
			rows.Add(new List<Button>());
		}

		public DialogClass Dialog
		{
			get { return dialog; }
		}

		internal Panel Panel
		{
			get { return panel; }
		}

		/// <summary>
		/// raised when a footer button is clicked, before the dialog closes
		/// </summary>
		public event FooterEventHandler ButtonClick;

		/// <summary>
		/// inserts a button captioned with the standard text of the given button
		/// </summary>
		public void InsertStandardButton(FooterButtonEnum button)
		{
			if (button == FooterButtonEnum.OkCancel)
			{
				InsertStandardButton(FooterButtonEnum.Ok);
				InsertStandardButton(FooterButtonEnum.Cancel);
				return;
			}
			string text = null;
			foreach (string name in Enum.GetNames(typeof(FooterButtonEnum)))
			{
				// Several enum names may share one value; text == null keeps the first match only.
				if (text == null && (FooterButtonEnum)Enum.Parse(typeof(FooterButtonEnum), name) == button)
				{
					// The caption comes from the resource key "Button" plus the enum name. A
					// missing key gives null, and the enum name is used instead.
					text = Texts.ResourceManager.GetString("Button" + name, Texts.Culture);
				}
			}
			InsertApplicationSpecificButton(text ?? button.ToString(), button);
		}

		/// <summary>
		/// inserts the buttons of a message
		/// </summary>
		public void InsertMessageButtons(MessageButtonsEnum buttons)
		{
			switch (buttons)
			{
				case MessageButtonsEnum.OkCancel:
					InsertStandardButton(FooterButtonEnum.OkCancel);
					break;
				case MessageButtonsEnum.YesNo:
				case MessageButtonsEnum.YesNoCancel:
					InsertStandardButton(FooterButtonEnum.Yes);
					InsertStandardButton(FooterButtonEnum.No);
					if (buttons == MessageButtonsEnum.YesNoCancel)
					{
						InsertStandardButton(FooterButtonEnum.Cancel);
					}
					break;
				default:
					InsertStandardButton(FooterButtonEnum.Ok);
					break;
			}
		}

		/// <summary>
		/// inserts a button with its own caption
		/// </summary>
		public void InsertApplicationSpecificButton(string text, FooterButtonEnum id)
		{
			Button button = new Button();
			button.Text = text;
			button.Tag = id;
			button.Click += ButtonClicked;
			// New buttons always go into the last row, the one NextRow last started.
			rows[rows.Count - 1].Add(button);
			panel.Controls.Add(button);
		}

		public void SetEnabled(FooterButtonEnum button, bool enabled)
		{
			foreach (List<Button> row in rows)
			{
				foreach (Button item in row)
				{
					// Every button with this id is changed, in all rows.
					if ((FooterButtonEnum)item.Tag == button)
					{
						item.Enabled = enabled;
					}
				}
			}
		}

		/// <summary>
		/// starts a new row of buttons
		/// </summary>
		public void NextRow()
		{
			rows.Add(new List<Button>());
		}

		/// <summary>
		/// places the buttons right-aligned, row under row, and fits the panel to them
		/// </summary>
		internal void Fix()
		{
			// Half a font height plus one; a 13 pixel font gives 6 + 1 = 7.
			int spacing = panel.Font.Height / 2 + 1;
			// All buttons share one width: the widest preferred width, but at least 75.
			int buttonWidth = 75;
			int rowCount = 0;
			int maxCount = 0;
			foreach (List<Button> row in rows)
			{
				foreach (Button button in row)
				{
					buttonWidth = Math.Max(buttonWidth, button.PreferredSize.Width);
				}
				maxCount = Math.Max(maxCount, row.Count);
				rowCount += row.Count > 0 ? 1 : 0;
			}
			// Every button takes the height of a default Button.
			int buttonHeight = new Button().Height;
			// Example: 3 buttons in the longest row, width 75, spacing 7: 3 * 82 + 7 = 253.
			panel.Width = maxCount * (buttonWidth + spacing) + spacing;
			// Empty rows take no space; with no buttons the height is 0.
			panel.Height = rowCount * (buttonHeight + spacing) + (rowCount > 0 ? spacing : 0);
			panel.Visible = rowCount > 0; // Mono makes no panel lower than 1, which would take that from the pages

			int top = spacing;
			foreach (List<Button> row in rows)
			{
				// Rows are right aligned. A row of 2 in width 253 starts at 253 - 164 = 89, which
				// leaves 7 pixels of spacing at the right.
				int left = panel.Width - row.Count * (buttonWidth + spacing);
				foreach (Button button in row)
				{
					button.SetBounds(left, top, buttonWidth, buttonHeight);
					button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
					left += buttonWidth + spacing;
				}
				top += row.Count > 0 ? buttonHeight + spacing : 0;
			}
		}

		private void ButtonClicked(object sender, EventArgs e)
		{
			FooterButtonEnum button = (FooterButtonEnum)((Button)sender).Tag;
			MessageResultEnum result = GetResult(button);
			// Only buttons with a result close by default; a ButtonClick handler may change
			// CloseDialog either way.
			FooterEventArgs args = new FooterEventArgs(button, result != MessageResultEnum.None);
			FooterEventHandler handler = ButtonClick;
			if (handler != null)
			{
				handler(this, args);
			}
			if (args.CloseDialog)
			{
				// An action button that a handler made close gives Cancel.
				dialog.CloseModal(result == MessageResultEnum.None ? MessageResultEnum.Cancel : result);
			}
		}

		/// <summary>
		/// gets the result a closing button gives, None for an action button
		/// </summary>
		private static MessageResultEnum GetResult(FooterButtonEnum button)
		{
			switch (button)
			{
				case FooterButtonEnum.Ok: return MessageResultEnum.Ok;
				case FooterButtonEnum.Cancel: return MessageResultEnum.Cancel;
				case FooterButtonEnum.Yes: return MessageResultEnum.Yes;
				case FooterButtonEnum.No: return MessageResultEnum.No;
				case FooterButtonEnum.Abort: return MessageResultEnum.Abort;
				case FooterButtonEnum.Retry: return MessageResultEnum.Retry;
				case FooterButtonEnum.Ignore: return MessageResultEnum.Ignore;
				// Close gives the same result as Cancel.
				case FooterButtonEnum.Close: return MessageResultEnum.Cancel;
				default: return MessageResultEnum.None;
			}
		}
	}
}
