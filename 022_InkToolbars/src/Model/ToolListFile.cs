using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DraveZo;

namespace InkToolbars.Model
{
    /// <summary>
    /// A user file holding a list of tools, one tool element each under a root element; the
    /// favourites and the custom creative pens are kept this way.
    /// </summary>
    internal static class ToolListFile
    {
        /// <summary>
        /// The tools parse makes of the file's elements, skipping nulls; none when the file is
        /// missing, and those read so far when it is unreadable (the failure is logged as source).
        /// </summary>
        public static List<T> Load<T>(string filePath, Func<string, T> parse, string source) where T : InkTool
        {
            List<T> tools = new List<T>();
            if (!File.Exists(filePath))
            {
                return tools;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(filePath);
                foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                {
                    T tool = node is XmlElement ? parse(node.OuterXml) : null;
                    if (tool != null)
                    {
                        tools.Add(tool);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(source, e);
            }
            return tools;
        }

        /// <summary>Writes the tools under rootName; a failure is logged as source.</summary>
        public static void Save(string filePath, string rootName, IEnumerable<InkTool> tools, string source)
        {
            try
            {
                using (StreamWriter file = new StreamWriter(filePath))
                {
                    file.WriteLine("<" + rootName + ">");
                    foreach (InkTool tool in tools)
                    {
                        file.WriteLine(tool.ToXML());
                    }
                    file.WriteLine("</" + rootName + ">");
                }
            }
            catch (Exception e)
            {
                Logger.LogException(source, e);
            }
        }
    }
}
