/*
 * Loads an AutoCAD plugin that starts a COM tools framework, discovers its own command classes by
 * reflection, and keeps the plugin's ribbon tabs translated and in step with command state.
 * Initialize runs DoInitialize, which creates the COM application, initialises it with a license
 * file and a temporary key file, loads translations, creates one instance per command class and
 * hooks ribbon, document, tooltip and online-state events. Drawing switches, ribbon render
 * completion, online changes and CanExecuteChanged notifications all end in CheckRibbon and/or
 * UpdateRibbon, with cross-thread notifications posted to the captured main synchronization
 * context. Follow-up commands are queued per CommandContext under a lock. Terminate undoes the
 * setup in reverse and finalises the COM application last.
 */
namespace BraveLix
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.Runtime;
    using Autodesk.Internal.Windows;
    using EntServiceAppLib;
    using FrameworkLib;
    using Exception = System.Exception;

    public partial class PluginExtension : IExtensionApplication
    {
        /// <summary>
        /// Created on first read of ResourceManager and shared by all instances because it is
        /// static.
        /// </summary>
        static private System.Resources.ResourceManager _ResourceManager = null;
        /// <summary>
        /// Assigned at the start of Initialize; Instance returns null until then.
        /// </summary>
        static private PluginExtension _Instance = null;

        /// <summary>
        /// Helper executable that StartProcessAfterExit looks for in ApplicationDirectory.
        /// </summary>
        const string StarterFile = "ProcessStarter.exe";

        /// <summary>
        /// Membership here decides whether queued follow-up commands are accepted and run; disposed
        /// and set to null in Terminate.
        /// </summary>
        private ContextCollection Contexts = new ContextCollection();
        /// <summary>
        /// Filled once by LoadPluginCommands with one instance per command class; GetPluginCommand
        /// hands out that shared instance, so any state a command keeps survives between
        /// executions.
        /// </summary>
        private List<PluginCommandImpl> PluginCommands = new List<PluginCommandImpl>();
        /// <summary>
        /// Global names of every CommandMethod attribute in the assembly, built at the end of
        /// DoInitialize; until then it is empty and IsOurRibbonItem matches nothing.
        /// </summary>
        private List<string> CommandMethods = new List<string>();
        /// <summary>
        /// Follow-up commands waiting for their context to finish; additions and removals take the
        /// Sync lock.
        /// </summary>
        private List<CommandAndParameters> NextCommands = new List<CommandAndParameters>();
        private object Sync = new object();

        /// <summary>
        /// Shared translation table filled by LoadTranslation and read by TranslateString and the
        /// tooltip handler.
        /// </summary>
        static TranslateFile Translate = new TranslateFile();

        public static PluginExtension Instance { get { return _Instance; } }

        /// <summary>
        /// Captured on the thread that runs Initialize, so work passed to Post runs back on that
        /// thread.
        /// </summary>
        public SynchronizationContext MainSynchronizationContext { get; private set; }

        public FrameworkLib.ToolsApp Application { get; private set; }


        /// <summary>
        /// Set when the primary license file is missing; it selects the alternate license, CUI root
        /// name and resource titles.
        /// </summary>
        public bool Standalone { get; private set; }

        public string ApplicationDirectory
        {
            // Reads a path from the COM application, so it needs Application to exist, that is
            // between DoInitialize and Terminate.
            get { return Application[EPATH.PATH_APP]; }
        }

        public string ConfigurationDirectory
        {
            // Example: with an application directory of C:\App the result is
            // C:\App\Configurations\CADOnPlugin.
            get { return Path.Combine(ApplicationDirectory, @"Configurations\CADOnPlugin"); }
        }

        public System.Resources.ResourceManager ResourceManager
        {
            get 
            {
                // The base name must match the embedded resources in the executing assembly.
                if (_ResourceManager == null)
                    _ResourceManager = new System.Resources.ResourceManager("CADOnPlugin2011.resources.Strings", Assembly.GetExecutingAssembly());

                return _ResourceManager;
            }
        }

        private string CUIRootName
        {
            get
            {
                // CheckRibbon and UpdateRibbon treat any tab whose Id contains this text as the
                // plugin's own; because it is a substring test, the non-standalone name also
                // matches tabs carrying the standalone name.
                if (!Standalone)
                    return "SELVATRO_MAGNET";
                else
                    return "SELVATRO_MAGNET_STANDALONE";
            }
        }

        /// <summary>
        /// When set to a non-empty path, Terminate launches it through the starter helper.
        /// </summary>
        public string StartThisProcessAfterExit { get; set; }

        public EnterpriseServiceClient EnterpriseServiceClient { get; private set; }

        public bool Online
        {
            // Online, HasSubscription and IsProjectConnected all report false while no service
            // client exists, before DoInitialize creates it or after Terminate disposes it.
            get { return (EnterpriseServiceClient != null && EnterpriseServiceClient.Online); }
        }

        public bool HasSubscription
        {
            get { return (EnterpriseServiceClient != null && EnterpriseServiceClient.HasSubscription); }
        }

        public bool IsProjectConnected
        {
            get { return (EnterpriseServiceClient != null && EnterpriseServiceClient.IsProjectConnected); }
        }

        #region AssemblyInfo

        public string AssemblyTitle
        {
            get
            {
                // In standalone mode a resource title other than the empty string takes precedence
                // over the assembly attribute.
                if (Standalone)
                {
                    string title = Instance.ResourceManager.GetString("AssemblyTitleStandalone");
                    if (title != string.Empty)
                        return title;
                }

                // Get all Title attributes on this assembly
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                // If there is at least one Title attribute
                if (attributes.Length > 0)
                {
                    // Select the first one
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    // If it is not an empty string, return it
                    if (titleAttribute.Title != "")
                        return titleAttribute.Title;
                }
                // If there was no Title attribute, or if the Title attribute was the empty string, return the assembly file name
                return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
            }
        }

        public string AssemblyVersion
        {
            get
            {
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                return version.Major.ToString() + "." + version.Minor.ToString() + "." + version.Build.ToString();
            }
        }

        public string AssemblyDescription
        {
            get
            {
                // Returns the empty string when the assembly carries no description attribute.
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                if (attributes.Length == 0)
                    return "";
                return ((AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }

        public string AssemblyProduct
        {
            get
            {
                // Same standalone override as AssemblyTitle, using a separate resource key.
                if (Standalone)
                {
                    string title = Instance.ResourceManager.GetString("AssemblyProductStandalone");
                    if (title != string.Empty)
                        return title;
                }

                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                if (attributes.Length == 0)
                    return "";
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public string AssemblyCopyright
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (attributes.Length == 0)
                    return "";
                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        public string AssemblyBuildDate
        {
            get
            {
                // The resource string is a format pattern that receives two fixed build stamps as
                // {0} and {1}.
                return string.Format(Instance.ResourceManager.GetString("AssemblyBuildDate"), "2019-12-10", "1912101335");
            }
        }

        #endregion

        #region DLL Imports

        /// <summary>
        /// Win32 INI reader used by GetPluginLanguage lookup in GetLanguageID; it copies at most
        /// Size characters into RetVal.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(
         string Section, // Section containing the entry.
         string Key,   // Name of the entry.
         string Default,    // Default value if no favorite entry found.
         StringBuilder RetVal,  // Destination for the returned string.
         int Size,   // The size of RetVal
         string FilePath  // Initialization file name.
        );

        #endregion

        #region Set methods

        /// <summary>
        /// Write-only; forwards a window handle to the COM application and is ignored before it
        /// exists.
        /// </summary>
        public long HWND
        {
            set
            {
                if (Application != null)
                    Application.MainWindow = value;
            }
        }

        #endregion

        #region PluginInit

        /// <summary>
        /// AutoCAD calls this on load; Instance is set first because code reached during
        /// DoInitialize, such as AssemblyTitle, goes through Instance. Any exception stops the
        /// setup at the failing step and is shown in a message box, so later steps stay undone.
        /// </summary>
        public void Initialize()
        {
            _Instance = this;

            try
            {
                DoInitialize();
            }
            catch (Exception ex)
            {
                MessageBox.Show(">Exception thrown, \nStack trace : " + ex.StackTrace + "\nMessage : " + ex.Message);
            }
        }

        void DoInitialize()
        {
            // Installs a dispatcher-based context when none exists, so MainSynchronizationContext
            // is never null and posted work runs on this thread's dispatcher.
            if (SynchronizationContext.Current == null)
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));
            MainSynchronizationContext = SynchronizationContext.Current;

            // Directory of the plugin DLL itself, as opposed to ApplicationDirectory, which the
            // COM application reports.
            string appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // The manifest beside the DLL lets the framework COM object be created by its class id
            // without registry registration.
            COMFactory.UseManifestForCreation(Path.Combine(appPath, "Framework.dll.manifest"));
            Application = (ToolsApp)COMFactory.CreateComObject(new Guid("4E580F47-DCEE-4867-927A-E9062437E148"));

            // Prefers the first license file; if it is absent the second file is used and the
            // plugin runs in standalone mode.
            string licFile = Path.Combine(appPath, "mtacad.lic");
            if (!File.Exists(licFile))
            {
                licFile = Path.Combine(appPath, "meacad.lic");
                Standalone = true;
            }

            // Init takes a file path, so the embedded key bytes are written to a fresh temporary
            // file and the stream is closed before Init reads it.
            string keyFile = Path.GetTempFileName();
            FileStream keyFileStream = File.Open(keyFile, FileMode.Create, FileAccess.Write, FileShare.None);
            keyFileStream.Write(CADOnPlugin2011.resources.Resources.key, 0, CADOnPlugin2011.resources.Resources.key.Length);
            keyFileStream.Close();

            // GetLanguageID reads a path from Application, so it can only run after the COM object
            // has been created above.
            Application.Init(new AppInit(licFile, keyFile, GetLanguageID()));

            LoadTranslation();

            // Trash is emptied first, then the key file, no longer needed after Init, is handed to
            // it; Terminate empties Trash again.
            Trash.EmptyTrash();
            Trash.MoveFileToTrash(keyFile);

            CurrentContext = null;

            // Commands must exist before the CanExecuteChanged subscriptions below and before any
            // ribbon update iterates over them.
            LoadPluginCommands();

            foreach (PluginCommandImpl pc in PluginCommands)
                pc.CanExecuteChanged += PluginCommand_CanExecuteChanged;

            // If the ribbon palette set does not exist yet, hooking waits for its creation event;
            // either path leads to BackgroundRenderFinished, which runs CheckRibbon and
            // UpdateRibbon.
            if (Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet == null)
                Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSetCreated += OnRibbonPaletteSetCreated;
            else
                OnRibbonPaletteSetCreatedImpl();

            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentBecameCurrent +=
             new DocumentCollectionEventHandler(OnDocumentBecameCurrent);

            // The drawing already active at load gets its context here instead of waiting for the
            // next DocumentBecameCurrent.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
                CurrentContext = GetContextForDrawing(doc);

            AddAssemblyPathToTrusted();

            // The SSO target comes from the protection object and is the empty string when that
            // object is not an IAppProtection; online changes call back into OnOnlineChanged.
            IAppProtection pr = Application.Protection as IAppProtection;
            EnterpriseServiceClient = new EnterpriseServiceClient(Application[EPATH.PATH_APP], 
                                                                (val) => OnOnlineChanged(val), 
                                                                (pr == null) ? string.Empty : pr["SSO", "Target"]);

            // Tooltip opening is hooked so that the plugin's ribbon tooltips can be translated.
            Autodesk.Windows.ComponentManager.ToolTipOpened += new EventHandler(ComponentManager_ToolTipOpened);


            // create a list for accessing to command attribute names
            CommandMethods = Assembly.GetExecutingAssembly().GetTypes()
                  .SelectMany(x => x.GetMethods())
                  .SelectMany(y => y.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                  .Select(z => (z as CommandMethodAttribute).GlobalName).ToList();
        }

        /// <summary>
        /// AutoCAD calls this on unload; each step is guarded so a failure in the first block still
        /// lets the unhooking and disposal below run.
        /// </summary>
        public void Terminate()
        {
            try
            {
                // Runs while Application still exists, because StartProcessAfterExit reads
                // ApplicationDirectory from it.
                if (!string.IsNullOrEmpty(StartThisProcessAfterExit))
                    StartProcessAfterExit(StartThisProcessAfterExit, 0);

                EnterpriseServiceClient?.Dispose();
                EnterpriseServiceClient = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            Trash.EmptyTrash();

            // Removing with a new delegate instance works because delegates compare equal when
            // target and method match.
            Autodesk.Windows.ComponentManager.ToolTipOpened -= new EventHandler(ComponentManager_ToolTipOpened);
            Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSetCreated -= OnRibbonPaletteSetCreated;

            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentBecameCurrent -=
             new DocumentCollectionEventHandler(OnDocumentBecameCurrent);

            foreach (PluginCommandImpl pc in PluginCommands)
                pc.CanExecuteChanged -= PluginCommand_CanExecuteChanged;
            // Handlers are detached before the list is dropped so commands no longer call back
            // into this instance.
            PluginCommands = null;

            if (CurrentContext != null)
            {
                CurrentContext.Dispose();
                CurrentContext = null;
            }

            if (Contexts != null)
            {
                Contexts.Dispose();
                Contexts = null;
            }

            try
            {
                
                // Fin is called last because earlier steps may still read paths from the COM
                // application; failures are shown, not rethrown.
                Application?.Fin();
                Application = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Starts from the UI culture name, such as "de-DE", and replaces it with the Locale entry
        /// of the [Language] section in Language.ini under the all-users path; an empty or missing
        /// entry keeps the culture. Errors are traced and the culture name is returned.
        /// </summary>
        private string GetLanguageID()
        {
            string language_id = CultureInfo.CurrentUICulture.Name;
            
            try
            {
                string language_ini_filename = Application[EPATH.PATH_ALLUSERS] + @"\Language.ini";
                if (File.Exists(language_ini_filename))
                {
                    StringBuilder sb = new StringBuilder(255);
                    GetPrivateProfileString("Language", "Locale", "", sb, 255, language_ini_filename);

                    if (sb.Length > 0)
                        language_id = sb.ToString();
                }
            }
            catch (Exception ex)
            {
                Trace.Message(ex);
            }

            return language_id;
        }

        /// <summary>
        /// Tries &lt;language root&gt;\&lt;id&gt;\strings.txt first, e.g. ...\fr-FR\strings.txt,
        /// then the root strings.txt; the fallback is loaded without an existence check and any
        /// failure is only traced.
        /// </summary>
        private void LoadTranslation()
        {
            string strCurrentCulture = GetLanguageID();

            try
            {
                string translate_filename = Application[EPATH.PATH_LANGROOT] + @"\" + strCurrentCulture + @"\strings.txt";
                if (File.Exists(translate_filename))
                {
                    Translate.Load(translate_filename);
                }
                else
                {
                    translate_filename = Application[EPATH.PATH_LANGROOT] + @"\strings.txt";
                    Translate.Load(translate_filename);
                }
            }
            catch (Exception ex)
            {
                Trace.Message(ex);
            }
        }

        /// <summary>
        /// A null key gives null back without touching the table, so unset ribbon texts pass
        /// through unchanged.
        /// </summary>
        public string TranslateString(string strKey)
        {
            if (strKey != null)
                return Translate.Translate(strKey);
                       
            return null;
        }

        #endregion

        /// <summary>
        /// Replaced on every drawing switch; UpdateRibbonControls disables buttons while this
        /// context has a command in action.
        /// </summary>
        public CommandContext CurrentContext { get; private set; }

        /// <summary>
        /// The context is replaced first so that CheckRibbon and UpdateRibbon then evaluate
        /// commands against the new drawing.
        /// </summary>
        void OnDocumentBecameCurrent(object sender, DocumentCollectionEventArgs e)
        {
            Trace.Message(ResourceManager.GetString("TraceMessageCurrentDocumentChanged"));

            CurrentContext = GetContextForDrawing(e.Document);

            CheckRibbon();

            UpdateRibbon();
        }

        void OnRibbonPaletteSetCreated(object sender, EventArgs e)
        {
            OnRibbonPaletteSetCreatedImpl();
        }

        void OnRibbonPaletteSetCreatedImpl()
        {
            // A palette set without its ribbon control yet has nothing to hook; the next drawing
            // switch checks and updates the ribbon.
            if (Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet.RibbonControl == null)
                return;

            // If the ribbon control is not loaded yet, the render hook is attached from its Loaded
            // event; otherwise it is attached immediately.
            if (!Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet.RibbonControl.IsLoaded)
                Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet.RibbonControl.Loaded += OnRibbonControlLoaded;
            else
                OnRibbonControlLoadedImpl();
        }

        void OnRibbonControlLoaded(object sender, RoutedEventArgs e)
        {
            OnRibbonControlLoadedImpl();
        }

        void OnRibbonControlLoadedImpl()
        {
            // From here on, every finished background render of the ribbon re-runs CheckRibbon and
            // UpdateRibbon.
            Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet.RibbonControl.BackgroundRenderFinished += OnRibbonBackgroundRenderFinished;
        }


        /// <summary>
        /// Appends the DLL directory to TRUSTEDPATHS with a trailing separator: "C:\A" becomes
        /// "C:\A;D:\Plug;", and an empty value becomes "D:\Plug;". Presence is tested as a
        /// substring, and errors are traced.
        /// </summary>
        public void AddAssemblyPathToTrusted()
        {
            try
            {
                // add the assembly directory to the trusted paths
                string trustedpaths = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("TRUSTEDPATHS").ToString();
                string dllPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (!trustedpaths.Contains(dllPath))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(trustedpaths);
                    if (!trustedpaths.EndsWith(@";") && (trustedpaths != string.Empty))
                        sb.Append(@";");
                    sb.Append(dllPath);
                    sb.Append(@";");
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("TRUSTEDPATHS", sb.ToString());
                }
            }
            catch (Exception ex)
            {
                Trace.Message(ex);
            }
        }

        /// <summary>
        /// Recursively searches an item collection for the first command button whose trimmed macro
        /// equals the command name and removes it when the command reports itself not applicable.
        /// It returns straight after a removal, so the collection is never enumerated after being
        /// changed; a split button emptied this way is removed from its parent as well. A matching
        /// button whose command is applicable is kept and the search goes on.
        /// </summary>
        bool RemoveNonapplicableCommand(PluginCommandImpl pc, string command_attribute_name, Autodesk.Windows.RibbonItemCollection ribbon_items)
        {
            foreach (Autodesk.Windows.RibbonItem ri in ribbon_items)
            {
                Autodesk.AutoCAD.Ribbon.RibbonCommandButton ribbon_command_button = ri as Autodesk.AutoCAD.Ribbon.RibbonCommandButton;

                if (ribbon_command_button != null)
                {
                    // Trim lets a macro with surrounding spaces, such as "CMD ", still match
                    // "CMD".
                    if ((string.Compare(ribbon_command_button.Macro.Trim(), command_attribute_name) == 0)
                     && (pc.IsApplicable(null) == false))
                    {
                        ribbon_items.Remove(ri);
                        return true;
                    }
                }
                else
                {
                    Autodesk.Windows.RibbonSplitButton ribbon_split_button = ri as Autodesk.Windows.RibbonSplitButton;
                    if (ribbon_split_button != null
                     && RemoveNonapplicableCommand(pc, command_attribute_name, ribbon_split_button.Items))
                    {
                        if (ribbon_split_button.Items.Count == 0)
                            ribbon_items.Remove(ri);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// For every plugin tab, command class and CommandMethod attribute on that class's public
        /// methods, panels are searched until one removal succeeds. The break therefore removes at
        /// most one button per name and tab in a single call, and later calls remove any further
        /// ones.
        /// </summary>
        void CheckRibbon()
        {
            try
            {
                // Nothing to check before the ribbon palette set exists.
                if (Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet == null)
                    return;


                foreach (Autodesk.Windows.RibbonTab rt in Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet.RibbonControl.Tabs)
                {
                    if (rt.Id.Contains(CUIRootName))
                    {
                        foreach (PluginCommandImpl pc in PluginCommands)
                        {
                            foreach (MethodInfo mi in pc.GetType().GetMethods())
                            {
                                foreach (object customAttribute in mi.GetCustomAttributes(typeof(CommandMethodAttribute), true))
                                {
                                    CommandMethodAttribute commandAttribute = customAttribute as CommandMethodAttribute;
                                    if (commandAttribute != null)
                                    {
                                        foreach (Autodesk.Windows.RibbonPanel rp in rt.Panels)
                                            if (RemoveNonapplicableCommand(pc, commandAttribute.GlobalName, rp.Source.Items))
                                                break;
                                    }
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.Message(ex);
            }
        }

        /// <summary>
        /// Render completion can bring in new ribbon items, so removal runs first and the state
        /// update afterwards.
        /// </summary>
        void OnRibbonBackgroundRenderFinished(object s, EventArgs e)
        {
            CheckRibbon();

            UpdateRibbon();
        }

        /// <summary>
        /// For the first matching command button, enabled means CanExecute is true and the current
        /// context has no command in action; checked mirrors IsChecked. A split button containing
        /// the match is enabled if any child command button is: with children A disabled and B
        /// enabled, the split button is enabled.
        /// </summary>
        bool UpdateRibbonControls(PluginCommandImpl pc, string command_attribute_name, Autodesk.Windows.RibbonItemCollection ribbon_items)
        {
            foreach (Autodesk.Windows.RibbonItem ri in ribbon_items)
            {
                Autodesk.AutoCAD.Ribbon.RibbonCommandButton ribbon_command_button = ri as Autodesk.AutoCAD.Ribbon.RibbonCommandButton;

                if (ribbon_command_button != null)
                {
                    if (string.Compare(ribbon_command_button.Macro.Trim(), command_attribute_name) == 0)
                    {
                        ribbon_command_button.IsEnabled = pc.CanExecute(null) && ((CurrentContext == null) || (CurrentContext.HasCommandInAction == false));
                        ribbon_command_button.IsChecked = pc.IsChecked(null);
                        return true;
                    }
                }
                else
                {
                    Autodesk.Windows.RibbonSplitButton ribbon_split_button = ri as Autodesk.Windows.RibbonSplitButton;
                    if (ribbon_split_button != null
                     && UpdateRibbonControls(pc, command_attribute_name, ribbon_split_button.Items))
                    {
                        bool fDisabled = true;
                        foreach (Autodesk.Windows.RibbonItem ri2 in ribbon_split_button.Items)
                        {
                            Autodesk.AutoCAD.Ribbon.RibbonCommandButton ribbon_command_button2 = ri2 as Autodesk.AutoCAD.Ribbon.RibbonCommandButton;
                            if ((ribbon_command_button2 != null) && ribbon_command_button2.IsEnabled)
                            {
                                fDisabled = false;
                                break;
                            }
                        }
                        ribbon_split_button.IsEnabled = !fDisabled;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike CheckRibbon, every panel is visited for every command name, and the tab is
        /// translated before button states are set; errors are traced.
        /// </summary>
        public void UpdateRibbon()
        {
            try
            {
                if (Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet == null)
                    return;


                foreach (Autodesk.Windows.RibbonTab rt in Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet.RibbonControl.Tabs)
                {
                    if (rt.Id.Contains(CUIRootName))
                    {
                        TranslateRibbon(rt);

                        foreach (PluginCommandImpl pc in PluginCommands)
                        {
                            foreach (MethodInfo mi in pc.GetType().GetMethods())
                            {
                                foreach (object customAttribute in mi.GetCustomAttributes(typeof(CommandMethodAttribute), true))
                                {
                                    CommandMethodAttribute commandAttribute = customAttribute as CommandMethodAttribute;
                                    if (commandAttribute != null)
                                    {
                                        foreach (Autodesk.Windows.RibbonPanel rp in rt.Panels)
                                            UpdateRibbonControls(pc, commandAttribute.GlobalName, rp.Source.Items);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.Message(ex);
            }

        }

        /// <summary>
        /// A command button counts as the plugin's if its trimmed macro is a known CommandMethod
        /// name, and a split button if any nested item does; null and other item types give false.
        /// </summary>
        bool IsOurRibbonItem(Autodesk.Windows.RibbonItem item)
        {
            if (item is Autodesk.AutoCAD.Ribbon.RibbonCommandButton)
            {
                Autodesk.AutoCAD.Ribbon.RibbonCommandButton ribbonButton = item as Autodesk.AutoCAD.Ribbon.RibbonCommandButton;
                if (ribbonButton != null)
                {
                    string macro = ribbonButton.Macro;

                    return ContainsCommand(macro.Trim());
                }
            }
            else
                if (item is Autodesk.Windows.RibbonSplitButton)
                {
                    foreach (Autodesk.Windows.RibbonItem innerItem in ((item as Autodesk.Windows.RibbonSplitButton).Items))
                    {
                        if (IsOurRibbonItem(innerItem))
                            return true;
                    }
                }

            return false;
        }

        /// <summary>
        /// Renames the tab, each panel title and, recursively, the text of command and split
        /// buttons through TranslateString.
        /// </summary>
        void TranslateRibbon(Autodesk.Windows.RibbonTab tab)
        {
            tab.Name = TranslateString(tab.Name);

            foreach (Autodesk.Windows.RibbonPanel rp in tab.Panels)
            {
                if (rp.Source != null)
                    rp.Source.Title = TranslateString(rp.Source.Title);

                TranslateRibbonItemCollection(rp.Source.Items);
            }
        }

        /// <summary>
        /// Command buttons get Text and Name translated; split buttons get Text translated and
        /// their children handled recursively.
        /// </summary>
        void TranslateRibbonItemCollection(Autodesk.Windows.RibbonItemCollection items)
        {
            foreach (Autodesk.Windows.RibbonItem ri in items)
            {
                if (ri is Autodesk.AutoCAD.Ribbon.RibbonCommandButton)
                {
                    Autodesk.AutoCAD.Ribbon.RibbonCommandButton ribbonButton = ri as Autodesk.AutoCAD.Ribbon.RibbonCommandButton;

                    ribbonButton.Text = TranslateString(ribbonButton.Text);
                    ribbonButton.Name = TranslateString(ribbonButton.Name);
                }
                else
                    if (ri is Autodesk.Windows.RibbonSplitButton)
                    {
                        Autodesk.Windows.RibbonSplitButton ribbonSplitButton = ri as Autodesk.Windows.RibbonSplitButton;
                        ribbonSplitButton.Text = TranslateString(ribbonSplitButton.Text);

                        TranslateRibbonItemCollection(ribbonSplitButton.Items);
                    }
            }
        }

        /// <summary>
        /// Only tooltips whose DataContext is one of the plugin's ribbon items are changed. Command
        /// tooltips have title and command translated, then content and expanded content are looked
        /// up with the translated command as key, plus "-x" for the expanded part: command "CMD"
        /// uses "CMD" and "CMD-x".
        /// </summary>
        void ComponentManager_ToolTipOpened(object sender, EventArgs e)
        {
            Autodesk.Internal.Windows.ToolTip tooltip = sender as Autodesk.Internal.Windows.ToolTip;
            if (tooltip != null)
            {
                if (IsOurRibbonItem(tooltip.DataContext as Autodesk.Windows.RibbonItem) == false)
                    return;

                // Handle Commands
                if (tooltip.Content is Autodesk.Windows.RibbonToolTip)
                {
                    Autodesk.Windows.RibbonToolTip ribbonToolTip = (Autodesk.Windows.RibbonToolTip)tooltip.Content;
                    ribbonToolTip.Title = TranslateString(ribbonToolTip.Title);
                    ribbonToolTip.Command = TranslateString(ribbonToolTip.Command);

                    ribbonToolTip.Content = Translate.TranslateTooltipString(ribbonToolTip.Content, ribbonToolTip.Command);
                    Translate.TranslateTooltipObjectContent(ribbonToolTip.Content, ribbonToolTip.Command);

                    ribbonToolTip.ExpandedContent = Translate.TranslateTooltipString(ribbonToolTip.ExpandedContent, ribbonToolTip.Command + @"-x");
                    Translate.TranslateTooltipObjectContent(ribbonToolTip.ExpandedContent, ribbonToolTip.Command + @"-x");
                }
                else if (tooltip.Content is Autodesk.Windows.UriKey)
                {
                    // UriKey Toolip comes from Ribbon help
                    // I didn't find any way to change the string of Ribbon help tootip other than this
                    // Close the tooltip, fake the coordinate of mouse and request to translate again
                    tooltip.Close();

                    // The cursor is moved to the origin, pending messages are processed and the
                    // cursor is restored, so the tooltip opens again and this handler gets another
                    // pass.
                    System.Drawing.Point pt = System.Windows.Forms.Cursor.Position;
                    System.Windows.Forms.Cursor.Position = System.Drawing.Point.Empty;
                    System.Windows.Forms.Application.DoEvents();
                    System.Windows.Forms.Cursor.Position = pt;
                }
                else
                    tooltip.Content = Translate.TranslateTooltipString(tooltip.Content, null);
            }
        }

        /// <summary>
        /// Callback given to the service client; online state affects command availability, so the
        /// ribbon is refreshed.
        /// </summary>
        public void OnOnlineChanged(object val)
        {
            UpdateRibbon();
        }

        /// <summary>
        /// Creates every non-generic subclass of PluginCommandImpl in this assembly through its
        /// parameterless constructor.
        /// </summary>
        void LoadPluginCommands()
        {
            foreach (var type in Assembly.GetExecutingAssembly().GetTypes())
            {
                if (type.IsSubclassOf(typeof(PluginCommandImpl)) &&
                    !type.ContainsGenericParameters)
                {
                    PluginCommands.Add((PluginCommandImpl)Activator.CreateInstance(type));
                }
            }
        }

        /// <summary>
        /// Runs against whichever drawing context is current at call time.
        /// </summary>
        public void ExecutePluginCommand(Type t, object parameter)
        {
            ExecutePluginCommand(t, parameter, CurrentContext);
        }

        /// <summary>
        /// Checks run in order: CanExecute, IsApplicable, then whether the context is busy; each
        /// failure shows a message and stops. With a null context the checks still run but nothing
        /// executes and no message appears. Exceptions are traced.
        /// </summary>
        public void ExecutePluginCommand(Type t, object parameter, CommandContext context)
        {
            try
            {
                PluginCommandImpl pc = GetPluginCommand(t);
                if (!pc.CanExecute(parameter))
                {
                    MessageBox.Show(ResourceManager.GetString("MessageCommandCannotBeExecuted"));
                    return;
                }

                if (!pc.IsApplicable(parameter))
                {
                    MessageBox.Show(ResourceManager.GetString("MessageCommandCannotBeExecutedAsNotApplicable")); 
                    return;
                }

                if (context != null)
                {
                    if (context.HasCommandInAction)
                    {
                        MessageBox.Show(ResourceManager.GetString("MessageCannotExecuteCommandWhileAntotherCommandRunning")); 
                        return;
                    }

                    context.ExecuteCommand(pc, parameter);
                }
            }
            catch (Exception ex)
            {
                Trace.Message(ex);
            }
        }

        /// <summary>
        /// A request for a context not in Contexts is dropped without notice.
        /// </summary>
        public void ExecutePluginCommandAsNext(Type t, object parameter, CommandContext context)
        {
            if (Contexts.Contains(context))
                lock (Sync)
                {
                    NextCommands.Add(new CommandAndParameters() { Type = t, Parameter = parameter, Context = context });
                }
        }

        /// <summary>
        /// Takes the first queued entry for this context in insertion order and posts it to the
        /// main thread; the entry is removed under the lock only after it has run, so each call
        /// starts at most one follow-up command.
        /// </summary>
        void ExecuteNextPluginCommandDelayed(CommandContext context)
        {
            try
            {
                if ((NextCommands.Count > 0)
                 && (Contexts.Contains(context)))
                {
                    CommandAndParameters cap = NextCommands.Find(o => { return (o.Context == context); });
                    if (cap != null)
                    {
                        MainSynchronizationContext.Post(_ =>
                        {
                            ExecutePluginCommand(cap.Type, cap.Parameter, cap.Context);
                            lock (Sync)
                            {
                                NextCommands.Remove(cap);
                            }

                        }, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.Message(ex);
            }
        }

        /// <summary>
        /// When a context finishes a command, the next command queued for that context is started.
        /// </summary>
        void Context_CommandFinished(object sender, EventArgs e)
        {
            CommandContext context = (sender as CommandContext);
            if (context != null)
                ExecuteNextPluginCommandDelayed(context);
        }


        /// <summary>
        /// Exact type match only, so subclasses do not match; returns null when no instance has
        /// that type.
        /// </summary>
        public PluginCommandImpl GetPluginCommand(Type t)
        {
            foreach (PluginCommandImpl pc in PluginCommands)
            {
                if (pc.GetType() == t)
                    return pc;
            }

            return null;
        }

        /// <summary>
        /// Exact, case-sensitive lookup in the list built at the end of DoInitialize.
        /// </summary>
        bool ContainsCommand(string macro)
        {
            return CommandMethods.Contains(macro);
        }

        /// <summary>
        /// CanExecuteChanged may be raised on any thread, so the ribbon refresh is posted to the
        /// main synchronization context.
        /// </summary>
        void PluginCommand_CanExecuteChanged(object sender, EventArgs e)
        {
            try
            {
                MainSynchronizationContext.Post(OnActionCanExecuteChanged, null);
            }
            catch (Exception ex)
            {
                Trace.Message(ex);
            }
        }

        void OnActionCanExecuteChanged(object val)
        {
            UpdateRibbon();
        }

        void OnPostUpdateRibbon(object val)
        {
            UpdateRibbon();
        }

        /// <summary>
        /// Launches the starter hidden with the quoted program path, this process id and, if
        /// non-zero, an external process id: "C:\x\a.exe", 1234 and 0 give "\"C:\x\a.exe\" 1234".
        /// </summary>
        public void StartProcessAfterExit(string exe_filename, int external_process_id)
        {
            int nPID = Process.GetCurrentProcess().Id;

            Process newProcess = new Process();
            newProcess.StartInfo.FileName = Path.Combine(ApplicationDirectory, StarterFile);
            if (external_process_id != 0)
                newProcess.StartInfo.Arguments = string.Format("\"{0}\" {1} {2}", exe_filename, nPID, external_process_id);
            else
                newProcess.StartInfo.Arguments = string.Format("\"{0}\" {1}", exe_filename, nPID);

            Trace.Message(string.Format("{0} will start with the following arguments: {1}", newProcess.StartInfo.FileName, newProcess.StartInfo.Arguments));

            newProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            newProcess.Start();
        }

        /// <summary>
        /// Shows the About dialog modally; exceptions are traced rather than shown.
        /// </summary>
        [CommandMethod("SELVATRO_ABOUT")]
        public void SelvatroAbout()
        {
            try
            {
                AboutDialog aboutDialog = new AboutDialog();
                aboutDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                Trace.Message(ex);
            }
        }

    }
}
