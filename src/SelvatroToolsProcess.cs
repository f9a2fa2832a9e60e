/*
 * Holds one Process in a static property shared across the program, next to a singleton instance
 * that carries no state of its own.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Windows.Threading;

using jpcomLib;
using System.Security.Policy;
using System.Windows.Forms;

namespace BraveLix
{
    class SelvatroToolsProcess
    {
        public static Process Process { get; set; }

        private SelvatroToolsProcess() { }
        private static readonly SelvatroToolsProcess _Instance;
        public static SelvatroToolsProcess Instance { get { return _Instance; } }
        /// <summary>
        /// The static constructor builds the single instance once, before its first use.
        /// </summary>
        static SelvatroToolsProcess() { _Instance = new SelvatroToolsProcess(); }
    }
}
