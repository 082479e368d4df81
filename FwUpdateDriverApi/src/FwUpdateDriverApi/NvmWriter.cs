using System;
using System.IO;
using System.Runtime.ExceptionServices;

namespace FwUpdateDriverApi
{
    /// <summary>
    /// Writes the data part of a firmware image to NVM in 64-byte blocks on a background thread,
    /// while the calling thread polls progress and a one-shot timer caps the total time.
    /// </summary>
    internal class NvmWriter
    {
        private readonly object _mLock = new object();
        private readonly int _MaxTimeForImageWrite;
        private const uint MaxWriteSize = 16;
        private bool _imageWriteTimeoutOccured;
        private readonly System.Timers.Timer _imageWriteTimer;
        private uint _bytesWritten;
        private volatile ExceptionDispatchInfo _writeError;
        private readonly ILogger _log;
        private readonly INvmBlockWriter _nvmBlockWriter;

        public NvmWriter(INvmBlockWriter nvmBlockWriter, ILogger logger, Int32 maxTimeForImageWriteMs = 180000)
        {
            _nvmBlockWriter = nvmBlockWriter;
            _log = logger;
            _MaxTimeForImageWrite = maxTimeForImageWriteMs;

            // AutoReset is false, so the timer raises Elapsed at most once per Start.
            _imageWriteTimer = new System.Timers.Timer(_MaxTimeForImageWrite) {AutoReset = false, Enabled = false};
            _imageWriteTimer.Elapsed += OnTimedOutEvent;
        }

        public void WriteNvm(byte[] image)
        {
            // The header size comes from the image's first four bytes; an image shorter than four
            // bytes makes BitConverter throw before any thread starts.
            var iHeaderSize = Utilities.GetField(BitConverter.ToUInt32(image, 0), 0, 24);
            // For example, a 1024-byte image with a 64-byte header leaves 960 data bytes to track.
            var iImageSize = image.Length - iHeaderSize;

            //Start Writing
            // A failed block write is kept and passed on to the caller once the thread ends.
            var thread = new System.Threading.Thread(()=>
            {
                try { _WriteToNvm(image); }
                catch (Exception e) { _writeError = ExceptionDispatchInfo.Capture(e); }
            });

            try
            {
                thread.Start();
                // The checked cast throws OverflowException if the header claims more bytes than
                // the image holds; the catch below then aborts the writer thread.
                _TrackImageWriteProcess(checked((uint)iImageSize));
                // Tracking has already returned by now, so this only waits for the writer to end,
                // bounded by the same limit.
                thread.Join(TimeSpan.FromMilliseconds(_MaxTimeForImageWrite));
            }
            catch (Exception)
            {
                thread.Abort();
                throw;
            }
            // Rethrows the writer's exception with its original stack trace.
            _writeError?.Throw();
        }


        private void _WriteToNvm(byte[] buffer)
        {
            var blob = new byte[64];
            using (var ms = new MemoryStream(buffer))
            {
                var bytesRead = -1;
                var headerSize = Utilities.GetField(BitConverter.ToUInt32(buffer, 0), 0, 24);

                ms.Position = headerSize; 
                uint offset = 0;
                while (bytesRead != 0)
                {
                    bytesRead = ms.Read(blob, 0, blob.Length);
                    if (bytesRead == 0) break;
                    // Array.Resize hands a new, shorter array to the block writer; with 970 data
                    // bytes that is 15 blocks of 64 and one of 10.
                    if (bytesRead < blob.Length) Array.Resize(ref blob, bytesRead);
                    _nvmBlockWriter.WriteNvmDataBlock(offset: offset, wrData: blob);
                    // The offset advances by the bytes actually read, so the next block lands
                    // right after the data of this one; a short last block holds only the bytes read,
                    // and the final zero-byte read writes no block and ends the loop.
                    checked { offset += (uint)bytesRead; }
                    // ms.Position counts the header too, so it is ahead of offset by headerSize.
                    _log.LogInfo($"{bytesRead}B were written successfully, current offset is {ms.Position}");

                    // The same lock guards the counter read by the tracking loop.
                    lock (_mLock)
                    {
                        checked { _bytesWritten += (uint)bytesRead; }
                    }
                }
            }
        }

        private void _TrackImageWriteProcess(uint imageSize)
        {
            _imageWriteTimer.Start();  //start the max time

            var progress = FirmwareUpdateProgress.Instance;
            progress.StartingNewImage();

            while (true)
            {
                // A writer error ends polling without throwing here; WriteNvm rethrows it after
                // the join.
                if (_imageWriteTimeoutOccured || _writeError != null)
                    break;
                uint iProgress;
                lock (_mLock)
                {
                    // 480 of 960 bytes gives 50. With no data after the header this is 0/0, and
                    // the checked cast of NaN throws OverflowException.
                    iProgress = checked((uint)((double)_bytesWritten / imageSize * 100));
                    _log.LogInfo($"Bytes written {_bytesWritten} out of {imageSize}");
                    if (_bytesWritten >= imageSize)
                    {
                        _log.LogInfo("Writing NVM has finished.");
                        break;
                    }
                }

                progress.UpdateProgress(iProgress);
                System.Threading.Thread.Sleep(100);
            }

            // Stopping here keeps a late Elapsed from marking a finished write as timed out.
            _imageWriteTimer.Stop();

            if (_imageWriteTimeoutOccured)
            {
                _log.LogErr("Timeout Occured while writing the image");
                throw new FuDrvApiException(ErrorCode.SDK_FW_UPDATE_TIMEOUT);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; the polling loop sees the flag on its next pass.
        /// </summary>
        private void OnTimedOutEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            _imageWriteTimeoutOccured = true;
            _imageWriteTimer.Stop();
        }
    }
}
