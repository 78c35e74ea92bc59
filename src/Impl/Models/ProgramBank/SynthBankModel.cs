/*
 * Reads and writes program-bank XML files, which hold a DataRevision attribute, a 32-character
 * BankId, origin and last-write version strings, and exactly 24 Program elements. BankFileSummary
 * and the static readers extract ids without building program models, while a SynthBankModel
 * instance holds the full programs of one bank. Loading records the file's last write time so
 * ReloadFileIfUpdated can detect outside changes, and saving records it again so the model's own
 * write is not taken for one. The programs' Modified flags drive SaveIfModified.
 */
using System;
using System.Xml.Linq;
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Impl.General;
using System.IO;
using System.Linq;
using ArcTraxEditor.Impl.AppGlobal;

namespace ArcTraxEditor.Impl.Models.ProgramBank
{
    internal class BankFileSummary
    {
        public string BankId { get; set; }
        public string[] ProgramIds { get; set; }
    }

    internal class SynthBankModel
    {
        private string bankPath;
        private string bankFilePath;
        private DateTime bankFileTimeStamp;

        /// <summary>
        /// Written as the DataRevision attribute; every reader rejects a file whose attribute does
        /// not match.
        /// </summary>
        private static string DataRevision = "ArcTrax_RevA";

        public string BankPath
        {
            get { return bankPath; }
        }

        public string BankId { get; private set; }

        private string VersionOrigin { get; set; }

        public SynthProgramModel[] Programs { get; private set; }

        public bool Loaded { get; private set; }

        public SynthBankModel(string bankPath, bool reset = false)
        {
            this.bankPath = bankPath;
            bankFilePath = BankFileHelper.GetFilePathForBank(bankPath);
            // A reset bank gets 24 default programs, a new id and the current version, and is not
            // read from disk. Loaded stays false, and nothing is saved until SaveToFile is called.
            if (reset)
            {
                Programs =
                    ArrayUtils.InitArray(
                        BankDefs.PageProgramNum, i => new SynthProgramModel());
                UpdateId();
                VersionOrigin = SynthProgramDataModelHelper.VersionCode;
            }
            else
            {
                Loaded = LoadFromFile();
            }
        }

        public int FindProgramIndexById(string progId)
        {
            // Searches the loaded program models and returns -1 when no slot has that id.
            return Array.FindIndex(Programs, (pg) => pg.Id == progId);
        }

        // -----------------

        private void UpdateId()
        {
            BankId = General.GuidHelper.CreateNewGuidString();
        }

        public void UpdateAllIds()
        {
            UpdateId();
            Programs.Iter((pg) => { pg.UpdateId(); });
        }

        public static string ReadBankIdFromXmlDataString(string bankXmlDataString)
        {
            try
            {
                var root = XDocument.Parse(bankXmlDataString).Root;
                // Callers get null for a wrong revision and an empty string when parsing fails or
                // an element is missing.
                if (!XmlConfigFileHelper.CheckSignature(root.Attribute("DataRevision"), DataRevision))
                {
                    Utils.Trace("imcompatible data!");
                    return null;
                }
                return root.Element("BankId").Value;
            }
            catch (Exception ex)
            {
                Utils.Trace0(ex);
                return "";
            }
        }

        public static string ReadBankIdFromXmlFile(string filePath)
        {
            // The file is read outside the parser's try block, so File.ReadAllText exceptions,
            // such as for a missing file, reach the caller.
            return ReadBankIdFromXmlDataString(File.ReadAllText(filePath));
        }

        public static string ReadLastWriteAppVersionFromXmlFile(string filePath)
        {
            try
            {
                var bankRoot = XmlConfigFileHelper.Read(filePath);
                if (!XmlConfigFileHelper.CheckSignature(bankRoot.Attribute("DataRevision"), DataRevision))
                {
                    Utils.Trace("imcompatible data!");
                    return null;
                }
                return bankRoot.Element("VersionLastWrite").Value;
            }
            catch (Exception ex)
            {
                Utils.Trace("bad bank data");
                Utils.Trace0(ex);
                return null;
            }
        }

