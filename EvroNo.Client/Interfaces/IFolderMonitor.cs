using EvroNo.Client.General;

namespace EvroNo.Client.Interfaces
{
    /// <summary>
    /// Watches a folder and queues an event for each file created or changed in it.
    /// </summary>
    public interface IFolderMonitor
    {
        void Start(string folder, bool includeSubFolders, FileEvents eventQueue, string[] ignoreExtensions);
        void Stop();
    }
}
