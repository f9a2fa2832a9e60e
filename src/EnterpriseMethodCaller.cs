using System;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;

namespace BraveLix
{
    /// <summary>
    /// Each constructor performs the whole call. ShowDialog blocks until OnAuxiliaryFormActivated
    /// closes the form, so the server method has already been invoked by the time the constructor
    /// returns.
    /// </summary>
    class EnterpriseMethodCaller
    {
        private EnterpriseAuxiliaryForm Form = new EnterpriseAuxiliaryForm();
        private EnterpriseServiceClient Client;
        private EnterpriseServiceApplicationCaller Caller;

        private string MethodName;
        private bool MethodCalled = false;

        public EnterpriseMethodCaller(string methodName, EnterpriseServiceClient client, CommandContext context)
        {
            Client = client;
            MethodName = methodName;
            Caller = new EnterpriseServiceApplicationCaller(context);

            // The handlers must be attached before ShowDialog, because showing the dialog raises
            // both Shown and Activated.
            Form.Visible = false;
            Form.Shown += new EventHandler(OnAuxiliaryFormShown);
            Form.Activated += new EventHandler(OnAuxiliaryFormActivated);
            Form.ShowDialog();
            Form.Dispose();
        }

        public EnterpriseMethodCaller(string methodName, EnterpriseServiceClient client, string filePath, CommandContext context)
        {
            Client = client;
            Caller = new EnterpriseServiceApplicationCaller(context);

            Caller.FilePath = filePath;

            MethodName = methodName;

            Form.Visible = false;
            Form.Shown += new EventHandler(OnAuxiliaryFormShown);
            Form.Activated += new EventHandler(OnAuxiliaryFormActivated);
            Form.ShowDialog();
            Form.Dispose();
        }

        public EnterpriseMethodCaller(string methodName, EnterpriseServiceClient client, bool bDownload, CommandContext context)
        {
            Client = client;
            Caller = new EnterpriseServiceApplicationCaller(context);

            Caller.Download = bDownload;

            MethodName = methodName;

            Form.Visible = false;
            Form.Shown += new EventHandler(OnAuxiliaryFormShown);
            Form.Activated += new EventHandler(OnAuxiliaryFormActivated);
            Form.ShowDialog();
            Form.Dispose();
        }

        /// <summary>
        /// Must be called here since it needs the callers synchronization context. It is not quite so easy to pass
        /// the synchronization context since form calls are needed to be called in the same context where the caller
        /// class instance itself was created (can't be inter-thread).
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">Not used.</param>
        private void OnAuxiliaryFormShown(object sender, EventArgs e)
        {
            // Target for the callbacks (must be called first because the server might make a
            // call back before InitEnterpriseServiceClient is called and would cause an exception)
            Caller.Init(System.Threading.SynchronizationContext.Current);

            // A 1×1 form at (-100, -100) stays off screen while still owning a real window handle.
            Form.Width = 1;
            Form.Height = 1;
            Form.Left = -100;
            Form.Top = -100;

            // Handle property is needed as parameter for Test()
            IntPtr handle = Form.Handle;

            CallEnterpriseServiceMethod(MethodName, handle);

            // Set only after the call returns, so an Activated event raised earlier by ShowDialog
            // does not close the form before the method has run.
            MethodCalled = true;
        }

        /// <summary>
        /// This is for closing the auxiliary form after the auxiliary form has been shown.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">Not used.</param>
        private void OnAuxiliaryFormActivated(object sender, EventArgs e)
        {
            // ShowDialog raises a window activated event, so make sure that the method call comes before this event was raised.
            if (MethodCalled)
            {
                // Removing a new delegate instance works because delegate equality compares the
                // target and the method.
                Form.Activated -= new EventHandler(OnAuxiliaryFormActivated);

                MethodCalled = false;

                // Closing ends ShowDialog and returns control to the constructor.
                Form.Close();
            }
        }

        /// <summary>
        /// Calls the server with the specified method using the invokation mechanism.
        /// </summary>
        /// <param name="methodName">The name of the method to call.</param>
        /// <param name="handle">The handle needed in the method calls.</param>
        private void CallEnterpriseServiceMethod(string methodName, IntPtr handle)
        {
            try
            {
                if (Client != null && Client.BasicServiceControl != null)
                {
                    // Try the one parameter version first, then the version with the callback object
                    try
                    {
                        // Only a missing one-parameter method triggers the retry with the callback
                        // object; an error of the server method itself is traced below.
                        Client.BasicServiceControl.GetType().InvokeMember(methodName, BindingFlags.InvokeMethod, null,
                            Client.BasicServiceControl, new object[] { handle });
                    }
                    catch (MissingMethodException)
                    {
                        Client.BasicServiceControl.GetType().InvokeMember(methodName, BindingFlags.InvokeMethod, null,
                            Client.BasicServiceControl, new object[] { handle, Caller });
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure of either call is only traced, and the constructor returns normally.
                Trace.Message(ex);
            }
        }
    }
}
