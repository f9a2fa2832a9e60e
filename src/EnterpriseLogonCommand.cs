using System;
using Autodesk.AutoCAD.Runtime;

namespace BraveLix
{
  /// <summary>
  /// Provides an access to the EnterpriseLogonCommand command tool.
  /// </summary>
  public class EnterpriseLogonCommand : PluginCommand<EnterpriseLogonCommand>
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public EnterpriseLogonCommand()
    {
    }

    /// <summary>
    /// Indicates whether plug-in can execute.
    /// </summary>
    /// <param name="parameter">Command parameter.</param>
    /// <returns>True if plug-in can execute.</returns>
    public override bool CanExecute(object parameter)
    {
      // Sign-in is always offered, because the other enterprise commands depend on being online
      // first.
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

    /// <summary>
    /// Returns a value indicating whether command has been checked.
    /// </summary>
    /// <param name="parameter">Command parameter.</param>
    /// <returns>True if command has been checked.</returns>
    /// <remarks>
    /// This method checks whether the current user has been logged on to the Enterprise.
    /// </remarks>
    public override bool IsChecked(object parameter)
    {
      // The menu item shows as checked while a session is live, so the same command serves as a
      // status indicator.
      return PluginExtension.Instance.Online == true;
    }

    private void DoExecute(CommandContext context, object parameter, out PluginCommandResult result)
    {
      result = null;
      // The result stays null because the dialog runs through the service client and returns
      // nothing to the chain.
      new EnterpriseMethodCaller("ShowLogonDialog", PluginExtension.Instance.EnterpriseServiceClient, context);
    }

    #region Autodesk command annotations

    /// <summary>
    /// Implements command stub method.
    /// </summary>
    [CommandMethod("SELVATRO_ENTERPRISE_LOGON")]
    public static void SelvatroEnterpriseLogon()
    {
      CommandMethodImpl(string.Empty);
    }

    #endregion
  }
}
