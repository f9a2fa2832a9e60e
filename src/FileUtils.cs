using System;
using System.IO;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;


namespace BraveLix
{
    class FileUtils
    {
        /// <summary>
        /// Returns null when USERPROFILE is not set.
        /// </summary>
        public static string GetUserDir() { return Environment.GetEnvironmentVariable("USERPROFILE"); }

        /// <summary>
        /// Appends ".options.jff" string to file name.
        /// </summary>
        /// <param name="project_path">Path of the project file that this option is linked to.</param>
        /// <returns>The file name of parameter + ".options.jff" string.</returns>
        public static string MakeOptionsFileName(string project_path)
        {
            // Only the last extension is replaced. For example, "D:\Proj\site.dwg" gives
            // "D:\Proj\site.options.jff", and a bare "site.dwg" gives "\site.options.jff".
            return Path.GetDirectoryName(project_path) + "\\" + Path.GetFileNameWithoutExtension(project_path) + ".options.jff";
        }

        /// <summary>
        /// Appends ".settings.jff" string to file name.
        /// </summary>
        /// <param name="project_path">Path of the project file that this option is linked to.</param>
        /// <returns>The file name of parameter + ".settings.jff" string.</returns>
        public static string MakeSettingsFileName(string project_path)
        {
            // Built the same way as MakeOptionsFileName: "D:\Proj\site.dwg" gives
            // "D:\Proj\site.settings.jff".
            return Path.GetDirectoryName(project_path) + "\\" + Path.GetFileNameWithoutExtension(project_path) + ".settings.jff";
        }
    }
}
