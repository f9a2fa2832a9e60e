using System;

using EntServiceAppLib;
using System.Threading;

namespace BraveLix
{
    /// <summary>
    /// The EnterpriseMethodCaller calls EnterpriseServiceClient.SyncAsync, DownloadAsync and UploadAsync
    /// to start jobs. These jobs are asynchronous, and communicate with the server of the Selvatro Tools
    /// Enterprise application. Once the requested operation is done, the server is supposed to call back
    /// the calling client through the callback function that is given in the parameters of the mentioned
    /// asynchronous functions. This class creates EnterpriseServiceApplicationCaller as a callback object
    /// for this purpose in the second parameter.
    /// </summary>
    public partial class EnterpriseServiceClient : IDisposable
    {
        public BasicServiceControl BasicServiceControl { get;  private set; }

        private SynchronizationContext MainContext;

        public delegate void OnOnlineChangedDelegate(object val);
        private OnOnlineChangedDelegate OnlineChangedDelegate;

        /// <summary>
        /// This event is called when the connection has been opened or closed.
        /// </summary>
        /// <param name="val">True if connected else false.</param>
        private void OnOnlineChanged(bool val)
        {
            // The connection callback can arrive on another thread. Post hands the delegate call
            // to MainContext without waiting for it.
            MainContext.Post(new System.Threading.SendOrPostCallback(OnOnlineChangedImpl), val);
        }

        private void OnOnlineChangedImpl(object val)
        {
            if (OnlineChangedDelegate != null)
            {
                // The type of val is Variant
                OnlineChangedDelegate(val);
            }
        }

        /// <summary>
        /// Any exception from the service control reads as offline, so callers see false rather
        /// than a failure.
        /// </summary>
        public bool Online
        {
            get
            {
                try
                {
                    return BasicServiceControl.IsOnline;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Any exception from the control is reported as "no project" rather than being thrown.
        /// </summary>
        public bool IsProjectConnected
        {
            get
            {
                try
                {
                    return BasicServiceControl.CurrentProject != null;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Errors from the control are reported as "no subscription".
        /// </summary>
        public bool HasSubscription
        {
            get
            {
                try
                {
                    return BasicServiceControl.IsModuleAvailable(2);
                }
                catch
                {
                    return false;
                }
            }
        }

        public string CodeString { get; private set; } = string.Empty;
    }
}
