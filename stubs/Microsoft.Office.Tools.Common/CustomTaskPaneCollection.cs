// Stand-in for Microsoft.Office.Tools.CustomTaskPaneCollection of the Office add-in runtime (VSTO): the
// add-in's task panes; the host shows none, so the collection stays empty.
using System;
using System.ComponentModel;

namespace Microsoft.Office.Tools
{
    public class CustomTaskPaneCollection : ISupportInitialize, IDisposable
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

        public void CopyTo(CustomTaskPaneCollection target, Factory factory)
        {
        }

        public void Dispose()
        {
        }
    }
}
