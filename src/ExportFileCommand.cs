using System;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Runtime;

namespace BraveLix
{
  /// <summary>
  /// Provides an access to the ExportFileCommand command tool.
  /// </summary>
  [Guid("4F83E269-501F-4871-A541-877270DCEDBE")]
  public class ExportFileCommand : PluginCommand<ExportFileCommand>
  {
    /// <summary>
    /// Records a temporary project that could not be created, so the steps meant for it are
    /// skipped; it is reset at the start of each Execute.
    /// </summary>
    private bool ProjectNotCreated;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public ExportFileCommand()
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
      ProjectNotCreated = false;

      // The drawing goes into a throwaway tools project, is exported from there, and the project
      // is then closed.
      CommandActionChain commandActions = new CommandActionChain(parameter, context);
      commandActions.AddAction(CreateSelvatroToolsProject);
      commandActions.AddAction(ExportDrawingToSelvatroToolsProject);
      commandActions.AddAction(ExportSelvatroToolsProjectToFile);
      commandActions.AddAction(CloseSelvatroToolsProject);
      result = commandActions;
    }

    private void CreateSelvatroToolsProject(CommandContext context, object parameter, out PluginCommandResult result)
    {
      result = new CreateSelvatroToolsProjectCommandResult(context);
      try
      {
        // The temp file is deleted so only its unique name is kept, and it becomes the project
        // name with an mjt extension.
        string temp = System.IO.Path.GetTempFileName();
        System.IO.File.Delete(temp);
        string file_path = System.IO.Path.ChangeExtension(temp, "mjt");
        string file_name_wo_ext = System.IO.Path.GetFileNameWithoutExtension(file_path);
        string dir_path = System.IO.Path.GetDirectoryName(file_path);
        // Leftover project, options and settings files at these paths are moved aside before the
        // project is created.
        Trash.MoveFileToTrash(file_path);
        Trash.MoveFileToTrash(FileUtils.MakeOptionsFileName(file_path));
        Trash.MoveFileToTrash(FileUtils.MakeSettingsFileName(file_path));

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

      Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessagePreparingDataForExport")));
      object param = null;
      // "Silent" runs the drawing-to-project export without prompts.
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

      Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessageDataPrepared")));
      Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessageExportingDataToFile")));

      object param = null;

      // The stub's string goes straight to the export command; an empty string leaves every field
      // for the tools dialog to fill.
      string export_params = parameter as string;
      context.ExecuteSelvatroToolsCommand("{64F898BB-C459-4c6d-BCE3-0A650EA52099}.0", export_params, out param);

      // A null result means the export was cancelled, so no tools result is passed on.
      if (param == null)
      {
        Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessageExecutionCancelled")));
        result = null;
        return;
      }

      result = new SelvatroToolsCommandResult(context, param);
    }

    private void CloseSelvatroToolsProject(CommandContext context, object parameter, out PluginCommandResult result)
    {
      if (ProjectNotCreated)
      {
        result = null;
        return;
      }

      try
      {
        // The project is closed even after a cancel, so no temporary project stays open. The step
        // is skipped when no temporary project was created.
        PluginExtension.Instance.Application.CloseProject(true);
      }
      catch (Exception e)
      {
        Trace.Message(e);
      }

      Trace.Message(string.Format(PluginExtension.Instance.ResourceManager.GetString("TraceMessageExportFinished")));
      result = null;
    }

    #region Autodesk command annotations

    /// <summary>
    /// Implements command stub method.
    /// </summary>
    [CommandMethod("SELVATRO_EXPORT")]
    public static void SelvatroExport()
    {
      CommandMethodImpl(string.Empty);
    }

    /// <summary>
    /// Implements command stub method.
    /// </summary>
    [CommandMethod("SELVATRO_EXPORT_TO_MJF")]
    public static void SelvatroExportToMJF()
    {
      // The three leading commas leave the first fields empty and set only the format id in the
      // fourth field.
      CommandMethodImpl(",,,{063BDB45-D741-4CDD-B57E-BDA35FEAC7C3}");
    }

    /// <summary>
    /// Implements command stub method.
    /// </summary>
    [CommandMethod("SELVATRO_EXPORT_TO_LN3")]
    public static void SelvatroExportToLN3()
    {
      CommandMethodImpl(",,,{690567E3-0DF2-4D88-8354-F9BBE4010A68}");
    }

    /// <summary>
    /// Implements command stub method.
    /// </summary>
    [CommandMethod("SELVATRO_EXPORT_TO_PT3")]
    public static void SelvatroExportToPT3()
    {
      CommandMethodImpl(",,,{1A58A4B4-3146-4509-932D-06F48D5BE2A6}");
    }

    /// <summary>
    /// Implements command stub method.
    /// </summary>
    [CommandMethod("SELVATRO_EXPORT_TO_RD3")]
    public static void SelvatroExportToRD3()
    {
      CommandMethodImpl(",,,{BB1814CD-3729-40DC-85FA-428EBF93E4E1}");
    }

    /// <summary>
    /// Implements command stub method.
    /// </summary>
    [CommandMethod("SELVATRO_EXPORT_TO_TN3")]
    public static void SelvatroExportToTN3()
    {
      CommandMethodImpl(",,,{DEC51073-CCF4-4A93-A2F8-E43B448D5E49}");
    }

    /// <summary>
    /// Implements command stub method.
    /// </summary>
    [CommandMethod("SELVATRO_EXPORT_TO_GC3")]
    public static void SelvatroExportToGC3()
    {
      CommandMethodImpl(",,,{C91FE634-5567-484D-B066-6C71AC27487D}");
    }

    /// <summary>
    /// Implements command stub method.
    /// </summary>
    [CommandMethod("SELVATRO_EXPORT_TO_TP3")]
    public static void SelvatroExportToTP3()
    {
      CommandMethodImpl(",,,{3B86237C-C4FC-48FF-A728-816B9BA6A26A}");
    }

    /// <summary>
    /// Implements command stub method.
    /// </summary>
    [CommandMethod("SELVATRO_EXPORT_TO_MJT")]
    public static void SelvatroExportToMJT()
    {
      CommandMethodImpl(",,,{294F7464-D722-4F11-8DC0-9D3715532F6C}");
    }

    /// <summary>
    /// Implements command stub method.
    /// </summary>
    [CommandMethod("SELVATRO_EXPORT_TO_MXLZIP")]
    public static void SelvatroExportToMXLZIP()
    {
      CommandMethodImpl(",,,{641FC658-9123-4E5F-8087-B3D7501A604B}");
    }

    /// <summary>
    /// Implements command stub method.
    /// </summary>
    [CommandMethod("SELVATRO_EXPORT_TO_MXL")]
    public static void SelvatroExportToMXL()
    {
      CommandMethodImpl(",,,{53AD1F11-BC92-44ED-AED4-B1298685B9A7}");
    }

    #endregion
  }
}
