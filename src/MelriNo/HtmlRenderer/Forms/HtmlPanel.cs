using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace MelriNo.HtmlRenderer.Forms
{
	/// <summary>
	/// A scrollable panel that shows the text of the HTML in <see cref="Text"/>: paragraphs, line breaks and table rows
	/// on lines of their own, table cells separated by tabs.
	/// </summary>
	public class HtmlPanel : Panel
	{
		private Label label;

		public HtmlPanel()
		{
			label = new Label();
			label.AutoSize = true;
			label.Parent = this;
		}

		/// <summary>
		/// gets or sets extra CSS; this plain renderer shows text only and applies no style
		/// </summary>
		public string BaseStylesheet { get; set; }

		/// <summary>
		/// gets or sets the HTML source
		/// </summary>
		public override string Text
		{
			get { return base.Text; }
			set
			{
				base.Text = value;
				label.Text = ToPlainText(value);
			}
		}

		private static string ToPlainText(string html)
		{
			RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
			// Hidden content goes first so its text never shows; null counts as empty.
			string text = Regex.Replace(html ?? "", @"<(head|script|style)\b.*?</\1>|<!--.*?-->", "", options);
			// Source whitespace collapses before tags become line breaks, so only markup makes new
			// lines.
			text = Regex.Replace(text, @"\s+", " ");
			text = Regex.Replace(text, @"</(p|h\d|table)>", "\n\n", options);
			text = Regex.Replace(text, @"<br\b[^>]*>|</(tr|div|li)>", "\n", options);
			text = Regex.Replace(text, @"</t[dh]>", "\t", options);
			// Entities are decoded after tags are removed, so &lt;b&gt; stays visible text.
			text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
			text = Regex.Replace(text, @" *\t *", "\t");
			text = Regex.Replace(text, @"[ \t]*\n *", "\n");
			// At most one blank line remains.
			return Regex.Replace(text, @"\n{3,}", "\n\n").Trim();
		}
	}
}
