/*
 * Keeps a list of paths to delete later: MoveFileToTrash adds a path to an in-memory set and
 * rewrites the whole list to a text file in the user profile folder, and EmptyTrash deletes the
 * files and folders named there, then the list file. Both run under a lock on the one TrashList
 * held by Trash.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;


namespace BraveLix
{
    class Trash
    {
        static TrashList List = new TrashList();

        public static void MoveFileToTrash(string file_path) { List.MoveFileToTrash(file_path); }
        public static void EmptyTrash() { List.EmptyTrash(); }
    }

    class TrashList
    {
        /// <summary>
        /// Keys and values are the same path; the dictionary keeps each path once.
        /// </summary>
        private Dictionary<string, string> Files = new Dictionary<string, string>();
        
        public TrashList()
        {
        }

        private string GetTrashFilePath() { return Path.Combine(FileUtils.GetUserDir(), "CADOnTrash.txt"); }

        private void CheckTrash()
        {
            try
            {
                // A missing list file makes OpenText throw, which is traced, and nothing is
                // deleted.
                using (System.IO.StreamReader sr = File.OpenText(GetTrashFilePath()))
                for ( ; ; )
                {
                    String line = sr.ReadLine();
                    if (line == null)
                        break;

                    if (File.Exists(line))
                    {
                        File.Delete(line);
                    }
                    else if (Directory.Exists(line))
                    {
                        // Temporary folders are listed too, and go with what they hold.
                        Directory.Delete(line, true);
                    }
                }

                // The reader is closed when the using statement ends, before this delete; an error
                // on any entry skips it and leaves the file in place.
                File.Delete(GetTrashFilePath());
            }
            catch (Exception ex)
            {
                Trace.Message(ex.Message);
            }            
        }

        private void WriteTrashContentsToFile()
        {
            try
            {
                FileInfo fi = new FileInfo(GetTrashFilePath());
                // CreateText overwrites the file, so each call rewrites it from Files.
                StreamWriter sw = fi.CreateText();

                foreach (KeyValuePair<string, string> file_path in Files)
                {
                    sw.WriteLine(file_path.Key);
                }

                sw.Close();
            }
            catch (Exception)
            {
            }
        }

        public void MoveFileToTrash(string file_path)
        {
            lock (this)
            {
                Files[file_path] = file_path;
                WriteTrashContentsToFile();
            }
        }

        public void EmptyTrash()
        {
            lock (this)
            {
                // Files is not cleared here, so the next MoveFileToTrash writes the earlier paths
                // back into the list.
                CheckTrash();
            }
        }
    }
}
