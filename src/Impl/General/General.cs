/*
 * Wraps file-system and XML file operations so callers get a bool or an empty array instead of an
 * exception. DiskHelper sends its mutating operations through HandleAction, which by default
 * reports failures through AppDialogs; its listing methods trace the error and return an empty
 * array. XmlConfigFileHelper reads and writes XML roots, on disk or from embedded resources, and
 * compares signature values; GuidHelper produces compact GUID strings.
 */
using ArcTraxEditor.Impl.AppGlobal;
using ArcTraxEditor.Common.Base;
using System;
using System.IO;
using System.Text;
using System.Xml.Linq;

namespace ArcTraxEditor.Impl.General
{
    static class DiskHelper
    {
        /// <summary>
        /// Default for every showError parameter; callers pass false to fail without a dialog.
        /// </summary>
        private const bool showErrorDefault = true;

        /// <summary>
        /// Returns true if the action completes; any exception becomes false, with a dialog naming
        /// the operation when showError is set.
        /// </summary>
        static bool HandleAction(Action action, string operationText, bool showError)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception ex)
            {
                if (showError)
                {
                    AppDialogs.ShowErrorDialog($"An error occured while {operationText}", ex);
                }
                return false;
            }
        }

        public static bool MoveDirectory(string srcPath, string dstPath, bool showError = showErrorDefault)
        {
            return HandleAction(() => Directory.Move(srcPath, dstPath), "moving directory", showError);
        }

        public static bool MoveFile(string srcPath, string dstPath, bool showError = showErrorDefault)
        {
            return HandleAction(() => File.Move(srcPath, dstPath), "moving file", showError);
        }

        public static bool CopyFile(string srcPath, string dstPath, bool showError = showErrorDefault)
        {
            // Overwrites an existing destination, unlike MoveFile.
            return HandleAction(() => File.Copy(srcPath, dstPath, true), "copying file", showError);
        }

        public static bool DeleteFile(string path, bool showError = showErrorDefault)
        {
            return HandleAction(() => File.Delete(path), "deleting file", showError);
        }

        public static bool DeleteDirectory(string path, bool showError = showErrorDefault)
        {
            // Recursive, so the directory's contents are deleted as well.
            return HandleAction(() => Directory.Delete(path, true), "deleting directory", showError);
        }

        public static bool CreateDirectory(string path, bool showError = showErrorDefault)
        {
            return HandleAction(() => Directory.CreateDirectory(path), "creating directory", showError);
        }

        public static string[] TryGetDirectories(string path)
        {
            try
            {
                return Directory.GetDirectories(path);
            }
            catch (Exception ex)
            {
                Utils.Trace0(ex);
                return new string[] { };
            }
        }

        /// <summary>
        /// A null pattern lists all files; on any error it returns an empty array, so callers
        /// cannot tell a failure from an empty folder.
        /// </summary>
        public static string[] TryGetFiles(string path, string pattern = null)
        {
            try
            {
                return pattern == null ? Directory.GetFiles(path) : Directory.GetFiles(path, pattern);
            }
            catch (Exception ex)
            {
                Utils.Trace0(ex);
                return new string[] { };
            }
        }
    }

    static class GuidHelper
    {
        public static string CreateNewGuidString()
        {
            // The "N" format gives 32 hex digits with no hyphens.
            return Guid.NewGuid().ToString("N");
        }

        static string defaultGuidString;
        public static string DefaultGuidString
        {
            // Cached on first read; it holds Guid.Empty in the same "N" format.
            get { return defaultGuidString = defaultGuidString ?? Guid.Empty.ToString("N"); }
        }
    }


    public static class XmlConfigFileHelper
    {
        /// <summary>
        /// Creates the parent folder first, then saves with an XML declaration for UTF-8 marked
        /// standalone.
        /// </summary>
        public static void Write(string fpath, XElement xroot)
        {
            DiskUtils.EnsureDirectoryExists(Path.GetDirectoryName(fpath));
            var xdoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));
            xdoc.Add(xroot);
            xdoc.Save(fpath);
        }

        public static XElement Read(string fpath)
        {
            XDocument xdoc = XDocument.Load(fpath);
            return xdoc.Root;
        }

        /// <summary>
        /// Looks up the resource by the file name without its extension, the same rule
        /// EnsureAttachedFileExists uses.
        /// </summary>
        public static XElement ReadFromResource(string fname)
        {
            var resname = Path.GetFileNameWithoutExtension(fname);
            var src = Properties.Resources.ResourceManager.GetString(resname);
            var xdoc = XDocument.Parse(src);
            return xdoc.Root;
        }

        /// <summary>
        /// A null element or attribute counts as a mismatch, so a missing signature returns false
        /// instead of throwing.
        /// </summary>
        public static bool CheckSignature(XElement el, string refSignature)
        {
            if (el == null) return false;
            return el.Value == refSignature;
        }

        public static bool CheckSignature(XAttribute el, string refSignature)
        {
            if (el == null) return false;
            return el.Value == refSignature;
        }
    }
}
