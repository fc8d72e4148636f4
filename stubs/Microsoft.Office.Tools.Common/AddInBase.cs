// Stand-in for Microsoft.Office.Tools.AddInBase of the Office add-in runtime (VSTO): the base of an add-in's
// entry class. The host drives it through IEntryPoint; OnStartup and OnShutdown raise Startup and Shutdown.
// Host items come from the context given to Initialize; there is no document data cache (DataHost is null).
using System;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace Microsoft.Office.Tools
{
    public class AddInBase : IEntryPoint
    {
        private IServiceProvider hostContext;

        protected AddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
        }

        public event EventHandler Startup;

        public event EventHandler Shutdown;

        protected object DataHost
        {
            get { return null; }
        }

        protected T GetHostItem<T>(Type type, string primaryCookie)
        {
            return (T)hostContext.GetService(type);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void InitializeDataBindings()
        {
        }

        protected virtual void FinishInitialization()
        {
        }

        protected virtual void OnStartup()
        {
            if (Startup != null)
                Startup(this, EventArgs.Empty);
        }

        protected virtual void OnShutdown()
        {
            if (Shutdown != null)
                Shutdown(this, EventArgs.Empty);
        }

        void IEntryPoint.Initialize(IServiceProvider hostContext)
        {
            this.hostContext = hostContext;
            Initialize();
        }

        void IEntryPoint.InitializeDataBindings()
        {
            InitializeDataBindings();
        }

        void IEntryPoint.FinishInitialization()
        {
            FinishInitialization();
        }

        void IEntryPoint.OnShutdown()
        {
            OnShutdown();
        }
    }
}
