/*
 * Bank data cache contract: write back modified banks and react to shelf restructuring.
 */
using ArcTraxEditor.Common.ModelBase;

namespace ArcTraxEditor.Impl.Models.ProgramBank
{
    internal interface IBankDataModelCash
    {
        void SaveModifiedBanks();
        void OnBankShelfRestructed(BankRestructInfo info);
    }
}
