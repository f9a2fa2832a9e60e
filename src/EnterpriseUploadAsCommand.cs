/*
 * Exports the active drawing through a temporary project into a file, then opens the enterprise
 * upload dialog for that file. Execute shows a message and returns no chain when there is no
 * subscription; otherwise it queues five steps run in order by CommandActionChain: create the
 * project, load the drawing into it, write it to a file, upload, close. ProjectNotCreated, set by
 * the first step, makes every later step return at once, and TmpFilePath carries the file path
 * from the export step to the upload step. A hidden auxiliary form, driven by its Shown and
 * Activated handlers, runs one command and then closes itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Autodesk.AutoCAD.Runtime;

namespace BraveLix
{
  /// <summary>
  /// Provides an access to the EnterpriseUploadAsCommand command tool.
  /// </summary>
  public class EnterpriseUploadAsCommand : PluginCommand<EnterpriseUploadAsCommand>
  {
    /// <summary>
    /// Created hidden in the constructor; its handlers use Context and Parameter saved by the chain
    /// steps.
    /// </summary>
    private EnterpriseAuxiliaryForm Form;
    /// <summary>
    /// Set after the Shown handler has run its command, so the next activation closes the form
    /// once.
    /// </summary>
    private bool MethodCalled;
    private CommandContext Context;
    private object Parameter;
    private PluginCommandResult Result;
    /// <summary>
    /// Set by ExportSelvatroToolsProjectToFile and read by UploadFileToEnterprise, so the export
    /// step must come first.
    /// </summary>
    private string TmpFilePath;

    /// <summary>
    /// Records a temporary project that could not be created, so the steps meant for it are
    /// skipped; it is reset at the start of each Execute.
    /// </summary>
    private bool ProjectNotCreated;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public EnterpriseUploadAsCommand()
    {
      Form = new EnterpriseAuxiliaryForm();
      Form.Visible = false;
      Form.Shown += OnAuxiliaryFormShown;
      Form.Activated += OnAuxiliaryFormActivated;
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
      // CanExecute does not require a subscription outside standalone mode, so this check covers
      // that case.
      if (PluginExtension.Instance.HasSubscription == false)
      {
        MessageBox.Show(PluginExtension.Instance.ResourceManager.GetString("MessageSubscriptionRequired"), PluginExtension.Instance.ResourceManager.GetString("MessageInformation"), MessageBoxButton.OK, MessageBoxImage.Information);
        result = null;
        return;
      }

      // Cleared so a failure in an earlier run does not skip the steps of this one.
      ProjectNotCreated = false;

      // The order of steps matters: each works on the project or file left by the one before.
      CommandActionChain commandActions = new CommandActionChain(parameter, context);
      commandActions.AddAction(CreateSelvatroToolsProject);
      commandActions.AddAction(ExportDrawingToSelvatroToolsProject);
      commandActions.AddAction(ExportSelvatroToolsProjectToFile);
      commandActions.AddAction(UploadFileToEnterprise);
      commandActions.AddAction(CloseSelvatroToolsProject);
      result = commandActions;
    }

    /// <summary>
    /// True if the plug-in command is applicable.
    /// </summary>
    /// <param name="parameter">Command parameter.</param>
    /// <returns>True if plug-in command is applicable.</returns>
    public override bool IsApplicable(object parameter)
    {
      return true;
    }

    private void CreateSelvatroToolsProject(CommandContext context, object parameter, out PluginCommandResult result)
    {
      result = new CreateSelvatroToolsProjectCommandResult(context);
      Context = context;
      Parameter = parameter;

      try
      {
        // The temp file only reserves a unique name; it is deleted and its extension changed, e.g.
        // "tmp1A2B.tmp" becomes "tmp1A2B.mjt" in the same folder.
        string temp = System.IO.Path.GetTempFileName();
        System.IO.File.Delete(temp);
        string file_path = System.IO.Path.ChangeExtension(temp, "mjt");
        string file_name_wo_ext = System.IO.Path.GetFileNameWithoutExtension(file_path);
        string dir_path = System.IO.Path.GetDirectoryName(file_path);
        Trash.MoveFileToTrash(file_path);
        Trash.MoveFileToTrash(FileUtils.MakeOptionsFileName(file_path));
        Trash.MoveFileToTrash(FileUtils.MakeSettingsFileName(file_path));
        // The project is named "tmp1A2B" in the temp folder, using the configuration file named
        // after the configuration in ConfigurationDirectory with ".ttcfg" added.
        PluginExtension.Instance.Application.CreateProject(
          System.IO.Path.GetFileNameWithoutExtension(file_name_wo_ext),
          dir_path,
          ApplicationUtils.GetConfigurationName(),
          System.IO.Path.Combine(PluginExtension.Instance.ConfigurationDirectory, ApplicationUtils.GetConfigurationName()) + ".ttcfg");
      }
      catch (Exception e)
      {
        // No project is coming: nothing waits for it, and the steps meant for it are skipped.
        Trace.Message(e);
        result.Dispose();
        result = null;
        ProjectNotCreated = true;
      }
    }

    private void ExportDrawingToSelvatroToolsProject(CommandContext context, object parameter, out PluginCommandResult result)
    {
      if (ProjectNotCreated)
      {
        result = null;
        return;
      }

      Context = context;
      Parameter = parameter;

      Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessagePreparingDataForExport")));
      object param = null;
      // The result wraps param even when it is null, unlike the export step that follows.
      context.ExecuteSelvatroToolsCommand("{41DE9D62-D3E5-4df8-AEF6-139C4400E6C3}.0", "Silent", out param);
      result = new SelvatroToolsCommandResult(context, param);
    }

    private void ExportSelvatroToolsProjectToFile(CommandContext context, object parameter, out PluginCommandResult result)
    {
      if (ProjectNotCreated)
      {
        result = null;
        return;
      }

      Context = context;
      Parameter = parameter;

      Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessageDataPrepared")));
      Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessageExportingDataToFile")));

      object param = null;

      // Same trick as above, but the reserved name becomes a fresh directory, which keeps its
      // ".tmp" suffix.
      string tmp_dir = System.IO.Path.GetTempFileName();
      System.IO.File.Delete(tmp_dir);
      System.IO.Directory.CreateDirectory(tmp_dir);
      Trash.MoveFileToTrash(tmp_dir);

      string drawing_name = System.IO.Path.GetFileNameWithoutExtension(context.DocumentPath);

      // parameter must be a list of at least two strings: a file extension, then a format id.
      var lstParameter = parameter as List<string>;

      // For drawing "Site.dwg" and ".mjfzip" this gives "<temp>\tmp9F.tmp\Site.mjfzip".
      TmpFilePath = tmp_dir + "\\" + drawing_name + lstParameter[0];

      // Gives ",1,<TmpFilePath>,<format id>" as the export command's argument string.
      string export_params = string.Format(",1,{0},{1}", TmpFilePath, lstParameter[1]);

      context.ExecuteSelvatroToolsCommand("{64F898BB-C459-4c6d-BCE3-0A650EA52099}.0", export_params, out param);

      // A null param means the export was cancelled; it is traced and no result is returned.
      if (param == null)
      {
        Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessageExecutionCancelled")));
        result = null;
        return;
      }

      result = new SelvatroToolsCommandResult(context, param);
    }

    private void UploadFileToEnterprise(CommandContext context, object parameter, out PluginCommandResult result)
    {
      if (ProjectNotCreated)
      {
        result = null;
        return;
      }

      Context = context;
      Parameter = parameter;

      Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessageUploadingFileToEnterprise")));

      result = null;
      // Passes TmpFilePath so the dialog offers the file just written; this step returns no
      // result.
      new EnterpriseMethodCaller("ShowUploadCurrentProjectDialog", PluginExtension.Instance.EnterpriseServiceClient, TmpFilePath, context);
    }

    private void CloseSelvatroToolsProject(CommandContext context, object parameter, out PluginCommandResult result)
    {
      if (ProjectNotCreated)
      {
        result = null;
        return;
      }

      // Closing happens even when the export was cancelled; only a failed project creation skips
      // it.
      Context = context;
      Parameter = parameter;

      try
      {
        // Closing is attempted even if the export or upload failed, and any error is only traced
        // so the finish message is still logged.
        PluginExtension.Instance.Application.CloseProject(true);
      }
      catch (Exception e)
      {
        Trace.Message(e);
      }

      Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessageUploadFinished")));
      result = null;
    }

    private void OnAuxiliaryFormShown(object sender, EventArgs e)
    {
      // Shrinks the form to one pixel and moves it off-screen so it stays out of view while its
      // handle is used.
      Form.Width = 1;
      Form.Height = 1;
      Form.Left = -100;
      Form.Top = -100;
      // Its window handle is published on PluginExtension.Instance for other code to use as a
      // parent.
      PluginExtension.Instance.HWND = Form.Handle.ToInt64();

      object param = null;
      string parameter = Parameter as string;
      // Runs the command named by Parameter; a null param leaves Result null, otherwise it is
      // wrapped.
      Context.ExecuteSelvatroToolsCommand(parameter, "", out param);
      if (param == null)
        Result = null;
      else
        Result = new SelvatroToolsCommandResult(Context, param);
      MethodCalled = true;
    }

    private void OnAuxiliaryFormActivated(object sender, EventArgs e)
    {
      // Only the first activation after the command ran closes the form; unsubscribing and
      // resetting the flag keep it from firing again.
      if (MethodCalled == true)
      {
        Form.Activated -= OnAuxiliaryFormActivated;
        MethodCalled = false;
        Form.Close();
      }
    }

    #region Autodesk command annotations

    /// <summary>
    /// Implements command stub method.
    /// </summary>
    [CommandMethod("SELVATRO_EXPORT_TO_ENTERPRISE_MJF")]
    public static void SelvatroExportToEnterpriseMJF()
    {
      // Each entry point supplies an extension and a format id, in the list order that
      // ExportSelvatroToolsProjectToFile expects.
      CommandMethodImpl(new List<string> { ".mjfzip", "{C7631B61-D10F-4C19-BFA3-C7CCA0FFB497}" });
    }

    /// <summary>
    /// Implements command stub method.
    /// </summary>
    [CommandMethod("SELVATRO_EXPORT_TO_ENTERPRISE_TP3")]
    public static void SelvatroExportToEnterpriseTP3()
    {
      // Same list layout as above: extension first, then format id.
      CommandMethodImpl(new List<string> { ".tp3", "{3B86237C-C4FC-48FF-A728-816B9BA6A26A}" });
    }

    #endregion
  }
}
