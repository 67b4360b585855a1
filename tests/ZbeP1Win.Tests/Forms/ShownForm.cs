using System;
using System.Linq;
using System.Windows.Forms;

namespace ZbeP1Win.Tests.Forms
{
	/// <summary>
	/// Acts on the next form that shows, from inside its message loop, and finds its controls.
	/// </summary>
	internal static class ShownForm
	{
		public static void Then(Action<Form> action)
		{
			Timer timer = new Timer();
			timer.Interval = 20;
			timer.Tick += delegate
			{
				Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
				if (form != null)
				{
					timer.Stop();
					action(form);
				}
			};
			timer.Start();
		}

		public static T Find<T>(Control parent, Func<T, bool> match) where T : Control
		{
			foreach (Control control in parent.Controls)
			{
				T found = control as T;
				if (found == null || !match(found))
				{
					found = Find(control, match);
				}
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		public static void Click(Form form, string caption)
		{
			Find<Button>(form, b => b.Text == caption).PerformClick();
		}
	}
}
