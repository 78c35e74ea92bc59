/*
 * Caches fully loaded bank models by bank path and exposes a shared Instance. GetBankModel loads a
 * bank on first request and keeps it only if loading succeeded, and SaveModifiedBanks writes back
 * banks whose programs changed. After the shelf is restructured, models for paths no longer on the
 * shelf are dropped, changed files are reloaded, and models that then fail to load are evicted so
 * the next request retries from disk.
 */
using System.Collections.Generic;
using System.Linq;
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Impl.AppGlobal;

namespace ArcTraxEditor.Impl.Models.ProgramBank
{
    // model set to manage bank models in BankShelf
    internal class BankDataModelCash : IBankDataModelCash
    {
        Dictionary<string /*bankPath*/, SynthBankModel> bankModels =
            new Dictionary<string, SynthBankModel>();

        public BankDataModelCash()
        {
        }

        public static BankDataModelCash Instance = new BankDataModelCash();

        public void Initialize()
        {
            bankModels.Clear();
        }

        public void SaveModifiedBanks()
        {
            bankModels.Values.Iter((bank) => bank.SaveIfModified());
        }

        public void OnBankShelfRestructed(BankRestructInfo info)
        {
            var usedBankPaths = BankShelf.Instance.BankBooks.Select((bookInShelf) => bookInShelf.BankPath);
            // ToArray copies the stale keys first, because removing from a dictionary while
            // enumerating its keys throws.
            bankModels.Keys
                .Except(usedBankPaths)
                .ToArray()
                .Iter((dk) => bankModels.Remove(dk));

            bankModels.Values.Iter((bank) => bank.ReloadFileIfUpdated());

            //retry to load by loaded == false
            bankModels
                .Where((kv) => !kv.Value.Loaded)
                .Select((kv) => kv.Key)
                .ToArray()
                .Iter((bk) => bankModels.Remove(bk));
        }

        //find or create a bank model
        public SynthBankModel GetBankModel(string bankPath)
        {
            if (!bankModels.ContainsKey(bankPath))
            {
                var bank = new SynthBankModel(bankPath, false);
                if (!bank.Loaded)
                {
                    return null;
                }
                bankModels[bankPath] = bank;
            }

            return bankModels[bankPath];
        }
    }

}
