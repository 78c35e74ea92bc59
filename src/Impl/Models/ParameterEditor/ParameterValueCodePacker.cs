/*
 * Converts a parameter value to and from a 32-bit packed code: the upper 16 bits hold the
 * parameter id, bit 15 is set for enum values, and the low 12 bits carry the value. For data older
 * than CurrentFormatRevision, the id is read from bits 16–30 in an older numbering and remapped,
 * and whether a value is an enum is inferred from the parameter info instead of from bit 15. A new
 * instance defaults to the current revision, so writing always uses the current layout.
 */
using ArcTraxEditor.Taltavio;
using ArcTraxEditor.Common.Base;
using System;

namespace ArcTraxEditor.Impl.Models.ParameterEditor
{
    class ParameterValueCodePacker
    {
        public uint Revision { get; set; } = CurrentFormatRevision;

        public int GetParameterIdFromPackedCode(uint code)
        {
            if (Revision < CurrentFormatRevision)
            {
                // The older layout keeps a 15-bit id that is split into prid and pmid; the
                // deprecated PlainLevel0 kind is renamed to PlainLevel before the id is rebuilt.
                var deprecatedType = (ushort)((code >> 16) & 0x7FFF);
                var prid = ParamDefs.GetPrid(deprecatedType);
                var pmid = ParamDefs.GetPmid(deprecatedType);
                if (pmid == PMID.__Deprecated_PlainLevel0)
                {
                    pmid = PMID.PlainLevel;
                }
                return ParamDefs.GetSeqId(prid, pmid);
            }
            else
            {
                return (int)(code >> 16 & 0xFFFF);
            }
        }

        /// <summary>
        /// Reads 12 bits scaled to 0..1: 0x800 gives 2048 / 4095 ≈ 0.50012.
        /// </summary>
        double ReadDoubleValue(uint code) { return (code & 0xFFF) / (double)0xFFF; }

        int ReadEnumIntValue(uint code) { return (int)code & 0xFFF; }

        public uint WriteParameterToPackedDataValue(AxmParameterInfo info, int stepCount, double normValue)
        {
            ushort paramId = (ushort)info.ParameterId;

            //Enum型かdouble型かを判別
            bool isEnumType = stepCount > 0 && info.SelectionValueCodes != null;

            //enumの場合は、コードに変換する
            int coded = 0;
            // Enum parameters store their selection value code, not the index, so codes still
            // decode after the selection list is reordered.
            if (isEnumType)
            {
                int index = ParameterConverter.NormValueToIndexValue(normValue, stepCount);
                coded = info.SelectionValueCodes[index];
            }
            else//double型の場合は、4095を乗ずる。
            {
                // The cast truncates: 0.5 × 4095 = 2047.5 becomes 2047, which reads back as about
                // 0.49988.
                coded = (int)(normValue * 0xFFF);
            }

            int flag = isEnumType ? 1 : 0;

            // For example, id 5 with enum code 3 packs to 0x50000 | 0x8000 | 3 = 0x58003.
            return (uint)(paramId << 16 | flag << 15 | coded);
        }

        public double ReadParameterFromPackedDataValue(AxmParameterInfo info, uint code)
        {
            Utils.Confirm(GetParameterIdFromPackedCode(code) == info.ParameterId);
            //0:double, 1:enum
            bool isEnumType = (code >> 15 & 1) == 1;
            if (Revision < CurrentFormatRevision)
            {
                isEnumType = info.StepCount > 0 && info.SelectionValueCodes != null;
            }

            if (!isEnumType)
            {
                return ReadDoubleValue(code).Clamp(0, 1);
            }
            else
            {
                int enumCode = ReadEnumIntValue(code);
                // Uses the larger of the two step counts, so the decoded index lands on the full
                // selection grid whichever count is active.
                int stepCount = Math.Max(info.StepCount, info.AltStepCount); //enumの数から数値を求めるために

                int index = Array.IndexOf(info.SelectionValueCodes, enumCode);
                if (index != -1)
                {
                    return ParameterConverter.IndexValueToNormValue(index, stepCount);
                }
                else
                {
                    Utils.Trace($"incompatible enum value code, {info.ParameterName} {enumCode}");
                    // Returns -1 as an invalid marker; ImportProgramData treats any negative
                    // result as no value.
                    return -1;
                }
            }
        }

        /// <summary>
        /// Data with no header is decoded as revision 0, which is below this and so takes the older
        /// path.
        /// </summary>
        public const uint CurrentFormatRevision = 10;
    };
}
