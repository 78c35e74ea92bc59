/*
 * Builds a fixed list of 24 program slots with the same bindable shape as SynthProgramSlotEntry
 * but no program model. Labels come from the index alone, slot 3 is marked current and slot 6 is
 * marked as the save target.
 */
using System;
using System.Linq;
using ArcTraxEditor.Impl.AppGlobal;
using ArcTraxEditor.Impl.Models.ProgramBank;
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Common.ModelBase;

namespace ArcTraxEditor.Impl.ViewModels.ProgramBank
{
    class SynthProgramSlotEntryStub : CustomBindableBase
    {
        // スロット番号.
        public int Index { get; }

        // 表示する文字列.
        public string DisplayName
        {
            get
            {
                // xx: program xx
                return $"{this.Index}: program {this.Index}";
            }
        }

        // カレントプログラムか.
        public PBoolean IsCurrent { get; } = new PBoolean(false);

        // 保存対象か.
        public PBoolean IsSaveTarget { get; } = new PBoolean(false);

        public SynthProgramSlotEntryStub(int index)
        {
            this.Index = index;
        }
    }

    class SynthProgramSlotListViewModelStub
    {
        public SynthProgramSlotEntryStub[] ProgramSlots { get; }

        public SynthProgramSlotListViewModelStub()
        {
            // InitArray calls the constructor with each index from 0 to 23.
            ProgramSlots = ArrayUtils.InitArray(24, (i) => new SynthProgramSlotEntryStub(i)).ToArray();
            // Slots 3 and 6 each set one flag, so both highlight styles appear in the list.
            ProgramSlots[3].IsCurrent.Value = true;
            ProgramSlots[6].IsSaveTarget.Value = true;
        }
    }
}
