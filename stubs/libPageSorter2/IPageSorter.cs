// Stand-in for libPageSorter2.IPageSorter of the maker's libPageSorter2 library: the page sorter panel as the
// bridge drives it (members that libPageSorter2Bridge calls).
using System;
using System.Collections.Generic;
using libPageSorter2.DataTypes;

namespace libPageSorter2
{
    public interface IPageSorter
    {
        void SetSize(int cx, int cy);
        void FinalizeTitleUpdate();
        void OnDocumentChanged();
        void OnPageThumbnailUpdated(PageId pageId);
        void OnPageChanging(PageId from, List<PageId> prevSelected, PageId to, List<PageId> newSelected);
        void OnPageRenamed(PageId pageId, string oldTitle, string newTitle);
        void OnGroupRenamed(GroupId groupId, string oldTitle, string newTitle);
        void OnPagesAdded(List<PageId> pageIds);
        void OnGroupAdded(GroupId groupId, int index);
        void OnGroupDeleted(GroupId groupId, int index);
        bool IsInEditMode();
        bool IsContextMenuOpen();
        int GetClosestItemFromPoint(int x, int y);
        int GetClosestGroupItemFromPoint(int x, int y);
        int GetItemFromPoint(int x, int y);
        int GetCount();
        bool ShouldInsertAfterPageIndex(int x, int y, int pageIndex);
        bool ShouldInsertAfterGroupIndex(int x, int y, int groupIndex);
        void UpdatePageDropFeedback(int oldIndex, int newIndex, bool insertAfter);
        void UpdateGroupDropFeedback(int newIndex, bool insertAfter);
        bool DoScroll(int x, int y);
        int DrawItemDropFeedbackOnPage(int x, int y, IntPtr bitmap);
        void EraseItemDropFeedbackOnPage(int pageIndex);
        int GetMinimumWidth();
        void OnGroupReordered(GroupId groupId, int oldIndex, int newIndex);
        void OnPagesReordered(PageId pageId, GroupId oldGroupId, uint oldIndex, GroupId newGroupId, uint newIndex);
        void DeselectAllExceptCurrentPage(PageId pageId);
    }
}
