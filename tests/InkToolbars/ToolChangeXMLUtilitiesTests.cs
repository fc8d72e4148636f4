/*
 * Runs the tool XML helpers on single SVG-like elements and checks how each rewrites stroke width,
 * dash pattern, opacity, line-end markers and tool metadata, and that the width and opacity
 * helpers return null for an element with no stroke attribute.
 */
using System.Collections.Generic;
using InkToolbars.Model.ToolsetConfig;
using Xunit;
using static VellaNia.Ink;

namespace Tests.InkToolbars
{
    /// <summary>
    /// Pen properties picked in the pens panel, written into the tool XML sent to the board.
    /// </summary>
    public class ToolChangeXMLUtilitiesTests
    {
        /// <summary>
        /// A red dashed pen with a start marker, shared by three of the tests.
        /// </summary>
        private const string Pen = "<polyline stroke=\"#FF0000\" stroke-width=\"2.00\" stroke-dasharray=\"4,2\" marker-start=\"url(#Circle0)\" />";

        [Fact]
        public void WidthAndDashesFollowThePickedThickness()
        {
            // The dash lengths scale by the thickness, so {2, 1} at 4 gives 8,4; the width is
            // written with two decimals.
            string xml = ToolChangeXMLUtilities.ReplaceLineWidthAndDash(Pen, 4, new List<double> { 2, 1 });
            Assert.Contains("stroke-width=\"4.00\"", xml);
            Assert.Contains("stroke-dasharray=\"8,4\"", xml);

            xml = ToolChangeXMLUtilities.ReplaceLineWidthAndDash(Pen, 3, null);
            Assert.DoesNotContain("stroke-dasharray", xml);
            Assert.Contains("stroke-width=\"3.00\"", xml);
        }

        [Fact]
        public void AMissingPropertyGoesAfterTheStrokeAndNoStrokeMeansNull()
        {
            // A missing opacity is inserted straight after the stroke attribute, ahead of
            // stroke-width, rather than appended at the end.
            Assert.Equal("<polyline stroke=\"#FF0000\" opacity=\"0.5\" stroke-width=\"2\" />",
                ToolChangeXMLUtilities.ReplaceOpacity("<polyline stroke=\"#FF0000\" stroke-width=\"2\" />", 0.5));
            Assert.Null(ToolChangeXMLUtilities.ReplaceOpacity("<eraser width=\"2\" />", 0.5));
            Assert.Null(ToolChangeXMLUtilities.ReplaceLineWidthAndDash("<eraser width=\"2\" />", 3, new List<double> { 1 }));
        }

        [Fact]
        public void LineEndsTakeTheirMarkerAndNoneRemovesIt()
        {
            // false picks the end of the line, and the marker id follows that end: ArrowBegin is
            // written as an ArrowEnd marker with a numeric suffix.
            string xml = ToolChangeXMLUtilities.ReplaceLineEndProperties(Pen, false, MarkerStyle.ArrowBegin);
            Assert.Matches("marker-end=\"url\\(#ArrowEnd\\d+\\)\"", xml);
            // true with None strips the start marker.
            xml = ToolChangeXMLUtilities.ReplaceLineEndProperties(xml, true, MarkerStyle.None);
            Assert.DoesNotContain("marker-start", xml);
        }

        [Fact]
        public void AFavouriteSentByAPenCarriesItsPointer()
        {
            // The mode becomes pen and mid_stream is dropped. The pointer id, the source and the
            // XML-escaped attribution are added, and a separate meta element follows.
            string xml = ToolChangeXMLUtilities.SetToolMetaDataSource(
                "<polyline stroke=\"#000000\" /><tool_meta_data mode=\"finger\" mid_stream=\"1\" />", 12, "A & B");
            Assert.Equal("<polyline stroke=\"#000000\" /><tool_meta_data mode=\"pen\" pointer_id=\"12\" source=\"SMARTInk\" attribution=\"A &amp; B\" /> <meta source=\"SMARTInk\" />", xml);
            // A null document gives an empty string, not null.
            Assert.Equal(string.Empty, ToolChangeXMLUtilities.SetToolMetaDataSource(null, 1));
        }
    }
}
