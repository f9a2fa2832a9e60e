using System;
using Autodesk.AutoCAD.Runtime;

namespace BraveLix
{
  /// <summary>
  /// Provides an access to the EnterpriseChatCommand command tool.
  /// </summary>
  public class EnterpriseChatCommand : PluginCommand<EnterpriseChatCommand>
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public EnterpriseChatCommand()
    {
    }

    /// <summary>
    /// Indicates whether plug-in can execute.
    /// </summary>
    /// <param name="parameter">Command parameter.</param>
    /// <returns>True if plug-in can execute.</returns>
    public override bool CanExecute(object parameter)
    {
      // In standalone mode chat needs both a live sign-in and a subscription; otherwise being
      // online is enough.
      if (PluginExtension.Instance.Standalone == true)
        return (PluginExtension.Instance.Online == true && PluginExtension.Instance.HasSubscription == true);
      else
        return (PluginExtension.Instance.Online == true);
    }

    /// <summary>
    /// Executes command.
    /// </summary>
    /// <param name="parameter">Command parameter.</param>
    /// <param name="context">Enable to access the AcaUtility object.</param>
    /// <param name="result">Action chain.</param>
    public override void Execute(object parameter, CommandContext context, out CommandActionChain result)
    {
      // The chain holds a single action, so the parameter passed to CommandMethodImpl reaches
      // DoExecute unchanged.
      CommandActionChain commandActions = new CommandActionChain(parameter, context);
      commandActions.AddAction(DoExecute);
      result = commandActions;
    }

    private void DoExecute(CommandContext context, object parameter, out PluginCommandResult result)
    {
      result = null;
      // The caller is created only for its side effect of invoking the named method on the service
      // client; no reference is kept.
      new EnterpriseMethodCaller("ShowCreateChatDialog", PluginExtension.Instance.EnterpriseServiceClient, context);
    }

    #region Autodesk command annotations

    /// <summary>
    /// Implements command stub method.
    /// </summary>
    [CommandMethod("SELVATRO_ENTERPRISE_CHAT")]
    public static void SelvatroEnterpriseChat()
    {
      CommandMethodImpl(string.Empty);
    }

    #endregion
  }
}
