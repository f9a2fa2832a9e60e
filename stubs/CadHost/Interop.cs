// Stand-in for the CAD host's COM automation objects (Autodesk.AutoCAD.Interop): the application
// with its active document, and a document's EndSave event.
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.Interop
{
    public delegate void _DAcadDocumentEvents_EndSaveEventHandler(string FileName);

    public class AcadDocument
    {
        private readonly Document Document;

        internal AcadDocument(Document document)
        {
            Document = document;
        }

        public string FullName { get { return Document.Name; } }

        public event _DAcadDocumentEvents_EndSaveEventHandler EndSave;

        internal void RaiseEndSave(string fileName)
        {
            EndSave?.Invoke(fileName);
        }
    }

    public class AcadApplication
    {
        public AcadDocument ActiveDocument
        {
            get { return (AcadDocument)ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.AcadDocument; }
        }

        /// <summary>
        /// Closes the host: its message loops end.
        /// </summary>
        public void Quit()
        {
            System.Windows.Forms.Application.Exit();
        }
    }
}
