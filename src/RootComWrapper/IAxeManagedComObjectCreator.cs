/*
 * COM factory through which native code asks for a managed object by class name, passed as an ANSI
 * string and returned as IUnknown.
 */
using System.Runtime.InteropServices;

namespace ArcTraxEditor.RootComWrapper
{
    [Guid("79F8DD6E-15E7-4FDF-AF9D-26913DBCEA6D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IAxeManagedComObjectCreator
    {
        [return: MarshalAs(UnmanagedType.IUnknown)]
        [PreserveSig] object CreateManagedComObject([In][MarshalAs(UnmanagedType.LPStr)] string className);
    }
}
