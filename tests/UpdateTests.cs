/*
 * Drives the updater's firmware flow end to end through a Harness, which starts the app against a
 * simulated device, answers its dialogs, clicks its controls and reads back labels, fields and
 * device values. The tests cover opening a file by hand and programming it, the prompt shown to a
 * device marked for auto-update, how manufacturing mode picks its versions file, and a device that
 * fails an update. Each test disposes its harness through using.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace IxlaDor.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// Inserts autoUpdate="1" before each stickerText attribute of the sample versions data, so
        /// every device entry there is marked for auto-update.
        /// </summary>
        private static readonly string AutoUpdateVersions = Harness.SampleVersions.Replace("stickerText", "autoUpdate=\"1\" stickerText");

        /// <summary>
        /// The update file under the harness's app data folder; the tests expect the device to
        /// report firmware 124 once it is programmed.
        /// </summary>
        private static string UpdateFile(Harness harness) => Path.Combine(harness.AppData, "USBUpdater", "ABCDE124main.p32");

        [Fact]
        public void OpeningANewerFileMakesTheUpdateReady()
        {
            using (Harness harness = new Harness().StartConnected())
            {
                // Set before clicking btnOpen because the file dialog opens during that click; the
                // handler types the path into the dialog's combo box and then presses Open.
                harness.OnDialog = dialog =>
                {
                    foreach (Control control in dialog.Controls)
                        if (control is ComboBox fileName)
                            fileName.Text = UpdateFile(harness);
                    Harness.Click(dialog, "Open");
                };
                harness.Click("btnOpen");
                Assert.Equal("ABCDE124main.p32", harness.Get<ToolStripStatusLabel>("toolStripStatusLabel1").Text);
                Assert.Equal("Update Ready", harness.Get<ToolStripStatusLabel>("toolStripStatusLabel2").Text);
                Assert.True(harness.Get<Button>("btnUpdate").Enabled);
                // Checks that the table layout still ends above the status strip after the status
                // labels change.
                Assert.True(harness.Get<TableLayoutPanel>("tableLayoutPanel1").Bottom <= harness.Get<StatusStrip>("statusStrip1").Top);
            }
        }

        [Fact]
        public void UpdatingProgramsTheFileAndQueriesAgain()
        {
            using (Harness harness = new Harness().StartConnected())
            {
                // Hands the file to the form directly, skipping the open dialog.
                harness.Call("TakeUpdateFile", "ABCDE124main.p32", UpdateFile(harness));
                harness.Click("btnUpdate");
                // This line only appears when the device is queried again after programming.
                harness.WaitForLine("Firmware Version: 1.24");
                Assert.Contains("Update complete.", harness.Lines);
                Assert.Equal("124", harness.DeviceValue("firmware"));
                Assert.Equal("Up to date", harness.Get<ToolStripStatusLabel>("toolStripStatusLabel2").Text);
            }
        }

        [Fact]
        public void ADeviceMarkedForAutoUpdateIsOfferedTheNewerFile()
        {
            using (Harness harness = new Harness(versions: AutoUpdateVersions))
            {
                string question = null;
                harness.OnDialog = dialog =>
                {
                    // Later dialogs also reach this handler, so ?? keeps only the first dialog's
                    // title.
                    question = question ?? dialog.Text;
                    Harness.Click(dialog, "Yes");
                };
                harness.Start();
                harness.WaitForDevice("firmware", "124");
                harness.WaitForLine("Firmware Version: 1.24");
                Assert.Equal("Firmware Update Available", question);
                Assert.True(harness.Get<bool>("autoUpdateComplete"));
                Assert.False(harness.Get<bool>("isAutoUpdate"));
            }
        }

        [Fact]
        public void ManufacturingModeTakesTheMachinesOwnVersionsFileAndProgramsAfterOk()
        {
            // The versions data is empty, so the sticker text can only come from versions2new.xml.
            using (Harness harness = new Harness(appConfig: "<ManufacturerApp/>", versions: "<versions/>"))
            {
                // Written before Start so the file is already there when the app loads its
                // versions.
                File.WriteAllText(Path.Combine(harness.AppData, "USBUpdater", "versions2new.xml"), AutoUpdateVersions);
                string notice = null;
                harness.OnDialog = dialog =>
                {
                    notice = notice ?? dialog.Text;
                    Harness.Click(dialog, "OK");
                };
                harness.Start();
                harness.WaitForDevice("firmware", "124");
                Assert.Equal("SD-100", harness.Get<List<VelderelDeviceInfo>>("DeviceInfoList").Single().stickerText);
                Assert.Equal("Firmware", notice);
            }
        }

        [Fact]
        public void ManufacturingModeWithNoNewVersionsFileKeepsTheOldOne()
        {
            // With no device attached, only the loading of the versions file is tested.
            using (Harness harness = new Harness(device: null, appConfig: "<ManufacturerApp/>", versions: "<versions/>"))
            {
                string versions = Path.Combine(harness.AppData, "USBUpdater", "versions2.xml");
                File.WriteAllText(versions, AutoUpdateVersions);
                harness.Start();
                Assert.Equal("SD-100", harness.Get<List<VelderelDeviceInfo>>("DeviceInfoList").Single().stickerText);
                // The existing versions2.xml stays in place when there is no new file to replace
                // it.
                Assert.True(File.Exists(versions));
            }
        }

        [Fact]
        public void AnEndTheDeviceRefusesFailsTheUpdate()
        {
            // The appended losedata=1 makes the simulated device refuse the update.
            using (Harness harness = new Harness(Harness.SampleDevice + "losedata=1\n").StartConnected())
            {
                harness.Call("TakeUpdateFile", "ABCDE124main.p32", UpdateFile(harness));
                harness.Click("btnUpdate");
                harness.WaitForLine("Update failed.");
                // The device keeps firmware 123 because the failed update was not applied.
                Assert.Equal("123", harness.DeviceValue("firmware"));
            }
        }
    }
}
