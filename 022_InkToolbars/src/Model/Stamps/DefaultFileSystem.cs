using System;
using System.IO;
using System.Linq;
using DraveZo;

namespace InkToolbars.Model.Stamps
{
    /// <summary>
    /// Abstracts most of the File System nonsense out of the CustomStampsManager so that 
    /// I can unit test using mocks what happens when the file changes
    /// </summary>
    public class DefaultFileSystem : IFileSystem
    {
        /// <summary>
        /// Stamps file shared by every application that makes stamps
        /// </summary>
        public const string STAMPS_FILENAME = "CustomStamps.xml";

        private FileSystemWatcher _watcher;
        private string _filename;

        public event FileSystemEventHandler Changed;
        public event RenamedEventHandler Renamed;

        /// <summary>
        /// Gives a read stream, first migrating the old file and then creating an empty one if
        /// needed. Returns null on any I/O failure, and an empty file then fails to parse.
        /// </summary>
        public Stream GetStampsAsStreamForReading()
        {
            if (_filename == null)
            {
                _filename = GetStampsFilename();
            }

            if (!File.Exists(_filename))
            {
                MigrateOldStampsData();
            }

            try
            {
                if (!(File.Exists(_filename)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_filename));
                    using (File.Create(_filename))
                        ;
                }
                return File.OpenRead(_filename);
            }
            catch (Exception)
            {
            }
            return null;
        }

        public Stream GetStampsAsStreamForWriting()
        {
            if (_filename == null)
            {
                _filename = GetStampsFilename();
            }
            try
            {
                if(!File.Exists(_filename))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_filename));
                }
                // File.Create truncates the existing file, so readers can see a partial file until
                // the writer is closed.
                return File.Create(_filename);
            }
            catch (Exception)
            {
                throw;
            }
            return null;
        }

        public void WriteComplete()
        {
            // Do nothing in this implementation
        }

        /// <summary>
        /// Relies on _filename being set by an earlier read or write; a null path makes
        /// GetDirectoryName return null and the constructor throw, so false is returned.
        /// </summary>
        public bool StartMonitoringForChanges()
        {
            try
            {
                _watcher = new FileSystemWatcher(Path.GetDirectoryName(_filename), STAMPS_FILENAME);
                _watcher.Changed += OnChanged;
                _watcher.Created += OnChanged;
                _watcher.Deleted += OnChanged;
                _watcher.Renamed += OnRenamed;
                _watcher.EnableRaisingEvents = true;
            }
            catch (Exception)
            {
                _watcher = null;
            }
            return _watcher != null;
        }

        public bool StopMonitoringForChanges()
        {
            if (null != _watcher)
            {
                _watcher.Changed -= OnChanged;
                _watcher.Created -= OnChanged;
                _watcher.Deleted -= OnChanged;
                _watcher.Renamed -= OnRenamed;
                // Disable and release the watcher so it raises no further events.
                _watcher.EnableRaisingEvents = false;
                _watcher.Dispose();
                _watcher = null;
                return true;
            }
            return false;
        }

        private DateTime _lastChangedTimestamp;

        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            // Ignore double notifications for changes.
            DateTime newChangedTimestamp = DateTime.FromFileTime(0);
            try
            {
                newChangedTimestamp = File.GetLastWriteTime(e.FullPath);
            }catch(Exception){
            }
            // Watchers often report one write twice; events with the same last-write time as the
            // previous one are dropped. Creates and deletes go through this filter as well.
            if (newChangedTimestamp != _lastChangedTimestamp)
            {
                _lastChangedTimestamp = newChangedTimestamp;
                if (Changed != null)
                {
                    Changed(sender, e);
                }
            }
        }

        private void OnRenamed(object sender, RenamedEventArgs e)
        {
            if (Renamed != null)
            {

                Renamed(sender, e);
            }
        }

        private string GetStampsFilename()
        {
            return Path.Combine(Config.GetUserConfigDirectory(), STAMPS_FILENAME);
        }

        /// <summary>
        /// Move Stamps data from the old local application data folder to the user config directory.
        /// </summary>
        private void MigrateOldStampsData()
        {
            string gridPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SMART Ink");
            string filePath = System.IO.Path.Combine(gridPath, STAMPS_FILENAME);
            if (File.Exists(filePath))
            {
                try
                {
                    string newFile = GetStampsFilename();
                    // Moving fails if the target exists; the exception
                    // is swallowed and the old file stays.
                    File.Move(filePath, newFile);
                    // Delete the old directory if and only if it is empty 
                    // after the file has been moved out of it.
                    if (!Directory.EnumerateFileSystemEntries(gridPath).Any())
                    {
                        Directory.Delete(gridPath);
                    }
                }
                catch (Exception) { }
            }
        }
    }
}
