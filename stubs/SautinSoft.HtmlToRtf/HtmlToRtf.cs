// Stand-in for SautinSoft.HtmlToRtf (commercial, not served): a small HTML to RTF converter with the members
// that 021 calls. Handles paragraphs and block tags, <br>, bold/italic/underline, entities and non-ASCII text
// (as \uN? with UTF-16 units); head, style, script and title content is skipped; other tags are dropped.
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace SautinSoft
{
    public class HtmlToRtf
    {
        private static readonly Regex Token = new Regex(@"<!--.*?-->|<(/?)([a-zA-Z][a-zA-Z0-9]*)[^>]*>|[^<]+|<", RegexOptions.Singleline);
        private static readonly Regex Blocks = new Regex("^(p|div|h[1-6]|li|tr|table|ul|ol|blockquote|pre)$");

        private string _html;

        /// <summary>
        /// ToRtf never reads this flag, so this stub always drops HTML font sizes and writes all
        /// text in its one fixed font, whereas in SautinSoft's converter setting it keeps the font
        /// sizes given in the HTML.
        /// </summary>
        public bool PreserveFontSize { get; set; }

        public void SetSerial(string serial)
        {
        }

        public bool OpenHtml(string html)
        {
            _html = html;
            return html != null;
        }

        public string ToRtf()
        {
            var rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Times New Roman;}}\uc1\pard ");
            int bold = 0, italic = 0, underline = 0, skip = 0;
            bool lineHasText = false, space = false;
            foreach (Match m in Token.Matches(_html))
            {
                string tag = m.Groups[2].Value.ToLowerInvariant();
                bool close = m.Groups[1].Length > 0;
                if (m.Value.StartsWith("<!--"))
                    continue;
                if (tag == "head" || tag == "style" || tag == "script" || tag == "title")
                    skip += close ? (skip > 0 ? -1 : 0) : 1;
                else if (skip > 0)
                    continue;
                else if (tag == "b" || tag == "strong")
                    Toggle(rtf, ref bold, close, @"\b", @"\b0");
                else if (tag == "i" || tag == "em")
                    Toggle(rtf, ref italic, close, @"\i", @"\i0");
                else if (tag == "u")
                    Toggle(rtf, ref underline, close, @"\ul", @"\ulnone");
                else if (tag == "br")
                {
                    rtf.Append(@"\line ");
                    lineHasText = space = false;
                }
                else if (Blocks.IsMatch(tag))
                {
                    if (lineHasText)
                        rtf.Append(@"\par ");
                    lineHasText = space = false;
                }
                else if (tag.Length == 0)
                {
                    foreach (char c in WebUtility.HtmlDecode(m.Value))
                    {
                        if (char.IsWhiteSpace(c) && c != '\u00a0')
                        {
                            if (lineHasText && !space)
                                rtf.Append(' ');
                            space = lineHasText;
                            continue;
                        }
                        space = false;
                        lineHasText = true;
                        if (c == '\\' || c == '{' || c == '}')
                            rtf.Append('\\').Append(c);
                        else if (c > 127)
                            rtf.Append(@"\u").Append((short)c).Append('?');
                        else
                            rtf.Append(c);
                    }
                }
            }
            return rtf.Append(lineHasText ? @"\par}" : "}").ToString();
        }

        private static void Toggle(StringBuilder rtf, ref int depth, bool close, string on, string off)
        {
            if (!close && depth++ == 0)
                rtf.Append(on).Append(' ');
            else if (close && depth > 0 && --depth == 0)
                rtf.Append(off).Append(' ');
        }
    }
}
