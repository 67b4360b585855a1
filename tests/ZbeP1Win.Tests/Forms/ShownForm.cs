using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ZbeP1Win.Tests.Forms
{
	/// <summary>
	/// Acts on the next form that shows, from inside its message loop, and finds its controls.
	/// </summary>
	internal static class ShownForm
	{
		private static readonly List<Timer> timers = new List<Timer>();

		/// <summary>
		/// Starts a timer of the test: it ticks until it is stopped, at the latest when the test ends.
		/// </summary>
		public static void Start(Timer timer)
		{
			timers.Add(timer);
			timer.Start();
		}

		/// <summary>
		/// Stops the timers of the test and closes the windows it left open, so that a failed test does not act on the next test's windows.
		/// </summary>
		public static void CloseAll()
		{
			// Disposing also stops a timer, so a pending Then action cannot fire on the next
			// test's windows.
			timers.ForEach(timer => timer.Dispose());
			timers.Clear();
			// Newest form first. The list is copied because closing changes OpenForms while it is
			// enumerated.
			foreach (Form form in Application.OpenForms.Cast<Form>().Reverse().ToList())
			{
				form.Close();
				form.Dispose();
			}
		}

		public static void Then(Action<Form> action)
		{
			Timer timer = new Timer();
			// Then is called before the modal show; the 20 ms tick runs inside the shown form's
			// message loop.
			timer.Interval = 20;
			timer.Tick += delegate
			{
				Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
				if (form != null)
				{
					// Stopped before the action, so a modal loop started by the action does not
					// run it again.
					timer.Stop();
					action(form);
				}
			};
			Start(timer);
		}

		public static T Find<T>(Control parent, Func<T, bool> match) where T : Control
		{
			// Depth first: returns the first control of type T that matches, searching its
			// children before the next sibling, or null.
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
			// Throws when no button has this caption, which fails the test.
			Find<Button>(form, b => b.Text == caption).PerformClick();
		}
	}
}
