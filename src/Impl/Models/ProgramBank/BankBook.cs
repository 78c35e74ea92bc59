/*
 * Holds a lightweight summary of one bank file, namely its bank id and the ids of its program
 * slots, without loading any program data. The constructor derives the name from the bank path and
 * reads the summary only when the bank's XML file exists, and Loaded records whether that read
 * succeeded. RewriteIds loads the full bank, gives the bank and every program new ids, saves it,
 * and then rereads the summary.
 */
using System;
using ArcTraxEditor.Impl.AppGlobal;
using System.IO;
using ArcTraxEditor.Impl.General;

namespace ArcTraxEditor.Impl.Models.ProgramBank
{
    internal class BankBook
    {
        public string Name { get; }
        public string BankPath { get; private set; }
        public string BankId { get; private set; }
        /// <summary>
        /// Set only by a successful LoadSummary, so the two search methods below need Loaded to be
        /// true, since Array.IndexOf throws on a null array.
        /// </summary>
        public string[] ProgramIds { get; private set; }
        public bool Loaded { get; private set; }

        public BankBook(string bankPath)
        {
            BankPath = bankPath;
            Name = BankFileHelper.GetBankNameForBank(bankPath);

            if (!File.Exists(BankFileHelper.GetFilePathForBank(bankPath)))
            {
                Loaded = false;
                return;
            }
            Loaded = LoadSummary();
        }

        public int FindProgramIndexById(string progId)
        {
            return Array.IndexOf(ProgramIds, progId);
        }

        public int FindEmptyProgramIndex()
        {
            // Empty slots appear in the summary as DefaultGuidString, so this returns the first
            // empty slot, or -1 when every slot holds a program.
            return Array.IndexOf(ProgramIds, GuidHelper.DefaultGuidString);
        }

        public DateTime GetTimeStamp()
        {
            return File.GetCreationTime(BankFileHelper.GetFilePathForBank(BankPath));
        }

        public bool LoadSummary()
        {
            var bs = SynthBankModel.ReadBankFileSummary(BankFileHelper.GetFilePathForBank(BankPath));
            if (bs != null)
            {
                BankId = bs.BankId;
                ProgramIds = bs.ProgramIds;
                return true;
            }
            return false;
        }

        public void RewriteIds()
        {
            var sbank = new SynthBankModel(BankPath);
            sbank.UpdateAllIds();
            sbank.SaveToFile();
            
            Loaded = LoadSummary();
        }

        public void ChangeOwnerBox(string newBoxName)
        {
            // Only the path changes: the file is not moved and the summary is not reread.
            BankPath = BankFileHelper.MakeBankPath(newBoxName, Name);
        }
    }

}
