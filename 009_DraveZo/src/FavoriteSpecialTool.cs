using System;
using System.Xml;

namespace DraveZo
{
    /// <summary>
    /// A favourite that launches a screen tool instead of selecting an ink tool; kept in XML as
    /// &lt;special_tool type="Spotlight" /&gt;.
    /// </summary>
    public class FavoriteSpecialTool : InkTool
    {
        private const string ElementName = "special_tool";

        public FavoriteSpecialTool(FavoriteSpecialToolType specialToolType)
        {
            SpecialTooType = specialToolType;
        }

        public FavoriteSpecialToolType SpecialTooType { get; private set; }

        public override string ToXML()
        {
            return "<" + ElementName + " type=\"" + SpecialTooType + "\" />";
        }

        /// <summary>The special tool the XML describes; null for any other XML.</summary>
        public static FavoriteSpecialTool FromXML(string xml)
        {
            XmlElement element = ToolManagerHelper.ToolElement(xml);
            FavoriteSpecialToolType type;
            if (element == null || element.LocalName != ElementName ||
                !Enum.TryParse(element.GetAttribute("type"), out type))
            {
                return null;
            }
            return new FavoriteSpecialTool(type);
        }
    }
}
