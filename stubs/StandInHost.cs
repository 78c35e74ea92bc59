/*
 * Stand-in for the native synthesizer host: how it starts the editor. It creates the COM root
 * through the creator by class name, adds each parameter description with its own call, then
 * initializes the root and starts a session.
 */
using System.Runtime.InteropServices;
using ArcTraxEditor;
using ArcTraxEditor.RootComWrapper;
using ArcTraxEditor.Taltavio;

namespace SynthHostStandIn
{
    public static class StandInHost
    {
        public static IAxeSynthesizerEditorRoot Start(IAxeEditorHostHandler handler, out AxmParameterInfo[] infos)
        {
            var creator = new ManagedComObjectCreator();
            var root = (IAxeSynthesizerEditorRoot)creator.CreateManagedComObject(typeof(SynthesizerEditorComRoot).FullName);
            infos = ParameterTable.Build(root.PreInitialize_GetParameterExposureOption());
            foreach (var info in infos)
            {
                var native = ParameterTable.ToNative(info);
                root.PreInitialize_AddParameterInfo(ref native);
            }
            root.Initialize(handler, true, "stand-in host", "1.0.0", Environment.Is64BitProcess);
            root.StartSession();
            return root;
        }

        /// <summary>The editor's state, copied into a buffer of the size that the editor gives.</summary>
        public static byte[] SaveState(IAxeSynthesizerEditorRoot root)
        {
            var bytes = new byte[root.GetStateDataSize()];
            var pin = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            root.GetStateData(pin.AddrOfPinnedObject(), bytes.Length);
            pin.Free();
            return bytes;
        }

        public static void LoadState(IAxeSynthesizerEditorRoot root, byte[] bytes)
        {
            var pin = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            root.SetStateData(pin.AddrOfPinnedObject(), bytes.Length);
            pin.Free();
        }
    }
}
