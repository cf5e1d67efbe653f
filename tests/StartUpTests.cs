using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace IxlaDor.Tests
{
    public class StartUpTests
    {
        [Fact]
        public void StartUpFetchesTheVersionsAndEachListedFile()
        {
            using (Harness harness = new Harness(device: null).Start())
            {
                string downloaded = Path.Combine(harness.AppData, "USBUpdater", "ABCDE124main.p32");
                Assert.Equal(harness.Served["ABCDE124main.p32"], File.ReadAllBytes(downloaded));
                VelderelDeviceInfo device = harness.Get<List<VelderelDeviceInfo>>("DeviceInfoList").Single();
                Assert.Equal("SD-100", device.stickerText);
                Assert.Equal(124, device.fileInfoForType(FileType.Primary).version);
                Assert.Equal(new[] { "Downloading ABCDE124main.p32", "Files update complete." }, harness.Get<Queue<string>>("StatusQueue"));
                Assert.False(harness.Get<Button>("btnReset").Enabled);
            }
        }

        [Fact]
        public void AListedFileIsSavedInTheUpdaterFolderWhateverPathItsNameHolds()
        {
            string versions = Harness.SampleVersions.Replace("\"ABCDE124main.p32", "\"../ABCDE124main.p32");
            using (Harness harness = new Harness(device: null, versions: versions).Start())
            {
                Assert.True(File.Exists(Path.Combine(harness.AppData, "USBUpdater", "ABCDE124main.p32")));
                Assert.False(File.Exists(Path.Combine(harness.AppData, "ABCDE124main.p32")));
            }
        }

        [Fact]
        public void TheConnectedDeviceIsQueriedAndListed()
        {
            using (Harness harness = new Harness().StartConnected())
            {
                Assert.Contains("Firmware Version: 1.23", harness.Lines);
                Assert.Contains("FPGA Version: 1.10", harness.Lines);
                Assert.Contains("Serial Number: 1234567000042", harness.Lines);
                Assert.Equal("*ABCDE", harness.Get<string>("progSig"));
                Assert.Equal("*FPGAB", harness.Get<string>("fpgaSig"));
                Assert.Equal("ExtBoard", harness.Get<string>("extName"));
                Assert.Equal(0x00010005u, Module1.OemOptionWord);
                Assert.Equal(1200, Module1.VcxoIndex);
                Assert.Equal("SD-100", harness.Get<string>("stickerTextString"));
                Assert.True(harness.Get<Button>("btnReset").Enabled);
                Assert.True(harness.Get<Button>("btnSettings").Enabled);
            }
        }

        [Fact]
        public void AFailedQueryAndARemovedDeviceAreListed()
        {
            using (Harness harness = new Harness().StartConnected())
            {
                File.WriteAllText(harness.DevicePath, Harness.SampleDevice.Replace("pid=0001", "pid=0002"));
                harness.Call("GetDeviceStatus");
                harness.WaitForLine("Device query failed.");
                harness.Unplug();
                Assert.Equal(new[] { "Device removed" }, harness.Lines);
                Assert.Equal(0, Module1.DeviceConnectedFlag);
            }
        }
    }
}
