/*
 * Declares the toolbar's event delegates and the argument classes they carry. Most argument
 * classes take their values in the constructor and expose them through private setters, so a
 * handler reads what the sender chose. PenPropertySelectedEventArgs and IsCenterPenTap are the
 * exceptions, with public setters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using DraveZo;
using InkToolbars.View.InkToolbar.Components;
using InkToolbars.View.InkToolbar.ToolbarItemPanel.PenSelectionPanel;

namespace InkToolbars.Events
{
    public delegate void ShouldRemoveToolbarHandler(object sender, ShouldRemoveToolbarEventArgs e);
    public delegate void ToolbarWindowResizingHandler(object sender, ToolbarWindowResizingEventArgs e);
    public delegate void ToolbarItemSelectedHandler(object sender, ToolbarItemSelectedEventArgs e);
    public delegate void PenPropertySelectedHandler(object sender, PenPropertySelectedEventArgs e);
    public delegate void ColorSelectedHandler(object sender, ColorSelectedEventArgs e);
    public delegate void RecentColorsUpdatedHandler(object sender, RecentColorsUpdatedEventArgs e);
    public delegate void AttributionEntrySelectedHandler(object sender, AttributionEntrySelectedEventArgs e);
    public delegate void ToolbarCloseConfirmedHandler(object sender, ToolbarCloseRequestEventArgs e);
    /// <summary>
    /// Carries the text alone, with no sender.
    /// </summary>
    public delegate void TextFromInputPanelHandler(string text);
    /// <summary>
    /// Passes the panel's display mode, the action for the favourite panel and an index.
    /// </summary>
    public delegate void ChangeToPropertiesPanelHandler(PenSelectionDialogMode displayMode, FavoritePanelSelectionWindow.PanelSelectAction panelAction, int index);
    /// <summary>
    /// Passes only the sender, with no argument object.
    /// </summary>
    public delegate void CentralPenDisplayClickedhandler(object sender);

    /// <summary>A toolbar whose display lost all its boards.</summary>
    public class ShouldRemoveToolbarEventArgs : EventArgs
    {
        public ShouldRemoveToolbarEventArgs(IToolbarWindow toolbar) { Toolbar = toolbar; }
        public IToolbarWindow Toolbar { get; private set; }
    }

    /// <summary>
    /// A tray panel changed size. childChanged lets the window move to fit; the second flag asks
    /// it to recompute the component sizes first.
    /// </summary>
    public class ToolbarWindowResizingEventArgs : EventArgs
    {
        public ToolbarWindowResizingEventArgs(bool childChanged, bool requiresElasticBandHeightChecks = false)
        {
            // The constructor's names differ from the properties': childChanged becomes
            // AllowMoveToolbar, and requiresElasticBandHeightChecks becomes
            // NeedUpdateComponentSize, which is false unless asked for.
            AllowMoveToolbar = childChanged;
            NeedUpdateComponentSize = requiresElasticBandHeightChecks;
        }
        public bool AllowMoveToolbar { get; private set; }
        public bool NeedUpdateComponentSize { get; private set; }
    }

    /// <summary>A wheel item was picked.</summary>
    public class ToolbarItemSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// isAnimating and isCenterPenTap default to false, so a caller that passes only the first
        /// four arguments gets a plain, non-animated pick.
        /// </summary>
        public ToolbarItemSelectedEventArgs(ToolbarItem item, bool isToggle, bool actionComplete, GestureType clickGesture, bool isAnimating = false, bool isCenterPenTap = false)
        {
            ToolbarItem = item;
            IsToggle = isToggle;
            ActionComplete = actionComplete;
            ClickGesture = clickGesture;
            IsAnimating = isAnimating;
            IsCenterPenTap = isCenterPenTap;
        }
        public ToolbarItem ToolbarItem { get; private set; }
        public bool IsToggle { get; private set; }
        public bool ActionComplete { get; private set; }
        public GestureType ClickGesture { get; private set; }
        public bool IsAnimating { get; private set; }
        /// <summary>
        /// Unlike the other properties, this one can be set after construction, so the flag may
        /// change while the event is being handled.
        /// </summary>
        public bool IsCenterPenTap { get; set; }
    }

    /// <summary>One pen property was changed in a pen panel; PropType tells which field holds it.</summary>
    public class PenPropertySelectedEventArgs : EventArgs
    {
        /// <summary>
        /// Only PropType is set here; the other fields stay at 0, null or their enum default until
        /// the sender fills the one that PropType names.
        /// </summary>
        public PenPropertySelectedEventArgs(PropertyType propType) { PropType = propType; }
        public PropertyType PropType { get; private set; }
        public int PointerId { get; set; }
        public string PenTypeBaseXML { get; set; }
        public PenTypes PenType { get; set; }
        public double PenWidth { get; set; }
        public double PenOpacity { get; set; }
        public List<double> LineStyle { get; set; }
        public VellaNia.Ink.MarkerStyle LineStartEndStyle { get; set; }
    }

    public class ColorSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// By default a selection is final and belongs to pointer 0; passing false for
        /// isFinalSelection marks a pick that is not the last one.
        /// </summary>
        public ColorSelectedEventArgs(Color color, bool isFinalSelection = true, int pointerId = 0)
        {
            Color = color;
            IsFinalSelection = isFinalSelection;
            PointerId = pointerId;
        }
        public Color Color { get; private set; }
        public bool IsFinalSelection { get; private set; }
        /// <summary>
        /// Zero when no pointer was given.
        /// </summary>
        public int PointerId { get; private set; }
    }

    public class RecentColorsUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// The list is stored by reference, so later changes the sender makes to it show through
        /// Colors.
        /// </summary>
        public RecentColorsUpdatedEventArgs(List<Color> colors) { Colors = colors; }
        public List<Color> Colors { get; private set; }
    }

    public class AttributionEntrySelectedEventArgs : EventArgs
    {
        public AttributionEntrySelectedEventArgs(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class ToolbarCloseRequestEventArgs : EventArgs
    {
        public ToolbarCloseRequestEventArgs(bool isConfirm) { IsConfirm = isConfirm; }
        public bool IsConfirm { get; private set; }
    }
}
