using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using VellaNia.Creative;
using DraveZo;
using DraveZo.BrushPattern;

namespace VellaNia
{
    /// <summary>
    /// Draws textured brush strokes as a chain of framework elements, each capped at
    /// SplitThreshhold points so no single element grows without limit.
    /// </summary>
    internal class BrushPatternInk : InkBase
	 {

		 // Variables
		 private BrushPatternPenFrameworkElement _fwElement;
		 private Boolean _strokeStarted;

		 // Constructors
		 public BrushPatternInk(BrushPatternMap map, PenTypes penType, Color color, double penWidth)
			  : base(color, penWidth)
		 {
			 // Set the pattern map
			 _patternMap = map;
			 _brushColor = color;

			 // Set the pen type
			 _penType = penType;

			 // Paintbrush1 splits every 50 points instead of 200, so its elements stay smaller.
			 if (_penType == PenTypes.Paintbrush1)
			 {
				 _patternID = PatternID.Paintbrush1;
				 this.SplitThreshhold = 50;
			 }
			 else if (_penType == PenTypes.Brush1)
			 {
				 _patternID = PatternID.Brush1;
			 }
		 }

		 private void InitializeNewStroke(InkPoint point)
		 {
			 _fwElement = new BrushPatternPenFrameworkElement(_patternMap, _patternID, point, _penWidth, _brushColor);
			 this._lastActualPoint = point;
			 _fwElement.RenderTransform = new MatrixTransform(this._matrix);
			 _uiElements.Add(_fwElement);
		 }
		 private void InitializeNewStroke(List<InkPoint> points)
		 {
			 _fwElement = new BrushPatternPenFrameworkElement(_patternMap, _patternID, points, _penWidth, _brushColor);
			 this._lastActualPoint = points[points.Count - 1];

			 _fwElement.RenderTransform = new MatrixTransform(this._matrix);
			 _uiElements.Add(_fwElement);
		 }

		 public override bool AddPoint(InkPoint point)
		 {
			 base.AddPoint(point);
			 bool pathBoundsChanged = false;

			 // A new element is started for the first point and whenever the current element
			 // reaches the split threshold.
			 if ((!_strokeStarted) || ShouldSplitStroke())
			 {
				 if (_strokeStarted)
				 {
					 pathBoundsChanged = true;
					 // The new segment begins at the last point drawn so the visible stroke has no
					 // gap at the join.
					 this.InitializeNewStroke(_lastActualPoint);
					 // The element can return an adjusted last point; it becomes the start of the
					 // next split.
					 InkPoint? lastPoint = _fwElement.AddPoint(point);
					 if (lastPoint.HasValue)
						 this._lastActualPoint = lastPoint.Value;
				 }
				 else
				 {
					 _strokeStarted = true;
					 this.InitializeNewStroke(point);
					 pathBoundsChanged = true;
				 }
			 }
			 else
			 {
				 InkPoint? lastPoint = _fwElement.AddPoint(point);
				 if (lastPoint.HasValue)
					 this._lastActualPoint = lastPoint.Value;
			 }

			 return pathBoundsChanged;
		 }
		 public override bool CompleteStroke(InkPoint point)
		 {
			  base.CompleteStroke(point);

			  // The element points replace _points, so the stored stroke matches what was actually
			  // rendered.
			  _points = new List<DraveZo.InkPoint>();
			  foreach (var element in _uiElements)
			  {
					if (element is BrushPatternPenFrameworkElement)
					{
						 _points.AddRange((element as BrushPatternPenFrameworkElement).Points);
					}
			  }

			  if (this._shouldHaveClickHelper)
					return AddClickHelper();

			  return (Points.Count > 0);
		 }

		 private bool ShouldSplitStroke()
		 {
			 // A null element counts as needing a split.
			 return ((_fwElement == null) || ((_fwElement != null) && (_fwElement.PointCount >= this.SplitThreshhold)));
		 }

	    private int SplitThreshhold = 200;
	    protected bool _shouldHaveClickHelper;

