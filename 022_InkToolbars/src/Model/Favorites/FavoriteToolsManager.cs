/*
 * Holds the ordered favourite tools behind one shared instance, loading them from the XML file
 * once at construction and rewriting the whole file on every change. Each mutator passes a
 * delegate to Change, which applies it and saves while holding the lock, then raises
 * FavoritesUpdated after releasing it. Readers get a copied array, so later changes do not alter a
 * snapshot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DraveZo;

namespace InkToolbars.Model.Favorites
{
    /// <summary>
    /// The user's favourite tools in order, kept in Favorites.xml in the user config folder as one
    /// tool element per favourite. Every change is saved and raises FavoritesUpdated.
    /// </summary>
    public class FavoriteToolsManager
    {
        public const string FavoritesFileName = "Favorites.xml";

        private static FavoriteToolsManager _instance;
        private readonly object _lockObject = new object();
        private readonly string _filePath;
        private List<InkTool> _favorites = new List<InkTool>();

        public event EventHandler FavoritesUpdated;

        private FavoriteToolsManager(string filePath)
        {
            _filePath = filePath ?? Path.Combine(Config.GetUserConfigDirectory(), FavoritesFileName);
            Load();
        }

        /// <summary>filePath replaces the default file; forceCreateNew reloads the shared instance.</summary>
        public static FavoriteToolsManager GetInstance(string filePath = null, bool forceCreateNew = false)
        {
            // Once an instance exists, filePath is ignored unless forceCreateNew is set; a forced
            // reload builds a new object, so handlers attached to FavoritesUpdated on the old one
            // stay with the old one.
            if (_instance == null || forceCreateNew)
            {
                _instance = new FavoriteToolsManager(filePath);
            }
            return _instance;
        }

        public IEnumerable<InkTool> GetFavorites()
        {
            lock (_lockObject)
            {
                return _favorites.ToArray();
            }
        }

        public void AddFavorite(InkTool tool)
        {
            Change(() => _favorites.Add(tool));
        }

        public void ReplaceFavorite(int index, InkTool tool)
        {
            // An out-of-range index changes nothing, yet Change still rewrites the file and raises
            // FavoritesUpdated.
            Change(() => { if (index >= 0 && index < _favorites.Count) _favorites[index] = tool; });
        }

        public void RemoveFavorite(int index)
        {
            Change(() => { if (index >= 0 && index < _favorites.Count) _favorites.RemoveAt(index); });
        }

        public void SetFavorites(List<InkTool> tools)
        {
            // The caller's list is copied, so later edits to it do not reach the favourites.
            Change(() => _favorites = new List<InkTool>(tools));
        }

        private void Change(Action change)
        {
            lock (_lockObject)
            {
                change();
                Save();
            }
            // Raised outside the lock, so handlers run without holding it; if the change delegate
            // throws, neither Save nor the event runs.
            if (FavoritesUpdated != null)
            {
                FavoritesUpdated(this, EventArgs.Empty);
            }
        }

        private void Load()
        {
            // Each element is tried as a FavoriteSpecialTool first and read as a plain InkTool
            // only when that gives null; a missing file yields an empty list.
            _favorites = ToolListFile.Load(_filePath, xml => FavoriteSpecialTool.FromXML(xml) ?? InkTool.FromXML(xml), "FavoriteToolsManager:Load");
        }

        private void Save()
        {
            ToolListFile.Save(_filePath, "Favorites", _favorites, "FavoriteToolsManager:Save");
        }
    }
}
