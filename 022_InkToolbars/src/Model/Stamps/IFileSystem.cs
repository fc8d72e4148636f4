using System.IO;

namespace InkToolbars.Model.Stamps
{
    /// <summary>
    /// Where CustomStampsManager reads and writes the stamps file, and how it hears of changes
    /// made to it by other programs.
    /// </summary>
    public interface IFileSystem
    {
        event FileSystemEventHandler Changed;
        event RenamedEventHandler Renamed;

        Stream GetStampsAsStreamForReading();
        Stream GetStampsAsStreamForWriting();
        void WriteComplete();
        bool StartMonitoringForChanges();
        bool StopMonitoringForChanges();
    }
}
