// Stand-in for the CAD host's drawing database (Autodesk.AutoCAD.DatabaseServices): a drawing is
// the bytes of its file, and saving writes them under the new name.
using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DwgVersion
    {
        AC1027,
    }

    public delegate void DatabaseIOEventHandler(object sender, DatabaseIOEventArgs e);

    public class DatabaseIOEventArgs : EventArgs
    {
        public DatabaseIOEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }

    public class Database
    {
        private readonly byte[] Contents;

        internal Database(string fileName)
        {
            Filename = fileName;
            Contents = File.Exists(fileName) ? File.ReadAllBytes(fileName) : new byte[0];
        }

        public string Filename { get; private set; }

        public event DatabaseIOEventHandler BeginSave;
        public event DatabaseIOEventHandler SaveComplete;

        /// <summary>
        /// Writes the drawing to fileName, which becomes its name. BeginSave and SaveComplete carry
        /// that name.
        /// </summary>
        public void SaveAs(string fileName, DwgVersion version)
        {
            BeginSave?.Invoke(this, new DatabaseIOEventArgs(fileName));
            File.WriteAllBytes(fileName, Contents);
            Filename = fileName;
            SaveComplete?.Invoke(this, new DatabaseIOEventArgs(fileName));
        }
    }

    public sealed class HostApplicationServices
    {
        /// <summary>
        /// The database of the current drawing.
        /// </summary>
        public static Database WorkingDatabase
        {
            get { return Application.DocumentManager.MdiActiveDocument?.Database; }
        }
    }
}
