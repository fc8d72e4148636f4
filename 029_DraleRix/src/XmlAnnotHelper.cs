using System.Collections.Generic;
using System.Windows;
using System.Xml;
using DraveZo;

namespace DraleRix
{
    /// <summary>
    /// Reads the driver's annotation and tool-change XML.
    /// </summary>
    public static class XmlAnnotHelper
    {
        /// <summary>
        /// The annotation's points in screen pixels, in drawing order.
        /// </summary>
        public static List<Point> GetPointsFromXMLAnnotation(string xmlAnnotation, ToolType toolType)
        {
            return ToolManagerHelper.GetPointsFromXMLAnnotation(xmlAnnotation, toolType);
        }

        /// <summary>
        /// A tool change is a run of sibling elements; they are read under one SMARTToolChange
        /// root.
        /// </summary>
        internal static XmlDocument LoadToolChange(string xmlTool)
        {
            var doc = new XmlDocument();
            doc.LoadXml("<SMARTToolChange></SMARTToolChange>");
            XmlDocumentFragment fragment = doc.CreateDocumentFragment();
            fragment.InnerXml = xmlTool;
            doc.DocumentElement.AppendChild(fragment);
            return doc;
        }
    }
}
