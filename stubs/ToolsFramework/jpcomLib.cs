// Stand-in for the tools framework's command library (jpcomLib): commands looked up by id, and the
// sessions they start. The real commands ask the user what to do when their parameter does not
// say it; here there is no dialog, so such a call is cancelled.
using System;
using System.IO;
using FrameworkLib;

namespace jpcomLib
{
    public enum ESessionState
    {
        NotStarted,
        Running,
        Finished,
    }

    public delegate void _ISessionEvents_OnSessionStateEventHandler(ISession pSess, ESessionState State);
    public delegate void _ISessionEvents_OnSessionProgressEventHandler(ISession pSess, short percent, string msg);

    public interface ISession
    {
        ESessionState State { get; }
        event _ISessionEvents_OnSessionStateEventHandler OnSessionState;
        event _ISessionEvents_OnSessionProgressEventHandler OnSessionProgress;
    }

    public interface ICommandsCollection2
    {
        object this[string commandId] { get; }
    }

    public interface IToolsCommand
    {
        /// <summary>
        /// Starts the command: its session, or null when the command was cancelled.
        /// </summary>
        object Execute(string parameter);

        /// <summary>
        /// Whether the command can run with this parameter.
        /// </summary>
        bool this[string parameter] { get; }
    }

    internal class ToolsCommandCollection : ICommandsCollection2
    {
        private readonly ToolsApp App;

        public ToolsCommandCollection(ToolsApp app)
        {
            App = app;
        }

        public object this[string commandId] { get { return new ToolsCommand(App, commandId); } }
    }

    /// <summary>
    /// A parameter is "Silent", or comma-separated fields whose third names a file. The file
    /// commands read that file into the open project, or write the project to it.
    /// </summary>
    internal class ToolsCommand : IToolsCommand
    {
        private const string ImportFileCommandId = "{1B082FE0-EE41-4694-83F8-1DBB1DB7BA2A}.0";
        private const string ExportFileCommandId = "{64F898BB-C459-4c6d-BCE3-0A650EA52099}.0";

        private readonly ToolsApp App;
        private readonly string Id;

        public ToolsCommand(ToolsApp app, string id)
        {
            App = app;
            Id = id;
        }

        public bool this[string parameter] { get { return App.Initialized; } }

        public object Execute(string parameter)
        {
            string[] fields = (parameter ?? string.Empty).Split(',');
            string file = fields.Length > 2 ? fields[2] : string.Empty;
            if (parameter != "Silent" && file == string.Empty)
                return null;

            if (Id == ImportFileCommandId)
                File.AppendAllText(App.ProjectPath, File.ReadAllText(file));
            else if (Id == ExportFileCommandId)
                File.Copy(App.ProjectPath, file, true);

            var session = new Session();
            session.Report();
            return session;
        }
    }

    internal class Session : ISession
    {
        public ESessionState State { get; private set; } = ESessionState.NotStarted;

        public event _ISessionEvents_OnSessionStateEventHandler OnSessionState;
        public event _ISessionEvents_OnSessionProgressEventHandler OnSessionProgress;

        /// <summary>
        /// After the starting call returns: Running, full progress, then Finished.
        /// </summary>
        public void Report()
        {
            Later.Run(() =>
            {
                SetState(ESessionState.Running);
                OnSessionProgress?.Invoke(this, 100, string.Empty);
                SetState(ESessionState.Finished);
            });
        }

        private void SetState(ESessionState state)
        {
            State = state;
            OnSessionState?.Invoke(this, state);
        }
    }
}
