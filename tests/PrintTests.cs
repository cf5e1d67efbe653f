using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace IxlaDor.Tests
{
    public class PrintTests
    {
        private const string Printers = "<PrintApp/><Printer type=\"White\" share_name=\"WhiteShare\" x_align=\"5\" y_align=\"7\"/>"
            + "<Printer type=\"Silver\" share_name=\"SilverShare\" x_align=\"2\" y_align=\"3\" separators=\"#[]#\"/>";

        private static string Labels(Harness harness)
        {
            string stubs = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(stubs, "stubs", "print")))
                stubs = Path.GetDirectoryName(stubs);
            Environment.SetEnvironmentVariable("PATH", Path.Combine(stubs, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH"));
            string labels = Path.Combine(harness.AppData, "labels");
            Environment.SetEnvironmentVariable("PRINT_STANDIN_DIR", labels);
            return labels;
        }

        [Fact]
        public void PrintWritesTheWhiteAndTheSilverLabel()
        {
            using (Harness harness = new Harness(appConfig: Printers))
            {
                string labels = Labels(harness);
                harness.StartConnected();
                Assert.True(harness.Get<Button>("btnPrint").Enabled);
                harness.Click("btnBarcode");
                Assert.False(harness.Get<TableLayoutPanel>("printButtonsLayout").Visible);
                harness.Click("btnBarcode");
                harness.Click("btnPrint");
                string white = File.ReadAllText(Path.Combine(labels, "WhiteShare"));
                string silver = File.ReadAllText(Path.Combine(labels, "SilverShare"));
                Assert.StartsWith("${CT~~CD", white);
                Assert.Contains("^BY2,3,133^FT286,51^BCI,,Y,N^FD>;123456>67>5000042^FS", white);
                Assert.StartsWith("#[CT~~CD", silver);
                Assert.Contains("^FT76,80^A0I,30,16^FB54,1,0,C^FH^FD000042^FS^FT166,107^A0I,30,16^FH^FDMODEL: SD-100^FS", silver);
                Assert.Contains("^FT133,80^A0I,30,16^FH^FD1234567^FS", silver);
                harness.Unplug();
                Assert.False(harness.Get<Button>("btnPrint").Enabled);
            }
        }

        [Fact]
        public void ASerialEndingIn000000PrintsNothing()
        {
            using (Harness harness = new Harness(Harness.SampleDevice.Replace("1234567000042", "1234567000000"), Printers))
            {
                string labels = Labels(harness), stop = null;
                harness.OnDialog = dialog =>
                {
                    stop = dialog.Text;
                    Harness.Click(dialog, "OK");
                };
                harness.StartConnected();
                harness.Click("btnPrint");
                Assert.Equal("STOP! Serial Number Error.", stop);
                Assert.False(Directory.Exists(labels));
            }
        }
    }
}
