using System;

using jpcomLib;

namespace BraveLix
{
    /// <summary>
    /// Param carries a percent for progress events and the ESessionState value cast to int for
    /// state events.
    /// </summary>
    public class CommandResultEventArgs : EventArgs
    {
        public int Param { get; set; }
        public string Text { get; set; }
        public object Object { get; set; }
    }

    /// <summary>
    /// It is the return object of each command that may run as asyncronous process. It may contain subscribed event states
    /// during execution. It has Dispose() method for unsubscribing from events.
    /// </summary>
    public abstract class PluginCommandResult : IDisposable
    {
        /// <summary>
        /// Supplies the Dispatcher that the derived results use to move session callbacks onto the
        /// main thread.
        /// </summary>
        protected CommandContext Context;
        public PluginCommandResult(CommandContext context)
        {
            Context = context;
        }

        public abstract void Dispose();        

        // These events are for observing states of long-living
        // plug-in tasks (such as long import or sync processes)
        public event EventHandler<CommandResultEventArgs> CommandProgress;
        public event EventHandler<CommandResultEventArgs> CommandState;

        public void RaiseCommandProgress(object obj, int percent, string msg)
        {
            CommandResultEventArgs e = new CommandResultEventArgs()
            { 
                Object = obj,
                Param = percent, 
                Text = msg
            };

            OnCommandProgress(e);
        }
        public void RaiseCommandState(object obj, ESessionState state)
        {
            CommandResultEventArgs e = new CommandResultEventArgs()
            { 
                Object = obj,
                Param = (int)state, 
                Text = string.Empty
            };

            OnCommandState(e);
        }
        /// <summary>
        /// With no subscribers nothing is raised. Derived classes can override this to intercept an
        /// event before subscribers see it.
        /// </summary>
        protected virtual void OnCommandProgress(CommandResultEventArgs e)
        {
            if (CommandProgress != null)
                CommandProgress(this, e);
        }
        protected virtual void OnCommandState(CommandResultEventArgs e)
        {
            if (CommandState != null)
                CommandState(this, e);
        }

        public virtual ESessionState CurrentState { get { return ESessionState.NotStarted; } }        

        // These delegates are used communicating from
        // asynchronous callbacks to main thread
        protected delegate
            void OnSessionProgressDelegate(ISession sess, int arg, string msg);
        /// <summary>
        /// RaiseCommandProgress and RaiseCommandState take object, so they bind to these
        /// ISession-typed delegates through parameter contravariance.
        /// </summary>
        protected delegate
            void OnSessionStateDelegate(ISession sess, ESessionState state);
    }

    /// <summary>
    /// It is the return object of each command that may run as asyncronous process. It may contain subscribed event states
    /// during execution. It has Dispose() method for unsubscribing from events.
    /// </summary>
    public partial class SelvatroToolsCommandResult : PluginCommandResult
    {
        private ISession Session;

        public SelvatroToolsCommandResult(CommandContext context, object external_result)
            : base(context)
        {
            // A result that is not an ISession leaves Session null, and CurrentState then reports
            // NotStarted.
            Session = external_result as ISession;
            SubscribeForEvents();
        }

        /// <summary>
        /// Unsubscribes before dropping Session. After Dispose, CurrentState falls back to
        /// NotStarted.
        /// </summary>
        public override void Dispose()
        {
            UnSubscribeForEvents();
            Session = null;
        }

        private void SelvatroSession_OnSessionProgress(ISession pSess, short percent, string msg)
        {
            // The short percent is widened to int. Invoke blocks the session callback until the
            // handlers on the dispatcher thread have finished.
            Context.Dispatcher.Invoke(new OnSessionProgressDelegate(RaiseCommandProgress), pSess, percent, msg);
        }
        private void SelvatroSession_OnSessionState(ISession pSess, ESessionState State)
        {
            Context.Dispatcher.Invoke(new OnSessionStateDelegate(RaiseCommandState), pSess, State);
        }
        public override ESessionState CurrentState
        {
            get
            {
                if (Session == null)
                    return base.CurrentState;

                return Session.State;
            }
        }
    }

    /// <summary>
    /// It is the return object of each command that may run as asyncronous process. It may contain subscribed event states
    /// during execution. It has Dispose() method for unsubscribing from events.
    /// </summary>
    public partial class CreateSelvatroToolsProjectCommandResult : PluginCommandResult
    {
        public CreateSelvatroToolsProjectCommandResult(CommandContext context)
            : base(context)
        {
            SubscribeForEvents();
        }

        public override void Dispose()
        {
            UnSubscribeForEvents();
        }
        private void Application_OnProjectLoaded(object obj, bool recovered)
        {
            // Any project load reports Finished with a null session object. The recovered flag is
            // not used.
            Context.Dispatcher.Invoke(new OnSessionStateDelegate(RaiseCommandState), null, ESessionState.Finished);
        }
    }
}
