using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace IxlaDor.Tests
{
    public class CrashLogTests
    {
        /// <summary>Opens Settings > Crash Log and returns its error count, report count and lines.</summary>
        private static string[] ShowCrashLog(Harness harness, int seconds = 30)
        {
            string[] shown = null;
            harness.OnDialog = dialog =>
            {
                TextBox count = (TextBox)dialog.Controls["errorCountBox"], reports = (TextBox)dialog.Controls["errorReportsBox"];
                shown = new[] { count.Text, reports.Text }.Concat(((ListBox)dialog.Controls["crashList"]).Items.Cast<string>()).ToArray();
                dialog.Close();
            };
            harness.Get<ToolStripMenuItem>("mnuCrashLog").PerformClick();
            Harness.Until(() => shown != null, seconds);
            return shown;
        }

        [Fact]
        public void BothRecordLayoutsAreShown()
        {
            string device = Harness.SampleDevice + "errors=0x3C\ncrashes=2\n"
                + "crash1=0x0B21 0x11 0x12 0x13 0x14 0x15 0x16 0x17 0x18 0x19 0x1A 0x1B 0x1C 0x1D 0x1E\n"
                + "crash2=0x0063 0x20000000 0x21 0x22 0x23 0x26 0x0800ABCD 0x0800ABCF 0xC0 0xC1 0xC2\n";
            using (Harness harness = new Harness(device).StartConnected())
            {
                Assert.Equal(new[]
                {
                    "3C", "2",
                    "Log 1) Fault 33",
                    "  D0 00000011   D1 00000012   D2 00000013   D3 00000014   D4 00000015",
                    "  D5 00000016   D6 00000017   D7 00000018   D8 00000019   D9 0000001A",
                    "  D10 0000001B  D11 0000001C  D12 0000001D  D13 0000001E",
                    "Log 2) Hard-Fault",
                    "  R0 20000000   R1 00000021   R2 00000022   R3 00000023   R6 00000026",
                    "  A0 0800ABCD   A* 0800ABCF   C0 000000C0   C1 000000C1   C2 000000C2",
                }, ShowCrashLog(harness));
            }
        }

        [Fact]
        public void All255RecordsAreRead()
        {
            StringBuilder device = new StringBuilder(Harness.SampleDevice + "crashes=255\n");
            for (int i = 1; i <= 255; i++)
                device.Append($"crash{i}=0x0121 {i}\n");
            using (Harness harness = new Harness(device.ToString()).StartConnected())
            {
                string[] shown = ShowCrashLog(harness, 90);
                Assert.Equal("255", shown[1]);
                Assert.Equal(2 + 2 * 255, shown.Length);
                Assert.Equal("  D0 000000FF   D1 00000000   D2 00000000   D3 00000000   D4 00000000", shown.Last());
            }
        }

        [Fact]
        public void WithNoDeviceTheLogIsNotAvailable()
        {
            using (Harness harness = new Harness(device: null).Start())
            {
                Assert.Equal(new[] { "", "", "Not available" }, ShowCrashLog(harness));
            }
        }

        [Fact]
        public void AFailedDeviceTestIsListedWithItsCode()
        {
            using (Harness harness = new Harness(Harness.SampleDevice.Replace("selftest=0", "selftest=7"), "<NewSerialTest/>").StartConnected())
            {
                harness.WaitForLine("Device test failed, result code 7");
            }
        }
    }
}
