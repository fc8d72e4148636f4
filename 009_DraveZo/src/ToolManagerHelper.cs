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

        private static readonly int[] PenSizeWidths = { 1, 2, 3, 6, 10, 15, 21, 28 };

        /// <summary>The pen size a board pen width falls in: the first size at least as wide.</summary>
        public static PenSize GetInkToolPenWidthFromSB(int width)
        {
            for (int i = 0; i < PenSizeWidths.Length; i++)
            {
                if (width <= PenSizeWidths[i])
                    return (PenSize)i;
            }
            return PenSize.Maximum;
        }

        /// <summary>
        /// Reads a tool change: the stroke colour and width, whether it is a highlighter
        /// (hilighter="1") and whether it draws (a polyline), and every attribute of the tool
        /// element. Values the XML lacks are left as they are.
        /// </summary>
        public static void GetPenOptionsFromToolChange(string toolChangeXML, ref System.Windows.Media.Color color, ref int width,
            ref bool isHighlighter, ref bool isDrawing, ref Dictionary<string, object> attributes)
        {
            XmlElement tool = ToolElement(toolChangeXML);
            if (tool == null)
                return;
            isDrawing = tool.LocalName == "polyline";
            foreach (XmlAttribute attribute in tool.Attributes)
                attributes[attribute.Name] = attribute.Value;
            try
            {
                if (tool.HasAttribute("stroke"))
                    color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(tool.GetAttribute("stroke"));
            }
            catch (FormatException) { }
            int w;
            if (int.TryParse(tool.GetAttribute("stroke-width"), NumberStyles.Integer, CultureInfo.InvariantCulture, out w))
                width = w;
            isHighlighter = tool.GetAttribute("hilighter") == "1" || tool.GetAttribute("hilighter") == "true";
        }

        public static string SetPointerId(string toolChangeXML, int pointerId)
        {
            return SetToolMetaDataAttribute(toolChangeXML, "pointer_id", pointerId.ToString(CultureInfo.InvariantCulture));
        }

        public static string RemovePointerId(string toolChangeXML)
        {
            return RemoveToolMetaDataAttribute(toolChangeXML, "pointer_id");
        }

        /// <summary>Sets the tool_meta_data mode, e.g. "pen" or "finger".</summary>
        public static string SetMetadataMode(string toolChangeXML, string mode)
        {
            return SetToolMetaDataAttribute(toolChangeXML, "mode", mode);
        }

        /// <summary>Tags the ink with an attribution name; an empty name removes the tag.</summary>
        public static string SetAttributionTag(string toolChangeXML, string attributionName)
        {
            return string.IsNullOrEmpty(attributionName)
                ? RemoveToolMetaDataAttribute(toolChangeXML, "attribution")
                : SetToolMetaDataAttribute(toolChangeXML, "attribution", attributionName);
        }

        /// <summary>Marks the tool to apply from the next pen contact on.</summary>
        public static string SetNextPenContact(string toolChangeXML, bool nextPenContact)
        {
            return SetToolMetaDataAttribute(toolChangeXML, "next_pen_contact", nextPenContact ? "1" : "0");
        }

        /// <summary>Marks the tool change as sent by this program (meta source "SMARTInk").</summary>
        public static string SetSourceAsSMARTInk(string toolChangeXML)
        {
            return EditFragment(toolChangeXML, root => GetOrAddElement(root, "meta").SetAttribute("source", "SMARTInk"));
        }

        /// <summary>Sets an attribute of tool_meta_data, adding the element when there is none.</summary>
        public static string SetToolMetaDataAttribute(string toolChangeXML, string name, string value)
        {
            return EditFragment(toolChangeXML, root => GetOrAddElement(root, "tool_meta_data").SetAttribute(name, value ?? ""));
        }

        public static string RemoveToolMetaDataAttribute(string toolChangeXML, string name)
        {
            return EditFragment(toolChangeXML, root =>
            {
                if (root["tool_meta_data"] != null)
                    root["tool_meta_data"].RemoveAttribute(name);
            });
        }

        /// <summary>The fragment after the edit; unchanged when it is empty or no XML.</summary>
        private static string EditFragment(string xml, Action<XmlElement> edit)
        {
            XmlElement root = ParseFragment(xml);
            if (root == null)
                return xml;
            edit(root);
            return root.InnerXml;
        }

        private static XmlElement GetOrAddElement(XmlElement root, string name)
        {
            XmlElement element = root[name];
            if (element == null)
            {
                element = root.OwnerDocument.CreateElement(name);
                root.AppendChild(element);
            }
            return element;
        }

        /// <summary>An attribute of tool_meta_data; null without tool_meta_data, "" without the attribute.</summary>
        public static string GetToolMetaDataAttribute(string toolChangeXML, string name)
        {
            XmlElement meta = FindElement(toolChangeXML, "tool_meta_data");
            return meta == null ? null : meta.GetAttribute(name);
        }
    }
}
