using System;
using System.IO;
using System.Runtime.InteropServices;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

using EntServiceAppLib;

namespace BraveLix
{
    /// <summary>
    /// This class is instantiated by EnterpriseServiceClient to implement a callback interface for the client itself.
    /// A class that implements IEntServiceAppCaller is a callback interface used by Selvatro Tools Enterprise service
    /// to download, upload files or to reload the current project. The delegate functions declared herein will be
    /// called in a host application thread context, which may cause deadlocks if not handled properly.
    /// </summary>
    [Guid("B7BB60B3-C021-4E5E-85E1-C3ED04389EE7")]
    class EnterpriseServiceApplicationCaller : IEntServiceAppCaller, IEntImporter
    {
        /// <summary>
        /// Set from pHandler by the request methods and signalled with SetReady once the files are
        /// in place. OnSaveComplete clears it, so one save completion is reported only once per
        /// request.
        /// </summary>
        private IRequestEventsHandler Handler;
        private Document Document;
        private System.Threading.SynchronizationContext MainContext;
        private CommandContext CommandContext;

        /// <summary>
        /// Download true turns RequestCurrentProjectAsync into a no-op. Otherwise FilePath selects
        /// the upload mode: empty means save the open drawing into the server buffer, and non-empty
        /// means copy that file's directory.
        /// </summary>
        public bool Download { get; set; } = false;
        public string FilePath { get; set; } = string.Empty;

        public EnterpriseServiceApplicationCaller(CommandContext context)
        {
            // This is the current command context. It is needed to call ImportFileCommand
            CommandContext = context;
        }

        /// <summary>
        /// Initializes this object with the current main UI thread context. This object itself must
        /// be instantiated in the main UI thread context.
        /// </summary>
        /// <param name="mainContext">Passed here as a parameter from EnterpriseMethodCaller
        /// after the form instance that calls this method has been shown as a modal dialog.</param>
        public void Init(System.Threading.SynchronizationContext mainContext)
        {
            // Kept so RequestCurrentProjectAsync can post SaveDrawing back to the thread that
            // called Init.
            MainContext = mainContext;

            if (!Download)
            {
                // The database of the current drawing is needed when uploading a project, so the drawing
                // can be saved prior to that (See the SaveDrawing() method)
                Database db = HostApplicationServices.WorkingDatabase;

                // Save events are subscribed only in drawing-upload mode. Each call to Init adds
                // another pair of handlers to the same database, removed once its save is done.
                if (FilePath == string.Empty)
                {
                    // This is needed when uploading a project, so the drawing can be saved prior to that (See the SaveDrawing() method)
                    Document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.GetDocument(db);

                    // The rest (OnSaveComplete) is needed when uploading a project, so the drawing can be saved prior to that
                    Document.Database.BeginSave += new DatabaseIOEventHandler(OnBeginSave);
                    // OnSaveComplete compares the saved file name with FilePath, so saves of this
                    // database to any other path are ignored.
                    Document.Database.SaveComplete += new DatabaseIOEventHandler(OnSaveComplete);
                }

            }
        }

        /// <summary>
        /// NOT In use!
        /// </summary>
        /// <param name="val"></param>
        /// <param name="pHandler"></param>
        public void ImportFilesFromDirectoryAsync(string val, object pHandler)
        {
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        /// <returns></returns>
        public bool IsProjectAvailable() => true;

        /// <summary>
        /// Copies a project directory to the given path.
        ///   All of the files in the current project are copied.
        /// </summary>
        /// <param name="sourceDirName"></param>
        /// <param name="destDirName"></param>
        /// <param name="copySubDirs"></param>
        /// <exception cref="DirectoryNotFoundException"></exception>        
        private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(sourceDirName);
            }

            // If the destination directory doesn't exist, create it. 
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();

