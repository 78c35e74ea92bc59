/*
 * Fixes the number of program slots per bank at 24.
 */
namespace ArcTraxEditor.Impl.Models.ProgramBank
{
    internal class BankDefs
    {
        public static int PageProgramNum = 24;
    }

}
