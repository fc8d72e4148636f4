/*
 * Builds mocked PowerPoint slide-show windows with Moq and checks the names the info provider
 * gives each slide and the slide index it reports in each show state. The helpers set up just the
 * title, placeholder, slide collection and view members these tests rely on.
 */
using System.Collections;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Moq;
using SolviTro;
using Xunit;

namespace Tests.OfficeAddins
{
    public class PPTInfoProviderTests
    {
        private static Shape TextShape(string text)
        {
            // Moq's LINQ form sets up the nested TextFrame and TextRange mocks in one expression.
            return Mock.Of<Shape>(s => s.HasTextFrame == MsoTriState.msoTrue && s.TextFrame.HasText == MsoTriState.msoTrue && s.TextFrame.TextRange.Text == text);
        }

        private static Slide MakeSlide(int index, Shape title, Shape firstPlaceholder)
        {
            var slide = new Mock<Slide>();
            slide.Setup(s => s.SlideIndex).Returns(index);
            slide.Setup(s => s.Shapes.HasTitle).Returns(title != null ? MsoTriState.msoTrue : MsoTriState.msoFalse);
            slide.Setup(s => s.Shapes.Title).Returns(title);
            // Office collections count from 1; index 0 is out of range.
            slide.Setup(s => s.Shapes.Placeholders[It.IsAny<int>()]).Throws(new System.ArgumentException());
            // Moq uses the latest matching setup, so index 1 returns the placeholder while every
            // other index throws.
            slide.Setup(s => s.Shapes.Placeholders[1]).Returns(firstPlaceholder);
            return slide.Object;
        }

        private static SlideShowWindow Show(PpSlideShowState state, params Slide[] slides)
        {
            var collection = new Mock<Slides>();
            collection.Setup(c => c.Count).Returns(slides.Length);
            // The lambda hands out a fresh enumerator on each call, so the slides can be walked
            // more than once; a single shared enumerator would be spent after the first pass.
            collection.Setup(c => c.GetEnumerator()).Returns(() => slides.GetEnumerator());
            var window = new Mock<SlideShowWindow>();
            window.Setup(w => w.View.State).Returns(state);
            window.Setup(w => w.Presentation.Slides).Returns(collection.Object);
            return window.Object;
        }

        [Fact]
        public void SlideNames_UseTitle_ElseFirstPlaceholder_ElseNumber()
        {
            var provider = new PPTInfoProvider(Show(PpSlideShowState.ppSlideShowRunning,
                MakeSlide(1, TextShape("Intro"), null),
                MakeSlide(2, null, TextShape("Agenda")),
                MakeSlide(3, null, null)), 1);

            // The title text comes first, then the first placeholder's text, and a slide with
            // neither is named by its number alone.
            Assert.Equal(new[] { "Slide 1: Intro", "Slide 2: Agenda", "Slide 3" }, provider.GetSlideNames());
        }

        [Fact]
        public void CurrentSlideIndex_IsSlideWhileRunning_MinusOneWhenDone_MinusFiveOnError()
        {
            var running = new Mock<SlideShowWindow>();
            running.Setup(w => w.View.State).Returns(PpSlideShowState.ppSlideShowRunning);
            running.Setup(w => w.View.GetClickIndex()).Returns(2);
            running.Setup(w => w.View.Slide.SlideIndex).Returns(4);
            var failing = new Mock<SlideShowWindow>();
            failing.Setup(w => w.View.State).Throws(new System.Runtime.InteropServices.COMException());
            int click;

            // While the show runs, the index comes from the current slide and the click count from
            // the view.
            Assert.Equal(4, new PPTInfoProvider(running.Object, 1).GetCurrentSlideIndex(out click));
            Assert.Equal(2, click);
            Assert.Equal(-1, new PPTInfoProvider(Show(PpSlideShowState.ppSlideShowDone), 1).GetCurrentSlideIndex(out click));
            Assert.Equal(-1, click);
            // A COM failure while reading the state is reported as -5 rather than thrown.
            Assert.Equal(-5, new PPTInfoProvider(failing.Object, 1).GetCurrentSlideIndex(out click));
        }
    }
}
