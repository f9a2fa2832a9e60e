/*
 * Runs a command's action chain on the WPF dispatcher and keeps it moving across asynchronous
 * steps. ExecuteCommand has the command build a CommandActionChain, and ProcessCommandResult runs
 * its actions in order until one returns a PluginCommandResult. That result's state and progress
 * events then drive the progress bar. Its Finished state disposes it and resumes the remaining
 * actions in a new dispatcher callback. CommandFinished is raised once the chain is empty.
 * CurrentActionChain and CurrentCommandResult are shared by these callbacks, and a new
 * ExecuteCommand replaces the chain being tracked.
 */
using System;
using System.Windows.Threading;
using AcInterop = Autodesk.AutoCAD.Interop;
using System.Windows;
using FrameworkLib;
using jpcomLib;

namespace BraveLix
{
    public class CommandContext : IDisposable
    {
        private AcInterop.AcadDocument _Document;
        PluginCommandResult CurrentCommandResult;
        CommandActionChain CurrentActionChain;

        public string DocumentPath { get; set; }
        public Dispatcher Dispatcher { get; private set; }
        public ProgressBar ProgressBar { get; private set; } = new ProgressBar();
        /// <summary>
        /// True only while actions remain queued; because ExecuteNext dequeues before running, the
        /// final action already reads as false while it is in progress.
        /// </summary>
        public bool HasCommandInAction
        {
            get
            {
                return (CurrentActionChain != null) && !CurrentActionChain.Empty;
            }
        }

        /// <summary>
        /// Raised on the dispatcher thread once every action has run; when the last step returned a
        /// result, it is raised only after that result reports Finished.
        /// </summary>
        public event EventHandler CommandFinished;

        public AcInterop.AcadDocument Document
        {
            get
            {
                return _Document;
            }
        }

        public CommandContext(Dispatcher dispatcher)
        {
            Dispatcher = dispatcher;
        }

        public void OnDocumentEndSave(string fileName)
        {
            DocumentPath = fileName;
        }

        /// <summary>
        /// Execute only fills the chain. Running starts in a queued dispatcher callback, so this
        /// method returns before any action executes.
        /// </summary>
        public void ExecuteCommand(PluginCommandImpl pc, object parameter)
        {
            CommandActionChain acChain = null;
            pc.Execute(parameter, this, out acChain);
            ProcessCommandResult(acChain);
        }

        void ProcessCommandResult(CommandActionChain chain)
        {
            Action action = new Action(() =>
                {
                    try
                    {
                        // A null chain makes the Empty check below throw; the catch only logs it,
                        // and CommandFinished is not raised.
                        CurrentActionChain = chain;

                        PluginCommandResult cmdResult = null;
                        while (!CurrentActionChain.Empty)
                        {
                            // Unhooks and disposes a result left over from an earlier step before
                            // the next action can replace it.
                            if (CurrentCommandResult != null)
                            {
                                CurrentCommandResult.CommandState -= new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandState);
                                CurrentCommandResult.CommandProgress -= new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandProgress);
                                CurrentCommandResult.Dispose();
                                CurrentCommandResult = null;
                            }
                            // execute next
                            CurrentActionChain.ExecuteNext(out cmdResult);
                            // check results
                            CurrentCommandResult = cmdResult;
                            if (CurrentCommandResult != null)
                            {
                                CurrentCommandResult.CommandState += new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandState);
                                CurrentCommandResult.CommandProgress += new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandProgress);
                                // Leaves with steps still queued. OnCommandStateChanged resumes
                                // the chain when this result reaches Finished; its current state
                                // is replayed, as a result may have finished before it was hooked.
                                OnCommandStateChanged(cmdResult.CurrentState);
                                break;
                            }
                            // particular results have no any events to get notifications about successful startup
                            UpdateUI();
                        }

