#pragma warning disable 1591

namespace MelviBex {
    
    
    /// <summary>
    /// <para type="description">
    /// MelviBex implementation. Implementation of the MelviBex:Microsoft.Office.Tools.AddInBase class.
    /// </para>
    /// </summary>
    [global::Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObjectAttribute(0)]
    [System.Security.Permissions.PermissionSetAttribute(System.Security.Permissions.SecurityAction.Demand, Name="FullTrust")]
    public sealed partial class LorsaZoAddin : Microsoft.Office.Tools.AddInBase {
        
        private string GetInkInstallPath()
        {
            string sInstallPath = null;
            Microsoft.Win32.RegistryKey oHKLM = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
            if (oHKLM != null)
            {
                Microsoft.Win32.RegistryKey oSubKey = oHKLM.OpenSubKey(@"SOFTWARE\SMART Technologies\SMART Ink\Install Information");
                if (oSubKey != null)
                {
                    sInstallPath = (string)oSubKey.GetValue("Install Path", null);
                    oSubKey.Close();
                }
                oHKLM.Close();
            }
            return sInstallPath;
        }

        private string RemoveFileNameFromPath(string path)
        {
            string sPath = path;

            // By removing the filename, that only leaves the directory path
            int nIndex = path.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
            if (nIndex > 0)
            {
                sPath = path.Substring(0, nIndex + 1);
            }
            else
            {
                nIndex = path.LastIndexOf(System.IO.Path.AltDirectorySeparatorChar);
                if (nIndex > 0)
                {
                    sPath = path.Substring(0, nIndex + 1);
                }
            }
            return sPath;
        }
        
        private void ThisAddIn_Startup(object sender, System.EventArgs e) {
            DraveZo.Logger.Init(LOG_SOURCE, "-logall");
            try
            {
                System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                string myAddinPath = this.RemoveFileNameFromPath(myAssembly.CodeBase) + "Word.dll";
                System.Uri pathUri = new System.Uri(myAddinPath);
                string sDLLPath = pathUri.LocalPath;
                
                if (!System.IO.File.Exists(sDLLPath))
                { 
                    string sInstallPath = GetInkInstallPath();
                    if (sInstallPath == null)
                    {
                        DraveZo.Logger.Log(DraveZo.LogLevel.Information, "Startup", "VelleVio is not installed. Are you running in a roaming profile environment? Please install SMART Ink.");
                        return;
                    }
                    sDLLPath = System.IO.Path.Combine(sInstallPath, @"Office\Word\Word.dll");
                    if (!System.IO.File.Exists(sDLLPath))
                    {
                        DraveZo.Logger.Log(DraveZo.LogLevel.Critical, "Startup", "SMART Ink not properly installed: please re-install SMART Ink. Could not find: " + sDLLPath);
                        return;
                    }
                }

                DraveZo.Logger.Log(DraveZo.LogLevel.Information, "Startup", "Will attempt to load plug-in from " + sDLLPath);
                this.plugin = System.Reflection.Assembly.LoadFrom(sDLLPath);
                if (this.plugin != null)
                {
                    DraveZo.Logger.Log(DraveZo.LogLevel.Information, "Startup", "Plug-in DLL loaded from " + sDLLPath);
                }
                else
                {
                    DraveZo.Logger.Log(DraveZo.LogLevel.Critical, "Startup", "Plug-in DLL failed to load from " + sDLLPath);
                    return;
                }

                this.addin = this.plugin.CreateInstance("LorsaZo.LorsaZo", false, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, new object[] { this.Application }, null, null);
                if (this.addin != null)
                {
                    DraveZo.Logger.Log(DraveZo.LogLevel.Information, "Startup", "Plug-in instantiated correctly");
                }
                else
                {
                    DraveZo.Logger.Log(DraveZo.LogLevel.Critical, "Startup", "Plug-in not instantiated");
                    return;
                }

                System.Reflection.MethodInfo startup = this.plugin.GetType("LorsaZo.LorsaZo").GetMethod("Startup");
                startup.Invoke(this.addin, new object[] { });
            }
            catch (System.Exception ex)
            {
                DraveZo.Logger.LogException("Startup", ex);
            }
        }
        
