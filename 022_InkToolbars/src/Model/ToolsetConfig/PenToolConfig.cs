/*
 * Holds the settings for one group of toolbar tools: a resource key, an XML template for the tool,
 * a default color and width, the palette colors and widths offered, and any commands. The internal
 * static factories fill the private fields of a fresh instance, and callers read them back through
 * the getters and enumerators. GetDefaultToolXMLForConfig combines the template with the default
 * color and width to produce a tool's starting XML.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using DraveZo;

namespace InkToolbars.Model.ToolsetConfig
{
    public class PenToolConfig
    {
        /// <summary>
        /// Gets the commands of this config section
        /// </summary>
        /// <returns>An enumerable list of the commands supported by this config section</returns>
        public IEnumerable<CommandData> GetCommands()
        {
            // This runs lazily, so a caller sees the list as it stands when enumeration happens.
            // Only the page command factory adds entries, so the other configs yield nothing.
            foreach (CommandData command in _commands)
            {
                yield return command;
            }
        }

        private string _resourceKey;
        public string ResourceKey
        {
            get { return _resourceKey; }
        }

        private string _xmlFormatString;
        /// <summary>
        /// This is substituted for the {calligraphic} placeholder when a calligraphic pen is
        /// requested. Templates without that placeholder are unaffected by the flag.
        /// </summary>
        private const string calligraphicXML = "class=\"calligraphicink\"";
        public string XMLFormat
        {
            get
            {
                return _xmlFormatString;
            }
        }

        /// <summary>
        /// Black and width 3 stay in place unless a factory overrides them. The two highlighter
        /// factories set HighlighterYellow and 21.
        /// </summary>
        private Color _defaultColor = Colors.Black;
        public Color DefaultColor
        {
            get { return _defaultColor; }
        }

        private int _defaultWidth = 3;
        public int DefaultWidth
        {
            get { return _defaultWidth; }
        }

        private List<Color> _colors = new List<Color>();
        public IEnumerable<Color> GetColors()
        {
            foreach (Color c in _colors)
            {
                yield return c;
            }
        }
        /// <summary>
        /// This stays empty for the pen-only default and for every factory other than
        /// CreateDefaultPenToolConfig, so GetWidths then yields nothing.
        /// </summary>
        private List<int> _sizes = new List<int>();
        public IEnumerable<int> GetWidths()
        {
            foreach (int n in _sizes)
            {
                yield return n;
            }
        }

        private List<CommandData> _commands = new List<CommandData>();  // List of any commands

        /// <summary>
        /// The three placeholders are filled by plain string replacement. For example, the default
        /// pen template with Black, width 3 and calligraphicPen false gets Black's simple string as
        /// its stroke and "3" as its stroke-width. The {calligraphic} placeholder becomes empty,
        /// which leaves a double space before "/&gt;". The command config's template is empty, so
        /// it returns an empty string.
        /// </summary>
        public string GetDefaultToolXMLForConfig(bool calligraphicPen = false)
        {
            return _xmlFormatString.Replace("{color}", DisplayUtils.ToSimpleString(this._defaultColor)).Replace("{width}", this._defaultWidth.ToString()).Replace("{calligraphic}", calligraphicPen ? calligraphicXML : "");
        }

        /// <summary>
        /// With bPensOnly true, the four colors are still added but the width list stays empty.
        /// </summary>
        internal static PenToolConfig CreateDefaultPenToolConfig(bool bPensOnly = false)
        {
            PenToolConfig config = new PenToolConfig();
            config._resourceKey = "defaultPenTool";
            config._xmlFormatString = @"<polyline stroke=""{color}"" stroke-width=""{width}"" {calligraphic} />";
            config._colors.Add(PolylineInkTool.Black);
            config._colors.Add(PolylineInkTool.Red);
            config._colors.Add(PolylineInkTool.Green);
            config._colors.Add(PolylineInkTool.Blue);
            if (!bPensOnly)
            {
                config._sizes.Add(1);
                config._sizes.Add(2);
                config._sizes.Add(3);
                config._sizes.Add(6);
            }
            return config;
        }

        internal static PenToolConfig CreateDefaultHighlighterToolConfig()
        {
            PenToolConfig config = new PenToolConfig();
            config._resourceKey = "defaultHighlighterTool";
            config._xmlFormatString = @"<polyline stroke=""{color}"" stroke-width=""{width}"" hilighter=""1"" opacity=""0.50"" />";
            config._defaultColor = PolylineInkTool.HighlighterYellow;
            config._defaultWidth = 21;
            config._colors.Add(PolylineInkTool.HighlighterYellow);
            config._colors.Add(PolylineInkTool.HighlighterGreen);
            return config;
        }

        internal static PenToolConfig CreatePPTPageCommandConfig()
        {
            PenToolConfig config = new PenToolConfig();
            config._resourceKey = "defaultCommands";
            // With an empty template, GetDefaultToolXMLForConfig returns an empty string for this
            // config. Its content is the three commands added below.
            config._xmlFormatString = "";
            CommandData commandData = new CommandData();

            // Add Page
            commandData.icon = "FullScreenToolbarInsertPage";
            commandData.name = "Add Page";
            commandData.command = "PPT_ADD_PAGE";
            config._commands.Add(commandData);

            // Clear Page
            commandData = new CommandData();
            commandData.icon = "FullScreenToolbarClearPage";
            commandData.name = "Clear Page";
            commandData.command = "PPT_CLEAR_PAGE";
            config._commands.Add(commandData);

            // Capture
            commandData = new CommandData();
            commandData.icon = "FullScreenToolbarCapture";
            commandData.name = "Capture";
            commandData.command = "PPT_CAPTURE";
            config._commands.Add(commandData);

            return config;
        }

        internal static PenToolConfig CreateOfficePenToolConfig()
        {
            PenToolConfig config = new PenToolConfig();
            config._resourceKey = "defaultPenTool";
            // This is the same template as the default pen except for the missing space before
            // "/>". Only black is offered, and the width list is empty.
            config._xmlFormatString = @"<polyline stroke=""{color}"" stroke-width=""{width}"" {calligraphic}/>";
            config._colors.Add(PolylineInkTool.Black);
            return config;
        }

        internal static PenToolConfig CreateOfficeHighlighterToolConfig()
        {
            PenToolConfig config = new PenToolConfig();
            config._resourceKey = "defaultHighlighterTool";
            config._xmlFormatString = @"<polyline stroke=""{color}"" stroke-width=""{width}"" hilighter=""1"" opacity=""0.50"" />";
            config._defaultColor = PolylineInkTool.HighlighterYellow;
            config._defaultWidth = 21;
            config._colors.Add(PolylineInkTool.HighlighterYellow);
            return config;
        }

    }
}
