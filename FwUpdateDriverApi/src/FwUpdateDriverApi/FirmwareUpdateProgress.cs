using System;

namespace FwUpdateDriverApi
{
    /// <summary>
    /// The one progress watcher: turns the progress of the image being written into the progress
    /// of the whole update, over NumOfImagesToUpdate images.
    /// </summary>
    class FirmwareUpdateProgress : IFwUpdateProgressWatcher
    {
        public static FirmwareUpdateProgress Instance { get; } = new FirmwareUpdateProgress();

        private uint m_numOfImagesToUpdate = 1;
        private uint m_imagesStarted;

        public event EventHandler<FlashProgressEventArgs> ProgressUpdated;

        /// Setting the number of images starts the count of images again.
        public uint NumOfImagesToUpdate
        {
            get
            {
                return m_numOfImagesToUpdate;
            }
            set
            {
                m_numOfImagesToUpdate = value;
                m_imagesStarted = 0;
            }
        }

        public void StartingNewImage()
        {
            m_imagesStarted++;
        }

        /// <summary>
        /// Reports percent of the current image as progress of the whole update, e.g. 50 % of the
        /// second of two images is 75.
        /// </summary>
        public void UpdateProgress(uint percent)
        {
            var imagesFinished = m_imagesStarted > 0 ? m_imagesStarted - 1 : 0;
            ProgressUpdated?.Invoke(this, new FlashProgressEventArgs((100 * imagesFinished + percent) / m_numOfImagesToUpdate));
        }
    }
}
