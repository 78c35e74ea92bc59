/*
 * Builds a fixed set of bank boxes for the bank browser with no bank model behind them. The first
 * box holds four books and the second holds ten, named "bank 0" upward, and only the first box
 * starts expanded.
 */
using System.Collections.Generic;
using System.Windows;
using ArcTraxEditor.Impl.Models.ProgramBank;
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Common.ModelBase;

namespace ArcTraxEditor.Impl.ViewModels.ProgramBank
{
    // バンクファイルブラウザのビューモデル, スタブ版.
    class SynthBankFileSelectionViewModelStub : CustomBindableBase
    {
        // バンクのビューモデル配列.
        public BankBoxEntryStub[] BankBoxEntries { get; }

        public SynthBankFileSelectionViewModelStub()
        {
            var list = new List<BankBoxEntryStub>();
            // InitArray calls the lambda with each index, so four entries give the names "bank 0"
            // through "bank 3".
            list.Add(new BankBoxEntryStub("gruop0", ArrayUtils.InitArray(4, (i) => new BankBookEntryStub("bank " + i))));
            list.Add(new BankBoxEntryStub("synthhero's awesome presets", ArrayUtils.InitArray(10, (i) => new BankBookEntryStub("bank " + i))));

            this.BankBoxEntries = list.ToArray();
            // Only the first box is expanded, which shows both the expanded and the collapsed
            // look.
            this.BankBoxEntries[0].IsExpanded.Value = true;
        }
    }
}
