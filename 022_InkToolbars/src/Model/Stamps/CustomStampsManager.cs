using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DraveZo;

namespace InkToolbars.Model.Stamps
{
    /// <summary>
    /// Manages the list of favorited stamps in CustomStamps.xml in shared places
    /// </summary>
    public class CustomStampsManager
    {
        private const string XMLHEADER = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>";

        private const string ROOTELEMENTHEADER = "<Stamps>";

        private const string ROOTELEMENTFOOTER = "</Stamps>";

        /// <summary>
        /// Custom stamps the stamp pad shows: 4 rows of 5.
        /// </summary>
        public const int MaxStamps = 20;

        private static CustomStampsManager _instance;

        private IFileSystem _fileSystem = null;

        private object _lockObject = new object();
        private List<StampInkTool> _stamps = new List<StampInkTool>();
        /// <summary>
        /// Singleton; obtained through GetInstance. All access to _stamps goes through _lockObject.
        /// </summary>
        private CustomStampsManager(IFileSystem fs)
        {
            this._fileSystem = fs;
        }

        /// <summary>
        /// forceCreateNew replaces the shared instance and detaches the old one from its
        /// file system events. Creation is not locked, so parallel first calls may each build an instance.
        /// </summary>
        public static CustomStampsManager GetInstance(IFileSystem fs = null, bool forceCreateNew = false)
        {
            // WARNING: Do not set the fs to Global common location stuff if it is not given. You can create a unit test for this later...
            if (_instance == null || forceCreateNew)
            {
                IFileSystem fileSystem = fs != null ? fs : new DefaultFileSystem();
                if (_instance != null)
                {
                    _instance._fileSystem.Changed -= _instance._fileSystem_Changed;
                    _instance._fileSystem.Renamed -= _instance._fileSystem_Renamed;
                    _instance._fileSystem.StopMonitoringForChanges();
                }
                _instance = new CustomStampsManager(fileSystem);
                _instance.Init();
            }
            return _instance;
        }

        public event System.EventHandler CustomStampsUpdated;

        public IEnumerable<StampInkTool> GetCustomStamps()
        {
            lock(this._lockObject)
            {
                // Returns a copy so callers can iterate while the list is changed.
                return _stamps.ToArray();
            }
        }

        public bool AddStamp(StampInkTool tool)
        {
            lock(this._lockObject)
            {
                // Duplicates are judged by StampInkTool.Equals, and a duplicate is not saved.
                foreach(StampInkTool st in _stamps)
                {
                    if (st.Equals(tool))
                    {
                        return false;
                    }
                }

                _stamps.Add(tool);
                SaveToDisk();
                return true;
            }
        }


        /// <summary>
        /// Insert stamp at given index
        /// </summary>
        /// <param name="index"></param>
        /// <param name="tool"></param>
        public void InsertStamp(int index, StampInkTool tool)
        {
            lock (this._lockObject)
            {
                // Throws for an index outside 0 to Count, and does not check for duplicates,
                // unlike AddStamp.
                _stamps.Insert(index,tool);
                SaveToDisk();
            }
        }


        public void RemoveStamp(int index)
        {
            lock (this._lockObject)
            {
                if (index >= 0 && index < _stamps.Count)
                {
                    _stamps.RemoveAt(index);
                    SaveToDisk();
                }
            }
        }



        /// <summary>
        /// custom order of stamps to save out to file
        /// </summary>
        /// <param name="tools"></param>
        public void SetFavorites(List<DraveZo.StampInkTool> tools)
        {
            lock (this._lockObject)
            {
                // Keeps the caller's list object, so later changes the caller makes to it also
                // show up here.
                _stamps = tools; 
                SaveToDisk();
            }
        }

        public void ReplaceStamp(int index, StampInkTool tool)
        {
            lock (this._lockObject)
            {
                if (index >= 0 && index < _stamps.Count)
                {
                    _stamps[index] = tool;
                    SaveToDisk();
                }
            }
        }

        public StampInkTool GetLastCustomStamp()
        {
            lock(this._lockObject)
            {
                if (_stamps != null && _stamps.Count > 0)
                {
                    return _stamps[_stamps.Count - 1];
                }
            }

            return null;
        }


        private void Init()
        {
            _stamps.Clear();
            // Handlers are attached before the first load and monitoring starts after it, so
            // changes found by the watcher reload what was just read.
            _fileSystem.Changed += _fileSystem_Changed;
            _fileSystem.Renamed += _fileSystem_Renamed;
            UpdateStampsFromFile();
            _fileSystem.StartMonitoringForChanges();
        }

        private void UpdateStampsFromFile()
        {
            // We need to reset our cache of StampInk tools from disk

            lock(this._lockObject)
            {
                List<StampInkTool> loaded = new List<StampInkTool>();
                // With a null stream, doc.Load throws into the catch below and the list keeps
                // its previous contents.
                using (Stream fromFile = _fileSystem.GetStampsAsStreamForReading())
                {
                    XmlDocument doc = new XmlDocument();
                    // No resolver, so external entities and DTDs in the shared file are not
                    // fetched.
                    doc.XmlResolver = null;
                    try
                    {
                        doc.Load(fromFile);
                        foreach (XmlNode node in doc.SelectNodes("Stamps/*"))
                        {
                            string nodeXml = node.OuterXml;

                            // Skip meta elements that were once written out by mistake
                            if (!nodeXml.Contains("meta source") && !nodeXml.Contains("tool_meta_data"))
                            {
                                InkTool newTool = InkTool.FromXML(nodeXml);
                                if (newTool is StampInkTool)
                                {
                                    loaded.Add(newTool as StampInkTool);
                                }
                            }
                        }
                        _stamps.Clear();
                        _stamps.AddRange(loaded);
                    }
                    catch (Exception) { }

                }
            }
        }

        private void SaveToDisk()
        {
            lock(this._lockObject)
            {
                // Writing the file fires the watcher, which reloads the stamps and raises
                // CustomStampsUpdated for this process's own save. A null stream makes the
                // StreamWriter constructor throw.
                using (StreamWriter file = new StreamWriter(_fileSystem.GetStampsAsStreamForWriting()))
                {
                    // File header stuff
                    file.WriteLine(XMLHEADER);
                    file.WriteLine(ROOTELEMENTHEADER);

                    // Write out our stamp tools
                    if (_stamps != null && _stamps.Count > 0)
                    {
                        foreach (StampInkTool tool in _stamps)
                        {
                            // The root is written as raw lines, so each tool's XML has to be a
                            // well-formed element for the next load to parse.
                            file.WriteLine(tool.ToXML());
                        }
                    }

                    // Write the xml footer stuff
                    file.WriteLine(ROOTELEMENTFOOTER);

                    // Now flush the file contents to file!
                    file.Flush();
                    _fileSystem.WriteComplete();
                }
            }
        }

        /// <summary>
        /// Indicates when the file system contents have been renamed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _fileSystem_Renamed(object sender, RenamedEventArgs e)
        {
            // Runs on a watcher thread, so handlers of CustomStampsUpdated are not called on the
            // UI thread.
            UpdateStampsFromFile();
            RaiseStampsUpdated();
        }

        /// <summary>
        /// Indicates when the file system changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _fileSystem_Changed(object sender, FileSystemEventArgs e)
        {
            UpdateStampsFromFile();
            RaiseStampsUpdated();
        }

        private void RaiseStampsUpdated()
        {
            if (CustomStampsUpdated != null)
            {
                CustomStampsUpdated(this, EventArgs.Empty);
            }
        }
    }
}
