using System;
using Autodesk.AutoCAD.Runtime;

namespace BraveLix
{
  /// <summary>
  /// Provides an access to the EnterpriseOptionsCommand command tool.
  /// </summary>
  public class EnterpriseOptionsCommand : PluginCommand<EnterpriseOptionsCommand>
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public EnterpriseOptionsCommand()
    {
    }

    /// <summary>
    /// Indicates whether plug-in can execute.
    /// </summary>
    /// <param name="parameter">Command parameter.</param>
    /// <returns>True if plug-in can execute.</returns>
    public override bool CanExecute(object parameter)
    {
      // Options are available even when offline, so connection settings can be changed before
      // signing in.
      return true;
    }

    /// <summary>
    /// Executes command.
    /// </summary>
    /// <param name="parameter">Command parameter.</param>
    /// <param name="context">Enable to access the AcaUtility object.</param>
    /// <param name="result">Action chain.</param>
    public override void Execute(object parameter, CommandContext context, out CommandActionChain result)
    {
      CommandActionChain commandActions = new CommandActionChain(parameter, context);
      commandActions.AddAction(DoExecute);
      result = commandActions;
    }

    private void DoExecute(CommandContext context, object parameter, out PluginCommandResult result)
    {
      result = null;
      // The dialog is opened through the service client by method name, so the string must match a
      // method it exposes.
      new EnterpriseMethodCaller("ShowOptionsDialog", PluginExtension.Instance.EnterpriseServiceClient, context);
    }

    #region Autodesk command annotations

    /// <summary>
    /// Implements command stub method.
    /// </summary>
    [CommandMethod("SELVATRO_ENTERPRISE_OPTIONS")]
    public static void SelvatroEnterpriseOptions()
    {
      CommandMethodImpl(string.Empty);
    }

    #endregion
  }
}
