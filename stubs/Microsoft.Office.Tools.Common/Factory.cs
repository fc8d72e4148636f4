// Stand-in for Microsoft.Office.Tools.Factory of the Office add-in runtime (VSTO): makes the add-in's
// runtime objects.
using System;

namespace Microsoft.Office.Tools
{
    public class Factory
    {
        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object hostItemProvider, string primaryCookie, string identifier, object containerComponent)
        {
            return new CustomTaskPaneCollection();
        }
    }
}
