/*
 * Runs SBSDKConnector against a Moq mock of SBSDKBaseClass2_4, which the constructor installs
 * through the static SBSDKInstance.CreateDriver factory and Dispose swaps back after resetting the
 * connector. xUnit builds a new instance for each test, so every test gets its own mock and
 * connector. The Contact helper sets up what SBSDKGetContactData hands out and then raises
 * OnMultiPointContact so the connector reads it. The Board helper sets up one attached board
 * before Init. The registry tests clear SizeOverride first and restore it afterwards, and the
 * Registry collection keeps them from running in parallel with other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DraleRix;
using DraveZo;
using DraveZo.SBSDK;
using Microsoft.Win32;
using Moq;
using SBSDKComWrapperLib;
using Xunit;

namespace Tests.DraleRix
{
    /// <summary>
    /// The board facade over a driver that the test plays: contacts reach the consumer of their
    /// window, and the toolbar size follows the SizeOverride setting or the board's width.
    /// </summary>
    [Collection("Registry")]
    public sealed class SBSDKConnectorTests : IDisposable
    {
        private readonly Mock<SBSDKBaseClass2_4> _driver = new Mock<SBSDKBaseClass2_4>();
        /// <summary>
        /// The factory is static and shared by all tests, so the original is kept here and put back
        /// in Dispose; without that, later tests would keep getting this test's mock.
        /// </summary>
        private readonly Func<SBSDKBaseClass2_4> _createDriver = SBSDKInstance.CreateDriver;
        private readonly SBSDKConnector _connector = new SBSDKConnector();

        public SBSDKConnectorTests()
        {
            // This adds the driver's event interface to the mock so that Raise can reach
            // OnMultiPointContact. Moq only allows As before Object is first read, which happens
            // later inside the factory lambda.
            _driver.As<_ISBSDKBaseClass2_4PrivateEvents_Event>();
            SBSDKInstance.CreateDriver = () => _driver.Object;
        }

        public void Dispose()
        {
            // Reset runs for every test, including those that never call Init.
            _connector.Reset();
            SBSDKInstance.CreateDriver = _createDriver;
        }

        /// <summary>
        /// Records each contact as "kind hWnd id x,y" so the tests can compare routing with plain
        /// string arrays; the contact size is not recorded.
        /// </summary>
        private sealed class RecordingConsumer : SBSDKConsumer
        {
            public readonly List<string> Contacts = new List<string>();

            public override void OnContactDown(int hWnd, int contactId, Point pt, Size size) { Contacts.Add($"down {hWnd} {contactId} {pt.X},{pt.Y}"); }
            public override void OnContactMove(int hWnd, int contactId, Point pt, Size size) { Contacts.Add($"move {hWnd} {contactId} {pt.X},{pt.Y}"); }
            public override void OnContactUp(int hWnd, int contactId, Point pt, Size size) { Contacts.Add($"up {hWnd} {contactId} {pt.X},{pt.Y}"); }
        }

        /// <summary>
        /// The driver announces one contact; the test hands out its data for window hWnd.
        /// </summary>
        private void Contact(int hWnd, _SBCSDK_CONTACT_STATE state, int id, float x, float y)
        {
            // Out arguments in a Moq setup must be locals, and Moq hands out the values they hold
            // when Setup runs, so the parameters are copied into locals first.
            int h = hWnd, stamp = 0, i = id;
            var s = state;
            float fx = x, fy = y, f = 0;
            // The constant 0 makes the setup match only a request for index 0; all eight trailing
            // floats come back as 0. Each call to Contact replaces the previous setup, because Moq
            // uses the latest one that matches.
            _driver.Setup(d => d.SBSDKGetContactData(0, out h, out s, out stamp, out i, out fx, out fy, out f, out f, out f, out f, out f, out f, out f, out f));
            // The assertions that follow rely on the connector having handled the event by the
            // time Raise returns.
            _driver.Raise(d => d.OnMultiPointContact += null, 1);
        }

        [Fact]
        public void ContactGoesToTheConsumerOfItsWindow()
        {
            Assert.True(_connector.Init(new IntPtr(1)));
            var first = new RecordingConsumer();
            var second = new RecordingConsumer();
            Assert.True(_connector.RegisterWindow(first, 7));
            Assert.True(_connector.RegisterWindow(second, 8));

            Contact(7, _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_STATE_DOWN, 3, 10, 20);
            Contact(8, _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_STATE_MOVE, 4, 11, 21);
            Contact(7, _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_STATE_UP, 3, 12, 22);
            // No consumer is registered for window 9, so this contact must not appear in either
            // list.
            Contact(9, _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_STATE_DOWN, 5, 13, 23);

            // Window 7 gets the down and up of contact 3, and window 8 gets only the move of
            // contact 4.
            Assert.Equal(new[] { "down 7 3 10,20", "up 7 3 12,22" }, first.Contacts);
            Assert.Equal(new[] { "move 8 4 11,21" }, second.Contacts);
        }

        [Fact]
        public void WindowMovesToItsNewConsumerAndUnregisteredConsumerGetsNothing()
        {
            _connector.Init(new IntPtr(1));
            var first = new RecordingConsumer();
            var second = new RecordingConsumer();
            _connector.RegisterWindow(first, 7);
            Assert.True(first.IsRegistered);

            // Window 7 is handed to second, so from here on first must receive nothing.
            _connector.RegisterNewConsumerForWindow(second, 7);
            Contact(7, _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_STATE_DOWN, 3, 10, 20);
            Assert.Empty(first.Contacts);
            Assert.Equal(new[] { "down 7 3 10,20" }, second.Contacts);

            Assert.True(_connector.UnregisterConsumer(second));
            // After unregistering, the consumer's InstanceId reads -1.
            Assert.Equal(-1, second.InstanceId);
            Contact(7, _SBCSDK_CONTACT_STATE.SBCSDK_CONTACT_STATE_UP, 3, 10, 20);
            // The up contact sent after unregistering does not reach second, whose list keeps only
            // its earlier down.
            Assert.Single(second.Contacts);
            // Unregistering also detaches window 7 from the driver.
            _driver.Verify(d => d.SBSDKDetach(7), Times.AtLeastOnce());
        }

        [Fact]
        public void ToolSentForABoardNamesThatBoard()
        {
            _connector.Init(new IntPtr(1));
            // Both XML strings name board 1; the calls check that the board argument replaces that
            // id.
            _connector.SetSBSDKToolFromXML(2, "<no_tool /><tool_meta_data board_id=\"1\" />");
            _connector.SetSBSDKToolFromXML(0, "<no_tool /><tool_meta_data board_id=\"1\" />");

            // Board 2 gives board_id "2", and board 0 gives an empty board_id instead of keeping
            // "1".
            _driver.Verify(d => d.SBSDKSetToolXMLStr(It.Is<string>(x => ToolManagerHelper.GetToolMetaDataAttribute(x, "board_id") == "2")));
            _driver.Verify(d => d.SBSDKSetToolXMLStr(It.Is<string>(x => ToolManagerHelper.GetToolMetaDataAttribute(x, "board_id") == "")));
        }

        /// <summary>
        /// Board 1: 640 by 480 pixels at the origin (inside any test screen), widthCM wide.
        /// </summary>
        private void Board(double widthCM)
        {
            // These locals become the out values of SBSDKGetBoardOrientRect: a 640 by 480
            // rectangle at the origin.
            int x = 0, y = 0, w = 640, h = 480;
            double cm = widthCM;
            _driver.Setup(d => d.SBSDKGetBoardCount()).Returns(1);
            _driver.Setup(d => d.SBSDKGetBoardStatus(1)).Returns(_SBCSDK_BOARD_STATUS.SBCSDK_BOARD_STATUS_ATTACHED);
            _driver.Setup(d => d.SBSDKGetBoardOrientRect(1, out x, out y, out w, out h));
            _driver.Setup(d => d.SBSDKGetBoardDoubleSetting(_SBCSDK_GET_BOARD_DOUBLE_SETTING.SBCSDK_GET_BOARD_DOUBLE_SETTING_WIDTH_CM, 1, out cm));
            _connector.Init(new IntPtr(1));
        }

        [Fact]
        public void ToolbarSizeFollowsBoardWidth()
        {
            WithoutSizeOverride(() =>
            {
                Board(60);
                // A board 60 cm wide gives Small.
                Assert.Equal(ToolbarSize.Small, _connector.GetScaledToolbarSize(1));
                // The connector is reset so the next Board call runs Init on a fresh connector
                // that reads the new width.
                _connector.Reset();

                Board(120);
                // A board 120 cm wide gives Medium.
                Assert.Equal(ToolbarSize.Medium, _connector.GetScaledToolbarSize(1));
            });
        }

        [Fact]
        public void SizeOverrideWinsOverBoardWidth()
        {
            WithoutSizeOverride(() =>
            {
                Board(120);
                // With the override set, Large is returned even though the 120 cm board alone
                // gives Medium.
                Settings.SetSetting(null, "SizeOverride", (int)ToolbarSize.Large);
                Assert.Equal(ToolbarSize.Large, _connector.GetScaledToolbarSize(1));
                // The maximum over an empty board list still gives Large, so the override applies
                // even with no boards.
                Assert.Equal(ToolbarSize.Large, _connector.GetMaxScaledToolbarSize(new int[0]));
            });
        }

        /// <summary>
        /// Runs the test with no SizeOverride value and puts back what was there.
        /// </summary>
        private static void WithoutSizeOverride(Action test)
        {
            var cleanup = new RegistryCleanup(Registry.CurrentUser, Constants.VelleVioRootKey);
            object old;
            using (var key = Registry.CurrentUser.CreateSubKey(Constants.VelleVioRootKey))
            {
                // old stays null when no value existed; DeleteValue with false does not throw when
                // the value is missing.
                old = key.GetValue("SizeOverride");
                key.DeleteValue("SizeOverride", false);
            }
            try
            {
                test();
            }
            finally
            {
                using (var key = Registry.CurrentUser.CreateSubKey(Constants.VelleVioRootKey))
                {
                    // Puts back the value that was there before, or removes the one the test
                    // wrote, so SizeOverride does not leak into other tests.
                    if (old != null)
                        key.SetValue("SizeOverride", old);
                    else
                        key.DeleteValue("SizeOverride", false);
                }
                cleanup.Restore();
            }
        }
    }
}