	    private int ClearPathElements(List<UIElement> uiElements)
	    {
		    if (uiElements != null)
		    {
			    var num = uiElements?.Count ?? 0;
			    uiElements.Clear();
			    return num;
		    }
		    return 0;
	    }
	    public override bool RedrawPath()
	    {
		    if (this._uiElements.Count == 0)
			    return false;

		    // Existing elements are discarded and rebuilt from Points using the same split rules
		    // as SplitAnnotation.
		    this.ClearPathElements(this._uiElements);

		    List<InkPoint> newPoints = null;
		    for (int i = 0, lastPtInd = this.Points.Count; i < lastPtInd; i++)
		    {
			    // A new segment starts at the threshold or wherever the previous point is not
			    // connected to this one, so gaps in the ink stay gaps.
			    if ((newPoints == null)
				    || (newPoints.Count >= this.SplitThreshhold)
				    || ((i != 0) && !this.Points[i - 1].IsConnectedToNext))
			    {
				    if (newPoints != null)
				    {
					    this.InitializeNewStroke(newPoints);
				    }
				    newPoints = new List<InkPoint>();
				    this._strokeStarted = true;
				    newPoints.Add(this.Points[i]);
			    }
			    else
			    {
				    newPoints.Add(this.Points[i]);
			    }
		    }
		    if (newPoints != null)
		    {
			    this.InitializeNewStroke(newPoints);
		    }

		    return true;
	    }

	    /// <summary>
	    /// Produces one ink object per segment, each with the current matrix applied. Empty inks
	    /// are dropped, so an empty stroke gives an empty list.
	    /// </summary>
	    public override List<InkBase> SplitAnnotation()
	    {
			List<InkBase> inkList = new List<InkBase>();

            BrushPatternInk curInk = (BrushPatternInk)this.NewInk();
			inkList.Add(curInk);

			List<InkPoint> newPoints = null;

			for (int i = 0, lastPtInd = this.Points.Count; i < lastPtInd; i++)
			{
			    if ((newPoints == null) || (newPoints.Count >= this.SplitThreshhold) ||
			        ((i != 0) && !this.Points[i - 1].IsConnectedToNext))
			    {
			        if ((newPoints != null) && (newPoints.Count > 0))
			        {
			            curInk.InitWithPoints(newPoints);
			            curInk = (BrushPatternInk)this.NewInk();
			            inkList.Add(curInk);
			        }
			        newPoints = new List<InkPoint>();
			        newPoints.Add(this.Points[i]);
			    }
			    else
			    {
			        newPoints.Add(this.Points[i]);
			    }
			}
			if ((newPoints != null) && (newPoints.Count > 0))
			    curInk.InitWithPoints(newPoints);
			// Iterating backwards lets RemoveAt run without skipping entries.
			for (int i = inkList.Count - 1; i >= 0; i--)
			{
				if (inkList[i].Points.Count == 0)
					inkList.RemoveAt(i);
				else
					inkList[i].Transform(this.Matrix);
			}

		    return inkList;

		}
		public override InkBase NewInk()
		{
			return new BrushPatternInk(this._patternMap, this._penType, this._color, this._penWidth);
		}
		protected void InitWithPoints(List<InkPoint> pts)
		{
		    foreach (InkPoint point in pts)
		    {
		        base.AddPoint(point);
		    }
		    this.InitializeNewStroke(pts);
		    // The last point is passed to CompleteStroke on the base class, which avoids this
		    // class's override and its rebuild of _points.
		    base.CompleteStroke(pts.Last());
		}

		public override void ApplyTransform(Matrix mat)
		 {
			 base.ApplyTransform(mat);
		 }
		 public override void Transform(Matrix mat)
		 {
			 base.Transform(mat);
		 }

	    private PenTypes _penType = PenTypes.Brush1;
	    private long _timestamp_prev_p0 = DateTime.Now.Ticks;
	    private InkPoint _lastActualPoint;
	    private Color _brushColor;
	    private BrushPatternMap _patternMap;
	    private PatternID _patternID;
	 }
}
