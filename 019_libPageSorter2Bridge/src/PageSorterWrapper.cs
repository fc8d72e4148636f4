using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using libPageSorter2;
using libPageSorter2.DataTypes;

namespace libPageSorter2Bridge
{
    /// <summary>
    /// Forwards calls from the native host to the managed page sorter.
    /// The page sorter is kept alive through a GC handle.
    /// </summary>
    public class PageSorterWrapper : IDisposable
    {
        /// <summary>
        /// Normal GC handle that keeps the page sorter reachable while only the native host holds
        /// the wrapper; it is freed only in Dispose.
        /// </summary>
        private GCHandle _pageSorter;

        public PageSorterWrapper(IPageSorter pageSorter)
        {
            _pageSorter = GCHandle.Alloc(pageSorter);
        }

        private IPageSorter PageSorter
        {
            // After Dispose the handle is default, so Target is no longer usable and every
            // forwarding call fails instead of reaching a freed sorter.
            get { return (IPageSorter)_pageSorter.Target; }
        }

        public void Dispose()
        {
            // Checked first so a second Dispose does nothing rather than freeing the handle twice.
            if (_pageSorter.IsAllocated)
            {
                _pageSorter.Free();
            }
            // Resetting to default keeps IsAllocated false afterwards, which is what makes
            // repeated Dispose calls harmless.
            _pageSorter = default(GCHandle);
        }

        public void SetSize(int cx, int cy)
        {
            PageSorter.SetSize(cx, cy);
        }

        public void FinalizeTitleUpdate()
        {
            PageSorter.FinalizeTitleUpdate();
        }

        public void OnDocumentChanged()
        {
            PageSorter.OnDocumentChanged();
        }

        public void OnPageThumbnailUpdated(string pageId)
        {
            IPageSorter pageSorter = PageSorter;
            PageId id = new PageId(pageId);
            pageSorter.OnPageThumbnailUpdated(id);
        }

        public void OnPageChanging(string pageIdFrom, IEnumerable<string> prevSelectedPagesIds,
            string pageIdTo, IEnumerable<string> newSelectedPagesIds)
        {
            PageId from = new PageId(pageIdFrom);
            PageId to = new PageId(pageIdTo);
            IPageSorter pageSorter = PageSorter;
            // Both selection lists are built before the call, so a null sequence reaches the
            // sorter as an empty list, never as null.
            List<PageId> newSelected = ToPageIdList(newSelectedPagesIds);
            List<PageId> prevSelected = ToPageIdList(prevSelectedPagesIds);
            pageSorter.OnPageChanging(from, prevSelected, to, newSelected);
        }

        public void OnPageRenamed(string pageId, string oldTitle, string newTitle)
        {
            PageId id = new PageId(pageId);
            PageSorter.OnPageRenamed(id, oldTitle, newTitle);
        }

        public void OnGroupRenamed(string groupId, string oldTitle, string newTitle)
        {
            GroupId id = new GroupId(groupId);
            PageSorter.OnGroupRenamed(id, oldTitle, newTitle);
        }

        public void OnPagesAdded(IEnumerable<string> pageIds)
        {
            IPageSorter pageSorter = PageSorter;
            List<PageId> ids = ToPageIdList(pageIds);
            pageSorter.OnPagesAdded(ids);
        }

        public void OnGroupAdded(string groupId, int index)
        {
            GroupId id = new GroupId(groupId);
            PageSorter.OnGroupAdded(id, index);
        }

        public void OnGroupDeleted(string groupId, int index)
        {
            GroupId id = new GroupId(groupId);
            PageSorter.OnGroupDeleted(id, index);
        }

        public bool IsInEditMode()
        {
            return PageSorter.IsInEditMode();
        }

        public bool IsContextMenuOpen()
        {
            return PageSorter.IsContextMenuOpen();
        }

        public int GetClosestItemFromPoint(int x, int y)
        {
            return PageSorter.GetClosestItemFromPoint(x, y);
        }

        public int GetClosestGroupItemFromPoint(int x, int y)
        {
            return PageSorter.GetClosestGroupItemFromPoint(x, y);
        }

        public int GetItemFromPoint(int x, int y)
        {
            return PageSorter.GetItemFromPoint(x, y);
        }

        public int GetCount()
        {
            return PageSorter.GetCount();
        }

        public bool ShouldInsertAfterPageIndex(int x, int y, int pageIndex)
        {
            return PageSorter.ShouldInsertAfterPageIndex(x, y, pageIndex);
        }

        public bool ShouldInsertAfterGroupIndex(int x, int y, int iGroupIndex)
        {
            return PageSorter.ShouldInsertAfterGroupIndex(x, y, iGroupIndex);
        }

        public void UpdatePageDropFeedback(int oldIndex, int newIndex, bool insertAfter)
        {
            PageSorter.UpdatePageDropFeedback(oldIndex, newIndex, insertAfter);
        }

        public void UpdateGroupDropFeedback(int newIndex, bool insertAfter)
        {
            PageSorter.UpdateGroupDropFeedback(newIndex, insertAfter);
        }

        public bool DoScroll(int x, int y)
        {
            return PageSorter.DoScroll(x, y);
        }

        public int DrawItemDropFeedbackOnPage(int x, int y, int hbitmap)
        {
            IPageSorter pageSorter = PageSorter;
            // The bitmap handle arrives as a 32-bit int and is widened into an IntPtr, so only
            // values that fit in 32 bits pass through.
            IntPtr bitmap = new IntPtr(hbitmap);
            return pageSorter.DrawItemDropFeedbackOnPage(x, y, bitmap);
        }

        public void EraseItemDropFeedbackOnPage(int pageIndex)
        {
            PageSorter.EraseItemDropFeedbackOnPage(pageIndex);
        }

        public int GetMinimumWidth()
        {
            return PageSorter.GetMinimumWidth();
        }

        public void OnGroupReordered(string groupId, int oldIndex, int newIndex)
        {
            GroupId id = new GroupId(groupId);
            PageSorter.OnGroupReordered(id, oldIndex, newIndex);
        }

        /// <summary>
        /// Indexes here are unsigned, while OnGroupReordered takes signed ints; callers must match
        /// each method's signature.
        /// </summary>
        public void OnPagesReordered(string pageId, string oldGroupId, uint oldIndex, string newGroupId, uint newIndex)
        {
            PageId id = new PageId(pageId);
            GroupId oldGroup = new GroupId(oldGroupId);
            GroupId newGroup = new GroupId(newGroupId);
            PageSorter.OnPagesReordered(id, oldGroup, oldIndex, newGroup, newIndex);
        }

        public void DeselectAllExceptCurrentPage(string pageId)
        {
            PageId id = new PageId(pageId);
            PageSorter.DeselectAllExceptCurrentPage(id);
        }

        /// <summary>
        /// Keeps the incoming order and duplicates, one PageId per string; a null sequence yields
        /// an empty list.
        /// </summary>
        private static List<PageId> ToPageIdList(IEnumerable<string> pageIds)
        {
            List<PageId> result = new List<PageId>();
            if (pageIds != null)
            {
                foreach (string pageId in pageIds)
                {
                    result.Add(new PageId(pageId));
                }
            }
            return result;
        }
    }
}
