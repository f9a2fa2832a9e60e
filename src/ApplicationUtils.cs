using System.IO;

namespace BraveLix
{
    static class ApplicationUtils
    {
        /// <summary>
        /// The tools configuration that temporary projects are made with: the name, without
        /// extension, of the configuration file in the plug-in's configuration folder.
        /// </summary>
        public static string GetConfigurationName()
        {
            return Path.GetFileNameWithoutExtension(Directory.GetFiles(PluginExtension.Instance.ConfigurationDirectory, "*.ttcfg")[0]);
        }
    }
}
