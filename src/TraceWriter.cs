/*
 * Writes log messages to the debug trace and to a text file in the user's temp folder, through one
 * instance made on first use.
 */
using System;
using System.IO;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;


namespace BraveLix
{
    internal sealed class TraceWriter
    {
        private TraceWriter()
        {
            try
            {
                // The log is deleted once per process, when the single instance is built, so each
                // run starts a new file.
                File.Delete(FilePath);
            }
            catch(Exception)
            {

            }
        }
		private string FilePath { get { return Path.Combine(Path.GetTempPath(),"BraveLixLog.txt"); } }

        public void Message(string msg)
        {
            try
            {
                System.Diagnostics.Trace.Write(msg + "\n");

                // The file is opened for appending and closed after each message; any failure
                // drops the message silently.
                using (StreamWriter stream = new StreamWriter(FilePath, true))
                {
                    stream.WriteLine(msg);
                }
            }
            catch (Exception)
            {
            }
        }

		private static readonly TraceWriter _Instance;
		public static TraceWriter Instance { get { return _Instance; } }
		static TraceWriter() { _Instance = new TraceWriter(); }
	}
}