            // Overwrite is false, so a file already present in the destination makes CopyTo throw
            // and stops the copy part way.
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, false);
            }

            // If copying subdirectories, copy them and their contents to new location. 
            if (copySubDirs)
            {
                // Recursion passes copySubDirs on, so the whole tree is copied and each
                // subdirectory keeps its name under the destination.
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }

        /// <summary>
        /// Requests the current project with an asynchronous call. The data is sent to server.
        /// </summary>
        /// <param name="val">For Selvatro Tools it is a directory (String). Empty if there is no current project
        /// and new project must be created by calling Client.CreateProjectAsync or Client.CreateProject.
        /// For Selvatro Magnet it is a Blob object.</param>
        /// <param name="pHandler">For Selvatro Tools, this is an event handler (IRequestEventsHandler object).</param>
        public void RequestCurrentProjectAsync(string val, object pHandler)
        {
            // In download mode the request is ignored and the handler is never signalled.
            if (!Download)
            {
                if (FilePath == string.Empty)
                {
                    try
                    {
                        // Name of the current drawing file is needed for the path
                        if (Document != null)
                        {
                            // Only the file name of the drawing is kept. For example, val "C:\Buf"
                            // and drawing "D:\Work\plan.dwg" give "C:\Buf\plan.dwg". The same
                            // string goes into FilePath so OnSaveComplete can recognise this save.
                            string path = val + "\\" + Path.GetFileName(Document.Name);

                            FilePath = path;

                            // Must save here for the following SaveDrawing()
                            Handler = (IRequestEventsHandler)pHandler;

                            // SaveDrawing() is only callable through the synchronization context.
                            MainContext.Post(new System.Threading.SendOrPostCallback(SaveDrawing), path);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // Get path name of the current project file. Add directory separator character to this path.
                    string sourcePath = Path.GetDirectoryName(FilePath) + "\\";

                    // Throws before Handler is replaced, so a missing source directory leaves the
                    // previous handler in place.
                    if (!Directory.Exists(sourcePath))
                    {
                        throw new DirectoryNotFoundException();
                    }

                    // Handler must be set before calling DirectoryCopy().
                    Handler = (IRequestEventsHandler)pHandler;

                    // Server side buffer given in val
                    // Copy project files for the server
                    DirectoryCopy(sourcePath, val, true);

                    // This is the callback for the delegate and must be called here.
                    Handler.SetReady();
                }
            }
        }

        /// <summary>
        /// This is called from RequestCurrentProjectAsync() when uploading a project.
        /// Saves the current drawing. This method must be called in the main UI thread context!
        /// </summary>
        /// <param name="arg">Intended path of the project file.</param>
        private void SaveDrawing(object arg)
        {
            try
            {
                // Suorittaa tallentamisen
                string path = arg as string;
                // SaveAs to the buffer path raises SaveComplete with that file name, which is what
                // lets OnSaveComplete signal the server. Post returns at once, so SetReady is
                // never called from the request method in this mode.
                Document.Database.SaveAs(path, DwgVersion.AC1027);
            }
            catch (Exception ex)
            {
                // A failed save raises no SaveComplete, so the server is signalled here, with the
                // drawing missing from its buffer.
                Trace.Message(ex);
                Handler?.SetReady();
                Handler = null;
                FilePath = string.Empty;
                Document.Database.BeginSave -= new DatabaseIOEventHandler(OnBeginSave);
                Document.Database.SaveComplete -= new DatabaseIOEventHandler(OnSaveComplete);
            }
        }

        /// <summary>
        /// This is an event callback function called after DrawingDatabase.SaveComplete event has been raised.
        /// Notifies the server that the saved project file is ready.
        /// This function is called when uploading a project, after the current drawing has been saved.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">File Name.</param>
        private void OnSaveComplete(object sender, DatabaseIOEventArgs e)
        {
            try
            {
                // Resetting FilePath returns the object to drawing-save mode, ready for the next
                // request.
                if (e.FileName == FilePath && Handler != null)
                {
                    // Hey server, go and check the sent files.
                    Handler.SetReady();
                    // Done
                    Handler = null;
                    FilePath = string.Empty;
                    // The request is done: the drawing's later saves are no longer followed.
                    Document.Database.BeginSave -= new DatabaseIOEventHandler(OnBeginSave);
                    Document.Database.SaveComplete -= new DatabaseIOEventHandler(OnSaveComplete);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This is an event callback function called before DrawingDatabase.SaveComplete event.
        /// This function is called when uploading a project, prior to the current drawing has been saved.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">File Path.</param>
        private void OnBeginSave(object sender, DatabaseIOEventArgs e)
        {

        }

        /// <summary>
        /// Executes the import command of the point files (it doesn't create project files from the point files however).
        /// </summary>
        /// <param name="files">Array of file names given by the server (a string array in Variant Type).</param>
        /// <param name="pHandler">For Selvatro Tools, this is an event handler (IRequestEventsHandler object).</param>
        public void ImportFilesAsync(Array files, object pHandler)
        {
            // SetReady is called once, after every file has been queued, also for an empty array.
            foreach (object file in files)
            {
                string filename = file as string;

                if (!string.IsNullOrEmpty(filename))
                {
                    System.Type type = typeof(ImportFileCommand);

                    // Executes the file import with the command context given to this object.
                    string param = string.Format(",1,{0},", filename);
                    // The import is queued as the next plugin command rather than run here. For
                    // example, "pts.txt" gives the parameter ",1,pts.txt,".
                    PluginExtension.Instance.ExecutePluginCommandAsNext(type, param, CommandContext);
                }
            }

            Handler = (IRequestEventsHandler)pHandler;

            Handler.SetReady();
        }
    }
}
