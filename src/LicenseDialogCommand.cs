using System;
using Autodesk.AutoCAD.Runtime;

namespace BraveLix
{
  /// <summary>
  /// Provides an access to the LicenseDialogCommand command tool.
  /// </summary>
  public class LicenseDialogCommand : PluginCommand<LicenseDialogCommand>
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public LicenseDialogCommand()
    {
    }

    /// <summary>
    /// Indicates whether plug-in can execute.
    /// </summary>
    /// <param name="parameter">Command parameter.</param>
    /// <returns>True if plug-in can execute.</returns>
    public override bool CanExecute(object parameter)
    {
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
    /// Returns a value indicating whether the command can be used based on the specified parameter.
    /// </summary>
    /// <param name="parameter">Command parameter.</param>
    /// <returns>True can means command can be used, false cannot.</returns>
    /// <remarks>
    /// True means command can be used, false cannot.
    /// </remarks>
    public override bool IsApplicable(object parameter)
    {
      // The command is offered only when not in standalone mode.
      return PluginExtension.Instance.Standalone == false;
    }

    private void DoExecute(CommandContext context, object parameter, out PluginCommandResult result)
    {
      result = null;
      object param = null;
      // The license dialog takes no arguments, and its returned value is not used.
      context.ExecuteSelvatroToolsCommand("{23073BA0-95F9-4967-BEF8-E06C51AC0DA9}.0", null, out param);
    }

    #region Autodesk command annotations

    /// <summary>
    /// Implements command stub method.
    /// </summary>
    [CommandMethod("SELVATRO_LICENSE")]
    public static void SelvatroLicense()
    {
      CommandMethodImpl(string.Empty);
    }

    #endregion
  }
}
