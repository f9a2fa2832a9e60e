using System;
using Autodesk.AutoCAD.Runtime;

namespace BraveLix
{
  /// <summary>
  /// Provides an access to the EnterpriseProjectManagerCommand command tool.
  /// </summary>
  public class EnterpriseProjectManagerCommand : PluginCommand<EnterpriseProjectManagerCommand>
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public EnterpriseProjectManagerCommand()
    {
    }

    /// <summary>
    /// Indicates whether plug-in can execute.
    /// </summary>
    /// <param name="parameter">Command parameter.</param>
    /// <returns>True if plug-in can execute.</returns>
    public override bool CanExecute(object parameter)
    {
      // The same gating rule as the other online commands; keep it in step with them if
      // subscription rules change.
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
    /// This method checks whether a project has been connected in the Enterprise.
    /// </remarks>
    public override bool IsChecked(object parameter)
    {
      // Checked state reflects a connected project, not the sign-in state that the logon command
      // shows.
      return PluginExtension.Instance.IsProjectConnected == true;
    }

    private void DoExecute(CommandContext context, object parameter, out PluginCommandResult result)
    {
      result = null;
      // The project manager is reached through the service client; this command only forwards the
      // context.
      new EnterpriseMethodCaller("ShowProjectManagerDialog", PluginExtension.Instance.EnterpriseServiceClient, context);
    }

    #region Autodesk command annotations

    /// <summary>
    /// Implements command stub method.
    /// </summary>
    [CommandMethod("SELVATRO_ENTERPRISE_PROJECT_MANAGER")]
    public static void SelvatroEnterpriseProjectManager()
    {
      CommandMethodImpl(string.Empty);
    }

    #endregion
  }
}
