/*
 * Wraps the Enterprise service's control. The constructor records the caller's synchronization
 * context and callback, gives the control an owner built from the application folder and code
 * string, and listens for online changes. Dispose stops listening and drops the control.
 */
using System;
using System.Threading;
using EntServiceAppLib;

namespace BraveLix
{
    public partial class EnterpriseServiceClient
    {
        /// <summary>
        /// Must be created on the main thread: online changes are posted back to its
        /// synchronization context.
        /// </summary>
        public EnterpriseServiceClient(string appDir, OnOnlineChangedDelegate onOnlineChanged, string codeString)
        {
            MainContext = SynchronizationContext.Current;
            OnlineChangedDelegate = onOnlineChanged;
            CodeString = codeString;

            BasicServiceControl = new BasicServiceControl();
            BasicServiceControl.Owner = new EnterpriseServiceOwner(appDir, codeString);
            BasicServiceControl.OnlineChanged += OnOnlineChanged;
        }

        public void Dispose()
        {
            if (BasicServiceControl != null)
            {
                BasicServiceControl.OnlineChanged -= OnOnlineChanged;
                // Clearing the field makes a second Dispose do nothing.
                BasicServiceControl = null;
            }
        }
    }
}
