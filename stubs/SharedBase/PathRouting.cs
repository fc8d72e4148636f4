// Stand-in for SharedBase.PathRouting of the maker's SharedBase library: traces go to System.Diagnostics.Trace.
namespace SharedBase
{
    public static class PathRouting
    {
        public static void Trace(string message)
        {
            System.Diagnostics.Trace.WriteLine(message);
        }
    }
}
