/*
 * View model for one program slot. It shows the slot index and the name of the program model bound
 * to it. It listens for the bound model's DataChanged event so that DisplayName refreshes, and
 * rebinding moves that subscription from the old model to the new one.
 */
using System;
using ArcTraxEditor.Impl.Models.ProgramBank;
using ArcTraxEditor.Common.ModelBase;

namespace ArcTraxEditor.Impl.ViewModels.ProgramBank
{
    // プログラムスロットのビューモデル.
    class SynthProgramSlotEntry : CustomBindableBase
    {
        SynthProgramModel programModel;

        // オーナー.
        public object Owner { get; }

        // スロット番号.
        public int Index { get; }

        // 表示する文字列.
        public string DisplayName
        {
            get
            {
                // Builds the label from the index and the name. For example, index 3 with the name
                // "Lead" gives "3: Lead".
                return $"{this.Index}: {programModel.Name}";
            }
        }

        void ProgramModel_NameChanged()
        {
            // Any DataChanged event refreshes the label, not only a name change.
            Notify(nameof(DisplayName));
        }

        // 表示するプログラムモデルを設定する.
        public void SetProgramDataModel(SynthProgramModel programModel)
        {
            // The reference comparison skips rebinding the same model, which avoids a second
            // subscription and a redundant notification.
            if (!object.ReferenceEquals(this.programModel, programModel))
            {
                if (this.programModel != null)
                {
                    // The old model is unsubscribed so that its later changes no longer refresh
                    // this slot.
                    this.programModel.DataChanged -= ProgramModel_NameChanged;
                }
                this.programModel = programModel;
                programModel.DataChanged += ProgramModel_NameChanged;
                Notify(nameof(DisplayName));
            }
        }

        // カレントプログラムか.
        public PBoolean IsCurrent { get; } = new PBoolean(false);

        // ドラッグ中か.
        public PBoolean IsFloating { get; } = new PBoolean(false);

        // 保存対象か.
        public PBoolean IsSaveTarget { get; } = new PBoolean(false);

        public SynthProgramSlotEntry(object owner, int index)
        {
            this.Owner = owner;
            this.Index = index;
        }
    }
}
