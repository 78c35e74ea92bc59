/*
 * Imports synth bank files into the banks root, either as one file copied into a "user" folder or
 * as the valid bank files of a zip archive copied into a folder named after the archive. Each path
 * asks through AppDialog before copying and asks again when files would be overwritten, returning
 * on any cancel. After copying, BankShelf.Instance.Restruct is called so the shelf reflects the
 * new files. AppDialog must be assigned before either import method runs, and rejected input only
 * produces a trace message.
 */
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Impl.AppGlobal;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace ArcTraxEditor.Impl.Models.ProgramBank
{
    internal class ExternalBankImportionHelper
    {
        public static ExternalBankImportionHelper Instance { get; } = new ExternalBankImportionHelper();

        bool IsValidBankDataFile(string fpath)
        {
            return SynthBankModel.CheckIsValidBankFile(fpath);
        }

        TextDefinitionModel TextDefs => TextDefinitionModel.Instance;

        public IAppDialogSupport AppDialog { get; set; }

        public async Task TryImportBankFromSingleXmlFile(string fpath)
        {
            if (IsValidBankDataFile(fpath))
            {
                // The name shown in prompts drops the extension, while the copied file keeps its
                // full file name.
                var bankName = Path.GetFileNameWithoutExtension(fpath);

                var message = TextDefs["SingleBankImportingConfirmation"]
                    .Replace("{name}", bankName);

                var ok = await AppDialog.AskUserOkCancel(message);

                if (!ok)
                    return;

                var bankFileName = Path.GetFileName(fpath);

                // E.g. "Pad.xml" lands at <banks root>/user/Pad.xml.
                var dstPath = Path.Combine(BankFileHelper.BanksRootDirectoryPath, "user", bankFileName);

                DiskUtils.EnsureBaseDirectoryOfFileExists(dstPath);

                if (File.Exists(dstPath))
                {
                    message = TextDefs["SingleBankOverwriteConfirmation"]
                        .Replace("{name}", bankName);

                    var yes = await AppDialog.AskUserOkCancel(message);

                    if (!yes)
                        return;
                }

                // Overwrite is allowed here because any existing file was already confirmed above.
                File.Copy(fpath, dstPath, true);
                BankShelf.Instance.Restruct();
            }
            else
            {
                Utils.Trace("incompatible file.");
            }
        }

        public async Task TryImportBanksFromZipFile(string zipFilePath)
        {
            var tmpDir = DiskUtils.TemporaryDirectory;

            using (var arc = ZipFile.Open(zipFilePath, ZipArchiveMode.Read))
            {
                // Length is the uncompressed size, so a single entry of 1,000,000 bytes or more
                // rejects the whole archive before anything is extracted.
                if (!arc.Entries.All(entry =>
                    entry.Length < 1000 * 1000))
                {
                    Utils.Trace("imcompatible archive");
                    return;
                }
            }

            var boxName = Path.GetFileNameWithoutExtension(zipFilePath);

            var boxDir = Path.Combine(tmpDir, boxName);

            // ExtractToDirectory throws if a target file already exists, so a leftover folder from
            // an earlier archive with the same name is removed first.
            if (Directory.Exists(boxDir))
                Directory.Delete(boxDir, true);

            ZipFile.ExtractToDirectory(zipFilePath, boxDir);

            // Directory.GetFiles lists only the top level, so bank files inside subfolders of the
            // archive are not imported.
            var files = Directory.GetFiles(boxDir).Where(fpath => IsValidBankDataFile(fpath)).ToArray();

            var numValidBanks = files.Length;

            if (numValidBanks == 0)
            {
                Utils.Trace("dropped zip archive doesn't contain any bank file.");
                return;
            }

            var message = TextDefs["BankBoxImportingConfirmation"]
                .Replace("{num}", numValidBanks.ToString());

            // E.g. a count of 1 yields "bank" and 3 yields "banks".
            message = TextHelper.AdjustPluralForm(message, "bank(s)", "bank", "banks", numValidBanks);

            var ok = await AppDialog.AskUserOkCancel(message);

            if (!ok)
                return;

            // E.g. "Leads.zip" goes to <banks root>/Leads, created before collisions are counted.
            var dstBoxPath = Path.Combine(BankFileHelper.BanksRootDirectoryPath, boxName);

            DiskUtils.EnsureDirectoryExists(dstBoxPath);

            // Counts the validated files whose names already exist in the destination folder,
            // which would be replaced.
            var collideNum =
                files
                .Select(file => Path.Combine(dstBoxPath, Path.GetFileName(file)))
                .Count(file => File.Exists(file));

            if (collideNum > 0)
            {
                message = TextDefs["BankBoxBanksOverwriteConfirmation"]
                    .Replace("{collideNum}", collideNum.ToString());

                var yes = await AppDialog.AskUserOkCancel(message);

                if (!yes)
                    return;
            }

            // Copies each validated file, replacing existing ones once the user has accepted.
            files.Iter(file =>
            {
                var dstPath = Path.Combine(dstBoxPath, Path.GetFileName(file));
                File.Copy(file, dstPath, true);
            });

            BankShelf.Instance.Restruct();
        }
    }
}
