/*
 * Turns notebook pen presets described in XML into toolbar entries. NotebookPenToolConfig gathers
 * the presets of one pen type and builds a NotebookPenConfig for each child node, base presets
 * before derived ones. Each preset gets a preview PNG from disk or a fallback resource key. Each
 * NotebookPenConfig parses its tool-change XML into an InkTool once, then answers matching queries
 * and produces edited copies of that XML. Static arrays indexed by the NBPenTypes value hold
 * resource keys, image prefixes and labels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DraveZo;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;

namespace InkToolbars.Model.ToolsetConfig
{
    /// <summary>
    /// One preset: its tool-change XML, the InkTool parsed from it, and either a preview bitmap or
    /// a fallback colour and resource key for drawing its button.
    /// </summary>
    public class NotebookPenConfig
    {
        /// <summary>
        /// category becomes the resource key of a parsed custom tool, while resourceKey is used
        /// only by GetImageSource. imageLocation may be null or missing, since File.Exists returns
        /// false for both and the image step is skipped.
        /// </summary>
        public NotebookPenConfig(string xmlToolChange, string imageLocation, string category, bool shouldBeDisplayed = true, string resourceKey = null)
        {
            _toolChangeXML = xmlToolChange;
            ShouldBeDisplayed = shouldBeDisplayed;

            // Initialise _thisTool.
            _thisTool = InkTool.FromXML(xmlToolChange);

            _resourceKey = resourceKey;
            if (_thisTool is CustomInkTool)
            {
                (_thisTool as CustomInkTool).SetResourceKey(category);
            }

            try
            {
                if (File.Exists(imageLocation))
                {
                    byte[] bytes = File.ReadAllBytes(imageLocation);
                    if (bytes != null && bytes.Length > 0)
                    {
                        using (MemoryStream ms = new MemoryStream(bytes))
                        {
                            _source = new BitmapImage();
                            _source.BeginInit();
                            // OnLoad makes EndInit decode the whole image from the stream, which
                            // is why the MemoryStream can be disposed right after the using block.
                            _source.CacheOption = BitmapCacheOption.OnLoad;
                            _source.StreamSource = ms;
                            _source.EndInit();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure while reading or decoding leaves no image, so the colour fallback
                // below runs instead.
                _source = null;
            }

            // Without a preview image the button shows a colour swatch taken from the parsed tool;
            // otherwise _color keeps its default value.
            if (_source == null && _thisTool != null)
            {
                PolylineInkTool polyLine = _thisTool as PolylineInkTool;
                CustomInkTool custom = _thisTool as CustomInkTool;
                if(polyLine != null)
                {
                    _color = polyLine.PenColor;
                }
                else if(custom != null)
                {
                    _color = custom.Color;
                }
            }
        }

        /// <summary>
        /// Precedence: the loaded preview bitmap, then the resource looked up by size and key
        /// through dispUtils, otherwise null, which callers must handle.
        /// </summary>
        public ImageSource GetImageSource(DisplayUtils dispUtils, ToolbarSize size)
        {
            if (_source != null)
            {
                return _source;
            }
            if (_resourceKey == null)
            {
                return null;
            }
            return (ImageSource)dispUtils.GetResource(size, _resourceKey);
        }

        public bool ShouldBeDisplayed { get; set; }

        public Color Color
        {
            get { return _color; }
        }

        public string ToolChangeXML
        {
            get { return _toolChangeXML; }
        }

        /// <summary>
        /// Returns an edited copy and leaves _toolChangeXML unchanged; null means the tool did not
        /// parse or lacks this property. The opacity and fade variants below follow the same rule.
        /// </summary>
        public string GetToolChangeXMLWithNewColour(Color c)
        {
            if (_thisTool != null && _thisTool.SupportsProperty(InkTool.Property.kPrp_StrokeColour))
            {
                return ToolChangeXMLUtilities.ReplaceStrokeColor(_toolChangeXML, c);
            }
            return null;
        }

        public string GetToolChangeXMLWithNewOpacity(double opacity)
        {
            if (_thisTool != null && _thisTool.SupportsProperty(InkTool.Property.kPrp_Opacity))
            {
                return ToolChangeXMLUtilities.ReplaceOpacity(_toolChangeXML, opacity);
            }
            return null;
        }

        public string GetToolChangeXMLWithFadeProperties(bool bEnable, int fadeTime)
        {
            if (_thisTool != null && _thisTool.SupportsProperty(InkTool.Property.kPrp_Fade))
            {
                return ToolChangeXMLUtilities.ReplaceFadeProperties(_toolChangeXML, bEnable, fadeTime);
            }
            return null;
        }

        public bool Matches(InkTool tool)
        {
            return _thisTool != null && _thisTool.MatchesBasic(tool);
        }

        public bool MatchesCreative(InkTool tool)
        {
            CustomInkTool custom = _thisTool as CustomInkTool;
            return custom != null && custom.MatchesCreative(tool);
        }

        public bool MatchesClass(InkTool tool)
        {
            return _thisTool != null && _thisTool.MatchesClass(tool);
        }

        /// <summary>
        /// Empty string for any tool that is not a custom tool, including when parsing failed.
        /// </summary>
        public string GetInkToolResourceKey()
        {
            if (_thisTool != null && _thisTool is CustomInkTool)
            {
                return (_thisTool as CustomInkTool).GetResourceKey();
            }
            return "";
        }

        #region Object Overrides
        public override string ToString()
        {
            if (_thisTool == null)
            {
                return "_thisTool not set";
            }
            return _thisTool.ToString();
        }

        private string _toolChangeXML = null;
        private BitmapImage _source = null;
        private InkTool _thisTool = null;
        private string _resourceKey = null;
        private Color _color = new Color();
        #endregion
    }

    /// <summary>
    /// All presets of one pen type, identified by _penTypeIndex, plus the label and resource key
    /// for that type.
    /// </summary>
    public class NotebookPenToolConfig
    {
        /// <summary>
        /// Indexed by the integer value of NBPenTypes, so entries must stay in the order of that
        /// enumeration.
        /// </summary>
        static string[] _resourceKeys = new string[]{
                                                     "pen",
                                                     "calligraphic",
                                                     "fancypen",
                                                     "presentation",
                                                     "highlighter",
                                                     "textpen",
                                                     "crayon",
                                                     "paintbrush",
                                                     "shape"
                                                       };

        /// <summary>
        /// Indexed the same way. The spellings must match the image files on disk as they stand.
        /// </summary>
        static string[] _presetPreviewImagePrefix = new string[]{
                                                                 "pen",
                                                                 "caligraphy",
                                                                 "fancypen",
                                                                 "presentation",
                                                                 "highlihter",
                                                                 "textpen",
                                                                 "crayonpen",
                                                                 "paintbrush",
                                                                 "shape"
                                                                };

        const string _presetPreviewImageFormat = "{0}_command_image_{1}.png";

        /// <summary>
        /// Static and so shared by every instance; each constructor refills it through
        /// InitializePenTypeLabels.
        /// </summary>
        static string[] _penTypeLabels = new string[9];
        /// <summary>
        /// Example: key "pen" and position 2 give "preset_pen_2", the resource tried when no
        /// preview file exists.
        /// </summary>
        const string _presetResourceFormat = "preset_{0}_{1}";

        /// <summary>
        /// Adds a new notebook tool version
        /// </summary>
        /// <param name="node">The xml node of the notebook tool</param>
        /// <param name="penTypeIndex">Index of the notebook pen</param>
        /// <param name="imageSourcePath">directory of the preview image</param>
        /// <param name="count">count/ order number of the node per penTypeIndex</param>
        private void AddNotebookPenConfig(XmlNode node, int penTypeIndex, string imageSourcePath, int count)
        {
            // Reads _penTypeIndex for the resource key and category, so the constructor must set
            // that field before calling here.
            string resourceKey = null;
            string previewImageName = string.Format(_presetPreviewImageFormat, _presetPreviewImagePrefix[penTypeIndex], count);
            string imageSource = Path.Combine(imageSourcePath, previewImageName);
            if (!File.Exists(imageSource))
            {
                resourceKey = string.Format(_presetResourceFormat, _resourceKeys[_penTypeIndex], count);
            }

            // Displayed unless this is a magic pen with no preview file; other types show even
            // without an image.
            bool shouldBeDisplayed = File.Exists(imageSource) || penTypeIndex != (int)NBPenTypes.Magic;

            // The XML is adjusted for text pens before parsing, so the textpen attribute is part
            // of both the stored XML and the parsed tool.
            _configs.Add(new NotebookPenConfig(AdjustForTextPen(penTypeIndex, node.OuterXml), imageSource, _resourceKeys[_penTypeIndex], shouldBeDisplayed, resourceKey));
        }

        List<NotebookPenConfig> _configs = new List<NotebookPenConfig>();

        public NotebookPenToolConfig(int penTypeIndex, XmlNode node)
        {
            InitializePenTypeLabels();

            _penTypeIndex = penTypeIndex;

            var imageSourcePath = NotebookToolSet.GetNBPreviewImageFolder(); //get the preset images folder
            // count is the child's position in the node and also names its preview image. With
            // four children c0 to c3 the first pass adds c0 and c2, the second adds c1 and c3,
            // giving the order c0, c2, c1, c3 with image numbers 0, 2, 1, 3.
            int count = 0;
            //order is important, inherited pen types must be after the original pen types
            //first go through the base pen types
            foreach (XmlNode n in node.ChildNodes)
            {
                //only add basic pens even count are the base pen types
                if (count % 2 == 0)
                {
                    AddNotebookPenConfig(n, penTypeIndex, imageSourcePath, count);
                }
                count++;
            }
            //second go through the inherited pen types
            count = 0;
            foreach (XmlNode n in node.ChildNodes)
            {
                //add all odd counted pen types which are the inherited type of the previous pen
                if (count % 2 != 0)
                {
                    AddNotebookPenConfig(n, penTypeIndex, imageSourcePath, count);
                }
                count++;
            }
        }

        /// <summary>
        /// Builds a group with one preset from raw XML: no image, empty category, no resource key,
        /// hidden.
        /// </summary>
        public NotebookPenToolConfig(int penTypeIndex, string xmlToolChange)
        {
            InitializePenTypeLabels();

            _penTypeIndex = penTypeIndex;
            _configs.Add(new NotebookPenConfig(xmlToolChange, null, "", false, null));
        }

        /// <summary>
        /// The same labels are written on every call; only the shape recognition label depends on
        /// the UI language.
        /// </summary>
        private void InitializePenTypeLabels()
        {
            _penTypeLabels[(int)NBPenTypes.Plain] = StringConstants.STR_PEN;
            _penTypeLabels[(int)NBPenTypes.Calligraphic] = StringConstants.STR_CALLIGRAPHIC_PEN;
            _penTypeLabels[(int)NBPenTypes.Creative] = StringConstants.STR_CREATIVE_PEN;
            _penTypeLabels[(int)NBPenTypes.Magic] = StringConstants.STR_MAGIC_PEN;
            _penTypeLabels[(int)NBPenTypes.Highlighter] = StringConstants.STR_HIGHLIGHTER;
            _penTypeLabels[(int)NBPenTypes.Text] = StringConstants.STR_TEXT_PEN;
            _penTypeLabels[(int)NBPenTypes.Crayon] = StringConstants.STR_CRAYON;
            _penTypeLabels[(int)NBPenTypes.PaintBrush] = StringConstants.STR_PAINT_BRUSH;

            // Spanish, Portuguese and Greek get the shorter shape pen label; every other language
            // code gets the standard one.
            string isoName = LocalizationUtils.GetInstance().GetISO_2Letter().ToLower();
            switch (isoName)
            {
                case "es":
                case "pt":
                case "el":
                    _penTypeLabels[(int)NBPenTypes.ShapeRecognition] = StringConstants.STR_SHORT_SHAPE_PEN;
                    break;
                default:
                    _penTypeLabels[(int)NBPenTypes.ShapeRecognition] = StringConstants.STR_SHAPE_PEN;
                    break;
            }
        }

        /// <summary>
        /// The key comes from the first preset only; an empty group or a non-custom first preset
        /// yields an empty string.
        /// </summary>
        internal string GetResourceKeyForTool(InkTool tool)
        {
            if (_configs.Count > 0)
            {
                return _configs[0].GetInkToolResourceKey();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Built-in types test a flag on a polyline tool; creative, crayon and paint brush accept a
        /// custom tool whose class matches any preset in the group. A null tool or one of the wrong
        /// kind gives false.
        /// </summary>
        public bool Matches(InkTool t)
        {
            if (t == null)
            {
                return false;
            }

            PolylineInkTool pit = t as PolylineInkTool;
            CustomInkTool ct = t as CustomInkTool;
            if (_penTypeIndex == (int)NBPenTypes.Plain && pit != null && pit.IsPlainPen())
            {
                return true;
            }

            if (_penTypeIndex == (int)NBPenTypes.Calligraphic && pit != null && pit.CalligraphicInk)
            {
                return true;
            }

            if (_penTypeIndex == (int)NBPenTypes.Highlighter && pit != null && pit.ToolType == ToolType.Highlighter)
            {
                return true;
            }

            if (_penTypeIndex == (int)NBPenTypes.Text && pit != null && pit.IsEditingPen)
            {
                return true;
            }

            if (_penTypeIndex == (int)NBPenTypes.Magic && pit != null && pit.IsMagicPen)
            {
                return true;
            }

            if (_penTypeIndex == (int)NBPenTypes.ShapeRecognition && pit != null && pit.IsShapeRecognitionPen)
            {
                return true;
            }

            if (_penTypeIndex == (int)NBPenTypes.Creative ||
                _penTypeIndex == (int)NBPenTypes.Crayon ||
                _penTypeIndex == (int)NBPenTypes.PaintBrush)
            {
                if (ct != null)
                {
                    foreach (NotebookPenConfig pc in _configs)
                    {
                        if (pc.MatchesClass(ct))
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Yields the live list lazily, so adding presets while a caller is iterating would make
        /// the enumeration throw.
        /// </summary>
        public IEnumerable<NotebookPenConfig> GetPenConfigs()
        {
            foreach (NotebookPenConfig config in _configs)
            {
                yield return config;
            }
        }

        /// <summary>
        /// Inserts textpen="1" before the first "/&gt;", so text pen XML must contain that sequence
        /// or Insert throws on index -1. Example: &lt;tool a="1"/&gt; becomes &lt;tool a="1"
        /// textpen="1"/&gt;. Blank XML or XML already marked is returned as is.
        /// </summary>
        private static string AdjustForTextPen(int penTypeIndex, string xmlToolChange)
        {
            string xml = xmlToolChange;
            if (penTypeIndex == (int)NBPenTypes.Text &&
                !string.IsNullOrWhiteSpace(xml) &&
                !xml.Contains(" textpen=\"1\""))
            {
                var insertPos = xml.IndexOf("/>");
                xml = xml.Insert(insertPos, " textpen=\"1\"");
            }
            return xml;
        }

        public string ResourceKey
        {
            get { return _resourceKeys[_penTypeIndex]; }
        }

        public string PenTypeLabel
        {
            get { return _penTypeLabels[_penTypeIndex]; }
        }

        public NBPenTypes PenTypeIndex
        {
            get { return (NBPenTypes)_penTypeIndex; }
        }

        private int _penTypeIndex = 0;
    }
}
