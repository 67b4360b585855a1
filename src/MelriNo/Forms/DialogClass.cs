using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelriNo.Forms
{
	/// <summary>
	/// A dialog window: header, message header, page box and footer on one form.
	/// </summary>
	public sealed class DialogClass
	{
		private Form form;
		private Timer timer;
		private bool isFixed;
		private bool isLocked;
		private bool isClosed;
		private MessageResultEnum result;

		public DialogClass()
		{
			form = new Form();
			form.StartPosition = FormStartPosition.CenterParent;
			form.Load += FormLoad;
			form.FormClosing += FormClosing;
			form.FormClosed += FormClosed;
			timer = new Timer();
			timer.Tick += TimerElapsed;

			Header = new HeaderClass(this);
			PageBox = new PageBoxClass(this);
			Footer = new FooterClass(this);
			MessageHeader = new MessageHeaderClass(this);
		}

		public HeaderClass Header { get; private set; }

		public PageBoxClass PageBox { get; private set; }

		public FooterClass Footer { get; private set; }

		public MessageHeaderClass MessageHeader { get; private set; }

		public Form Form
		{
			get { return form; }
		}

		/// <summary>
		/// gets or sets the size the form opens with; empty means the size of its content
		/// </summary>
		public Size StartSize { get; set; }

		public bool TopMost
		{
			get { return form.TopMost; }
			set { form.TopMost = value; }
		}

		public bool TimerEnabled
		{
			get { return timer.Enabled; }
			// never started once the form is closed; reopening clears isClosed.
			set { timer.Enabled = value && !isClosed; }
		}

		/// <summary>
		/// gets or sets the timer interval in milliseconds
		/// </summary>
		public int TimerInterval
		{
			get { return timer.Interval; }
			set { timer.Interval = value; }
		}

		public event DialogEventHandler TimerTick;

		public event DialogEventHandler Load;

		public event DialogCancelEventHandler Closing;

		public event DialogEventHandler Closed;

		/// <summary>
		/// shows the dialog modal and returns the button it was closed with (Cancel when closed otherwise)
		/// </summary>
		public MessageResultEnum ShowModal()
		{
			// builds the layout on the first show only; later calls return at once.
			Fix();
			isClosed = false;
			// stays Cancel unless CloseModal sets a result, for example when closed by the title
			// bar.
			result = MessageResultEnum.Cancel;
			form.ShowDialog(GetOwner());
			return result;
		}

		/// <summary>
		/// closes the modal dialog with the given result
		/// </summary>
		public void CloseModal(MessageResultEnum result)
		{
			// set before Close; a refused close resets it to Cancel.
			this.result = result;
			form.Close();
		}

		/// <summary>
		/// shows the dialog non-modal, or brings it to the front when it is already shown
		/// </summary>
		public void Show()
		{
			if (form.Visible)
			{
				if (form.WindowState == FormWindowState.Minimized)
				{
					form.WindowState = FormWindowState.Normal;
				}
				form.Activate();
			}
			else
			{
				Fix();
				isClosed = false;
				form.Show(GetOwner());
			}
		}

		public void Close()
		{
			form.Close();
		}

		/// <summary>
		/// disables pages and footer and refuses closing until <see cref="Unlock"/>
		/// </summary>
		public void Lock()
		{
			SetLocked(true);
		}

		public void Unlock()
		{
			SetLocked(false);
		}

		private void SetLocked(bool value)
		{
			isLocked = value;
			PageBox.Panel.Enabled = !value;
			Footer.Panel.Enabled = !value;
		}

		private Form GetOwner()
		{
			Form owner = Form.ActiveForm;
			if (owner == null && Application.OpenForms.Count > 0)
			{
				owner = Application.OpenForms[0];
			}
			// null when the only candidate is this form, which cannot own itself.
			return owner == form ? null : owner;
		}

		private void Fix()
		{
			if (isFixed)
			{
				return;
			}
			isFixed = true;
			Header.Fix();
			PageBox.Fix();
			Footer.Fix();

			Panel header = Header.Panel;
			Panel pages = PageBox.Panel;
			Panel footer = Footer.Panel;
			int width = Math.Max(Math.Max(header.Width, pages.Width), footer.Width);
			int height = header.Height + pages.Height + footer.Height;
			form.ClientSize = new Size(width, height);
			// the border plus room for the wider of page minimum and footer, pages at their
			// minimum height; header 40, pages 200 (min 100) and footer 30 give a client minimum
			// of 170 high.
			form.MinimumSize = form.Size - form.ClientSize + new Size(Math.Max(pages.MinimumSize.Width, footer.Width),
				height - pages.Height + pages.MinimumSize.Height);
			if (!StartSize.IsEmpty)
			{
				form.Size = StartSize;
			}

			// docked at once: filled alone first, the pages would grow to the whole form and keep that as their scroll range
			form.SuspendLayout();
			// docking handles the last added control first, so header and footer take their edges
			// and the pages fill the rest.
			pages.Dock = DockStyle.Fill;
			form.Controls.Add(pages);
			header.Dock = DockStyle.Top;
			form.Controls.Add(header);
			footer.Dock = DockStyle.Bottom;
			form.Controls.Add(footer);
			form.ResumeLayout();

			// at least the header's height or two text lines plus 8 px; in front so it covers the
			// header when shown.
			MessageHeader.Fix(form.ClientSize.Width, Math.Max(header.Height, 2 * form.Font.Height + 8));
			MessageHeader.Hide();
			MessageHeader.Panel.Parent = form;
			MessageHeader.Panel.BringToFront();
		}

		private void FormLoad(object sender, EventArgs e)
		{
			DialogEventHandler handler = Load;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		private void FormClosing(object sender, FormClosingEventArgs e)
		{
			DialogCancelEventArgs args = new DialogCancelEventArgs();
			if (isLocked)
			{
				// while locked the Closing event is not raised.
				args.Cancel = true;
			}
			else if (MessageHeader.Active)
			{
				// the close is recorded for the message header to handle, and refused for now.
				MessageHeader.CloseRequest = true;
				args.Cancel = true;
			}
			else if (Closing != null)
			{
				Closing(this, args);
			}
			e.Cancel = args.Cancel;
			if (e.Cancel)
			{
				result = MessageResultEnum.Cancel;
			}
		}

		private void FormClosed(object sender, FormClosedEventArgs e)
		{
			// set before the Closed handlers so they cannot restart the timer.
			isClosed = true;
			timer.Enabled = false;
			DialogEventHandler handler = Closed;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		private void TimerElapsed(object sender, EventArgs e)
		{
			DialogEventHandler handler = TimerTick;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
