using System.Collections.Generic;

namespace MelriNo.Forms
{
	/// <summary>
	/// Finds open <see cref="ManagedDialogClass"/> dialogs by their name; a dialog leaves when its form closes.
	/// </summary>
	public static class DialogManager
	{
		/// <summary>
		/// Keyed by dialog name, so two dialogs with one name never coexist here; the later Add
		/// wins.
		/// </summary>
		private static Dictionary<string, ManagedDialogClass> dialogs = new Dictionary<string, ManagedDialogClass>();

		/// <summary>
		/// adds the dialog under its name, replacing an earlier one of that name
		/// </summary>
		public static void Add(ManagedDialogClass dialog)
		{
			dialogs[dialog.Name] = dialog;
			dialog.BaseDialog.Closed += delegate
			{
				// Remove only if this dialog is still the registered one; if a later Add replaced
				// it under the same name, that entry must stay.
				if (Get(dialog.Name) == dialog)
				{
					dialogs.Remove(dialog.Name);
				}
			};
		}

		/// <summary>
		/// gets the dialog of that name, or null
		/// </summary>
		public static ManagedDialogClass Get(string name)
		{
			ManagedDialogClass dialog;
			dialogs.TryGetValue(name, out dialog);
			return dialog;
		}

		/// <summary>
		/// shows the dialog of that name; false when there is none
		/// </summary>
		public static bool Show(string name)
		{
			ManagedDialogClass dialog = Get(name);
			if (dialog != null)
			{
				dialog.Show();
			}
			return dialog != null;
		}

		public static bool IsOpen(string name)
		{
			ManagedDialogClass dialog = Get(name);
			return dialog != null && dialog.BaseDialog.Form.Visible;
		}

		public static void Close(string name)
		{
			ManagedDialogClass dialog = Get(name);
			if (dialog != null)
			{
				dialog.Close();
			}
		}

		/// <summary>
		/// closes every dialog whose name starts with the path; false when one of them stays open
		/// </summary>
		public static bool CloseByNamePath(string namePath)
		{
			bool closed = true;
			// Iterate over a copy, because Close removes entries through the Closed handler while
			// the loop runs.
			foreach (ManagedDialogClass dialog in new List<ManagedDialogClass>(dialogs.Values))
			{
				if (dialog.Name.StartsWith(namePath))
				{
					dialog.Close();
					// A dialog still registered after Close did not close, and that makes the
					// result false.
					closed &= Get(dialog.Name) != dialog;
				}
			}
			return closed;
		}
	}
}
