/*
 * Debugging helpers. Trace and Trace0 have empty bodies, so the footprint methods build a
 * class-qualified member name but emit nothing. Halt blocks until a console line is read, and
 * Confirm breaks into the debugger when its condition is false.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace ArcTraxEditor.Common.Base
{
    internal static class Utils
    {
        public static void Trace(string s)
        {
        }

        public static void Trace0(object o)
        {

        }

        public static void Halt()
        {
            System.Console.ReadLine();
        }

        public static void Confirm(bool b)
        {
            if (b == false) Debugger.Break();
        }

        /// <summary>
        /// When omitted, CallerMemberName fills procName with the calling member's name; obj only
        /// supplies the runtime type name used as a prefix.
        /// </summary>
        public static void TraceFootprint(object obj = null, [CallerMemberName] string procName = null)
        {
            if (obj != null)
            {
                string cname = obj.GetType().Name;
                Trace(cname + "." + procName);
                return;
            }
            Trace(procName);
        }

        public static void TraceFootprintAt(object obj = null, [CallerMemberName] string procName = null)
        {
            if (obj != null)
            {
                string cname = obj.GetType().Name;
                Trace("at: " + cname + "." + procName);
                return;
            }
            Trace("at: " + procName);
        }
    }
}
