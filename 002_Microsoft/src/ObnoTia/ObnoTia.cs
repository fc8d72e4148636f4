using System;
using DraveZo;
using SBSDKUtilities;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace ObnoTia
{
    /// <summary>
    /// The Excel plug-in's main class, with the same contract as the Word plug-in's: created with
    /// Excel's Application, Startup once Excel is up, Shutdown when it closes. While running, the
    /// board's tool changes reach Excel's window through an XmlAnnotWindowHandler and the
    /// ToolSelector turns them into Excel's ink commands, which this class runs.
    /// </summary>
    public class ObnoTia : IMSOHandler
    {
        private Application _application;
        private ToolSelector _toolSelector;
        private XmlAnnotWindowHandler _xmlAnnotHandler;

        public ObnoTia(Application application)
        {
            _application = application;
        }

        public void Startup()
        {
            _toolSelector = new ToolSelector(_application);
            _toolSelector.MSOHandler = this;
            _toolSelector.ShowChooseColorBubble += ToolSelector_ShowChooseColorBubble;

            _xmlAnnotHandler = new XmlAnnotWindowHandler(new IntPtr(_application.Hwnd));
            _xmlAnnotHandler.PointerTypeChanged += _toolSelector.connector_ToolTypeChanged;
            _toolSelector.AddXmlAnnotHandler(_xmlAnnotHandler);
            _xmlAnnotHandler.Init();
            _xmlAnnotHandler.RegisterChildWindow(_application.Hwnd);

            _toolSelector.AcceptToolChanges = true;
        }

        public void Shutdown()
        {
            _toolSelector.AcceptToolChanges = false;
            _xmlAnnotHandler.PointerTypeChanged -= _toolSelector.connector_ToolTypeChanged;
            _toolSelector.removeXmlAnnothandler(_xmlAnnotHandler);
            _xmlAnnotHandler.Close();
        }

        public void ExecuteMSO(string cmd)
        {
            _application.CommandBars.ExecuteMso(cmd);
        }

        /// <summary>
        /// The ToolSelector needs a listener; there is no bubble window, so the hint is logged.
        /// </summary>
        private void ToolSelector_ShowChooseColorBubble(bool bEraser)
        {
            Logger.Log(LogLevel.Info, "ObnoTia", "Choose-colour hint (eraser: {0})", bEraser);
        }
    }
}
