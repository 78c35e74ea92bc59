/*
 * Wraps the standard open, save and folder dialogs so callers get the chosen path as a string, or
 * null when the user backs out. Each helper builds a new dialog, applies the optional filter and
 * starting folder, shows it modally and reads the result straight back.
 */
using Microsoft.Win32;
using System.Windows.Forms;

namespace ArcTraxEditor.Impl.General
{
	static class FileSelectionUtils
	{
		// ファイルを選択する.
		public static string SelectFileWithOpenFileDialog(string filterText = null, string initialDir = null)
		{
			var dialog = new Microsoft.Win32.OpenFileDialog();
			dialog.InitialDirectory = initialDir;
			dialog.Filter = filterText;
			// ShowDialog returns a nullable bool, so this test accepts both true and null as a
			// confirmed choice; only an explicit false returns null.
			if (dialog.ShowDialog() != false)
			{
				return dialog.FileName;
			}
			else
			{
				return null;
			}
		}

		// ファイルを選択する.
		public static string SelectFileWithSaveFileDialog(string filterText = null, string initialDir = null)
		{
			var dialog = new Microsoft.Win32.SaveFileDialog();
			dialog.InitialDirectory = initialDir;
			dialog.Filter = filterText;
			// Same rule as the open dialog: only an explicit false from ShowDialog counts as a
			// cancel.
			if (dialog.ShowDialog() != false)
			{
				return dialog.FileName;
			}
			else
			{
				return null;
			}
		}

        // カレントフォルダを選択する.
        public static string SelectFolderWithDialog(string initialDir = null)
        {
            var dialog = new FolderBrowserDialog();
            dialog.SelectedPath = initialDir;
            // The folder dialog comes from Windows Forms and reports a DialogResult, so only OK
            // returns the path; every other result returns null.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                return dialog.SelectedPath;
            }
            else
            {
                return null;
            }
        }
    }
}
