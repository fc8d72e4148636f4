/*
 * Lays out toolbar items as icons on a wheel around a center point, with a ring slice behind each
 * one. The user can rotate the wheel by dragging, or bring an item to the top by tapping it or
 * selecting it from code. SetToolbarItems and UpdateComponentSize together supply the items and
 * the size resources, and the controls are built only once both have arrived. A contact that lands
 * on an icon snapshots every icon's angle; moves add the swept pointer angle and snap to nearby
 * slots, and lifting snaps to the nearest slot and raises ToolbarItemSelected for the item at the
 * north angle, Math.PI. Taps and programmatic selection instead run a spin storyboard, and its
 * completion handler realigns all icons to exact slots and reports the new north item.
 */
using System;
using RalsaTra;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using InkToolbars.Events;
using InkToolbars.View.BoardAwareControls;
using InkToolbars.View.InkToolbar.Components;
using DraveZo;
using VelleVioWindowTracker;
using System.Windows.Automation;

namespace InkToolbars.View.InkToolbar
{
    /// <summary>
    /// Interaction logic for CircleIconsControl.xaml
    /// </summary>
    public partial class CircleIconsControl : BoardGrid, ISizingComponent
    {
        #region Data Members
        /// <summary>
        /// Jitter filter for each contact id. It is created on contact down over an icon, or on the
        /// first move if missing, and contact up uses it to tell a drag from a tap.
        /// </summary>
        private Dictionary<int, DragState> _dragStates = new Dictionary<int, DragState>();
        /// <summary>
        /// Items as last passed to SetToolbarItems. They are compared reference by reference so an
        /// identical set does not rebuild the wheel.
        /// </summary>
        private ToolbarItem[] _toolbarItems;
        /// <summary>
        /// Wheel icons, index-aligned with _toolbarItems and _slices. The array is null until
        /// GenerateControlsForItems runs and again after CleanUpCircle, and the array object itself
        /// is the lock taken while icons are iterated.
        /// </summary>
        private CircleControlItem[] _items;
        /// <summary>
        /// Ring slices hosted in ringGrid, one per icon and in the same order.
        /// </summary>
        private CircleSlice[] _slices;
        private Style _sliceStyle;
        /// <summary>
        /// Angle between neighbouring slots, 2π divided by the item count; 6 items give about 1.047
        /// rad (60°). While it is zero, SnapIfNecessary never snaps.
        /// </summary>
        private double _separationAngle;
        /// <summary>
        /// Wheel center, half the wheel row width and height taken from the size resources.
        /// </summary>
        private Point _ptCenter;
        /// <summary>
        /// Distance from _ptCenter to each icon center. It stays zero until UpdateComponentSize
        /// runs, and SetToolbarItems uses that zero to postpone building controls.
        /// </summary>
        private double _radius;
        /// <summary>
        /// Icon width and height, and also the thickness of each ring slice.
        /// </summary>
        private double _touchTargetSize;
        private DisplayUtils _dispUtils;
        private ToolbarSize _size;
        /// <summary>
        /// Stylus color; the default Color value makes slices use the resource style instead of a
        /// solid fill.
        /// </summary>
        private Color _physicalPenColor;
        private IOverlayHelper _helper;
        private bool _trayVisible;
        /// <summary>
        /// Running spin storyboard, or null. Clicks, programmatic selection and contact down stop
        /// it before doing their own work, and sbSpin_Completed acts only while it is non-null.
        /// </summary>
        private Storyboard sbSpin;
        /// <summary>
        /// Item currently at the north slot. Creating a spin sets it to the destination item before
        /// the animation has played.
        /// </summary>
        private ToolbarItem _northItem;
        /// <summary>
        /// Guards animationTargetValues, which the spin builders fill and sbSpin_Completed reads
        /// and clears.
        /// </summary>
        private object _animationTargetLock = new object();
        /// <summary>
        /// Final angle of each icon for the pending spin, stored without normalizing; the
        /// completion handler normalizes and applies these values once the storyboard is removed.
        /// </summary>
        private Dictionary<CircleControlItem, double> animationTargetValues = new Dictionary<CircleControlItem, double>();
        private Storyboard sbToIdleAnimation;
        private Storyboard sbIdleToActiveAnimation;
        /// <summary>
        /// Rest opacities per state, read by GetTargetOpacitiesForAnimationState: Active shows ring
        /// and icons, Idle hides only the ring, and any other state hides both.
        /// </summary>
        private const double ringOpacityActive = 1;
        private const double ringOpacityOther = 0;
        private const double iconOpacityActiveInactive = 1;
        private const double iconOpacityOther = 0;
        /// <summary>
        /// Length in milliseconds of each icon fade in the idle/active storyboards.
        /// </summary>
        private const double durationMs = 175;
        /// <summary>
        /// Checked by sb_Completed; only while it is non-null does a finished fade reset opacities
        /// to the current InteractionState.
        /// </summary>
        private Storyboard sbActive;
        /// <summary>
        /// Set by StartArrivalSpin so the end of the opening spin realigns icons without raising
        /// ToolbarItemSelected.
        /// </summary>
        private bool _arrivalSpinActive;

        #endregion

        #region Public Events
        /// <summary>
        /// Subscribe to this event to determine when a ToolbarItem has been clicked on in
        /// this control.
        /// </summary>
        internal event ToolbarItemSelectedHandler ToolbarItemSelected;

        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        public CircleIconsControl()
        {
            InitializeComponent();

            // Fixed automation id so UI automation can find the wheel; each wheel icon gets its
            // own id in GenerateControlsForItems.
            AutomationProperties.SetAutomationId(this, "INK_CIRCLE_ICON_CONTROL");
        }

        /// <summary>
        /// Receive the OverlayHelper that this component needs.
        /// </summary>
        /// <param name="helper"></param>
        internal void SetHelper(IOverlayHelper helper)
        {
            // Must be set before contacts arrive, because contact down and move ask it for the
            // SBSDK connector to compute pixel density.
            _helper = helper;
        }

        /// <summary>
        /// Get/Set whether or not our tray is visible. If tray is visible, we won't interfere
        /// with other hit-testing because nobody can access it even if we had an event.)
        /// </summary>
        internal bool TrayVisible
        {
            get
            {
                return _trayVisible;
            }
            set
            {
                _trayVisible = value;
            }
        }

