// Stand-in for the tools application program that the plug-in starts: an empty window that runs
// until it is closed.
using System;
using System.Windows.Forms;

namespace ToolsProgram
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Form { Text = "Selvatro Tools" });
        }
    }
}
