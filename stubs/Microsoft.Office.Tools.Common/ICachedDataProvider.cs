// Stand-in for Microsoft.Office.Tools.ICachedDataProvider of the Office add-in runtime (VSTO): the
// document data cache, called by the add-in only when a DataHost exists.
namespace Microsoft.Office.Tools
{
    public interface ICachedDataProvider
    {
        bool IsCacheInitialized { get; }

        void FillCachedData(object hostItem);

        void StartCaching(object hostItem, string memberName);

        void StopCaching(object hostItem, string memberName);

        bool IsCached(object hostItem, string memberName);

        bool NeedsFill(object hostItem, string memberName);
    }
}