        private void ThisAddIn_Shutdown(object sender, System.EventArgs e) {
            try
            {
                if (this.plugin != null)
                {
                    System.Reflection.MethodInfo shutdown = this.plugin.GetType("LorsaZo.LorsaZo").GetMethod("Shutdown");
                    if (shutdown == null)
                    {
                        DraveZo.Logger.Log(DraveZo.LogLevel.Information, "Shutdown", "Could not find method Shutdown in the VelleVio Word plugin");
                        return;
                    }
                    shutdown.Invoke(this.addin, new object[] { });
                }
                else
                {
                    DraveZo.Logger.Log(DraveZo.LogLevel.Error, "Shutdown", "VelleVio Word plug-in was not loaded properly");
                    return;
                }
                DraveZo.Logger.Log(DraveZo.LogLevel.Information, "Shutdown", "VelleVio Word plug-in was unloaded properly");
            }
            catch (System.Exception ex)
            {
                DraveZo.Logger.LogException("Shutdown", ex);
            }
        }
        
        #region VSTO Designer generated code
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InternalStartup() {
            this.Startup += new System.EventHandler(this.ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(this.ThisAddIn_Shutdown);
        }

        #endregion
        
        /// <summary>
        /// <para type="description">
        /// LorsaZoAddin constructor. Connects this add-in's methods with the events they handle.
        /// </para>
        /// </summary>
        /// <param name="factory">
        /// <para type="description">
        /// The factory object that creates this add-in's associated application item and window item.
        /// </para>
        /// </param>
        /// <param name="serviceProvider">
        /// <para type="description">
        /// Provides an instance of IServiceProvider that can be used by this add-in for Visual Studio services. Note that serviceProvider will be null if this add-in is hosted by Word .
        /// </para>
        /// </param>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public LorsaZoAddin(Microsoft.Office.Tools.Word.ApplicationFactory factory, System.IServiceProvider serviceProvider) : 
            base(factory, serviceProvider, "AddIn", "ThisAddIn") {
            this.missing = System.Type.Missing;
            Globals.Factory = factory;
        }
        
        /// <summary>
        /// Occurs before the add-in is initialized.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        protected override void Initialize() {
            base.Initialize();
            this.Application = base.GetHostItem<Microsoft.Office.Interop.Word.Application>(typeof(Microsoft.Office.Interop.Word.Application), "Application");
            Globals.LorsaZoAddin = this;
            System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }
        
        /// <summary>
        /// Occurs when the add-in is finished initializing.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        protected override void FinishInitialization() {
            this.InternalStartup();
            this.OnStartup();
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        protected override void InitializeDataBindings() {
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        private void InitializeCachedData() {
            if ((this.DataHost == null)) {
                return;
            }
            if (((Microsoft.Office.Tools.ICachedDataProvider)(this.DataHost)).IsCacheInitialized) {
                ((Microsoft.Office.Tools.ICachedDataProvider)(this.DataHost)).FillCachedData(this);
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        private void InitializeData() {
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        private void BindToData() {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCode()]
        private void StartCaching(string MemberName) {
            ((Microsoft.Office.Tools.ICachedDataProvider)(this.DataHost)).StartCaching(this, MemberName);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCode()]
        private void StopCaching(string MemberName) {
            ((Microsoft.Office.Tools.ICachedDataProvider)(this.DataHost)).StopCaching(this, MemberName);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCode()]
        private bool IsCached(string MemberName) {
            return ((Microsoft.Office.Tools.ICachedDataProvider)(this.DataHost)).IsCached(this, MemberName);
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        private void BeginInitialization() {
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
            this.VstoSmartTags.BeginInit();
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        private void EndInitialization() {
            this.VstoSmartTags.EndInit();
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        private void InitializeControls() {
            this.CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
            this.VstoSmartTags = Globals.Factory.CreateSmartTagCollection(null, null, "VstoSmartTags", "VstoSmartTags", this);
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        private void InitializeComponents() {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCode()]
        private bool NeedsFill(string MemberName) {
            return ((Microsoft.Office.Tools.ICachedDataProvider)(this.DataHost)).NeedsFill(this, MemberName);
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        protected override void OnShutdown() {
            ((System.IDisposable)(this.VstoSmartTags)).Dispose();
            ((System.IDisposable)(this.CustomTaskPanes)).Dispose();
            base.OnShutdown();
        }
    }
}

#pragma warning restore 1591
