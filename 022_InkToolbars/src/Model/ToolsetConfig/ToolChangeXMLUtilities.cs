/*
 * Edits tool XML as text, using case-insensitive regular expressions to replace, insert or remove
 * name="value" attributes, and wraps tool-change XML to stamp it with metadata. The public Replace
 * methods go through ReplaceProperty, which inserts a missing attribute right after the stroke
 * attribute and returns null when there is none, so callers must check for null. Marker values
 * come from two static per-style counters that the static constructor seeds and each marker
 * request increments. Because they are static, the counters persist across calls for the life of
 * the process.
 */
using static VellaNia.Ink;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Xml;
using DraveZo;

namespace InkToolbars.Model.ToolsetConfig
{
    public class ToolChangeXMLUtilities
    {
        /// <summary>
        /// This matches only an attribute named exactly stroke, because stroke-width and
        /// stroke-dasharray have a hyphen before the equals sign. It is the anchor for inserting
        /// missing attributes.
        /// </summary>
        private const string regexStroke    = "stroke=\".*?\"";
        /// <summary>
        /// The lazy .*? stops at the first closing quote, so each match covers a single attribute
        /// value.
        /// </summary>
        private const string regexFmt       = "{0}=\".*?\"";
        private const string replaceFmt     = "{0}=\"{1}\"";
        private const string markerFmt      = "url(#{0}{1})";

        /// <summary>
        /// Start and end markers have separate counters, each keyed by the requested style.
        /// </summary>
        private static Dictionary<MarkerStyle, int> _startMarkerCounters = new Dictionary<MarkerStyle, int>();
        private static Dictionary<MarkerStyle, int> _endMarkerCounters = new Dictionary<MarkerStyle, int>();

        private static RegexOptions opts = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
        /// <summary>
        /// Every enum value is seeded with zero so that the counters[markerStyle]++ lookup in
        /// ReplaceLineEndProperties always finds its key.
        /// </summary>
        static ToolChangeXMLUtilities()
        {
            foreach (MarkerStyle e in System.Enum.GetValues(typeof(MarkerStyle)))
            {
                _startMarkerCounters[e] = 0;
                _endMarkerCounters[e] = 0;
            }
        }

        public static string ReplaceStrokeColor(string toolXML, Color c)
        {
            return ReplaceProperty(toolXML, "stroke", DisplayUtils.ToSimpleString(c));
        }

