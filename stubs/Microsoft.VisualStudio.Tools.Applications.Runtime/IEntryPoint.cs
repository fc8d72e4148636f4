// Stand-in for IEntryPoint of the Office add-in runtime (VSTO): the steps by which the host starts and ends
// an add-in once it has created the entry class, in this order: Initialize (with the host's context, which
// serves the host items such as the Application), InitializeDataBindings, FinishInitialization; OnShutdown
// when the host closes.
using System;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    public interface IEntryPoint
    {
        void Initialize(IServiceProvider hostContext);

        void InitializeDataBindings();

        void FinishInitialization();

        void OnShutdown();
    }
}
