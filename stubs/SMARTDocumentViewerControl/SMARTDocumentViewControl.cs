// Stand-in for SMARTDocumentViewControl, the maker's document-view control: it reads the file it
// is given and shows its name and size, renders no pages and writes nothing to the file. Board
// contacts mark the document as changed; closing then asks whether to save, and Yes reports
// OnSaved. A missing file is reported as error 1 and an unreadable one as error 2 through OnError.
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DraveZo;
using DraleRix;

namespace SMARTDocumentViewerControl
{
    public class SMARTDocumentViewControl : UserControl, IDisposable
    {
        public event OnErrorHandler OnError;
        public event OnInformationHandler OnInformation;
        public event OnSavedHandler OnSaved;
        public event RightToLeftChangeHandler OnRightToLeftChanged;

        private readonly TextBlock _text = new TextBlock { Margin = new Thickness(8), TextWrapping = TextWrapping.Wrap };
        private string _path;
        private string _title;
        private bool _changed;

        public SMARTDocumentViewControl()
        {
            Content = _text;
            Loaded += (s, e) => ApplyTitle();
        }

        /// <summary>
        /// The host window's title; applied once the control is in a window.
        /// </summary>
        public string WindowTitle
        {
            set { _title = value; ApplyTitle(); }
        }

        // The stand-in draws no ink, so it needs neither the host window, the board facts, the
        // connector nor the scales.
        public IntPtr WinHandle { set { } }

        public bool HasBoardAttached { set { } }

        public void SetSBSDKConnector(SBSDKConnector connector) { }

        public void SetScaleFactor(double windowScaleFactor, double systemDpiScale) { }

        public void SetPhysicalDisplayScale(double pixelsPerCm) { }

        public void OpenDocument(string path, bool isCaptureTemporaryFile)
        {
            try
            {
                byte[] data = File.ReadAllBytes(path);
                _path = path;
                _changed = false;
                _text.Text = string.Format("{0}\n{1} bytes", Path.GetFileName(path), data.Length);
                WindowTitle = Path.GetFileName(path);
            }
            catch (Exception ex) when (ex is FileNotFoundException || ex is DirectoryNotFoundException)
            {
                ReportError(1, ex.Message);
            }
            catch (Exception ex)
            {
                ReportError(2, ex.Message);
            }
        }

        public void SBSDKConnector_SBToolChange(int boardId, int pointerId, InkTool tool) { }

        public void SBSDKConnector_SBContactStart(Window w, int pointerId, Point point, Size size)
        {
            if (_path != null)
                _changed = true;
        }

        public void SBSDKConnector_SBContactMove(Window w, int pointerId, Point point, Size size) { }

        public void SBSDKConnector_SBContactEnd(Window w, int pointerId, Point point, Size size) { }

        /// <summary>
        /// With changes and prompt set, asks Yes/No/Cancel and reports OnSaved on Yes; None when
        /// there is nothing to ask.
        /// </summary>
        public MessageBoxResult CloseDocumentWithPrompt(bool prompt)
        {
            if (!_changed || !prompt)
                return MessageBoxResult.None;
            Window owner = Window.GetWindow(this);
            string question = string.Format("Save changes to {0}?", Path.GetFileName(_path));
            MessageBoxResult result = owner != null
                ? MessageBox.Show(owner, question, _title, MessageBoxButton.YesNoCancel, MessageBoxImage.Question)
                : MessageBox.Show(question, _title, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                _changed = false;
                OnSaved?.Invoke();
            }
            return result;
        }

        public void Dispose() { }

        private void ApplyTitle()
        {
            Window window = Window.GetWindow(this);
            if (window != null && _title != null)
                window.Title = _title;
        }

        /// <summary>
        /// Reported once the window is up: the host shows the error in a box it owns.
        /// </summary>
        private void ReportError(int errorType, string message)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => OnError?.Invoke(errorType, message)));
        }
    }
}
