/*
 * COM-visible object that lets an outside process ask for the document name last recorded by the
 * registered CADOnToolsCommand.
 */
using System;
using System.Runtime.InteropServices;

namespace BraveLix
{
    [Guid("B0DDB2C0-7DEC-4a05-AE86-093F59794B9D")]
    [ProgId("BraveLix.CADOnToolsWorkingDocumentHolder")]
    public class CADOnToolsWorkingDocumentHolder :
        ICADOnToolsWorkingDocumentHolder
    {
        #region ICADOnToolsWorkingDocumentHolder Members

        public void GetWorkingDocumentName(out string name)
        {
            // Starts as empty, so a failed lookup or cast reports empty, while a command whose
            // name was never set reports null.
            name = String.Empty;
            try
            {
                var command = (CADOnToolsCommand)PluginExtension.Instance.GetPluginCommand(typeof(CADOnToolsCommand));
                name = command.DocumentName;
            }
            catch (Exception ex)
            {
                Trace.Message(ex);
            }
        }
        #endregion
    }
}
