using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace IxlaDor.Tests
{
    public class SettingsTests
    {
        private const string RegionSerial = "<PrintApp region_sn=\"true\"/>";

        private static T Control<T>(Form form, string name) => (T)(object)form.Controls.Find(name, true).Single();

        [Fact]
        public void AChangedOemOptionIsWrittenToTheDevice()
        {
            using (Harness harness = new Harness().StartConnected())
            {
                harness.OnDialog = dialog =>
                {
                    Control<CheckBox>(dialog, "cbOption2").Checked = true;
                    Harness.Click(dialog, "OK");
                };
                harness.Click("btnSettings");
                harness.WaitForDevice("oem", "0x00010007");
                harness.WaitForLine("Serial Number: ");
                Assert.Contains("Settings write complete.", harness.Lines);
                Assert.Equal(0x00010007u, Module1.OemOptionWord);
            }
        }

        [Fact]
        public void ASerialNumberIsWrittenWithTheRowRegion()
        {
            using (Harness harness = new Harness(appConfig: RegionSerial).StartConnected())
            {
                harness.OnDialog = dialog =>
                {
                    Control<TextBox>(dialog, "txtSerial").Text = "ABC1234567890";
                    Harness.Click(dialog, "OK");
                };
                Assert.Equal(harness.Get<Button>("btnUSA").Width, harness.Get<Button>("btnROW").Width);
                harness.Click("btnROW");
                harness.Click("btnSettings");
                harness.WaitForDevice("serial", "ABC1234567890");
                harness.WaitForLine("Serial Number: ABC1234567890");
                Assert.Equal("1", harness.DeviceValue("region"));
                Assert.Contains("Serial number write complete.", harness.Lines);
                Assert.Equal(GaldavioSerialUpdateState.Written, harness.Get<GaldavioSerialUpdateState>("galdavioSerialUpdateState"));
            }
        }

        [Fact]
        public void OkWithNothingChangedKeepsTheUpperOptionBits()
        {
            using (OemOptions options = new OemOptions(0x00010005u))
            {
                Assert.Equal(0x00010005u, options.GetVars());
            }
        }

        [Fact]
        public void ASerialOfTheWrongLengthIsRefusedAndCancelWritesNothing()
        {
            using (Harness harness = new Harness(appConfig: RegionSerial).StartConnected())
            {
                string refusal = null;
                bool stayedOpen = false;
                harness.OnDialog = dialog =>
                {
                    if (!(dialog is SerialNumberForm))
                    {
                        refusal = dialog.Text;
                        Harness.Click(dialog, "OK");
                    }
                    else if (refusal == null)
                    {
                        Control<TextBox>(dialog, "txtSerial").Text = "123";
                        Harness.Click(dialog, "OK");
                    }
                    else
                    {
                        stayedOpen = true;
                        Harness.Click(dialog, "Cancel");
                    }
                };
                harness.Click("btnSettings");
                Assert.Equal("Serial Number", refusal);
                Assert.True(stayedOpen);
                Assert.Equal("1234567000042", harness.DeviceValue("serial"));
                Assert.Equal(byte.MaxValue, harness.Get<byte>("usbThreadState"));
            }
        }
    }
}