        /// <summary>
        /// Set the tool items that make up the wheel.
        /// </summary>
        /// <param name="items"></param>
        public void SetToolbarItems(ToolbarItem[] items)
        {
            // Element-by-element reference comparison; a different length or no previous set
            // counts as changed. Identical arrays return early, so the current icons, rotation and
            // storyboards are kept.
            bool identical = true;
            if (_toolbarItems != null && _toolbarItems.Length == items.Length)
            {
                for (int ix = 0; ix < _toolbarItems.Length; ix++)
                {
                    if (_toolbarItems[ix] != items[ix])
                    {
                        identical = false;
                        break;
                    }
                }
            }
            else
            {
                identical = false;
            }

            if (identical)
            {
                return;
            }

            _toolbarItems = items;
            if (_toolbarItems != null && _toolbarItems.Length > 0)
            {
                // For example, 4 items give π/2, so slots sit 90° apart.
                _separationAngle = Math.PI * 2 / (double)_toolbarItems.Length;
                // Building controls needs the radius and center from UpdateComponentSize. Before
                // that call, the build is left to UpdateComponentSize, which rebuilds when it
                // finds no icons.
                if (_radius != 0)
                {
                    GenerateControlsForItems();
                }
            }
        }

        /// <summary>
        /// Set the stylus color.
        /// </summary>
        /// <param name="c"></param>
        public void SetPhysicalPenColor(Color c)
        {
            // Slice fills are updated first and icons second. Each step does nothing until
            // controls exist, and the icon step also waits for _dispUtils.
            _physicalPenColor = c;
            UpdateSliceStyleForPhysicalPenColor();
            UpdateCircleControlItemsForPhysicalPenColor();
        }

        /// <summary>
        /// Update the size of this compoennt and other owned components.
        /// </summary>
        /// <param name="dispUtils"></param>
        /// <param name="size"></param>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // If this is a change, we will want to create/generate new items.
            bool bSizeChange = size != _size;

            // The size change was detected against the old _size above, so these assignments must
            // come after that comparison.
            _dispUtils = dispUtils;
            _size = size;

            // Update our resources.
            _radius = (double)(_dispUtils.GetResource(size, "doubleCircleIconRadius"));
            _touchTargetSize = (double)(_dispUtils.GetResource(size, "doubleTouchTargetDefault"));
            double width = (double)_dispUtils.GetResource(size, "doubleWheelRowWidth");
            double height = (double)_dispUtils.GetResource(size, "doubleWheelRowHeight");
            // For example, a 200 by 200 row puts the center at (100, 100).
            _ptCenter = new Point(width / 2, height / 2);
            _sliceStyle = (Style)(_dispUtils.GetResource(size, "sliceStyle"));

            // Update our loaded toolbar items.
            if (_toolbarItems != null && _toolbarItems.Length > 0)
            {
                // Rebuild when the size changed, or when controls were never built because
                // SetToolbarItems ran before any size was known.
                if (bSizeChange || _items == null || _items.Length == 0 || _slices == null || _slices.Length == 0)
                {
                    GenerateControlsForItems();
                }

                // Runs after any rebuild, so the resized ToolbarItems are the ones now hosted by
                // fresh icons.
                foreach (ToolbarItem item in _toolbarItems)
                {
                    item.UpdateComponentSize(dispUtils, size);
                }
            }

