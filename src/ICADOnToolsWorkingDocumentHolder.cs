using System.Runtime.InteropServices;

namespace BraveLix
{
    /// <summary>
    /// Lets the tools application ask over COM which drawing it works for.
    /// </summary>
    [ComVisible(true)]
    [Guid("5C0E3F7A-2B61-4D8E-9A4C-1F7B3E6D2A90")]
    public interface ICADOnToolsWorkingDocumentHolder
    {
        void GetWorkingDocumentName(out string name);
    }
}
