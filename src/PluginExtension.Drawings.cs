using System.Windows.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using AcInterop = Autodesk.AutoCAD.Interop;

namespace BraveLix
{
    public partial class PluginExtension
    {
        /// <summary>
        /// Each drawing has one context, found by the drawing's path. A new one runs on the current
        /// dispatcher and follows the drawing's saves under a new name.
        /// </summary>
        CommandContext GetContextForDrawing(Document doc)
        {
            CommandContext context = Contexts.Find(doc.Name);
            if (context == null)
            {
                context = new CommandContext(Dispatcher.CurrentDispatcher) { DocumentPath = doc.Name };
                context.CommandFinished += Context_CommandFinished;
                ((AcInterop.AcadDocument)doc.AcadDocument).EndSave += context.OnDocumentEndSave;
                Contexts.Add(context);
            }

            return context;
        }
    }
}
