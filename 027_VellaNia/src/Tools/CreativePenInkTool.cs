namespace VellaNia.Tools
{
    internal class CreativePenInkTool : BaseInkTool
    {
        public override bool Init(int pointerId, DraveZo.InkTool tool, DraveZo.InkPoint ptStart, bool enablePointFiltering = true)
        {
            // This repeats the base setup, because this override does not call base.Init.
            _pointFilter = new Filters.AggregratePointProcessor(enablePointFiltering);
            _pointFilter.PointerDown(ptStart);

            VellaNia.InkBase ink = null;

            DraveZo.CustomInkTool customTool = tool as DraveZo.CustomInkTool;
            // Only creative pens, crayons and paintbrushes are accepted; any other tool returns
            // false and leaves _inkingObjs unchanged.
            if ((customTool == null) || (!customTool.IsCreativePen && !customTool.IsCrayon && !customTool.IsPaintbrush))
                return false;

            // Create the proper stroke based on the selected tool
            if (customTool.IsCreativeType(DraveZo.CreativePens.StandardCreativePenTypes.Blur))
            {
                ink = new CreativeBlurInk(customTool.PenWidth);
            }
            else if (customTool.IsCreativeType(DraveZo.CreativePens.StandardCreativePenTypes.RedBlueYellow))
            {
                ink = new CreativeRedBlueYellowInk(customTool.PenWidth);
            }
            else if (customTool.IsCreativeType(DraveZo.CreativePens.StandardCreativePenTypes.Tiled) || customTool.IsCreativeType(DraveZo.CreativePens.StandardCreativePenTypes.Sketch))
            {
                // Tiled and Sketch share one ink type and differ only in the brush the tool
                // supplies.
                ink = new TiledBrushCreativePen(customTool.PenWidth, customTool.GetBrushForCreativePen());
            }
            else if (customTool.IsCreativeType(DraveZo.CreativePens.StandardCreativePenTypes.Lines) || customTool.IsCreativeType(DraveZo.CreativePens.StandardCreativePenTypes.Shadow) || customTool.IsCreativeType(DraveZo.CreativePens.StandardCreativePenTypes.Wide) ||
                customTool.IsCreativeType(DraveZo.CreativePens.StandardCreativePenTypes.Cloud) || customTool.IsCreativeType(DraveZo.CreativePens.StandardCreativePenTypes.Dots) || customTool.IsCreativeType(DraveZo.CreativePens.StandardCreativePenTypes.Glow)     )
            {
                ink = new CreativeInk(customTool.Color, customTool.PenWidth, customTool.GetBrushForCreativePen());
            }
            else if (customTool.IsCreativeType(DraveZo.CreativePens.StandardCreativePenTypes.Strokes))
            {
                ink = new CreativeInk(customTool.Color, customTool.PenWidth, customTool.GetBrushForCreativePen());
                (ink as CreativeInk).SecondaryPenColor = customTool.SecondaryPenColor;
            }
            else if (customTool.IsCrayon || customTool.IsPaintbrush)
            {
                // This needs SetBrushPatternMap to have been called first; otherwise _patternMap
                // is null.
                ink = new BrushPatternInk(_patternMap, tool.PenType, customTool.Color, customTool.PenWidth);
            }

            // A creative pen whose type matches no branch leaves ink null, and Init returns false.
            if (ink != null)
            {
                _inkingObjs[pointerId] = ink;
                _inkingObjs[pointerId].AddPoint(ptStart);
                return true;
            }
            else
            {
                return false;
            }
        }
    }

}
