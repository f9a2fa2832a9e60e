// Stand-in for the CAD host's application services (Autodesk.AutoCAD.ApplicationServices): the
// open drawings, system variables, dialogs shown through WinForms and the COM application object.
// Drawings are files; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; private set; }
    }

    /// <summary>
    /// One open drawing. Its name is the path of its database, so a save under a new name renames
    /// it.
    /// </summary>
    public class Document
    {
        internal Document(string fileName)
        {
            Database = new Database(fileName);
            var acadDocument = new Interop.AcadDocument(this);
            AcadDocument = acadDocument;
            Database.SaveComplete += (sender, e) => acadDocument.RaiseEndSave(e.FileName);
        }

        public string Name { get { return Database.Filename; } }

        public Database Database { get; private set; }

        /// <summary>
        /// The drawing's COM document (an Interop.AcadDocument).
        /// </summary>
        public object AcadDocument { get; private set; }
    }

    public class DocumentCollection
    {
        private readonly List<Document> Documents = new List<Document>();
        private Document Active;

        public event DocumentCollectionEventHandler DocumentBecameCurrent;

        /// <summary>
        /// Setting another drawing current raises DocumentBecameCurrent.
        /// </summary>
        public Document MdiActiveDocument
        {
            get { return Active; }
            set
            {
                if (Active == value)
                    return;
                Active = value;
                DocumentBecameCurrent?.Invoke(this, new DocumentCollectionEventArgs(value));
            }
        }

        /// <summary>
        /// Opens the drawing file (a missing file opens as a new, empty drawing) and makes it
        /// current, as the host does.
        /// </summary>
        public Document Open(string fileName)
        {
            var document = new Document(fileName);
            Documents.Add(document);
            MdiActiveDocument = document;
            return document;
        }

        public Document GetDocument(Database database)
        {
            return Documents.Find(d => d.Database == database);
        }
    }

    /// <summary>
    /// The host's user-interface services.
    /// </summary>
    public sealed class Application
    {
        private static readonly Interop.AcadApplication ComApplication = new Interop.AcadApplication();

        public static object AcadApplication { get { return ComApplication; } }

        public static DialogResult ShowModalDialog(IntPtr owner, Form formToShow, bool persist)
        {
            return formToShow.ShowDialog();
        }

        public static void ShowModelessDialog(IWin32Window owner, Form formToShow, bool persist)
        {
            formToShow.Show(owner);
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    /// <summary>
    /// The host's drawings and system variables.
    /// </summary>
    public sealed class Application
    {
        private static readonly Dictionary<string, object> SystemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "TRUSTEDPATHS", string.Empty },
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static object GetSystemVariable(string name)
        {
            return SystemVariables[name];
        }

        public static void SetSystemVariable(string name, object value)
        {
            SystemVariables[name] = value;
        }
    }
}
