using System;
using Autodesk.AutoCAD.Runtime;

namespace BraveLix
{
  /// <summary>
  /// Provides an access to the EnterpriseUploadCommand command tool.
  /// </summary>
  public class EnterpriseUploadCommand : PluginCommand<EnterpriseUploadCommand>
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public EnterpriseUploadCommand()
    {
    }

    /// <summary>
    /// Indicates whether plug-in can execute.
    /// </summary>
    /// <param name="parameter">Command parameter.</param>
    /// <returns>True if plug-in can execute.</returns>
    public override bool CanExecute(object parameter)
    {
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

    private void DoExecute(CommandContext context, object parameter, out PluginCommandResult result)
    {
      Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessageUploadingFileToEnterprise")));

      result = null;
      new EnterpriseMethodCaller("ShowUploadDialog", PluginExtension.Instance.EnterpriseServiceClient, context);
    }

    #region Autodesk command annotations

    /// <summary>
    /// Implements command stub method.
    /// </summary>
    [CommandMethod("SELVATRO_ENTERPRISE_UPLOAD")]
    public static void SelvatroEnterpriseUpload()
    {
      CommandMethodImpl(string.Empty);
    }

    #endregion
  }
}
