using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace IxlaDor.Tests
{
    public class DeviceControlTests
    {
        [Fact]
        public void ResetIsSentAndTheDeviceQueriedAgain()
        {
            using (Harness harness = new Harness().StartConnected())
            {
                harness.Click("btnReset");
                harness.WaitForLine("Serial Number: ");
                Assert.Contains("Reset complete.", harness.Lines);
                Assert.Equal("1", harness.DeviceValue("resets"));
            }
        }

        [Fact]
        public void DfuSwitchesTheDeviceAndTreatsItAsRemoved()
        {
            using (Harness harness = new Harness(Harness.SampleDevice.Replace("pass=0", "pass=1")).StartConnected())
            {
                Assert.True(harness.Get<Button>("btnDFU").Visible);
                harness.Click("btnDFU");
                Assert.Equal("0", harness.DeviceValue("present"));
                Assert.Contains("Device switching to DFU mode.", harness.Lines);
                Assert.Equal(0, Module1.DeviceConnectedFlag);
                Assert.False(harness.Get<Button>("btnReset").Enabled);
            }
        }

        [Fact]
        public void TheVcxoIsTunedLiveAndSaved()
        {
            using (Harness harness = new Harness(Harness.SampleDevice.Replace("pass=0", "pass=4")).StartConnected())
            {
                void Tune(string button, string key, string value)
                {
                    harness.Click(button);
                    harness.WaitForDevice(key, value);
                    Harness.Until(() => !harness.Get<Thread>("TuneThread").IsAlive);
                }
                Tune("btnTuneVcxo", "live", "0x8104B0");
                Assert.True(harness.Get<TableLayoutPanel>("tuneTable").Visible);
                Assert.Equal("1200", harness.Get<TextBox>("txtTuneValue").Text);
                Assert.Equal(900, harness.Get<TrackBar>("trackTuneValue").Minimum);
                Tune("btnNudgeUp", "live", "0x8104B1");
                Assert.Equal("1201", harness.Get<TextBox>("txtTuneValue").Text);
                Assert.Equal(1201, harness.Get<TrackBar>("trackTuneValue").Value);
                Tune("btnTuneSave", "vcxo", "1201");
                harness.Call("GetDeviceStatus");
                harness.WaitForLine("Serial Number: ");
                Assert.Equal(1201, Module1.VcxoIndex);
                Tune("btnTuneVcxo", "live", "0x8004B1");
                Assert.False(harness.Get<TableLayoutPanel>("tuneTable").Visible);
            }
        }

        [Fact]
        public void DfuAndTuningAreHiddenBelowTheirPassLevelsOrBootVersionThree()
        {
            using (Harness harness = new Harness(device: null).Start())
            {
                void Expect(int passLevel, byte bootVersion, bool dfu, bool tune)
                {
                    harness.Set("passLevel", passLevel);
                    harness.Set("bootVersion", bootVersion);
                    harness.Call("UpdateButtonStates", 0);
                    Assert.Equal(dfu, harness.Get<Button>("btnDFU").Visible);
                    Assert.Equal(tune, harness.Get<Button>("btnTuneVcxo").Visible);
                    Assert.Equal(tune, harness.Get<Button>("btnTuneRf").Visible);
                }
                Expect(0, 3, dfu: false, tune: false);
                Expect(1, 2, dfu: false, tune: false);
                Expect(3, 3, dfu: true, tune: false);
                Expect(4, 2, dfu: false, tune: false);
                Expect(4, 3, dfu: true, tune: true);
            }
        }
    }
}
