/*
 * Describes a shelf restructuring: a box rename and whether boxes were reordered.
 */
namespace ArcTraxEditor.Impl.Models.ProgramBank
{
    internal class BankRestructInfo
    {
        public string BankBoxRenaming { get; set; }
        public string BankBoxRenamed { get; set; }

        public bool IsBoxReordered { get; set; }
    }
}