                        // Actions can still be queued here only after a break, and in that case
                        // OnCommandStateChanged raises CommandFinished later instead.
                        if (CurrentActionChain.Empty)
                        {
                            System.Diagnostics.Trace.WriteLine(">CommandFinished?.Invoke");
                            CommandFinished?.Invoke(this, new EventArgs());
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.Message(ex);
                    }
                });
            // BeginInvoke queues the loop without waiting, so the actions always run on the
            // dispatcher's thread.
            Dispatcher.BeginInvoke(action);
        }

        private void CurrentCommandResult_CommandProgress(object sender, CommandResultEventArgs e)
        {
            ProgressBar.OnSessionProgress(e.Param, e.Text);
        }

        private void CurrentCommandResult_CommandState(object sender, CommandResultEventArgs e)
        {
            OnCommandStateChanged((ESessionState)e.Param);
        }

        private void OnCommandStateChanged(ESessionState state)
        {
            Action action = new Action(() =>
            {
                ProgressBar.OnSessionState(state);
            });
            // Invoke waits until the progress bar has shown the state, and when called from the
            // dispatcher thread it runs at once.
            Dispatcher.Invoke(action);

            // Only Finished advances the chain; every other state just updates the progress bar.
            if (state == ESessionState.Finished)
            {
                if (CurrentCommandResult != null)
                {
                    CurrentCommandResult.CommandState -= new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandState);
                    CurrentCommandResult.CommandProgress -= new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandProgress);
                    CurrentCommandResult.Dispose();
                    CurrentCommandResult = null;
                }

                // Posted to the dispatcher so the rest of the chain runs outside the result's
                // event handler. It repeats the loop in ProcessCommandResult and pauses again at
                // the next action that returns a result.
                Action action1 = new Action(() =>
                {
                    PluginCommandResult cmdResult = null;
                    while (!CurrentActionChain.Empty)
                    {
                        // execute next
                        CurrentActionChain.ExecuteNext(out cmdResult);
                        // check results
                        CurrentCommandResult = cmdResult;
                        if (CurrentCommandResult != null)
                        {
                            CurrentCommandResult.CommandState += new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandState);
                            CurrentCommandResult.CommandProgress += new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandProgress);
                            OnCommandStateChanged(cmdResult.CurrentState);
                            break;
                        }
                    }

                    UpdateUI();

                    if (CurrentActionChain.Empty)
                    {
                        System.Diagnostics.Trace.WriteLine(">CommandFinished?.Invoke");
                        CommandFinished?.Invoke(this, new EventArgs());
                    }
                });
                Dispatcher.BeginInvoke(action1);
            }
        }
        

        public void ExecuteSelvatroToolsCommand(string command_id, string cmd_param, out object obj)
        {
            obj = null;
            // Looks up the command in the host application's commands collection by id; if the
            // lookup gives null, obj stays null and nothing runs.
            ICommandsCollection2 cmds_coll = (ICommandsCollection2)PluginExtension.Instance.Application.Commands;
            IToolsCommand cmd = (IToolsCommand)cmds_coll[command_id];
            if (cmd != null)
                obj = cmd.Execute(cmd_param);
        }

        public bool CanExecuteSelvatroToolsCommand(string command_id, string cmd_param)
        {
            ICommandsCollection2 cmds_coll = (ICommandsCollection2)PluginExtension.Instance.Application.Commands;
            IToolsCommand cmd = (IToolsCommand)cmds_coll[command_id];
            if (cmd != null)
            {
                // The answer comes from the command's bool indexer read with an empty key;
                // cmd_param is not passed on.
                return cmd[String.Empty];
            }
            return false;
        }

        public void Dispose()
        {
            // Unhooks the handlers before disposing the pending result, so the result can no
            // longer call back into this context.
            if (CurrentCommandResult != null)
            {
                CurrentCommandResult.CommandState -= new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandState);
                CurrentCommandResult.CommandProgress -= new EventHandler<CommandResultEventArgs>(CurrentCommandResult_CommandProgress);
                CurrentCommandResult.Dispose();
                CurrentCommandResult = null;
            }

            _Document = null;
            CurrentCommandResult = null;

            GC.SuppressFinalize(this);
        }

        void UpdateUI()
        {
            // Refreshes the ribbon synchronously on the dispatcher thread, after each action that
            // returns no result and after each resumed batch.
            Dispatcher.Invoke(new System.Action(() =>
                {
                    PluginExtension.Instance.UpdateRibbon();
                }
                ));
        }
    }
}
