using Microsoft.Office.Interop.Excel;
using SBSDKUtilities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Threading;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace ObnoTia
{
    public class ToolSelector
    {
        public delegate void ShowNotificationBubbleHandler(bool bEraser);

        private Application _application;
        private SBSDKHelper.ToolType m_lastTool;
        private Color m_lastToolColor = Color.Black;
        private bool bIsOffice2007 = false;
        private bool acceptToolChanges;
        private bool m_bShowPenBubble = true;
        private bool m_bShowEraserBubble = true;

        private List<XmlAnnotWindowHandler> xmlAnnotHandlerList = new List<XmlAnnotWindowHandler>();
        public event ShowNotificationBubbleHandler ShowChooseColorBubble;

        public IMSOHandler MSOHandler { get; set; }

        public bool AcceptToolChanges
        {
            get { return acceptToolChanges; }
            // Setting true applies the stored tool at once; setting false applies nothing.
            set
            {
                acceptToolChanges = value;
                if (acceptToolChanges)
                    applyToolChange();
            }
        }

        /// <summary>
        /// Reads the major version from the application's version string; for example "12.0" gives
        /// 12. Majors 12 and 13 count as the older ink command set.
        /// </summary>
        public ToolSelector(Application application)
        {
            _application = application;
            int major = Convert.ToInt32(_application.Version.Split('.')[0]);
            if (major >= 12 && major < 14)
            {
                bIsOffice2007 = true;
            }
        }

        /// <summary>
        /// Always records the tool and color, even while changes are not accepted, so a later
        /// AcceptToolChanges = true applies the newest tool.
        /// </summary>
        public void connector_ToolTypeChanged(int boardNumber, int pointerID, SBSDKHelper.ToolType toolType, Color color, bool bForceUpdate)
        {
            m_lastTool = toolType;
            m_lastToolColor = color;

            if (AcceptToolChanges)
            {
                applyToolChangeUsingDispatcherTimer();
            }
        }

        /// <summary>
        /// if tool is "no tool", it does nothing
        /// otherwise applies current tool
        /// </summary>
        public void applyToolChangeIfNotSelection()
        {
            if (m_lastTool != SBSDKHelper.ToolType.Selection)
            {
                applyToolChange();
            }
        }

        /// <summary>
        /// With useLastTool false it only activates the window. Otherwise it runs the ink command
        /// for m_lastTool, and each tool re-arms the other tool's one-time hint.
        /// </summary>
        private void DispatcherApplyToolChange(bool useLastTool = true)
        {
            if (!useLastTool)
            {
                _application.ActiveWindow.Activate();
                return;
            }

            bool visible = false;
            switch (m_lastTool)
            {
                case SBSDKHelper.ToolType.Selection:
                    // If the first attempt throws, it waits 600 ms and retries once; a second
                    // failure propagates. The command is then sent once more in every case.
                    try
                    {
                        MSOHandler.ExecuteMSO("ObjectsSelect");
                    }
                    catch (Exception)
                    {
                        Thread.Sleep(600);
                        MSOHandler.ExecuteMSO("ObjectsSelect");
                    }
                    MSOHandler.ExecuteMSO("ObjectsSelect");

                    m_bShowPenBubble = true;
                    m_bShowEraserBubble = true;
                    break;
                case SBSDKHelper.ToolType.Pen:
                    // Activation failures are ignored so that the ink command is still tried.
                    try
                    {
                        _application.ActiveWindow.Activate();
                    }
                    catch (Exception) { }
                    // When the Draw tab cannot be queried, it is treated as hidden and the
                    // fallback pen command is used.
                    try
                    {
                        visible = _application.CommandBars.GetVisibleMso("TabDrawInk");
                    }
                    catch (Exception)
                    {
                        visible = false;
                    }
                    if (visible)
                    {
                        _application.ActiveWindow.Activate();

                        MSOHandler.ExecuteMSO("FingerPaintingMode");
                    }
                    else
                    {
                        // Majors 12 and 13 get the felt-tip command; all other versions get the
                        // ballpoint one.
                        MSOHandler.ExecuteMSO(bIsOffice2007 ? "InkFeltTipPen" : "InkBallpointPen");
                    }
                    // ShowChooseColorBubble is invoked without a null check, so a subscriber must
                    // be attached before a pen, eraser or highlighter is applied.
                    if (m_bShowPenBubble)
                    {
                        ShowChooseColorBubble(false);
                        m_bShowPenBubble = false;
                    }

                    m_bShowEraserBubble = true;
                    break;
                case SBSDKHelper.ToolType.Eraser:
                    try
                    {
                        _application.ActiveWindow.Activate();
                    }
                    catch (Exception) { }

                    visible = false;
                    try
                    {
                        visible = _application.CommandBars.GetVisibleMso("TabDrawInk");
                    }
                    catch (Exception)
                    {
                        visible = false;
                    }
                    // When the Draw tab is visible, finger painting is switched on before the
                    // eraser command is sent.
                    if (visible)
                    {
                        _application.ActiveWindow.Activate();

                        MSOHandler.ExecuteMSO("FingerPaintingMode");
                    }

                    MSOHandler.ExecuteMSO("InkEraser");
                    if (m_bShowEraserBubble)
                    {
                        ShowChooseColorBubble(true);
                        m_bShowEraserBubble = false;
                    }

                    m_bShowPenBubble = true;
                    break;
                case SBSDKHelper.ToolType.Highlighter:
                    try
                    {
                        _application.ActiveWindow.Activate();
                    }
                    catch (Exception) { }

                    MSOHandler.ExecuteMSO("InkHighlighter");
                    if (m_bShowPenBubble)
                    {
                        ShowChooseColorBubble(false);
                        m_bShowPenBubble = false;
                    }

                    m_bShowEraserBubble = true;
                    break;
            }
        }
        /// <summary>
        /// Probes whether a cell is in edit mode by toggling Interactive; an exception during the
        /// toggle is taken to mean editing. Returns false when there is no application or it is
        /// already non-interactive.
        /// </summary>
        private bool isEditing()
        {
            if (_application == null) return false;
            if (!_application.Interactive) return false;

            try
            {
                _application.Interactive = false;
                _application.Interactive = true;
            }
            catch (Exception)
            {
                return true;
            }

            return false;
        }
        public void applyToolChange()
        {
            DispatcherApplyToolChange();
        }

        public void applyToolChange(bool useLastTool)
        {
            DispatcherApplyToolChange(useLastTool);
        }

        /// <summary>
        /// Leaves cell editing with a Tab key first, then applies the tool on a one-shot timer so
        /// that the ink command runs after the keystroke has been processed.
        /// </summary>
        public void applyToolChangeUsingDispatcherTimer()
        {
            if (_application != null && isEditing())
            {
                try
                {
                    ((_Application)_application).SendKeys("{TAB}", Type.Missing);
                }
                catch (Exception)
                {
                }
            }

            DispatcherTimer timer = new DispatcherTimer();

            // The timer stops after its first tick, so each call applies the tool only once.
            timer.Tick += ((s, args) =>
            {
                DispatcherApplyToolChange();

                timer.Stop();
            });

            // 100 ms.
            timer.Interval = new System.TimeSpan(0, 0, 0, 0, 100); // very small interval, update as soon as possible
            timer.Start();
        }

        /// <summary>
        /// Does nothing when the selection tool is already current; otherwise it records Selection
        /// first and then runs the same retry sequence as Selection above.
        /// </summary>
        public void applySelectionToolChange()
        {
            if (m_lastTool != SBSDKHelper.ToolType.Selection)
            {
                m_lastTool = SBSDKHelper.ToolType.Selection;
                try
                {
                    MSOHandler.ExecuteMSO("ObjectsSelect");
                }
                catch (Exception)
                {
                    Thread.Sleep(600);
                    MSOHandler.ExecuteMSO("ObjectsSelect");
                }
                MSOHandler.ExecuteMSO("ObjectsSelect");
            }

        }

        /// <summary>
        /// Duplicates are ignored, so each handler appears at most once.
        /// </summary>
        public void AddXmlAnnotHandler(XmlAnnotWindowHandler xmlAnnotHandler)
        {
            if (!xmlAnnotHandlerList.Contains(xmlAnnotHandler))
            {
                xmlAnnotHandlerList.Add(xmlAnnotHandler);
            }
        }

        /// <summary>
        /// Removing a handler that is not in the list does nothing.
        /// </summary>
        public void removeXmlAnnothandler(XmlAnnotWindowHandler xmlAnnotHandler)
        {
            if (xmlAnnotHandlerList.Contains(xmlAnnotHandler))
            {
                xmlAnnotHandlerList.Remove(xmlAnnotHandler);
            }
        }
    }
}
