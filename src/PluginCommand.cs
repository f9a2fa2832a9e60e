using System;
using System.Runtime.InteropServices;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

using System.Runtime.ExceptionServices;
using System.Windows.Threading;

using jpcomLib;

namespace BraveLix
{
    /// <summary>
    /// Defines an open interface that has been implemented by Selvatro Tools. All commands must implement
    /// this class as a base class.
    /// </summary>
    [Guid("892C4C8C-26FE-4090-AC89-437B5680F816")]
    public abstract class PluginCommandImpl
    {
        /// <summary>
        /// Executes the registered command (of the devired type). This function will be called from PluginExtension.ExecuteCommand
        /// and should never be used directly. The result (if any) should be returned to the caller as a PluginCommandResult object,
        /// or thrown into an exception.
        /// Called from PluginExtension.ExecutePluginCommand() and PluginExtension.ExecutePluginCommandAsNext() using Dispatcher.
        /// </summary>
        /// <param name="parameter">Parameter string given when the command is executed.</param>
        /// <param name="context">The current command context.</param>
        /// <param name="result">The set of commands that were executed including its possible subcommands.</param>
        public abstract void Execute(object parameter, CommandContext context, out CommandActionChain result);

        /// <summary>
        /// Determines if commands can be triggered or not such as Selvatro Tools Connect or Upload etc.
        /// </summary>
        /// <param name="parameter">Parameter string given when the command is executed.</param>
        /// <returns>True if the command can be executed (used e.g. for toolbars to indicate the commands availability).</returns>
        public abstract bool CanExecute(object parameter);

        /// <summary>
        /// Determines whether the command can be shown or not in the user interface context.
        /// </summary>
        /// <param name="parameter">Parameter string given when the command is executed.</param>
        /// <returns>True if commands can be triggered or not such as Selvatro Tools Connect or Upload (used e.g. for toolbars to indicate the commands availability).</returns>
        public abstract bool IsApplicable(object parameter);

        /// <summary>
        /// Determines whether the command is shown as checked.
        /// </summary>
        /// <param name="parameter">Parameter string given when the command is executed.</param>
        /// <returns>True if the command is checked.</returns>
        public abstract bool IsChecked(object parameter);


        public PluginCommandImpl() { }

        /// <summary>
        /// Raised synchronously on the calling thread so that UI elements can re-query CanExecute.
        /// </summary>
        public void RaiseCanExecuteChanged() { if (CanExecuteChanged != null) CanExecuteChanged(this, new EventArgs()); }
        public event EventHandler CanExecuteChanged;
    }

    /// <summary>
    /// Use this class to derive each available command from.
    /// </summary>
    public abstract class PluginCommand<DerivedCommand> : PluginCommandImpl
    {
        /// <summary>
        /// THIS IS THE ENTRY TO ALL COMMANDS THAT ARE DERIVED FROM PluginCommand<>.
        /// Call PluginExtension.Instance.ExecutePluginCommand() with the current
        /// command type so command execution is run in right thread context
        /// and ensure user interface elements are available for output and user input.
        /// </summary>
        /// <param name="parameter">Command Method Parameter.</param>
        public static void CommandMethodImpl(object parameter)
        {
            // DerivedCommand is expected to be the command's own type, as in class Foo :
            // PluginCommand<Foo>, so every command routes itself through PluginExtension.
            Type type = typeof(DerivedCommand);
            PluginExtension.Instance.ExecutePluginCommand(type, parameter);
        }

        /// <summary>
        /// Defaults: always shown and never checked unless a derived command overrides these.
        /// </summary>
        public override bool IsApplicable(object parameter) { return true; }
        public override bool IsChecked(object parameter) { return false; }
    }

    /// <summary>
    /// Holds the type, parameter and context of one command request.
    /// </summary>
    class CommandAndParameters
    {
        public Type Type { get; set; }
        public object Parameter { get; set; }
        public CommandContext Context { get; set; }
    }
}
