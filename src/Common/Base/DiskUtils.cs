/*
 * Gives the per-user local application data folder and the temporary folder, and creates a folder,
 * or the parent folder of a file path, when it does not exist yet.
 */
using System;
using System.IO.IsolatedStorage;
using System.IO;

namespace ArcTraxEditor.Common.Base
{
	public static class DiskUtils
	{
		public static String ApplicationDataLocalDirectory { get => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData); }
		public static String TemporaryDirectory { get => Path.GetTempPath(); }

		public static void EnsureDirectoryExists(String dir)
		{
			if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
		}

		/// <summary>
		/// Only the folder part of fpath is created; the file itself is never touched.
		/// </summary>
		public static void EnsureBaseDirectoryOfFileExists(String fpath)
		{
			EnsureDirectoryExists(Path.GetDirectoryName(fpath));
		}
	}
}
