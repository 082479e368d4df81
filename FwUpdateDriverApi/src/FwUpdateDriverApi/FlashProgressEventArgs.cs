using System;

namespace FwUpdateDriverApi
{
    /// <summary>
    /// Progress of the whole update in percent, carried by IFwUpdateProgressWatcher.ProgressUpdated.
    /// </summary>
    public class FlashProgressEventArgs : EventArgs
    {
        public uint Progress { get; }

        public FlashProgressEventArgs(uint progress)
        {
            Progress = progress;
        }
    }
}
