/*
 * Tests NvmWriter by giving it INvmBlockWriter classes that record every block, never return, or
 * throw, and checks what reaches the writer and the caller. One test drives the process-wide
 * FirmwareUpdateProgress instance directly and checks the percentages its ProgressUpdated event
 * reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FwUpdateDriverApi;
using FwUpdateTool;
using Xunit;

namespace FwUpdate.Tests
{
    // One class, so the tests that use the one FirmwareUpdateProgress don't run at once.
    public class NvmWriterTests
    {
        class RecordingBlockWriter : INvmBlockWriter
        {
            public readonly List<Tuple<uint, byte[]>> Blocks = new List<Tuple<uint, byte[]>>();

            public void WriteNvmDataBlock(uint offset, byte[] wrData)
            {
                // Cloned so that if the caller reuses one buffer for later blocks, each recorded
                // block keeps the bytes it had at its call.
                Blocks.Add(Tuple.Create(offset, (byte[])wrData.Clone()));
            }
        }

        class HangingBlockWriter : INvmBlockWriter
        {
            public void WriteNvmDataBlock(uint offset, byte[] wrData)
            {
                // Never returns, so the test can pass only if NvmWriter stops waiting by itself.
                Thread.Sleep(Timeout.Infinite);
            }
        }

        class FailingBlockWriter : INvmBlockWriter
        {
            public void WriteNvmDataBlock(uint offset, byte[] wrData)
            {
                throw new System.IO.IOException("NVM block write failed");
            }
        }

        [Fact]
        public void WritesPayloadAfterHeaderInContiguousBlocks()
        {
            var payload = Enumerable.Range(0, 300).Select(i => (byte)(i * 7)).ToArray();
            var image = new byte[] { 0x10, 0, 0, 0xAA }.Concat(new byte[12]).Concat(payload).ToArray();
            var writer = new RecordingBlockWriter();

            new NvmWriter(writer, new ConsoleLogger()).WriteNvm(image);

            // A 16-byte header precedes the 300-byte payload, and only the payload is written:
            // four full 64-byte blocks and a last 44-byte block at 256, with offsets counted from
            // the payload start.
            Assert.Equal(new uint[] { 0, 64, 128, 192, 256 }, writer.Blocks.Select(b => b.Item1));
            Assert.Equal(payload, writer.Blocks.SelectMany(b => b.Item2));
        }

        [Fact]
        public void ReportsProgressOfTheWholeUpdate()
        {
            var progress = FirmwareUpdateProgress.Instance;
            var reported = new List<uint>();
            EventHandler<FlashProgressEventArgs> handler = (sender, e) => reported.Add(e.Progress);
            progress.ProgressUpdated += handler;
            progress.NumOfImagesToUpdate = 2;
            progress.StartingNewImage();
            progress.UpdateProgress(50);
            progress.StartingNewImage();
            progress.UpdateProgress(50);
            progress.NumOfImagesToUpdate = 2;
            progress.StartingNewImage();
            progress.UpdateProgress(100);
            progress.ProgressUpdated -= handler;

            // 50 of 2 images gives 25, then (100+50)/2 gives 75, and after the count is set again
            // a first image at 100 gives 50, so setting NumOfImagesToUpdate restarts the count.
            Assert.Equal(new uint[] { 25, 75, 50 }, reported);
        }

        [Fact]
        public void ThrowsTimeoutWhenTheBlockWriterHangs()
        {
            var image = new byte[] { 4, 0, 0, 0 }.Concat(new byte[100]).ToArray();

            // With 300 as the third argument, the hung write must end as FuDrvApiException with
            // the timeout code instead of blocking.
            var e = Assert.Throws<FuDrvApiException>(() => new NvmWriter(new HangingBlockWriter(), new ConsoleLogger(), 300).WriteNvm(image));

            Assert.Equal(ErrorCode.SDK_FW_UPDATE_TIMEOUT, e.ErrorCode);
        }

        [Fact]
        public void PassesAFailedBlockWriteToTheCaller()
        {
            var image = new byte[] { 4, 0, 0, 0 }.Concat(new byte[100]).ToArray();

            // A writer failure reaches the caller as the same IOException, not wrapped in
            // FuDrvApiException.
            var e = Assert.Throws<System.IO.IOException>(() => new NvmWriter(new FailingBlockWriter(), new ConsoleLogger(), 5000).WriteNvm(image));

            Assert.Equal("NVM block write failed", e.Message);
        }
    }
}
