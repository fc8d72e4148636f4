/*
 * Feeds clipboard-style HTML, with its header lines first, to the converter and checks the RTF it
 * produces.
 */
using NSHTMLToRTFConverter;
using Xunit;

namespace Tests.HtmlToRtf
{
    public sealed class HtmlToRtfConverterTests
    {
        [Fact]
        public void ConvertsHtmlWithAstralCharactersToUtf16Units()
        {
            string html = "Version:0.9\r\nStartHTML:0000000105\r\n<html><body><p>Hi <b>\U0001F600</b> &amp; caf\u00e9</p></body></html>";

            string rtf = new HTMLToRTFConverter().ConvertHtmlToRtf(html);

            Assert.StartsWith(@"{\rtf1", rtf);
            Assert.DoesNotContain("Version", rtf);
            // U+1F600 becomes the surrogates 0xD83D and 0xDE00, written as signed 16-bit values
            // -10179 and -8704; é is written as 233.
            Assert.Contains(@"Hi \b \u-10179?\u-8704?\b0  & caf\u233?\par", rtf);
        }
    }
}
