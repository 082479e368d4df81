using System;

namespace FwUpdateDriverApi
{
    /// <summary>
    /// FW update progress watcher event subscription and number of images to update
    /// </summary>
    public interface IFwUpdateProgressWatcher
    {
        /// Subscribe to the event with the relevant callback method to get the update
        event EventHandler<FlashProgressEventArgs> ProgressUpdated;

        /// Number of NVM images to update
        uint NumOfImagesToUpdate { get; set; }
    }
}
