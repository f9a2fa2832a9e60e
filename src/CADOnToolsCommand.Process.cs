using System;
using System.Diagnostics;
using AcInterop = Autodesk.AutoCAD.Interop;

namespace BraveLix
{
    public partial class CADOnToolsCommand
    {
        /// <summary>
        /// Starts the tools application for the active drawing. While it runs, DocumentName follows
        /// the drawing's saves; when it exits, the command can run again.
        /// </summary>
        private void RunSelvatroTools(object parameter)
        {
            var acad = (AcInterop.AcadApplication)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
            AcadDocument = acad.ActiveDocument;
            DocumentName = AcadDocument.FullName;
            AcadDocument.EndSave += OnAcadDocument_EndSave;

            Process process = new Process();
            process.StartInfo.FileName = MagnetToolsExecutablePath;
            process.EnableRaisingEvents = true;
            process.Exited += OnSelvatroToolsExited;
            process.Start();
            SelvatroToolsProcess.Process = process;
        }

        private void OnSelvatroToolsExited(object sender, EventArgs e)
        {
            SelvatroToolsProcess.Process = null;
            AcadDocument.EndSave -= OnAcadDocument_EndSave;
            AcadDocument = null;
            RaiseCanExecuteChanged();
        }
    }
}
