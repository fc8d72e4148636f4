/*
 * Event-argument classes that the board-driver wrapper and the tool manager create and hand to
 * their subscribers. Each class sets every property once in its constructor, and the setters are
 * private, so a handler sees the values as they were when the event was raised. Board and pointer
 * ids are passed through unchanged from whoever raises the event.
 */
using System;
using System.Windows.Media;
using DraveZo;

namespace DraleRix.Events
{
    /// <summary>
    /// A tool change as the driver reported it: the XML and the tool type read from it.
    /// </summary>
    public class ToolChangedEventArgs : EventArgs
    {
        /// <summary>
        /// SBSDKInstance.RaiseToolChange fills this from the driver's tool-change callback: boardId
        /// is the board number the driver gave, pointerId is read from the tool XML, and toolType
        /// is what InkTool.FromXML made of that same XML.
        /// </summary>
        public ToolChangedEventArgs(int boardId, int pointerId, ToolType toolType, string xmlTool)
        {
            BoardId = boardId;
            PointerId = pointerId;
            ToolType = toolType;
            XmlTool = xmlTool;
        }

        public int BoardId { get; private set; }
        public int PointerId { get; private set; }
        public ToolType ToolType { get; private set; }
        /// <summary>
        /// The driver's string as received. ToolManager may rewrite the pen colour, but it does so
        /// on its own local copy, so this property keeps the original.
        /// </summary>
        public string XmlTool { get; private set; }
    }

    /// <summary>
    /// The tool a pointer now holds, and where the change came from.
    /// </summary>
    public class ToolChangedExEventArgs : EventArgs
    {
        /// <summary>
        /// For one hardware tool change while a pen is out of its tray, ToolManager raises this
        /// twice: once through OnToolChange with the detected sources, and once through
        /// OnPenToolChange with both source flags forced to false.
        /// </summary>
        public ToolChangedExEventArgs(int boardId, int pointerId, InkTool tool, bool fromSoftware, bool fromSMARTInk, bool isContactToolChange)
        {
            BoardId = boardId;
            PointerId = pointerId;
            Tool = tool;
            FromSoftware = fromSoftware;
            FromSMARTInk = fromSMARTInk;
            IsContactToolChange = isContactToolChange;
        }

        public int BoardId { get; private set; }
        public int PointerId { get; private set; }
        public InkTool Tool { get; private set; }
        public bool FromSoftware { get; private set; }
        public bool FromSMARTInk { get; private set; }
        /// <summary>
        /// True only when the tool XML's tool_meta_data has mid_stream exactly "true"; any other
        /// value, or no such attribute, gives false.
        /// </summary>
        public bool IsContactToolChange { get; private set; }
    }

    /// <summary>
    /// A pen lifted from or put back into a board's pen tray.
    /// </summary>
    public class PenTrayEventArgs : EventArgs
    {
        /// <summary>
        /// ToolManager only ever sends COMMAND_PEN_UP when a pen leaves the tray and
        /// COMMAND_PEN_DOWN when it returns.
        /// </summary>
        public enum TBCommand
        {
            COMMAND_NONE = 0,
            COMMAND_PEN_UP,
            COMMAND_PEN_DOWN,
        }

        /// <summary>
        /// ToolManager always passes -1 for xPos, meaning no position is known. AssociatedColor is
        /// the hardware colour the driver reports for the pointer at the moment of the event.
        /// </summary>
        public PenTrayEventArgs(int boardId, int pointerId, ToolType toolType, TBCommand command, bool isOutOfTray, int xPos, Color associatedColor, bool isContactToolChange)
        {
            BoardId = boardId;
            PointerId = pointerId;
            ToolType = toolType;
            Command = command;
            IsOutOfTray = isOutOfTray;
            XPos = xPos;
            AssociatedColor = associatedColor;
            IsContactToolChange = isContactToolChange;
        }

        public int BoardId { get; private set; }
        public int PointerId { get; private set; }
        public ToolType ToolType { get; private set; }
        public TBCommand Command { get; private set; }
        public bool IsOutOfTray { get; private set; }
        public int XPos { get; private set; }
        public Color AssociatedColor { get; private set; }
        public bool IsContactToolChange { get; private set; }
    }

    public class WindowUnregisteredEventArgs : EventArgs
    {
        /// <summary>
        /// The window handle is carried as the 32-bit integer used throughout the driver interface,
        /// not as an IntPtr.
        /// </summary>
        public WindowUnregisteredEventArgs(Int32 hWnd)
        {
            HWnd = hWnd;
        }

        public Int32 HWnd { get; private set; }
    }

    public class CalligraphicChangedEventArgs : EventArgs
    {
        public CalligraphicChangedEventArgs(bool calligraphicInk)
        {
            CalligraphicInk = calligraphicInk;
        }

        public bool CalligraphicInk { get; private set; }
    }

    public class AttributionStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// SBSDKInstance raises this only when the attribution value the driver reports differs
        /// from the one it last kept, so successive events alternate between true and false.
        /// </summary>
        public AttributionStateChangedEventArgs(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }

        public bool IsEnabled { get; private set; }
    }

    public class DViTMultiPointerModeEventArgs : EventArgs
    {
        /// <summary>
        /// SBSDKInstance stores the same flag in the board's MultiTouchEnabled before raising this,
        /// so GetBoardProperty already shows it inside a handler.
        /// </summary>
        public DViTMultiPointerModeEventArgs(int boardId, bool isOn)
        {
            BoardId = boardId;
            IsOn = isOn;
        }

        public int BoardId { get; private set; }
        public bool IsOn { get; private set; }
    }

    public class IsBoardHIDOnlyEventArgs : EventArgs
    {
        /// <summary>
        /// The value is stored on the board's IsHIDOnly before this is raised; RefreshBoards asks
        /// the driver for it for every board.
        /// </summary>
        public IsBoardHIDOnlyEventArgs(int boardId, bool isHIDOnly)
        {
            BoardId = boardId;
            IsHIDOnly = isHIDOnly;
        }

        public int BoardId { get; private set; }
        public bool IsHIDOnly { get; private set; }
    }

    /// <summary>
    /// An annotation the driver sent as XML; Interop is the native interop to resolve its points
    /// to windows with (null: the default one).
    /// </summary>
    public class XmlAnnotationEventArgs : EventArgs
    {
        /// <summary>
        /// SBSDKInstance creates these only for non-empty XML and leaves Interop null.
        /// </summary>
        public XmlAnnotationEventArgs(string xmlAnnotation, INativeInterop interop = null)
        {
            XmlAnnotation = xmlAnnotation;
            Interop = interop;
        }

        public string XmlAnnotation { get; private set; }
        public INativeInterop Interop { get; private set; }
    }
}
