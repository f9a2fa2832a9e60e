using System;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Runtime;

namespace BraveLix
{
  /// <summary>
  /// Provides an access to the ImportFileCommand command tool.
  /// </summary>
  [Guid("61561CFE-24E6-48be-867D-AB3B750338BB")]
  public class ImportFileCommand : PluginCommand<ImportFileCommand>
  {
    /// <summary>
    /// Records a cancelled file import so the drawing-import step can be skipped; it is reset at
    /// the start of each Execute.
    /// </summary>
    private bool WasCancelled;

    /// <summary>
    /// Records a temporary project that could not be created, so the steps meant for it are
    /// skipped; it is reset at the start of each Execute.
    /// </summary>
    private bool ProjectNotCreated;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public ImportFileCommand()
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
      WasCancelled = false;
      ProjectNotCreated = false;

      CommandActionChain commandActions = new CommandActionChain(parameter, context);
      commandActions.AddAction(CreateSelvatroToolsProject);
      commandActions.AddAction(ImportFileToSelvatroToolsProject);
      commandActions.AddAction(ImportSelvatroToolsProjectToDrawing);
      commandActions.AddAction(CloseSelvatroToolsProject);
      result = commandActions;
    }

    private void CreateSelvatroToolsProject(CommandContext context, object parameter, out PluginCommandResult result)
    {
      result = new CreateSelvatroToolsProjectCommandResult(context);
      try
      {
        string temp = System.IO.Path.GetTempFileName();
        System.IO.File.Delete(temp);
        string file_path = System.IO.Path.ChangeExtension(temp, "mjt");
        string file_name_wo_ext = System.IO.Path.GetFileNameWithoutExtension(file_path);
        string dir_path = System.IO.Path.GetDirectoryName(file_path);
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

    private void ImportFileToSelvatroToolsProject(CommandContext context, object parameter, out PluginCommandResult result)
    {
      if (ProjectNotCreated)
      {
        result = null;
        return;
      }

      object param = null;
      // The parameter string selects the import format; for plain import it is empty.
      context.ExecuteSelvatroToolsCommand("{1B082FE0-EE41-4694-83F8-1DBB1DB7BA2A}.0", parameter as string, out param);

      if (param == null)
      {
        result = null;
        // Setting the flag stops the next step from importing an empty project into the drawing.
        WasCancelled = true;
        return;
      }

      result = new SelvatroToolsCommandResult(context, param);
    }

    private void ImportSelvatroToolsProjectToDrawing(CommandContext context, object parameter, out PluginCommandResult result)
    {
      if (ProjectNotCreated)
      {
        result = null;
        return;
      }

      object param = null;
      // When the user cancelled, param stays null and the step below returns a null result.
      if (WasCancelled == false)
      {
        context.ExecuteSelvatroToolsCommand("{DC283591-F00D-432a-98EC-82BBBB1CE2E1}.0", "Silent", out param);
      }

      if (param == null)
      {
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
        // The temporary project is closed whether or not the import succeeded; failures are only
        // traced. The step is skipped when no temporary project was created.
        PluginExtension.Instance.Application.CloseProject(true);
      }
      catch (Exception e)
      {
        Trace.Message(e);
      }
      result = null;
    }

    #region Autodesk command annotations

    /// <summary>
    /// Implements command stub method.
    /// </summary>
    [CommandMethod("SELVATRO_IMPORT")]
    public static void SelvatroImport()
    {
      CommandMethodImpl(string.Empty);
    }

    /// <summary>
    /// Implements command stub method.
    /// </summary>
    [CommandMethod("SELVATRO_IMPORT_FROM_MJF")]
    public static void SelvatroImportFromMJF()
    {
      // Same field layout as export: only the fourth field, the format id, is set.
      CommandMethodImpl(",,,{320F7888-FE3F-4E02-A6EB-919DE2B3880F}");
    }

    /// <summary>
    /// Implements command stub method.
    /// </summary>
    [CommandMethod("SELVATRO_IMPORT_FROM_MXL")]
    public static void SelvatroImportFromMXL()
    {
      CommandMethodImpl(",,,{019C4FD5-E618-4802-A905-40972A7F6966}");
    }

    #endregion
  }
}
