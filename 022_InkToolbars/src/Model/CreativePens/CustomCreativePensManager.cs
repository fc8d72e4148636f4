/*
 * Keeps a shared list of user-made creative pens, loaded from its XML file when the instance is
 * built. Reads and changes run under one lock. Each change rewrites the whole file through
 * ToolListFile and then raises CustomCreativePensUpdated outside the lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DraveZo;

namespace InkToolbars.Model.CreativePens
{
    /// <summary>
    /// The creative pens the user made from images, kept in CustomCreativePens.xml in the user
    /// config folder as one tool element each. Changes are saved and raise CustomCreativePensUpdated.
    /// </summary>
    public class CustomCreativePensManager
    {
        public const string PensFileName = "CustomCreativePens.xml";

        private static CustomCreativePensManager _instance;
        private readonly object _lockObject = new object();
        private readonly string _filePath;
        private readonly List<CustomInkTool> _pens = new List<CustomInkTool>();

        public event EventHandler CustomCreativePensUpdated;

        private CustomCreativePensManager(string filePath)
        {
            // A null path falls back to the standard file name in the user config directory.
            _filePath = filePath ?? Path.Combine(Config.GetUserConfigDirectory(), PensFileName);
            Load();
        }

        /// <summary>
        /// filePath counts only when an instance is created; later calls get the existing instance
        /// whatever path they pass, unless forceCreateNew replaces it and loads again from the
        /// file.
        /// </summary>
        public static CustomCreativePensManager GetInstance(string filePath = null, bool forceCreateNew = false)
        {
            if (_instance == null || forceCreateNew)
            {
                _instance = new CustomCreativePensManager(filePath);
            }
            return _instance;
        }

        public IEnumerable<CustomInkTool> GetCustomCreativePens()
        {
            lock (_lockObject)
            {
                // Returns a copy, so callers can enumerate it while pens are added or removed.
                return _pens.ToArray();
            }
        }

        public CustomInkTool GetLastCustomCreativePen()
        {
            lock (_lockObject)
            {
                return _pens.Count > 0 ? _pens[_pens.Count - 1] : null;
            }
        }

        /// <summary>False, and nothing saved, when an equal pen is already there.</summary>
        public bool AddCreativePen(CustomInkTool tool)
        {
            lock (_lockObject)
            {
                foreach (CustomInkTool pen in _pens)
                {
                    // Duplicates are found with Equals in a linear scan, so CustomInkTool decides
                    // what counts as equal.
                    if (pen.Equals(tool))
                    {
                        return false;
                    }
                }
                _pens.Add(tool);
                Save();
            }
            // Raised after the lock is released, so handlers run without holding it.
            RaiseUpdated();
            return true;
        }

        public void RemoveCreativePen(int index)
        {
            lock (_lockObject)
            {
                // An out-of-range index changes nothing: nothing is saved and no event is raised.
                if (index < 0 || index >= _pens.Count)
                {
                    return;
                }
                _pens.RemoveAt(index);
                Save();
            }
            RaiseUpdated();
        }

        private void RaiseUpdated()
        {
            if (CustomCreativePensUpdated != null)
            {
                CustomCreativePensUpdated(this, EventArgs.Empty);
            }
        }

        private void Load()
        {
            // The as cast gives null for any XML that parses to an InkTool other than a
            // CustomInkTool.
            _pens.AddRange(ToolListFile.Load(_filePath, xml => InkTool.FromXML(xml) as CustomInkTool, "CustomCreativePensManager:Load"));
        }

        private void Save()
        {
            ToolListFile.Save(_filePath, "CreativePens", _pens, "CustomCreativePensManager:Save");
        }
    }
}
