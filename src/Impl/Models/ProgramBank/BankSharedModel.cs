/*
 * Holds the shared program-selection settings: the banks root directory, a substitute root, and
 * the bank and program index to open first. Initialize loads them from an XML config file that
 * carries a revision attribute. It falls back to defaults when the file is missing, has another
 * revision, or throws while being read. SaveConfig writes the settings back in the same layout.
 * Setting the root directory to a different value raises BanksRootDirectoryChanged, and
 * BankFileHelper builds every file path from this root.
 */
using System;
using System.Xml.Linq;
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Impl.General;
using System.IO;
using ArcTraxEditor.Impl.AppGlobal;

namespace ArcTraxEditor.Impl.Models.ProgramBank
{
    internal class BankSharedModel
    {
        /// <summary>
        /// Written as the Revision attribute and checked on load; a config with any other value is
        /// ignored and defaults are used.
        /// </summary>
        const string Revision = "Rev0";

        public static BankSharedModel Instance { get; } = new BankSharedModel();

        public Action BanksRootDirectoryChanged;

        private string banksRootDirectory;

        private string ConfigFilePath
        {
            get
            {
                return Path.Combine(StorageDefs.ConfigDir, "ArcTrax.Config.ProgramSelection.xml");
            }
        }

        public string BanksRootDirectory
        {
            get { return banksRootDirectory; }
            set
            {
                // Assigning the same value raises no event, so the first assignment of a non-null
                // value during Initialize raises it as well.
                if (banksRootDirectory != value)
                {
                    banksRootDirectory = value;
                    BanksRootDirectoryChanged?.Invoke();
                }

            }
        }

        public string BanksRootDirectorySubstitute { get; set; }
        public string InitialBankPath { get; set; }
        public int InitialProgramIndex { get; set; }

        // ---------------

        public void Initialize()
        {
            //load saved config ----------
            if (!LoadConfig())
            {
                // ResetToDefault overwrites all four settings, so values assigned before a failure
                // partway through LoadConfig do not survive.
                ResetToDefault();
            }
        }

        private void ResetToDefault()
        {
            BanksRootDirectory = StorageDefs.DefaultBanksRootDirectory;
            BanksRootDirectorySubstitute = null;
            InitialBankPath = null;
            InitialProgramIndex = 0;
        }

        private bool LoadConfig()
        {
            if (!File.Exists(ConfigFilePath))
            {
                return false;
            }
            try
            {
                var root = XmlConfigFileHelper.Read(ConfigFilePath);
                // The revision is checked before any element is read, so settings from another
                // layout are never applied.
                if (!XmlConfigFileHelper.CheckSignature(root.Attribute("Revision"), Revision)) return false;
                InitialBankPath = XmlHelper.ParseStringOrDefault(root.Element("InitialBankPath"), null);
                InitialProgramIndex = XmlHelper.ParseIntOrDefault(root.Element("InitialProgramIndex"), 0);
                BanksRootDirectory = XmlHelper.ParseStringOrDefault(
                    root.Element("BanksRootDirectory"),
                    StorageDefs.DefaultBanksRootDirectory);
                BanksRootDirectorySubstitute = XmlHelper.ParseStringOrDefault(
                    root.Element("BanksRootDirectorySubstitute"),
                    null);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public void SaveConfig()
        {
            var root = new XElement("ProgramSelectionConfig",
                new XAttribute("Revision", Revision),
                new XElement("InitialBankPath", InitialBankPath),
                new XElement("InitialProgramIndex", InitialProgramIndex),
                new XElement("BanksRootDirectory", BanksRootDirectory),
                new XElement("BanksRootDirectorySubstitute", BanksRootDirectorySubstitute)
                );
            XmlConfigFileHelper.Write(ConfigFilePath, root);
        }
    }

}
