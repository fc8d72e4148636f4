using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DraveZo;

namespace InkToolbars.Model.ToolsetConfig
{
    /// <summary>
    /// The pen presets of the notebook program, read from NotebookPens.xml in the user config
    /// folder: one child element per pen type in NBPenTypes order, each holding that type's
    /// preset tool elements. Preview images sit in the NotebookPenPreviews folder beside it.
    /// </summary>
    public class NotebookToolSet : ToolSet
    {
        public const string ToolsFileName = "NotebookPens.xml";
        public const string PreviewFolderName = "NotebookPenPreviews";

        private readonly List<NotebookPenToolConfig> _nbConfigs = new List<NotebookPenToolConfig>();

        private NotebookToolSet() : base(NBToolSetAppName)
        {
            _useDefaultUI = false;
            _resourceKey = NBToolSetAppName;
        }

        /// <summary>A missing or unreadable file gives a set without pens.</summary>
        public static NotebookToolSet GetCurrentNBToolSet()
        {
            NotebookToolSet toolSet = new NotebookToolSet();
            string path = Path.Combine(Config.GetUserConfigDirectory(), ToolsFileName);
            try
            {
                if (File.Exists(path))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);
                    int penTypeIndex = 0;
                    foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                    {
                        if (node is XmlElement && penTypeIndex < Enum.GetValues(typeof(NBPenTypes)).Length)
                        {
                            toolSet._nbConfigs.Add(new NotebookPenToolConfig(penTypeIndex++, node));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException("NotebookToolSet:GetCurrentNBToolSet", e);
                toolSet._nbConfigs.Clear();
            }
            return toolSet;
        }

        public static string GetNBPreviewImageFolder()
        {
            return Path.Combine(Config.GetUserConfigDirectory(), PreviewFolderName);
        }

        public IEnumerable<NotebookPenToolConfig> GetNBToolConfigs()
        {
            return _nbConfigs;
        }

        /// <summary>One tool per pen type: the type's first preset.</summary>
        public IEnumerable<InkTool> GetPenTypes()
        {
            foreach (NotebookPenToolConfig config in _nbConfigs)
            {
                foreach (NotebookPenConfig pen in config.GetPenConfigs())
                {
                    yield return InkTool.FromXML(pen.ToolChangeXML);
                    break;
                }
            }
        }

        internal override string GetResourceKeyForTool(InkTool tool)
        {
            foreach (NotebookPenToolConfig config in _nbConfigs)
            {
                if (config.Matches(tool))
                {
                    return config.GetResourceKeyForTool(tool);
                }
            }
            return "";
        }
    }
}
