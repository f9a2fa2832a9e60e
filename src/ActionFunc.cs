namespace BraveLix
{
    /// <summary>
    /// One step of a command chain. A step that starts asynchronous work returns a result that
    /// reports its progress and state; a step that is done at once leaves result null.
    /// </summary>
    public delegate void ActionFunc(CommandContext context, object parameter, out PluginCommandResult result);
}
