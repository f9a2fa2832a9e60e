/*
 * Thread-safe first-in, first-out queue of actions that share one parameter and one
 * CommandContext. CommandContext drains it by calling ExecuteNext until Empty is true.
 */
using System;
using System.Collections.Generic;

namespace BraveLix
{
    public class CommandActionChain
    {
        List<CommandAction> Actions = new List<CommandAction>();
        object Sync = new object();
        private object Parameter;
        private CommandAction CurrentAction;
        private CommandContext Context;

        public CommandActionChain(object parameter, CommandContext context)
        {
            Parameter = parameter;
            Context = context;
        }

        public bool Empty
        {
            get
            {
                return (Actions.Count == 0);
            }
        }

        public void ExecuteNext(out PluginCommandResult result)
        {
            result = null;
            try
            {
                // The lock is held while the action runs, so an AddAction call from another thread
                // waits until that action returns.
                lock (Sync)
                {
                    if (Actions.Count > 0)
                    {
                        // The action is dequeued before it runs, so one that throws is not retried
                        // and the next call moves on. Empty also becomes true while the last
                        // action is still executing.
                        CurrentAction = Actions[0];
                        Actions.RemoveAt(0);
                        CurrentAction.Execute(Context, Parameter, out result);
                    }
                    else
                        CurrentAction = null;
                }
            }
            catch (Exception ex)
            {
                Trace.Message(ex);
                CurrentAction = null;
            }
        }

        public void AddAction(ActionFunc af)
        {
            lock (Sync)
            {
                Actions.Add(new CommandAction(af));
            }
        }
    }
}
