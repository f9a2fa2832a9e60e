/*
 * Command that asks the host application's tools command collection to run one fixed command id
 * with no parameter, and it ignores what comes back. It is offered only outside standalone mode
 * and is always executable.
 */
using System;
using System.Windows.Controls;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;

namespace BraveLix
{
    public class CollectSupportInfoCommand :
        PluginCommand<CollectSupportInfoCommand>
    {
        public CollectSupportInfoCommand()
            : base()
        {
        }

        #region IPluginCommand Members

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter, CommandContext context, out CommandActionChain result)
        {
            CommandActionChain commandActions = new CommandActionChain(parameter, context);
            commandActions.AddAction(DoExecute);
            result = commandActions;
        }

        public override bool IsApplicable(object parameter)
        {
            return !PluginExtension.Instance.Standalone;
        }
        #endregion

        private void DoExecute(CommandContext context, object parameter, out PluginCommandResult result)
        {
            result = null;
            object obj;
            // When the collection yields null for this id, nothing runs and obj stays null.
            context.ExecuteSelvatroToolsCommand("{BB49AAE1-7318-4341-937B-2261C9138FCC}.0", null, out obj);
        }

        [CommandMethod("SELVATRO_COLLECT_SUPPORT_INFO")]
        public static void SelvatroCollectSupportInfo()
        {
            // Typed command entry that reaches DoExecute through the framework path.
            CommandMethodImpl(String.Empty);
        }
    }
}
