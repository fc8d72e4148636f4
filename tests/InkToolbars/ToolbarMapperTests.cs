/*
 * Drives the toolbar mapper over a mocked board driver. Each test sets which of three boards are
 * attached, lets the mapper map them to the primary display, then registers fake toolbars and
 * checks lookups, hiding and pen pairing. The driver factory and the BoardInfo singleton are
 * process-wide, so the constructor swaps in the mock and Dispose restores the factory and resets
 * BoardInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraleRix;
using DraveZo;
using InkToolbars;
using Moq;
using SBSDKComWrapperLib;
using Xunit;

namespace Tests.InkToolbars
{
    /// <summary>
    /// Boards to displays and pens to toolbars, over a driver the test plays. Shares the BoardInfo
    /// singleton with the SBSDKConnector tests, hence their collection.
    /// </summary>
    [Collection("Registry")]
    public sealed class ToolbarMapperTests : IDisposable
    {
        private readonly Mock<SBSDKBaseClass2_4> _driver = new Mock<SBSDKBaseClass2_4>();
        /// <summary>
        /// Saved so that Dispose can put the real factory back.
        /// </summary>
        private readonly Func<SBSDKBaseClass2_4> _createDriver = SBSDKInstance.CreateDriver;
        private readonly ToolbarMapper _mapper = new ToolbarMapper();
        private readonly string _display = DisplayMapper.Primary;

        public ToolbarMapperTests()
        {
            // Moq needs extra interfaces added before Object is first used, so the mock takes on
            // the driver's event interface before the factory hands it out.
            _driver.As<_ISBSDKBaseClass2_4PrivateEvents_Event>();
            SBSDKInstance.CreateDriver = () => _driver.Object;
        }

        public void Dispose()
        {
            BoardInfo.Reset();
            SBSDKInstance.CreateDriver = _createDriver;
        }

        private sealed class Toolbar : IToolbarWindow
        {
            public string DisplayId { get; set; }
            public ToolbarType ToolbarType { get; set; }
            public IntPtr WindowHandle { get { return IntPtr.Zero; } }
            /// <summary>
            /// Set by HideToolbar, so tests can see that the mapper hid the toolbar.
            /// </summary>
            public bool Hidden;
            public void HideToolbar() { Hidden = true; }
        }

        /// <summary>Boards 1..3, each 320 by 240 at the origin; the attached ones as given.</summary>
        private void Boards(params int[] attached)
        {
            // Moq returns the values these locals hold at setup as the out results, so every board
            // reports 0, 0, 320, 240.
            int x = 0, y = 0, w = 320, h = 240;
            _driver.Setup(d => d.SBSDKGetBoardCount()).Returns(3);
            for (int i = 1; i <= 3; i++)
            {
                _driver.Setup(d => d.SBSDKGetBoardStatus(i)).Returns(attached.Contains(i)
                    ? _SBCSDK_BOARD_STATUS.SBCSDK_BOARD_STATUS_ATTACHED : _SBCSDK_BOARD_STATUS.SBCSDK_BOARD_STATUS_DETACHED);
                _driver.Setup(d => d.SBSDKGetBoardOrientRect(i, out x, out y, out w, out h));
            }
            BoardInfo.Initialize(new SBSDKInstance(0, false, false));
        }

        [Fact]
        public void AttachedBoardsMapToTheirDisplayAndToolbarsHideWhenTheyAllLeave()
        {
            Boards(1, 3);
            Assert.True(_mapper.UpdateBoardToDisplayMapping());
            // The boards come back as 3 before 1, not in driver order.
            Assert.Equal(new[] { 3, 1 }, _mapper.GetBoardsForDisplay(_display));
            Assert.True(_mapper.HasAttachedBoard(_display));

            var toolbar = new Toolbar { DisplayId = _display, ToolbarType = ToolbarType.Generic };
            _mapper.AddToolbar(ToolbarType.Generic, toolbar);
            Assert.Same(toolbar, _mapper.GetToolbar(_display, ToolbarType.Generic));
            Assert.False(toolbar.Hidden);

            // With no board attached, the update returns false and the toolbar is hidden but stays
            // registered.
            Boards();
            Assert.False(_mapper.UpdateBoardToDisplayMapping());
            Assert.Empty(_mapper.GetBoardsForDisplay(_display));
            Assert.True(toolbar.Hidden);
            Assert.Same(toolbar, _mapper.GetToolbar(_display, ToolbarType.Generic));
        }

        [Fact]
        public void ToolbarsOfUnmappedDisplaysAreIgnored()
        {
            Boards(2);
            _mapper.UpdateBoardToDisplayMapping();
            // This display id matches no mapped display, so the toolbar is not kept.
            _mapper.AddToolbar(ToolbarType.Red, new Toolbar { DisplayId = "no such display", ToolbarType = ToolbarType.Red });
            Assert.Empty(_mapper.AllToolbars);
        }

        [Fact]
        public void APenReachesTheToolbarItWasPairedWith()
        {
            Boards(1);
            _mapper.UpdateBoardToDisplayMapping();
            var red = new Toolbar { DisplayId = _display, ToolbarType = ToolbarType.Red };
            var fsRed = new Toolbar { DisplayId = _display, ToolbarType = ToolbarType.FSRed };
            _mapper.AddToolbar(ToolbarType.Red, red);
            _mapper.AddToolbar(ToolbarType.FSRed, fsRed);
            // Pairs board 1, pointer 7 with the red toolbar on this display.
            _mapper.SetPointerIdForToolbarType(_display, ToolbarType.Red, 1, 7);

            Assert.Same(red, _mapper.FindToolbarForPointerId(_display, 1, 7));
            // A full-screen search does not return the plain red toolbar, and pointer 7 on another
            // board matches nothing.
            Assert.Null(_mapper.FindToolbarForPointerId(_display, 1, 7, fullScreenToolbars: true));
            Assert.Null(_mapper.FindToolbarForPointerId(_display, 2, 7));
            // The full-screen red toolbar borrows the red pen.
            Assert.Equal(new[] { Tuple.Create(1, 7) }, _mapper.GetPointerIdsForPenIdToolbar(fsRed));
        }

        [Fact]
        public void ABoardReportsItsLowestPenAndNoneAsMinusOne()
        {
            var state = new LogicalDisplayToolbarState("d", new List<int> { 1 });
            state.SetPointerIdForToolbarType(ToolbarType.Black, 1, 9);
            state.SetPointerIdForToolbarType(ToolbarType.Black, 1, 4);
            // A -1 does not count as the lowest pointer; the answer stays 4.
            state.SetPointerIdForToolbarType(ToolbarType.Black, 1, -1);
            Assert.Equal(4, state.GetPointerIdForToolbarOnBoard(ToolbarType.Black, 1));
            // A toolbar type with no pens on the board gives -1.
            Assert.Equal(-1, state.GetPointerIdForToolbarOnBoard(ToolbarType.Red, 1));
            Assert.Equal(ToolbarType.Black, state.GetToolbarTypeForPointerIdOnBoard(1, 9));
            // Passing Red as the third argument gives None for a pen that is paired with Black.
            Assert.Equal(ToolbarType.None, state.GetToolbarTypeForPointerIdOnBoard(1, 9, ToolbarType.Red));
        }
    }
}