            // Re-applies the pen color, because rebuilt slices start out with _sliceStyle and no
            // explicit fill.
            SetPhysicalPenColor(_physicalPenColor);
        }
        #region Indicator Color Stuff
        /// <summary>
        /// Update all the circle control items because a change in the physical pen color has
        /// possibly altered the color of an icon (inverted icon set).
        /// </summary>
        private void UpdateCircleControlItemsForPhysicalPenColor()
        {
            // If the color of the active stroke is a variation of red (see IsPhysicalRedPenDisplayColor) then the
            // icon attached to the pen color indicator will change between normal and alternate icon. Users can only
            // ever set a color when the toolbar's wheel is not expanded, so we only need to prepare that particular
            // icon to be newly-generated. That icon can be found in the ToolbarItem) itself.
            if (_dispUtils != null)
            {
                // Only a color that IsPhysicalRedPenDisplayColor accepts starts the refresh,
                // always checked at Regular size whatever _size is. Each icon's ToolbarItem is
                // resized for the current size, then RefreshUI(true) redraws the icon.
                if (_items != null && _dispUtils.IsPhysicalRedPenDisplayColor(_physicalPenColor, ToolbarSize.Regular))
                {
                    lock (_items)
                    {
                        foreach (CircleControlItem item in _items)
                        {
                            if (item.ToolbarItem != null)
                            {
                                item.ToolbarItem.UpdateComponentSize(_dispUtils, _size);
                                item.RefreshUI(true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Alter the style used by the CircleSlice items based on our current physical pen color value.
        /// </summary>
        private void UpdateSliceStyleForPhysicalPenColor()
        {
            if (_slices == null)
            {
                return;
            }

            Style sliceStyle = null;
            Brush sliceColor = null;
            // An unset pen color, equal to default(Color), falls back to the resource style; any
            // other color becomes a solid brush.
            if (_physicalPenColor == new Color())
            {
                sliceStyle = _sliceStyle;
            }
            else
            {
                sliceColor = new SolidColorBrush(_physicalPenColor);
            }

            foreach (CircleSlice s in _slices)
            {
                // The local Fill must be cleared, because in WPF a locally set value outranks a
                // style setter and would hide the style's fill. The other branch removes the style
                // so only the solid brush remains.
                if (sliceStyle != null)
                {
                    s.ClearValue(CircleSlice.FillProperty);
                    s.Style = sliceStyle;
                }
                else
                {
                    s.Fill = sliceColor;
                    s.Style = null;
                }
            }
        }
        #endregion

        #region Calculations

        private double ToDegrees(double angleRad)
        {
            // For example, π/2 rad gives 90°.
            return angleRad * 180 / Math.PI;
        }

        /// <summary>
        /// Detaches every icon from Children and every slice from ringGrid, then nulls both arrays
        /// so the next build starts empty. Each icon's Content is cleared before it is removed.
        /// </summary>
        private void CleanUpCircle()
        {
            if (_items != null)
            {
                lock (_items)
                {
                    if (_items.Length > 0)
                    {
                        foreach (CircleControlItem item in _items)
                        {
                            item.Content = null;
                            Children.Remove(item);
                        }
                        _items = null;
                    }
                }
            }

            if (_slices != null && _slices.Length > 0)
            {
                foreach (CircleSlice slice in _slices)
                {
                    ringGrid.Children.Remove(slice);
                }
                _slices = null;
            }
        }

        #region Create Controls

        /// <summary>
        /// Rebuilds the wheel from scratch: old controls are removed, then one icon and one slice
        /// are created per item. Icons go at successive slot angles, starting at north and stepping
        /// by _separationAngle.
        /// </summary>
        private void GenerateControlsForItems()
        {
            CleanUpCircle();

            if (_toolbarItems != null && _toolbarItems.Length > 0)
            {
                _items = new CircleControlItem[_toolbarItems.Length];
                lock (_items)
                {
                    _slices = new CircleSlice[_toolbarItems.Length];
                    // Math.PI is the north position, so the first toolbar item always starts at
                    // the top.
                    double startAngle = Math.PI;

                    for (int ix = 0; ix < _toolbarItems.Length; ix++)
                    {
                        CircleControlItem item = CreateCircleItemForToolbarItem(_toolbarItems[ix], startAngle);
                        Children.Add(item);
                        _items[ix] = item;

                        // Set an AutomationId for this Wheel Item so the UI Framework can find it.
                        String idName;

                        // If this item has a tray panel, we'll use the tray panel's name for the Automation Id,
                        // if it doesn't have a tray panel (and no other special id applies) then just fall-back to indexing.
                        if (_toolbarItems[ix].TrayPanel != null)
                        {
                            // Items with a tray panel are identified by the panel's type name in
                            // upper case; others by their index. For example, index 2 yields
                            // INK_WHEEL_ITEM_2.
                            idName = _toolbarItems[ix].TrayPanel.GetType().Name.ToUpperInvariant();
                        }
                        else
                        {
                            idName = ix.ToString();
                        }

                        AutomationProperties.SetAutomationId(_toolbarItems[ix].WheelIcon, "INK_WHEEL_ITEM_" + idName);

                        CircleSlice slice = CreateSliceForLocation(startAngle, _separationAngle);
                        ringGrid.Children.Add(slice);
                        _slices[ix] = slice;

                        // With 4 items the angles run π, 3π/2, then 2π normalized to 0, then π/2.
                        startAngle = NormalizeAngle(startAngle + _separationAngle);
                    }
                }
                // Create any storyboards that we need.
                InitInteractionStateAnimations();

                // Figure out the initial set opacities for all things controlled by the storyboards,
                // as we want them to reset to the correct rest state should an animation stop.
                SetOpacitiesForInteractionState(InteractionState.Active);
                // The slices were created with _sliceStyle, so a pen color that is set has to be
                // applied again.
                SetPhysicalPenColor(_physicalPenColor);
            }
        }

        /// <summary>
        /// Places a ring segment under the icon at angleCenter. The slice center angle in degrees
        /// is the icon angle plus π, so an icon at π gets a slice centered at 360°. The width is
        /// the slot angle less 3°, leaving a gap; 6 items give 57°. With radius 100 and touch
        /// target 40, the ring runs from 80 to 120.
        /// </summary>
        private CircleSlice CreateSliceForLocation(double angleCenter, double separationAngle)
        {
            CircleSlice slice = new CircleSlice()
            {
                angleCenterDeg = ToDegrees(angleCenter + Math.PI),
                angleWidthDeg = ToDegrees(separationAngle) - 3,
                outerRadius = _radius + _touchTargetSize / 2,
                innerRadius = _radius - _touchTargetSize / 2, // SPEC says circle is the middle.
                centerX = _ptCenter.X,
                centerY = _ptCenter.Y,
                Style = _sliceStyle
            };

            return slice;
        }

        /// <summary>
        /// OriginalAngle keeps the build-time slot so ResetRotation can put the icon back; Angle is
        /// the value that rotation and spins change.
        /// </summary>
        private CircleControlItem CreateCircleItemForToolbarItem(ToolbarItem item, double angle)
        {
            CircleControlItem circleItem = new CircleControlItem(item)
            {
                OriginalAngle = angle,
                Radius = _radius,
                CenterPoint = _ptCenter,
                Width = _touchTargetSize, 
                Height = _touchTargetSize,
                Angle = angle
            };

            // The item built at Math.PI, which is the first one, becomes the initial north item.
            if (circleItem.Angle.Near(Math.PI, 0.01))
            {
                _northItem = item;
            }
            return circleItem;
        }
        #endregion

        #endregion

        #region Rotation Stuff
        /// <summary>
        /// Reset the rotation. Mostly done just after a hide.
        /// </summary>
        internal void ResetRotation()
        {
            // Restores each icon's build-time angle, so the first toolbar item is north again.
            // This runs when the state changes to Hidden.
            lock (_items)
            {
                foreach (CircleControlItem item in _items)
                {
                    item.Angle = item.OriginalAngle;
                    if (item.OriginalAngle.Near(Math.PI, 0.01))
                    {
                        _northItem = item.ToolbarItem;
                    }
                }
            }
        }

        /// <summary>
        /// Select a toolbar item, not based on a click or user gesture, but, rather, in response
        /// to some auto-selection programmatic request.
        /// </summary>
        /// <param name="item"></param>
        public void SelectToolbarItemIfVisisble(ToolbarItem item)
        {
            // Ignores items that are not part of the current wheel, using LINQ Contains on the
            // array.
            if (_toolbarItems.Contains(item) == true)
            {
                SelectToolbarItem(item);
            }
        }

        /// <summary>
        /// Snapshots every icon's current angle; later rotations are added to these base angles
        /// rather than to the live ones. With no icons the events flag keeps its default of false,
        /// because it is set inside the loop.
        /// </summary>
        private RotateData CreateRotateStateData(bool bAnimating)
        {
            lock (_items)
            {
                RotateData data = new RotateData();
                foreach (CircleControlItem item in _items)
                {
                    data.startAngles[item] = item.Angle;
                    data.shouldIssueEvents = !bAnimating;
                }
                return data;
            }
        }
        /// <summary>
        /// Per-contact rotation state kept in ContactStateInfo.userData from contact down to
        /// contact up.
        /// </summary>
        private class RotateData
        {
            /// <summary>
            /// False suppresses ToolbarItemSelected during the drag and on release.
            /// </summary>
            public bool shouldIssueEvents;
            public Dictionary<CircleControlItem, double> startAngles = new Dictionary<CircleControlItem, double>();
            /// <summary>
            /// Angle in radians swept since the contact began, added to every start angle.
            /// </summary>
            public double rotateSum;
            /// <summary>
            /// Records that a snap during the drag already reported a selection, so contact up
            /// commits even a small final rotation.
            /// </summary>
            public bool ItemSelectionTriggered; 
        }

        /// <summary>
        /// Sets each snapshotted icon to its start angle plus rd.rotateSum, snapped to a slot when
        /// close enough, and tracks which item lands at north. It returns true when snapping moved
        /// at least one icon away from its unsnapped angle, meaning the wheel is currently snapped
        /// into a slot.
        /// </summary>
        private bool RotateItemsTo(RotateData rd, double snapTolerance = 0.2)
        {
            bool result = false;
            lock (_items)
            {
                if (rd != null && rd.startAngles != null)
                {
                    foreach (CircleControlItem item in _items)
                    {
                        if (rd.startAngles.ContainsKey(item))
                        {
                            double unSnapped = rd.startAngles[item] + rd.rotateSum;
                            double snapped = SnapIfNecessary(unSnapped, snapTolerance);
                            item.Angle = snapped;
                            // Without a snap, SnapIfNecessary returns exactly the normalized
                            // unsnapped angle, so this comparison is true only for icons that
                            // snapped.
                            result |= NormalizeAngle(unSnapped + (Math.PI * 2)) != snapped;

                            if (snapped.Near(Math.PI, 0.01))
                            {
                                _northItem = item.ToolbarItem;
                            }
                        }
                    }
                }
                return result;
            }
        }

        private void DumpAngleStuff()
        {
            double angle = 0.0;
            for (int ix = 0; ix < 36; ix++)
            {
                angle = ((double)ix * 10.0 / 360.0) * 2 * Math.PI;
                double snap = SnapIfNecessary(angle, 0.4);
                double degSnap = snap / (Math.PI*2);
            }
        }

        /// <summary>
        /// Maps angles that are at least -2π into [0, 2π). For example, -0.5 becomes about 5.783,
        /// and 7.0 becomes about 0.717.
        /// </summary>
        private double NormalizeAngle(double angleRad)
        {
            // Make sure that according to our pretty unusual angle spec (i.e. vector to the right of vertical is 0 and
            // counterclockwise is how we get to 360, we make sure it falls between [0,360]deg.
            double result = angleRad < 0 ? angleRad + Math.PI * 2 : angleRad;
            result = result % (Math.PI * 2);
            return result;
        }

        /// <summary>
        /// Moves an angle onto the nearest slot when it is closer than half of snapTolerance,
        /// otherwise returns it normalized. Slots are tried in turn, starting at π and stepping by
        /// _separationAngle once per icon. A slot at 0 also matches angles just below 2π.
        /// </summary>
        private double SnapIfNecessary(double angle, double snapTolerance = 0.4)
        {
            // One of our items should ALWAYS be at the north location!
            double adjustedAngle = NormalizeAngle(angle + (Math.PI * 2));
            double halfTolerance = snapTolerance / 2;
            lock (_items)
            {
                int cItems = _items.Length;
                double northAngle = Math.PI;
                if (_separationAngle != 0)
                {
                    // For example, with 4 items and tolerance 0.2, the slots tried are π, 4.712, 0
                    // and 1.571. An angle of 1.62 is 0.049 from 1.571, which is under 0.1, so it
                    // snaps to 1.571.
                    for (int ix = 0; ix < cItems; ix++)
                    {
                        // See if we're in the zone to snap us to one of the angles.
                        if (Math.Abs(adjustedAngle - northAngle) < halfTolerance ||
                            (northAngle.Near(0.0, 0.01) && (Math.Abs(adjustedAngle - Math.PI * 2) < halfTolerance)))
                        {
                            adjustedAngle = northAngle;
                            break;
                        }
                        northAngle = NormalizeAngle(northAngle + _separationAngle);
                    }
                }
            }
            return adjustedAngle;
        }
        #endregion
        #region Board Aware Control

        #region Touch & Mouse
        /// <summary>
        /// Starts a possible rotation when the contact lands on an icon; a contact anywhere else
        /// gets null rotation data and is ignored by move and up.
        /// </summary>
        public override void OnContactDown(int contactId, Point pt, Size size)
        {
            base.OnContactDown(contactId, pt, size);

            // Capturing the mouse keeps move and up events arriving while the pointer leaves the
            // control during a drag.
            if (contactId == (int)MouseContactID.MOUSE)
            {
                // When forwarding mouse events, give us mouse capture.
                CaptureMouse();
            }

            ContactStateInfo csi = GetContactStateInfo(contactId);
            if (csi != null)
            {
                CircleControlItem item = HitTest(pt);
                if (item != null)
                {
                    DragState ds = new DragState();
                    // Board pixel density for this contact sets the drag threshold and the
                    // control's display scale factor.
                    double density = BoardAwareConsumer.GetCalculatedBoardPixelDensity(contactId, _helper.GetSBSDKConnector());
                    this.SetDisplayScaleFactor(density);
                    ds.StartDrag(pt, density);
                    _dragStates[contactId] = ds;

                    item.IsPressed = true;

                    // When the wheel is spinning, it is frozen where it is shown. Removing a
                    // storyboard in WPF drops the animated value back to the base value, so the
                    // shown angles are read first and written back, normalized, afterwards.
                    if (sbSpin != null)
                    {
                        lock (_items)
                        {
                            double[] shownAngles = new double[_items.Length];
                            for (int ix = 0; ix < _items.Length; ix++)
                            {
                                shownAngles[ix] = _items[ix].Angle;
                            }
                            sbSpin.Remove();
                            for (int ix = 0; ix < _items.Length; ix++)
                            {
                                _items[ix].Angle = NormalizeAngle(shownAngles[ix]);
                            }
                        }
                    }
                    // false makes this drag raise selection events.
                    csi.userData = CreateRotateStateData(false);
                }
                else
                {
                    // Null rotation data makes move and up skip this contact.
                    csi.userData = null;
                }
            }
        }

        public override void OnContactMove(int contactId, Point pt, Size size)
        {
            ContactStateInfo csi = GetContactStateInfo(contactId);
            // Rotation happens only for a pressed contact that began on an icon and only once
            // csi.possibleClick is false.
            if (csi != null && csi.ContactDown && csi.possibleClick == false && csi.userData != null)
            {
                RotateData rd = csi.userData as RotateData;
                if (rd != null)
                {
                    // Figure out if we're actually in a drag state, and get rid of
                    // small jitters.
                    DragState ds = null;
                    // A DragState is made here if contact down did not store one for this id.
                    if (_dragStates.ContainsKey(contactId) == false)
                    {
                        ds = new DragState();

                        ds.StartDrag(pt, BoardAwareConsumer.GetCalculatedBoardPixelDensity(contactId, _helper.GetSBSDKConnector()));
                        _dragStates[contactId] = ds;
                    }
                    else
                    {
                        ds = _dragStates[contactId];
                    }

                    Point ptChanged;
                    // The wheel updates only when the drag filter reports a change and the contact
                    // has passed the drag threshold, which filters out small jitters.
                    bool shouldUpdate = (ds.ContinueDrag(pt, out ptChanged) && ds.DidDrag == true);

                    if (shouldUpdate)
                    {
                        // The rotation is the pointer's angle about the center at the start minus
                        // its current angle, both from Atan2 in screen coordinates where y grows
                        // downward. For example, a start straight to the right (0) and a current
                        // point straight below (π/2) give a rotateSum of -π/2.
                        double xDeltaOrigin = (csi.PtStart.X - _ptCenter.X);
                        double yDeltaOrigin = (csi.PtStart.Y - _ptCenter.Y);
                        double angleStart = Math.Atan2(yDeltaOrigin, xDeltaOrigin);

                        double xDelta = (pt.X - _ptCenter.X);
                        double yDelta = (pt.Y - _ptCenter.Y);
                        double angle = Math.Atan2(yDelta, xDelta);
                        double rotatedSum = (angleStart - angle);

                        rd.rotateSum = rotatedSum;
                        // While snapped, the item at north is reported with the final flag set;
                        // when not snapped, a null item is reported instead.
                        if (RotateItemsTo(rd))
                        {
                            if (rd.shouldIssueEvents && ToolbarItemSelected != null)
                            {
                                ToolbarItemSelected(this, new ToolbarItemSelectedEventArgs(_northItem, false, false, GestureType.TOUCH, true));
                                rd.ItemSelectionTriggered = true;
                            }
                        }
                        else if (rd.shouldIssueEvents && ToolbarItemSelected != null)
                        {
                            ToolbarItemSelected(this, new ToolbarItemSelectedEventArgs(null, false, false, GestureType.TOUCH, true));
                        }
                    }
                }
            }
            base.OnContactMove(contactId, pt, size);
        }

        /// <summary>
        /// Ends a drag. If the contact really dragged, the wheel snaps to the nearest slot and the
        /// north item is reported; a tap leaves the angles alone and is handled by the click
        /// handler.
        /// </summary>
        public override void OnContactUp(int contactId, Point pt, Size size)
        {
            ContactStateInfo csi = GetContactStateInfo(contactId);
            if (csi != null && csi.ContactDown && csi.userData != null)
            {
                RotateData rd = csi.userData as RotateData;
                if (rd != null)
                {
                    // Figure out if we're actually in a drag state, and get rid of
                    // small jitters.
                    DragState ds = null;
                    if (_dragStates.ContainsKey(contactId))
                    {
                        ds = _dragStates[contactId];
                    }

                    double xDeltaOrigin = (csi.PtStart.X - _ptCenter.X);
                    double yDeltaOrigin = (csi.PtStart.Y - _ptCenter.Y);
                    double angleStart = Math.Atan2(yDeltaOrigin, xDeltaOrigin);

                    double xDelta = (pt.X - _ptCenter.X);
                    double yDelta = (pt.Y - _ptCenter.Y);
                    double angle = Math.Atan2(yDelta, xDelta);
                    double rotatedSum = (angleStart - angle);

                    if (ds != null && ds.DidDrag == true)
                    {
                        // Commits only a rotation larger than 0.1 rad (about 5.7°), or one that
                        // already produced a snapped selection during the drag.
                        if (Math.Abs(rotatedSum) > 0.1 || rd.ItemSelectionTriggered == true)
                        {
                            rd.rotateSum = rotatedSum;
                            // With the tolerance equal to the slot angle, any angle strictly less
                            // than half a slot from a slot snaps to it, so the wheel comes to rest
                            // aligned.
                            RotateItemsTo(rd, _separationAngle);
                            if (rd.shouldIssueEvents && ToolbarItemSelected != null)
                            {
                                ToolbarItemSelected(this, new ToolbarItemSelectedEventArgs(
                                    _northItem, false, true,
                                    GestureType.TOUCH
                                    ));
                            }
                        }
                    }
                }
            }

            // Clears the pressed look on all icons, whichever contact ended.
            lock (_items)
            {
                foreach (CircleControlItem item in _items)
                {
                    item.IsPressed = false;
                }
            }

            base.OnContactUp(contactId, pt, size);

            if (contactId == (int)MouseContactID.MOUSE)
            {
                // When forwarding mouse events, release mouse capture.
                ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Finds the wheel icon under a point by hit testing this control, then walking up from the
        /// element that was hit to its CircleControlItem parent. It returns null when no icon is
        /// hit.
        /// </summary>
        private CircleControlItem HitTest(Point pt)
        {
            CircleControlItem result = null;
            IInputElement el = this.InputHitTest(pt);
            if (el != null && el is UIElement)
            {
                result = (el as UIElement).FindParent<CircleControlItem>();
            }

            return result;
        }
        #endregion
        #endregion

        #region Main Icon Slide-in
        /// <summary>
        /// A tap on an icon either spins it to the top over 500 ms or, when no spin applies,
        /// selects it at once.
        /// </summary>
        private void CircleIconsControl_Click(object sender, EventArgs e)
        {
            bool spinCreated = false;
            BoardGridClickEventArgs args = e as BoardGridClickEventArgs;
            if (args != null)
            {
                CircleControlItem item = HitTest(args.Location);
                if (item != null)
                {
                    if (sbSpin != null)
                    {
                        sbSpin.Remove();
                        sbSpin = null;
                    }
                    // Only items with a tray panel, or the selection and finger items, are spun to
                    // the top; any other item is reported at once without moving the wheel.
                    if (item.ToolbarItem.TrayPanel != null || 
                        item.ToolbarItem.Name == "selectionToolbarItem" ||
                        item.ToolbarItem.Name == "fingerToolbarItem")
                    {
                        // Spin this item to the top.
                        sbSpin = CreateSpinAnimation(item, 500);
                        spinCreated = sbSpin != null;
                    }

                    // Also covers a spinning item that was already within 0.1 rad of north,
                    // because then no storyboard is created.
                    if (sbSpin == null && ToolbarItemSelected != null)
                    {
                        ToolbarItemSelected(this, new ToolbarItemSelectedEventArgs(item.ToolbarItem, false, true, GestureType.TOUCH, true));
                    }
                }
            }

            // A null-item selection is raised when the spin starts, and sbSpin_Completed raises
            // the real one once the item reaches north.
            if (spinCreated)
            {
                if (ToolbarItemSelected != null)
                {
                    ToolbarItemSelected(this, new ToolbarItemSelectedEventArgs(null, true, true, GestureType.TOUCH, true));
                }   
                sbSpin.Completed += new EventHandler(sbSpin_Completed);
                sbSpin.Begin();
            }
        }
        
        /// <summary>
        /// Explicitly select a toolbar item.
        /// </summary>
        /// <param name="item"></param>
        internal void SelectToolbarItem(ToolbarItem item)
        {
            // Same flow as a tap but with a 1 ms spin, and the immediate event carries different
            // flags. Items are matched by ToolbarItem reference, not by Name.
            CircleControlItem controlItem = null;
            lock (_items)
            {
                // Don't compare Name, compare Toolbaritem.
                foreach (CircleControlItem i in _items)
                {
                    if (i.ToolbarItem == item)
                    {
                        controlItem = i;
                        break;
                    }
                }

                if (controlItem != null)
                {
                    if (sbSpin != null)
                    {
                        sbSpin.Remove();
                        sbSpin = null;
                    }
                    // Same spin rule as a tap: items with a tray panel, or the selection and
                    // finger items, are spun to the top.
                    if (controlItem.ToolbarItem.TrayPanel != null || controlItem.ToolbarItem.Name == "selectionToolbarItem" ||
                        controlItem.ToolbarItem.Name == "fingerToolbarItem")
                    {
                        // Spin this item to the top.
                        sbSpin = CreateSpinAnimation(controlItem, 1);
                    }

                    if (sbSpin == null && ToolbarItemSelected != null)
                    {
                        ToolbarItemSelected(this, new ToolbarItemSelectedEventArgs(controlItem.ToolbarItem, true, true, GestureType.TOUCH, true));
                    }
                }
            }

            if (sbSpin != null)
            {
                if (ToolbarItemSelected != null)
                {
                    ToolbarItemSelected(this, new ToolbarItemSelectedEventArgs(null, true, true, GestureType.TOUCH, true));
                }   
                sbSpin.Completed += new EventHandler(sbSpin_Completed);
                sbSpin.Begin();   
            }
        }

        /// <summary>
        /// Finalizes any spin. The storyboard is removed, the recorded targets are written as real
        /// angles, all icons are realigned to exact slots around the new north item, and that item
        /// is reported unless this was the opening spin. Each stage logs its own exception so the
        /// later stages still run.
        /// </summary>
        private void sbSpin_Completed(object sender, EventArgs e)
        {
            if (sbSpin != null)
            {
                // Removing the storyboard drops Angle back to its base value, so the recorded
                // target angles must be applied next.
                sbSpin.Remove();
                sbSpin = null;

                // We just did a spin! Find out the item that should be north and align them.
                CircleControlItem targetItem = null;
                try
                {
                    lock (_animationTargetLock)
                    {
                        foreach (CircleControlItem item in animationTargetValues.Keys)
                        {
                            // Targets were stored unnormalized, for example π/2 plus 2π after the
                            // arrival spin, so each is brought back into [0, 2π).
                            item.Angle = NormalizeAngle(animationTargetValues[item]);

                            if (item.Angle.Near(Math.PI, 0.01))
                            {
                                targetItem = item;
                                _northItem = item.ToolbarItem;
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    Logger.LogException("CircleIconsControl:sbSpin_Completed (1)", exp);
                }

                lock (_items)
                {
                    try
                    {
                        if (targetItem != null)
                        {
                            int cItems = _items.Length;

                            // Realign North to true-north.
                            int indexItem = -1;
                            for (int ix = 0; ix < cItems; ix++)
                            {
                                if (_items[ix] == targetItem)
                                {
                                    indexItem = ix;
                                    break;
                                }
                            }

                            // Clears rounding drift by placing the north item at exactly π and
                            // each following item one slot further on. For example, with 4 items
                            // and north at index 2, items 2, 3, 0 and 1 get π, 3π/2, 0 and π/2.
                            if (indexItem != -1)
                            {
                                for (int ix = 0; ix < cItems; ix++)
                                {
                                    _items[(ix + indexItem) % cItems].Angle = NormalizeAngle(Math.PI + (_separationAngle * ix));
                                }
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        Logger.LogException("CircleIconsControl:sbSpin_Completed (2)", exp);
                    }
                }

                try
                {
                    lock (_animationTargetLock)
                    {
                        animationTargetValues.Clear();
                    }

                    // The opening spin only realigns; it raises no selection.
                    if (_arrivalSpinActive)
                    {
                        _arrivalSpinActive = false;
                    }
                    else
                    {
                        if (this.ToolbarItemSelected != null && _northItem != null)
                        {
                            ToolbarItemSelected(this, new ToolbarItemSelectedEventArgs(
                                _northItem, false, true,
                                GestureType.TOUCH
                                ));
                        }
                    }
                }
                catch (Exception exp)
                {
                    Logger.LogException("CircleIconsControl:sbSpin_Completed (3)", exp);
                }
            }
        }

        /// <summary>
        /// This should be used by external consumers.
        /// Description of the item that's visible in the North location. It can change at any time, unfortunately.
        /// </summary>
        public ToolbarItem NorthToolbarItem
        {
            // Returns whatever the last rotation, spin creation or reset stored.
            get { return _northItem; }
            set { _northItem = value; }
        }

        /// <summary>
        /// Create a storyboard to animate the circle so one of the items is shown at the
        /// North / Top position.
        /// </summary>
        /// <param name="itemToShow"></param>
        /// <param name="durationMs"></param>
        /// <returns></returns>
        public Storyboard CreateSpinAnimation(CircleControlItem itemToShow, double durationMs)
        {
            // Every icon is shifted by the amount that brings itemToShow to π. An item at π/2
            // gives +π/2, and one at 3π/2 gives -π/2, so the wheel turns whichever way the
            // difference points.
            double angleShown = itemToShow.Angle;

            // PI is the North position. If this item is already near North, don't do anything at all.
            double angleAdjust = Math.PI - angleShown;
            if (Math.Abs(angleAdjust) < 0.1)
            {
                return null;
            }

            TimeSpan dur = TimeSpan.FromMilliseconds(durationMs);
            Storyboard sb = new Storyboard();

            lock (_animationTargetLock)
            {
                foreach (UIElement el in Children)
                {
                    if (el is CircleControlItem)
                    {
                        CircleControlItem item = el as CircleControlItem;
                        double newAngle = item.Angle + angleAdjust;

                        // North is updated as soon as the spin is built, before anything has
                        // moved.
                        if (NormalizeAngle(newAngle).Near(Math.PI, 0.01))
                        {
                            _northItem = item.ToolbarItem;
                        }

                        // Records the end angle for sbSpin_Completed, which applies it once the
                        // storyboard has been removed.
                        animationTargetValues[item] = item.Angle + angleAdjust;
                        DoubleAnimation angleAnim = new DoubleAnimation(newAngle, dur);
                        Storyboard.SetTarget(angleAnim, item);
                        Storyboard.SetTargetProperty(angleAnim, new PropertyPath("Angle"));
                        sb.Children.Add(angleAnim);
                    }
                }
            }

            return sb;
        }

        /// <summary>
        /// Used to do the opening spin.
        /// </summary>
        /// <param name="angleOffset">Angle offset relative to our current positions.</param>
        /// <param name="durationMs"></param>
        /// <returns></returns>
        public Storyboard CreateSpinAnimationByAngle(double angleOffset, double durationMs)
        {
            // Builds a spin that turns every icon by angleOffset. Each animation waits 800 ms,
            // then eases in and out with a cubic curve. A full 2π turn leaves the icons in their
            // original slots.
            TimeSpan dur = TimeSpan.FromMilliseconds(durationMs);
            Storyboard sb = new Storyboard();

            lock (_animationTargetLock)
            {
                foreach (UIElement el in Children)
                {
                    if (el is CircleControlItem)
                    {
                        CircleControlItem item = el as CircleControlItem;
                        double currentAngle = item.Angle;

                        animationTargetValues[item] = item.Angle + angleOffset;
                        DoubleAnimation angleAnim = new DoubleAnimation(item.Angle + angleOffset, dur);
                        Storyboard.SetTarget(angleAnim, item);
                        Storyboard.SetTargetProperty(angleAnim, new PropertyPath("Angle"));
                        angleAnim.BeginTime = TimeSpan.FromMilliseconds(800);
                        PowerEase power = new PowerEase();
                        power.Power = 3;
                        power.EasingMode = EasingMode.EaseInOut;
                        angleAnim.EasingFunction = power;
                        sb.Children.Add(angleAnim);
                    }
                }
            }
            return sb;
        }

        #endregion

        #region Animations
        #region Interaction State change
        /// <summary>
        /// External callers set this state to tell us what we're supposed to be looking like right now.
        /// </summary>
        public InteractionState InteractionState
        {
            get
            {
                return (InteractionState)this.GetValue(InteractionStateProperty);
            }

            set
            {
                this.SetValue(InteractionStateProperty, value);
            }
        }

        // Using a DependencyProperty as the backing store for InteractionState.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty InteractionStateProperty =
            DependencyProperty.Register("InteractionState", typeof(InteractionState), typeof(CircleIconsControl),
                new UIPropertyMetadata(InteractionState.Hidden, OnInteractionStatePropertyChanged));

        /// <summary>
        /// Routes the static dependency property callback to the instance that changed.
        /// </summary>
        private static void OnInteractionStatePropertyChanged(DependencyObject obj,
        DependencyPropertyChangedEventArgs args)
        {
            CircleIconsControl theControl = obj as CircleIconsControl;

            theControl.OnInteractionStateChanged(args);
        }

        private void OnInteractionStateChanged(DependencyPropertyChangedEventArgs args)
        {
            InteractionState oldState = (InteractionState)args.OldValue;
            InteractionState newState = (InteractionState)args.NewValue;

            // We need to reset our rotation now..
            if (newState == InteractionState.Hidden)
            {
                // Hiding puts the first item back at north, so the next show starts from the built
                // layout.
                ResetRotation();
            }
        }
        /// <summary>
        /// Shows the wheel by switching to Active; the opening spin is started separately by
        /// StartArrivalSpin.
        /// </summary>
        internal void StartArrivalAnimation()
        {
            InteractionState = InteractionState.Active;
        }

        /// <summary>
        /// Turns the wheel through one full revolution in 900 ms after the 800 ms delay set in
        /// CreateSpinAnimationByAngle. The flag keeps completion from raising a selection.
        /// </summary>
        private void StartArrivalSpin()
        {
            sbSpin = CreateSpinAnimationByAngle(Math.PI * 2, 900);

            _arrivalSpinActive = true;
            sbSpin.Completed += new EventHandler(sbSpin_Completed);
            sbSpin.Begin();
        }

        /// <summary>
        /// Both storyboards target the current icons, so they are rebuilt each time
        /// GenerateControlsForItems replaces them.
        /// </summary>
        private void InitInteractionStateAnimations()
        {
            sbToIdleAnimation = CreateActiveToIdleAnimation();
            sbIdleToActiveAnimation = CreateIdleToActiveAnimation();
        }

        /// <summary>
        /// Maps a state to its rest ring and icon opacities using the constants above; Hidden and
        /// any other state not listed get zero for both.
        /// </summary>
        private void GetTargetOpacitiesForAnimationState(InteractionState state,
            out double ringOpacity, out double iconOpacity)
        {
            switch (state)
            {
                case InteractionState.Active:
                    {
                        ringOpacity = ringOpacityActive;
                        iconOpacity = iconOpacityActiveInactive;
                    }
                    break;
                case InteractionState.Idle:
                    {
                        ringOpacity = ringOpacityOther;
                        iconOpacity = iconOpacityActiveInactive;
                    }
                    break;
                default:
                    {
                        ringOpacity = ringOpacityOther;
                        iconOpacity = iconOpacityOther;
                    }
                    break;
            }
        }

        /// <summary>
        /// One storyboard that fades every icon from 0 to 1 over 175 ms, all starting together.
        /// </summary>
        private Storyboard CreateIdleToActiveAnimation()
        {
            TimeSpan dur = TimeSpan.FromMilliseconds(durationMs);
            TimeSpan offset = TimeSpan.FromMilliseconds(0);

            Storyboard sb = new Storyboard();
            PropertyPath oPP = new PropertyPath("Opacity");            

            lock (_items)
            {
                DoubleAnimation[] aniOpacity = new DoubleAnimation[_items.Length];
                int ixi = 0;

                foreach (CircleControlItem item in _items)
                {
                    aniOpacity[ixi] = new DoubleAnimation(0, 1, dur);
                    aniOpacity[ixi].BeginTime = offset;
                    Storyboard.SetTargetProperty(aniOpacity[ixi], oPP);
                    Storyboard.SetTarget(aniOpacity[ixi], item);
                    sb.Children.Add(aniOpacity[ixi]);
                    ++ixi;
                }
            }

            if (sb.Children.Count > 0)
            {
                // Finishing a fade resets opacities through sb_Completed whenever sbActive is set.
                sb.Completed += new EventHandler(sb_Completed);
                return sb;
            }
            return sb;
        }

        /// <summary>
        /// Mirror of the fade-in: every icon goes from 1 to 0 over 175 ms.
        /// </summary>
        private Storyboard CreateActiveToIdleAnimation()
        {
            TimeSpan dur = TimeSpan.FromMilliseconds(durationMs);
            TimeSpan offset = TimeSpan.FromMilliseconds(0);

            Storyboard sb = new Storyboard();
            PropertyPath oPP = new PropertyPath("Opacity");

            lock (_items)
            {
                DoubleAnimation[] aniOpacity = new DoubleAnimation[_items.Length];
                int ixi = 0;

                foreach (CircleControlItem item in _items)
                {
                    aniOpacity[ixi] = new DoubleAnimation(1, 0, dur);
                    aniOpacity[ixi].BeginTime = offset;
                    Storyboard.SetTargetProperty(aniOpacity[ixi], oPP);
                    Storyboard.SetTarget(aniOpacity[ixi], item);
                    sb.Children.Add(aniOpacity[ixi]);
                    ++ixi;
                }
            }
            offset += dur;
            if (sb.Children.Count > 0)
            {
                sb.Completed += new EventHandler(sb_Completed);
                return sb;
            }
            return sb;
        }
        /// <summary>
        /// Builds an icon fade only when the start and end icon opacities differ. The ring values
        /// do not affect the result, and null is returned when nothing would animate.
        /// </summary>
        private Storyboard CreateInteractionStateAnimation(double ringOpacityStart, double ringOpacityEnd,
            double iconOpacityStart, double iconOpacityEnd, double durationMs)
        {
            TimeSpan dur = TimeSpan.FromMilliseconds(durationMs);
            Storyboard sb = new Storyboard();
            TimeSpan offset = TimeSpan.FromMilliseconds(durationMs);
            PropertyPath oPP = new PropertyPath("Opacity");

            if (iconOpacityStart != iconOpacityEnd)
            {
                lock (_items)
                {
                    foreach (CircleControlItem item in _items)
                    {
                        DoubleAnimation aniItem = new DoubleAnimation(iconOpacityStart, iconOpacityEnd, dur);
                        Storyboard.SetTarget(aniItem, item);
                        Storyboard.SetTargetProperty(aniItem, oPP);
                        sb.Children.Add(aniItem);
                    }
                    offset += dur;
                }
            }

            if (sb.Children.Count > 0)
            {
                sb.Completed += new EventHandler(sb_Completed);
                return sb;
            }
            return null;
        }

        /// <summary>
        /// Removes the active storyboard so its held values no longer override the properties, then
        /// sets the rest opacities for whatever state is current.
        /// </summary>
        private void sb_Completed(object sender, EventArgs e)
        {
            if (sbActive != null)
            {
                sbActive.Remove();
                sbActive = null;

                // Reset all the explicitly-set properties to match the rest state.
                SetOpacitiesForInteractionState(InteractionState);
            }
        }

        /// <summary>
        /// Writes rest opacities directly so icons look right even if an animation is removed or
        /// never finishes. Only the icon value is applied here, to each item's Opacity.
        /// </summary>
        private void SetOpacitiesForInteractionState(InteractionState state)
        {
            double ringOpacity, iconOpacity;

            this.GetTargetOpacitiesForAnimationState(state, out ringOpacity, out iconOpacity);
            // Explicitly set animated props so nothing breaks if we miss a beat in our state machine.
            lock (_items)
            {
                foreach (CircleControlItem item in _items)
                {
                    item.Opacity = iconOpacity;
                }
            }
        }
        #endregion Interaction State change
        #endregion Animations
    }
}
