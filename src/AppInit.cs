/*
 * Supplies the startup values the framework reads through IAppInit. It returns the license file
 * path, license key path and language id given to the constructor, a fixed application name, and
 * fixed defaults for every other member. No member changes state after construction, so one
 * instance can be read any number of times.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Resources;

using FrameworkLib;
using jpcomLib;
using Microsoft.Win32;
using MessageBox = System.Windows.MessageBox;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.ApplicationServices;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Runtime.CompilerServices;

namespace BraveLix
{
    internal class AppInit : IAppInit
    {
        private string LicPath;
        private string KeyPath;
        private string LanguageId;

        /// <summary>
        /// The three strings are stored unchanged, with no null or existence check, and the
        /// License, LicenseKey and Language getters return them as given.
        /// </summary>
        public AppInit(string lic_path, string key_path, string lang_id)
        {
            this.LicPath = lic_path;
            this.KeyPath = key_path;
            this.LanguageId = lang_id;
        }

        #region IAppInit Members

        public string AppName
        {
            get
            {
                return "MAGNET Tools";
            }
        }

        public object Language
        {
            get
            {
                return LanguageId;
            }
        }

        public object License
        {
            get
            {
                return LicPath;
            }
        }

        public object LicenseKey
        {
            get
            {
                return KeyPath;
            }
        }

        /// <summary>
        /// MainThread, options, Settings and DefJobOptions all return null and flags returns 0, so
        /// the consumer gets no thread, settings or job options from this class.
        /// </summary>
        public object MainThread
        {
            get
            {
                return null;
            }
        }

        public object AllowedModules
        {
            get
            {
                return -1;
            }
        }

        public object options
        {
            get
            {
                return null;
            }
        }

        public object Settings
        {
            get
            {
                return null;
            }
        }

        public object DefJobOptions
        {
            get
            {
                return null;
            }
        }

        public int flags
        {
            get
            {
                return 0;
            }
        }
        #endregion
    }
}
