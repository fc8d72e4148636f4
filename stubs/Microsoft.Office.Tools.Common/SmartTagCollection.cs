// Stand-in for Microsoft.Office.Tools.SmartTagCollection of the Office add-in runtime (VSTO): the
// add-in's smart tags; the host has none, so the collection stays empty.
using System;
using System.ComponentModel;

namespace Microsoft.Office.Tools
{
    public class SmartTagCollection : ISupportInitialize, IDisposable
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void RemoveAll()
        {
        }

        public void CopyTo(SmartTagCollection target, Factory factory)
        {
        }

        public void Dispose()
        {
        }
    }
}
