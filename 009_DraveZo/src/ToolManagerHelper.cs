using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace DraveZo
{
    /// <summary>
    /// Reads tool change and annotation XML fragments: the tool element (e.g. &lt;polyline
    /// points="10,20 30,40"/&gt;), then &lt;meta source="..."/&gt; and &lt;tool_meta_data
    /// pointer_id="..."/&gt;.
    /// </summary>
    public static class ToolManagerHelper
    {
        public static bool IsToolChangeFromNotebook(string toolChangeXML)
        {
            XmlElement meta = FindElement(toolChangeXML, "meta");
            return meta != null && meta.GetAttribute("source") == "Notebook";
        }

        public static bool IsToolChangeFromSMARTInk(string toolChangeXML)
        {
            XmlElement meta = FindElement(toolChangeXML, "meta");
            return meta != null && meta.GetAttribute("source") == "SMARTInk";
        }

        /// <summary>
        /// The tool_meta_data source (e.g. "software"); null without tool_meta_data, "" without
        /// the attribute.
        /// </summary>
        public static string GetToolMetaDataSource(string toolChangeXML)
        {
            XmlElement meta = FindElement(toolChangeXML, "tool_meta_data");
            return meta == null ? null : meta.GetAttribute("source");
        }

        /// <summary>
        /// The tool_meta_data mode (e.g. "pen", "finger", "eraser"); null without tool_meta_data, ""
        /// without the attribute.
        /// </summary>
        public static string GetToolMetaDataMode(string toolChangeXML)
        {
            XmlElement meta = FindElement(toolChangeXML, "tool_meta_data");
            return meta == null ? null : meta.GetAttribute("mode");
        }

        /// <summary>
        /// -1 when there is no tool_meta_data, no pointer_id or no number in it.
        /// </summary>
        public static int GetPointerIDFromToolchange(string toolChangeXML)
        {
            int result;
            XmlElement meta = FindElement(toolChangeXML, "tool_meta_data");
            if (meta == null || !int.TryParse(meta.GetAttribute("pointer_id"), out result))
                return -1;
            return result;
        }

        public static ToolType GetToolTypeFromXMLAnnotation(string xmlAnnotation)
        {
            return InkTool.FromXML(xmlAnnotation).ToolType;
        }

        /// <summary>
        /// The tool element's "points" list, as pairs of numbers split by commas or spaces; an odd
        /// trailing number is dropped. Empty for an unknown tool.
        /// </summary>
        public static List<System.Windows.Point> GetPointsFromXMLAnnotation(string xmlAnnotation, ToolType type)
        {
            List<System.Windows.Point> points = new List<System.Windows.Point>();
            XmlElement tool = ToolElement(xmlAnnotation);
            if (type == ToolType.stpeUnknown || tool == null)
                return points;

            string[] values = tool.GetAttribute("points").Split(new[] { ' ', ',', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i + 1 < values.Length; i += 2)
            {
                points.Add(new System.Windows.Point(double.Parse(values[i], CultureInfo.InvariantCulture), double.Parse(values[i + 1], CultureInfo.InvariantCulture)));
            }
            return points;
        }

        /// <summary>
        /// The first element of the fragment, which names the tool; null if there is none.
        /// </summary>
        internal static XmlElement ToolElement(string xml)
        {
            XmlElement root = ParseFragment(xml);
            if (root != null)
            {
                foreach (XmlNode node in root.ChildNodes)
                {
                    if (node is XmlElement)
                        return (XmlElement)node;
                }
            }
            return null;
        }

        private static XmlElement FindElement(string xml, string name)
        {
            XmlElement root = ParseFragment(xml);
            return root == null ? null : root[name];
        }

        /// <summary>
        /// Loads the fragment under a temporary root, as it holds several sibling elements; null
        /// when it is empty or no XML.
        /// </summary>
        private static XmlElement ParseFragment(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml("<ToolChange></ToolChange>");
                XmlDocumentFragment fragment = doc.CreateDocumentFragment();
                fragment.InnerXml = xml.Trim();
                doc.DocumentElement.AppendChild(fragment);
                return doc.DocumentElement;
            }
            catch (XmlException)
            {
                return null;
            }
        }
    }
}