        public static BankFileSummary ReadBankFileSummary(string filePath)
        {
            try
            {
                var bankRoot = XmlConfigFileHelper.Read(filePath);
                if (!XmlConfigFileHelper.CheckSignature(bankRoot.Attribute("DataRevision"), DataRevision))
                {
                    Utils.Trace("imcompatible bank data!");
                    Utils.TraceFootprintAt();
                    return null;
                }
                var bankId = bankRoot.Element("BankId").Value;
                // Rejects a bank id that is not exactly 32 characters, the same length rule that
                // LoadFromFile and ValidateXElementData apply.
                if (bankId.Length != 32)
                {
                    return null;
                }
                var progBank = bankRoot.Element("Programs");
                var prgEls = progBank.Elements();
                if (prgEls.Count() != BankDefs.PageProgramNum)
                {
                    return null;
                }
                prgEls.Iter(el =>
                {
                    var pass = SynthProgramModel.ValidateXElementData(el);
                });
                // An element with no children is an empty slot and is reported as
                // DefaultGuidString, which BankBook.FindEmptyProgramIndex searches for.
                var progIds = prgEls
                        .Select(el => (!el.HasElements
                                        ? General.GuidHelper.DefaultGuidString
                                        : el.Element("Id").Value))
                        .ToArray();
                
                return new BankFileSummary
                {
                    BankId = bankId,
                    ProgramIds = progIds,
                };
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing BankId or Programs element, turns into a null
                // summary.
                Utils.Trace("bad bank data: " + filePath);
                Utils.TraceFootprintAt();
                return null;
            }
        }

        public static bool CheckIsValidBankFile(string filePath)
        {
            var bs = ReadBankFileSummary(filePath);
            return bs != null;
        }

        // ---------------------

        public bool LoadFromFile()
        {
            try
            {
                var bankRoot = XmlConfigFileHelper.Read(bankFilePath);
                if (!XmlConfigFileHelper.CheckSignature(bankRoot.Attribute("DataRevision"), DataRevision))
                {
                    Utils.Trace("imcompatible data!");
                    return false;
                }
                BankId = bankRoot.Element("BankId").Value;
                if (BankId.Length != 32)
                {
                    return false;
                }
                VersionOrigin = XmlHelper.ParseStringOrDefault(bankRoot.Element("VersionOrigin"), SynthProgramDataModelHelper.VersionCode);

                // Elements() on this sequence gathers the children of every Programs element, and
                // the count check below requires exactly 24 in total.
                var progBank = bankRoot.Elements("Programs");
                Programs = progBank.Elements().Select(el => new SynthProgramModel(el)).ToArray();
                if (Programs.Length != BankDefs.PageProgramNum)
                {
                    return false;
                }
                Utils.Trace("xml data loaded from file, for bank :" + bankPath);

                // The time is recorded only on success, so after a failed load the stored time
                // differs from the file's and ReloadFileIfUpdated will try again.
                bankFileTimeStamp = File.GetLastWriteTime(bankFilePath);
                return true;
            }
            catch (Exception ex)
            {
                Utils.Trace0(ex);
                return false;
            }
        }

        public void SaveToFile()
        {
            var bankRoot =
                new XElement("ProgramBankData",
                new XAttribute("DataRevision", DataRevision),
                new XElement("BankId", BankId),
                new XElement("VersionOrigin", VersionOrigin),
                new XElement("VersionLastWrite", SynthProgramDataModelHelper.VersionCode),
                new XElement("Programs", Programs.Select(pg => pg.WriteToXElement())));
            XmlConfigFileHelper.Write(bankFilePath, bankRoot);
            Utils.Trace("xml data saved to file, for bank : " + bankPath);

            // Refreshing the time after writing keeps ReloadFileIfUpdated from reloading the
            // model's own save.
            bankFileTimeStamp = File.GetLastWriteTime(bankFilePath);
        }

        public void ReloadFileIfUpdated()
        {
            var lastTimeStamp = File.GetLastWriteTime(bankFilePath);
            // Any difference, earlier or later, triggers a reload. A failed reload sets Loaded to
            // false, which BankDataModelCash uses to evict the model.
            if (lastTimeStamp != bankFileTimeStamp)
            {
                Loaded = LoadFromFile();
            }
        }

        public void SaveIfModified()
        {
            // Every program's flag is read and then cleared before the existence check, so when
            // the bank file is missing nothing is written and the flags are still cleared.
            bool modified = Programs.Any((pg) => pg.Modified);
            Programs.Iter((pg) => { pg.ResetModified(); });
            if (!File.Exists(bankFilePath))
            {
                return;
            }
            if (modified)
            {
                SaveToFile();
            }
        }
    }

}
