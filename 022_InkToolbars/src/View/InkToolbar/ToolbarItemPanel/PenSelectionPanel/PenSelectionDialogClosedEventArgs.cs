/*
 * Carries the outcome of the pen selection dialog's closing to event handlers. The one-argument
 * constructor leaves SpecialToolType at its enum default value, zero. The two-argument constructor
 * sets both values.
 */
using System;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.PenSelectionPanel
{
    public class PenSelectionDialogClosedEventArgs : EventArgs
    {
        #region Private

        private PenSelectionDialogCloseAction _action;
        private DraveZo.FavoriteSpecialToolType _specialToolType;
        #endregion

        #region Constructor

        public PenSelectionDialogClosedEventArgs(PenSelectionDialogCloseAction action)
        {
            _action = action;
        }

        public PenSelectionDialogClosedEventArgs(PenSelectionDialogCloseAction action, DraveZo.FavoriteSpecialToolType type)
        {
            _action = action;
            _specialToolType = type;
        }

        #endregion

        #region Public Properties

        public PenSelectionDialogCloseAction Action
        {
            get { return _action; }
        }

        public DraveZo.FavoriteSpecialToolType SpecialToolType
        {
            get { return _specialToolType; }
        }

        #endregion
    }
}
