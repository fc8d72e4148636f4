using System.Windows.Media;

namespace DraveZo
{
    /// <summary>One of the creative pens the pen panel offers by default.</summary>
    public class CreativePenConfig : CustomInkTool
    {
        public CreativePenConfig(CreativePens.StandardCreativePenTypes creativeType, Color color, double penWidth)
            : base(creativeType, color, penWidth)
        {
        }
    }
}
