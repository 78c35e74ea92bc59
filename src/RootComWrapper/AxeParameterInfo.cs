/*
 * The marshalled form of AxmParameterInfo that crosses the native boundary, one per
 * PreInitialize_AddParameterInfo call. Strings are UTF-16 pointers; the selection value codes are
 * a pointer to that many ints and the display texts a pointer to that many UTF-16 string pointers.
 */
using System.Runtime.InteropServices;

namespace ArcTraxEditor.RootComWrapper
{
    [StructLayout(LayoutKind.Sequential)]
    public struct AxeParameterInfo
    {
        public int ParameterId;
        public nint ParameterName;
        public double DefaultValue;
        public int StepCount;
        public bool IsProgramData;
        public bool IsExposed;
        public nint SelectionValueCodes;
        public int SelectionValueCodeCount;
        public nint SelectionDisplayTexts;
        public int SelectionDisplayTextCount;
        public int AltStepCount;
    }
}