        public static string ReplaceOpacity(string toolXML, double opacity)
        {
            return ReplaceProperty(toolXML, "opacity", opacity.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// fade-time is written only if the first step succeeded. When the XML has neither
        /// fade-enable nor a stroke attribute, the null result is returned unchanged.
        /// </summary>
        public static string ReplaceFadeProperties(string toolXML, bool bEnable, int fadeTime)
        {
            string xmlOut = ReplaceProperty(toolXML, "fade-enable", bEnable ? "1" : "0");
            if (!string.IsNullOrEmpty(xmlOut))
            {
                xmlOut = ReplaceProperty(xmlOut, "fade-time", fadeTime.ToString(CultureInfo.InvariantCulture));
            }
            return xmlOut;
        }

        /// <summary>
        /// Each dash length is scaled by the thickness and formatted with "##", so thickness 3 and
        /// dashes {2, 1} give stroke-dasharray="6,3". A null list removes the attribute. An empty
        /// list leaves the string null, which string.Format writes as an empty value. The width is
        /// written with two decimals, so 3 becomes "3.00".
        /// </summary>
        public static string ReplaceLineWidthAndDash(string toolXML, int lineThickness, List<double> dashArray)
        {
            string dashArrayStr = null;
            string xmlOut = toolXML;
            if (null == dashArray)
            {
                xmlOut = RemoveProperty(toolXML, "stroke-dasharray");
            }
            else
            {
                foreach (double dash in dashArray)
                {
                    if (null == dashArrayStr)
                    {
                        dashArrayStr = "";
                    }
                    else
                    {
                        dashArrayStr += ",";
                    }
                    dashArrayStr += (lineThickness * dash).ToString("##");
                }
                xmlOut = ReplaceProperty(toolXML, "stroke-dasharray", dashArrayStr);
            }
            // Only the dash path can produce null, when the XML has neither a stroke-dasharray nor
            // a stroke attribute.
            if (null == xmlOut)
            {
                return null;
            }

            // only report the first stroke-width to work properly with power points animation from smart notebook
            return ReplaceFirstProperty(xmlOut, "stroke-width", lineThickness.ToString("F2", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// MarkerStyle.None removes the attribute. Any other style writes a url reference whose id
        /// ends in the per-side counter for that style. For example, two end-marker requests for
        /// ArrowEnd give url(#ArrowEnd0) and then url(#ArrowEnd1).
        /// </summary>
        public static string ReplaceLineEndProperties(string toolXML, bool bIsStart, MarkerStyle markerStyle)
        {
            string propName = bIsStart ? "marker-start" : "marker-end";
            if (MarkerStyle.None == markerStyle)
            {
                return RemoveProperty(toolXML, propName);
            }
            else
            {
                Dictionary<MarkerStyle, int> counters = bIsStart ? _startMarkerCounters : _endMarkerCounters;
                string newVal = string.Format(markerFmt, MarkerStyleToString(bIsStart, markerStyle), counters[markerStyle]++);
                return ReplaceProperty(toolXML, propName, newVal);
            }

        }

        /// <summary>
        /// Every match is removed case-insensitively, but the space before the attribute stays.
        /// Input without the attribute is returned as given.
        /// </summary>
        public static string RemoveProperty(string toolXML, string propertyName)
        {
            string regex = string.Format(regexFmt, propertyName);
            if (Regex.IsMatch(toolXML, regex, opts))
            {
                return Regex.Replace(toolXML, regex, "", opts);
            }
            else
            {
                return toolXML;
            }
        }

        /// <summary>
        /// This builds its Regex without the shared options, so the name matches case-sensitively.
        /// The count of 1 rewrites only the first occurrence.
        /// </summary>
        private static string ReplaceFirstProperty(string toolXML, string propertyName, string newValue)
        {
            string replaceStr = string.Format(replaceFmt, propertyName, newValue);
            Regex rgx = new Regex(string.Format(regexFmt, propertyName));

            return rgx.Replace(toolXML, replaceStr, 1);
        }

        /// <summary>
        /// If the attribute exists, every occurrence is replaced. Otherwise the attribute is
        /// inserted after the first stroke attribute: setting opacity to 0.5 on &lt;polyline
        /// stroke="#000" /&gt; gives &lt;polyline stroke="#000" opacity="0.5" /&gt;. Without a
        /// stroke attribute, the result is null.
        /// </summary>
        private static string ReplaceProperty(string toolXML, string propertyName, string newValue)
        {
            string replaceStr = string.Format(replaceFmt, propertyName, newValue);
            string regex = string.Format(regexFmt, propertyName);
            if (Regex.IsMatch(toolXML, regex, opts))
            {
                return Regex.Replace(toolXML, regex, replaceStr, opts);
            }
            else
            {
                Match m = Regex.Match(toolXML, regexStroke, opts);
                if (m.Success)
                {
                    // The matched text is found again with a case-insensitive search, so its end
                    // can serve as the insertion point.
                    int insertIndex = toolXML.IndexOf(m.Value, System.StringComparison.InvariantCultureIgnoreCase);
                    return toolXML.Insert(insertIndex + m.Value.Length, " " + replaceStr);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// ArrowBegin and ArrowEnd are normalized by side. The id therefore names the begin arrow
        /// at the start and the end arrow at the end, whichever of the two was passed.
        /// </summary>
        private static string MarkerStyleToString(bool bIsStart, MarkerStyle markerStyle)
        {
            switch (markerStyle)
            {
                case MarkerStyle.None:
                    return null;
                case MarkerStyle.ArrowBegin:
                case MarkerStyle.ArrowEnd:
                    return bIsStart ? MarkerStyle.ArrowBegin.ToString() : MarkerStyle.ArrowEnd.ToString();
                default:
                    return markerStyle.ToString();
            }
        }

        /// <summary>
        /// Null or empty input returns an empty string without any parsing.
        /// </summary>
        public static string SetToolMetaDataSource(string toolChangeXML, int pointerId, string attributionName = null)
        {
            /* After turning a tool XML chunk into the whole, wrapped, tool_change XML string,
             * set the source attribute of the meta element and the source / mode / pointer_id attributes in the tool_meta_data.
             */
            if (string.IsNullOrEmpty(toolChangeXML))
            {
                return string.Empty;
            }

            // The input is parsed under a temporary root, so a fragment with several top-level
            // elements loads. A malformed fragment makes the InnerXml assignment throw. Because
            // the root is loaded without a declaration, it is the document's FirstChild. Its
            // InnerXml returns the input plus the added elements, without the wrapper.
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml("<SMARTToolChange></SMARTToolChange>");
            XmlDocumentFragment xfrag = xdoc.CreateDocumentFragment();
            xfrag.InnerXml = toolChangeXML;
            xdoc.DocumentElement.AppendChild(xfrag);

            XmlNode metaTag = xdoc.SelectSingleNode("/SMARTToolChange/meta");
            if (null != metaTag)
            {
                XmlAttributeCollection metaAttrColl = metaTag.Attributes;
                // SetNamedItem replaces an existing source attribute or adds a new one.
                XmlNode newAttr = xdoc.CreateNode(XmlNodeType.Attribute, "source", "");
                newAttr.Value = "SMARTInk";
                metaAttrColl.SetNamedItem(newAttr);
            }
            else
            {
                XmlDocumentFragment xFragMeta = xdoc.CreateDocumentFragment();
                xFragMeta.InnerXml = " <meta source=\"SMARTInk\" />";
                xdoc.DocumentElement.AppendChild(xFragMeta);
            }

            // An existing tool_meta_data element gets mode, pointer_id and source overwritten,
            // gets attribution only when the name is non-empty, and loses mid_stream, auto and
            // xpos. If there is no such element, a new one is appended.
            XmlNode toolMataDataNode = xdoc.SelectSingleNode("/SMARTToolChange/tool_meta_data");
            if (null != toolMataDataNode)
            {
                XmlAttributeCollection metaDtAttrColl = toolMataDataNode.Attributes;

                // Set these attributes
                XmlNode tmdModeAttr = xdoc.CreateNode(XmlNodeType.Attribute, "mode", "");
                tmdModeAttr.Value = "pen";
                metaDtAttrColl.SetNamedItem(tmdModeAttr);

                XmlNode tmdPidAttr = xdoc.CreateNode(XmlNodeType.Attribute, "pointer_id", "");
                tmdPidAttr.Value = pointerId.ToString();
                metaDtAttrColl.SetNamedItem(tmdPidAttr);

                XmlNode tmdSrcAttr = xdoc.CreateNode(XmlNodeType.Attribute, "source", "");
                tmdSrcAttr.Value = "SMARTInk";

                metaDtAttrColl.SetNamedItem(tmdSrcAttr);

                if (attributionName != null && attributionName.Length > 0)
                {
                    XmlNode tmdAttrNameAttr = xdoc.CreateNode(XmlNodeType.Attribute, "attribution", "");
                    tmdAttrNameAttr.Value = attributionName;
                    metaDtAttrColl.SetNamedItem(tmdAttrNameAttr);
                }

                // Remove these attributes
                metaDtAttrColl.RemoveNamedItem("mid_stream");
                metaDtAttrColl.RemoveNamedItem("auto");
                metaDtAttrColl.RemoveNamedItem("xpos");
            }
            else
            {   // Create the node to add to the XML
                XmlDocumentFragment xFrag = xdoc.CreateDocumentFragment();

                if (attributionName != null && attributionName.Length > 0)
                {
                    // The attribution is escaped here because it is pasted into markup text. The
                    // attribute path above sets the value through the DOM instead.
                    xFrag.InnerXml = string.Format(" <tool_meta_data source=\"SMARTInk\" mode=\"pen\" pointer_id=\"{0}\" attribution=\"{1}\" />", pointerId.ToString(), SecurityElement.Escape(attributionName));
                }
                else
                {
                    xFrag.InnerXml = string.Format(" <tool_meta_data source=\"SMARTInk\" mode=\"pen\" pointer_id=\"{0}\" />", pointerId.ToString());
                }

                xdoc.DocumentElement.AppendChild(xFrag);
            }

            // Clip off the root to what we originally hand it
            return xdoc.FirstChild.InnerXml;
        }

    }
}
