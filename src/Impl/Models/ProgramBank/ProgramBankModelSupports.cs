/*
 * Starts the program-bank singletons in a fixed order, gives the shelf the bank data cache, and
 * makes the shelf rebuild whenever the banks root directory changes; SaveConfig then saves shelf
 * and shared settings and writes modified banks.
 */
using ArcTraxEditor.Impl.AppGlobal;

namespace ArcTraxEditor.Impl.Models.ProgramBank
{
    internal static class AppStorageHelper
    {
        public static void ClearAppTemporaryDirectory()
        {
        }
    }

    internal class ProgramBankSharedModelsRoot
    {
        public static void Initialize()
        {
            BankSharedModel.Instance.Initialize();
            BankShelf.Instance.Initialize();
            BankDataModelCash.Instance.Initialize();

            // This assignment comes after all three Initialize calls, so the shelf receives an
            // already initialized cache.
            BankShelf.Instance.BankDataModel = BankDataModelCash.Instance;

            BankSharedModel.Instance.BanksRootDirectoryChanged +=
                () => BankShelf.Instance.Restruct();
        }

        public static void SaveConfig()
        {
            BankShelf.Instance.SaveConfig();
            BankSharedModel.Instance.SaveConfig();
            BankDataModelCash.Instance.SaveModifiedBanks();

            AppStorageHelper.ClearAppTemporaryDirectory();
        }
    }
}
