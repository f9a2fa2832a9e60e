// Stand-in for the Enterprise service (EntServiceAppLib), a sign-in and file-sharing service that
// is not rebuilt here. Its dialogs do their work at once, without a window: signing in, connecting
// a project, uploading into and downloading from the store, a folder on this machine that the
// owner's end point names (a file: URL). Subscription modules are never granted by it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EntServiceAppLib
{
    /// <summary>
    /// The application that uses the service.
    /// </summary>
    public interface IEntServiceOwner
    {
    }

    public interface IEndPointProvider
    {
        string EndPoint { get; }
    }

    public interface ISSOCodeProvider
    {
    }

    public interface IEntServiceAppCaller
    {
        /// <summary>
        /// Asks the application to put its current project into the folder val and to call the
        /// handler's SetReady when it is there.
        /// </summary>
        void RequestCurrentProjectAsync(string val, object pHandler);
    }

    public interface IEntImporter
    {
        void ImportFilesAsync(Array files, object pHandler);
    }

    public interface IRequestEventsHandler
    {
        void SetReady();
    }

    public delegate void OnlineChangedEventHandler(bool val);

    public class BasicServiceControl
    {
        private readonly HashSet<int> AvailableModules = new HashSet<int>();

        public IEntServiceOwner Owner { get; set; }

        public bool IsOnline { get; private set; }

        /// <summary>
        /// The connected project, or null.
        /// </summary>
        public object CurrentProject { get; private set; }

        public event OnlineChangedEventHandler OnlineChanged;

        public bool IsModuleAvailable(int module)
        {
            return AvailableModules.Contains(module);
        }

        /// <summary>
        /// Only a test calls this: the stand-in sells no subscription.
        /// </summary>
        public void SetModuleAvailable(int module, bool available)
        {
            if (available)
                AvailableModules.Add(module);
            else
                AvailableModules.Remove(module);
        }

        /// <summary>
        /// The store's folder, or null when the owner names no end point.
        /// </summary>
        private string Store
        {
            get
            {
                string endPoint = (Owner as IEndPointProvider)?.EndPoint;
                return string.IsNullOrEmpty(endPoint) ? null : new Uri(endPoint).LocalPath;
            }
        }

        public void ShowLogonDialog(IntPtr handle, object caller)
        {
            IsOnline = true;
            OnlineChanged?.Invoke(true);
        }

        /// <summary>
        /// The service's own settings: none to change in the stand-in.
        /// </summary>
        public void ShowOptionsDialog(IntPtr handle, object caller)
        {
        }

        /// <summary>
        /// Chat runs inside the service: nothing comes back to the caller.
        /// </summary>
        public void ShowCreateChatDialog(IntPtr handle, object caller)
        {
        }

        /// <summary>
        /// Connects the store's project.
        /// </summary>
        public void ShowProjectManagerDialog(IntPtr handle, object caller)
        {
            CurrentProject = Store;
        }

        public void ShowUploadDialog(IntPtr handle, object caller)
        {
            Upload((IEntServiceAppCaller)caller);
        }

        public void ShowUploadCurrentProjectDialog(IntPtr handle, object caller)
        {
            Upload((IEntServiceAppCaller)caller);
        }

        /// <summary>
        /// Copies the store's files into a new buffer folder and hands them to the caller to
        /// import.
        /// </summary>
        public void ShowDownloadDialog(IntPtr handle, object caller)
        {
            string store = Store;
            if (store == null || !Directory.Exists(store))
                return;

            string buffer = CreateBuffer();
            string[] files = Directory.GetFiles(store).Select(file =>
            {
                string copy = Path.Combine(buffer, Path.GetFileName(file));
                File.Copy(file, copy);
                return copy;
            }).ToArray();
            ((IEntImporter)caller).ImportFilesAsync(files, new RequestHandler(() => { }));
        }

        /// <summary>
        /// The caller fills a new buffer folder; when it is ready, the buffer's files go to the
        /// store.
        /// </summary>
        private void Upload(IEntServiceAppCaller caller)
        {
            string store = Store;
            if (store == null)
                return;

            string buffer = CreateBuffer();
            caller.RequestCurrentProjectAsync(buffer, new RequestHandler(() =>
            {
                foreach (string file in Directory.GetFiles(buffer, "*", SearchOption.AllDirectories))
                {
                    string target = Path.Combine(store, file.Substring(buffer.Length + 1));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target, true);
                }
            }));
        }

        private static string CreateBuffer()
        {
            string buffer = Path.Combine(Path.GetTempPath(), "EnterpriseBuffer" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(buffer);
            return buffer;
        }
    }

    internal class RequestHandler : IRequestEventsHandler
    {
        private readonly Action Ready;

        public RequestHandler(Action ready)
        {
            Ready = ready;
        }

        public void SetReady()
        {
            Ready();
        }
    }
}
