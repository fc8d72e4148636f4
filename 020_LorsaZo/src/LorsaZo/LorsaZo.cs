using Microsoft.Office.Interop.Word;

namespace LorsaZo
{
    /// <summary>
    /// The Word plug-in's main class. The Word add-in creates it with Word's Application, calls
    /// Startup once Word is up and Shutdown when Word closes. Between the two it runs Word's
    /// built-in commands by name.
    /// </summary>
    public class LorsaZo : IMSOHandler
    {
        private Application _application;
        private Microsoft.Office.Core.CommandBars _commandBars;

        public LorsaZo(Application application)
        {
            _application = application;
        }

        public void Startup()
        {
            _commandBars = _application.CommandBars;
        }

        public void Shutdown()
        {
            _commandBars = null;
            _application = null;
        }

        /// <summary>
        /// Does nothing before Startup or after Shutdown.
        /// </summary>
        public void ExecuteMSO(string cmd)
        {
            if (_commandBars != null)
                _commandBars.ExecuteMso(cmd);
        }
    }
}
