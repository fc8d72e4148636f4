// Stand-in for Microsoft.Office.Tools.Word.ApplicationFactory of the Office add-in runtime (VSTO): the
// factory the runtime hands a Word add-in.
using System;

namespace Microsoft.Office.Tools.Word
{
    public class ApplicationFactory : Factory
    {
        public SmartTagCollection CreateSmartTagCollection(IServiceProvider serviceProvider, object hostItemProvider, string primaryCookie, string identifier, object containerComponent)
        {
            return new SmartTagCollection();
        }
    }
}
