/*
 * Puts the bridge wrapper in front of a remoting proxy that stands in for the sorter interface. It
 * then checks from the recorded calls how string ids, counts and handles are converted on the way
 * through, and what the wrapper does after Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using libPageSorter2;
using libPageSorter2.DataTypes;
using libPageSorter2Bridge;
using Xunit;

namespace Tests.PageSorterBridge
{
    /// <summary>
    /// PageSorterWrapper: the host's string ids reach the sorter as PageId/GroupId, in place.
    /// </summary>
    public class PageSorterWrapperTests
    {
        /// <summary>Sorter that records each call (name and arguments) and returns a fixed value.</summary>
        private sealed class Recorder : RealProxy
        {
            /// <summary>
            /// Holds the calls in order, with their arguments as the wrapper passed them, already
            /// converted.
            /// </summary>
            public readonly List<(string Name, object[] Args)> Calls = new List<(string, object[])>();

            public Recorder() : base(typeof(IPageSorter)) { }

            /// <summary>
            /// Every call on the transparent proxy arrives here. Ints return 7 and bools return
            /// true so the tests can see the value passed back; anything else, void included, gets
            /// null.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                Calls.Add((call.MethodName, call.Args));
                Type ret = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
                object value = ret == typeof(int) ? 7 : ret == typeof(bool) ? (object)true : null;
                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>
        /// Converted id lists arrive as List&lt;PageId&gt;; this reads their string ids back.
        /// </summary>
        private static string[] Ids(object list) => ((List<PageId>)list).Select(p => p.Id).ToArray();

        [Fact]
        public void ForwardsCallsWithIdsTurnedIntoPageAndGroupIds()
        {
            var recorder = new Recorder();
            var wrapper = new PageSorterWrapper((IPageSorter)recorder.GetTransparentProxy());

            wrapper.OnPageChanging("p1", null, "p2", new[] { "a", "b" });
            wrapper.OnPagesReordered("p3", "g1", 1, "g2", 4);
            Assert.Equal(7, wrapper.DrawItemDropFeedbackOnPage(10, 20, 0x1234));

            var changing = recorder.Calls[0].Args;
            Assert.Equal("OnPageChanging", recorder.Calls[0].Name);
            Assert.Equal("p1", ((PageId)changing[0]).Id);
            // A null id array reaches the sorter as an empty list, not as null.
            Assert.Empty(Ids(changing[1]));
            Assert.Equal("p2", ((PageId)changing[2]).Id);
            Assert.Equal(new[] { "a", "b" }, Ids(changing[3]));

            var reordered = recorder.Calls[1].Args;
            Assert.Equal("p3", ((PageId)reordered[0]).Id);
            Assert.Equal("g1", ((GroupId)reordered[1]).Id);
            // Indexes arrive as unsigned values.
            Assert.Equal(1u, reordered[2]);
            Assert.Equal("g2", ((GroupId)reordered[3]).Id);
            Assert.Equal(4u, reordered[4]);

            // The int handle is passed on as an IntPtr.
            Assert.Equal(new IntPtr(0x1234), recorder.Calls[2].Args[2]);
        }

        [Fact]
        public void DisposeReleasesTheSorterOnce()
        {
            var recorder = new Recorder();
            var wrapper = new PageSorterWrapper((IPageSorter)recorder.GetTransparentProxy());

            wrapper.Dispose();
            wrapper.Dispose();

            // After Dispose, a call fails with InvalidOperationException instead of reaching the
            // sorter, and a second Dispose does not throw.
            Assert.Throws<InvalidOperationException>(() => wrapper.GetCount());
            Assert.Empty(recorder.Calls);
        }
    }
}
