/*
 * Maps dotted bank paths of the form box.bank to XML files and folders under the configured banks
 * root, and splits or rebuilds those paths.
 */
using System.IO;
using ArcTraxEditor.Impl.AppGlobal;

namespace ArcTraxEditor.Impl.Models.ProgramBank
{
    internal static class BankFileHelper
    {
        public static string BanksRootDirectoryPath
        {
            get { return BankSharedModel.Instance.BanksRootDirectory; }
        }

        public static bool IsDefaultBankRoot
        {
            // This is a plain ordinal string comparison, so a difference in case or a trailing
            // separator counts as a different root.
            get { return BanksRootDirectoryPath == StorageDefs.DefaultBanksRootDirectory; }
        }

        public static string GetFilePathForBank(string bankPath)
        {
            // Every dot becomes a directory separator, so with root R, "Factory.Bass" maps to
            // R/Factory/Bass.xml.
            return Path.Combine(BanksRootDirectoryPath, bankPath.Replace('.', Path.DirectorySeparatorChar) + ".xml");
        }

        public static string GetFolderPathForBankBox(string boxName)
        {
            return Path.Combine(BanksRootDirectoryPath, boxName);
        }

        public static string GetBoxNameForBank(string bankPath)
        {
            // Splits at the last dot, so "A.B.C" has box "A.B" and bank "C". A path with no dot
            // makes Substring(0, -1) throw here, while GetBankNameForBank returns the whole
            // string.
            var i = bankPath.LastIndexOf('.');
            return bankPath.Substring(0, i);
        }

        public static string GetBankNameForBank(string bankPath)
        {
            var i = bankPath.LastIndexOf('.');
            return bankPath.Substring(i + 1);
        }

        public static string MakeBankPath(string boxName, string bankName)
        {
            return boxName + "." + bankName;
        }

        public static string ChangeBoxNameOfBank(string bankPath, string newBoxName)
        {
            string bankName = GetBankNameForBank(bankPath);
            return MakeBankPath(newBoxName, bankName);
        }

        public static bool IsValidStringForFileName(string name)
        {
            return name.IndexOfAny(Path.GetInvalidFileNameChars()) == -1;
        }
    }

}
