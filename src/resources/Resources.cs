using System.IO;

namespace CADOnPlugin2011.resources
{
    /// <summary>
    /// Binary resources embedded in the plug-in.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// The licence key file handed to the tools application at start-up.
        /// </summary>
        internal static byte[] key
        {
            get
            {
                using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("CADOnPlugin2011.resources.key"))
                using (MemoryStream bytes = new MemoryStream())
                {
                    stream.CopyTo(bytes);
                    return bytes.ToArray();
                }
            }
        }
    }
}
