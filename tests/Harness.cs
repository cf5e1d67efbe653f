using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxlaDor.Tests
{
    /// <summary>
    /// Runs Form1 as Program.Main does, against the stand-in device (the native libraries beside
    /// IxlaDor.exe, reading the device file written here) and an update server on 127.0.0.1. It pumps
    /// the window's messages and answers its dialogs through OnDialog.
    /// </summary>
    public sealed class Harness : IDisposable
    {
        public const string SampleDevice = "vid=1209\npid=0001\nboot=3\nproduct=5\npass=0\nfirmware=123\nfpga=110\nweb=100\n"
            + "ext=100\nvcxo=1200\nrf=60\noem=0x00010005\nprogsig=ABCDE\nfpgasig=FPGAB\nextsig=EXTBD\nwebsig=WEBVW\n"
            + "serial=1234567000042\nextname=ExtBoard\nselftest=0\n";

        public const string SampleVersions = "<versions><device name=\"Sample\" sig=\"*ABCDE\" stickerText=\"SD-100\">"
            + "<file name=\"ABCDE124main.p32\"/></device></versions>";

        public readonly string AppData;
        public readonly string DevicePath;
        public readonly Dictionary<string, byte[]> Served = new Dictionary<string, byte[]>();
        public Form1 Form;
        public Action<Form> OnDialog;
        private Form answering;
        private readonly HttpListener listener = new HttpListener();
        private readonly System.Windows.Forms.Timer dialogTimer = new System.Windows.Forms.Timer { Interval = 50 };

        public Harness(string device = SampleDevice, string appConfig = "", string versions = SampleVersions)
        {
            AppData = Path.Combine(Path.GetTempPath(), "ixladortest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(AppData, "USBUpdater"));
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            File.WriteAllText(Path.Combine(AppData, "USBUpdater", "AppConfig.xml"),
                $"<AppConfig><UpdateServer url=\"http://127.0.0.1:{port}/\"/>{appConfig}</AppConfig>");
            Served["versions2.xml"] = System.Text.Encoding.UTF8.GetBytes(versions);
            Served["ABCDE124main.p32"] = Enumerable.Range(0, 150).Select(i => (byte)(i * 7)).ToArray();
            DevicePath = Path.Combine(AppData, "device.ini");
            if (device != null)
                File.WriteAllText(DevicePath, device);
            Environment.SetEnvironmentVariable("APPDATA", AppData);
            Environment.SetEnvironmentVariable("USB_STANDIN_DEVICE", DevicePath);
            dialogTimer.Tick += (sender, e) =>
            {
                // The answer runs after this tick, so that a dialog it opens in turn gets ticks too.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => form != Form && form.Visible);
                if (dialog == null || dialog == answering || OnDialog == null)
                    return;
                answering = dialog;
                dialog.BeginInvoke(new Action(() =>
                {
                    OnDialog(dialog);
                    answering = null;
                }));
            };
            dialogTimer.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                string name = context.Request.Url.AbsolutePath.Trim('/');
                if (Served.TryGetValue(name, out byte[] body))
                    context.Response.OutputStream.Write(body, 0, body.Length);
                else
                    context.Response.StatusCode = 404;
                context.Response.Close();
            }
        }

        /// <summary>Shows the window and waits until the start-up fetch is done and the device looked for.</summary>
        public Harness Start()
        {
            Form = new Form1();
            Form.Show();
            Until(() => Get<byte>("FileUpdateThreadResults") == 1 && Get<byte>("usbThreadState") != 7);
            return this;
        }

        /// <summary>Starts and waits until the device's query is listed.</summary>
        public Harness StartConnected()
        {
            Start();
            WaitForLine("Serial Number: ");
            return this;
        }

        public static void Until(Func<bool> condition, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public List<string> Lines => Get<ListBox>("listBox1").Items.Cast<object>().Select(item => item.ToString()).ToList();

        public void WaitForLine(string start) => Until(() => Lines.Any(line => line.StartsWith(start)));

        /// <summary>Waits until the device file holds key=value.</summary>
        public void WaitForDevice(string key, string value) => Until(() => DeviceValue(key) == value);

        public string DeviceValue(string key)
        {
            return File.ReadAllLines(DevicePath).Where(line => line.StartsWith(key + "="))
                .Select(line => line.Substring(key.Length + 1)).FirstOrDefault();
        }

        public T Get<T>(string field) => Get<T>(Form, field);

        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        public void Set(string field, object value)
        {
            typeof(Form1).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Form, value);
        }

        public object Call(string method, params object[] arguments)
        {
            return typeof(Form1).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Form, arguments);
        }

        /// <summary>Takes the device away and sends the window WM_DEVICECHANGE, as Windows would.</summary>
        public void Unplug()
        {
            File.Delete(DevicePath);
            Message removal = Message.Create(Form.Handle, 537, (IntPtr)0x8004, IntPtr.Zero);
            typeof(Form1).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Form, new object[] { removal });
        }

        public void Click(string button) => Get<Button>(button).PerformClick();

        /// <summary>Clicks the button whose text (less any '&amp;') is the given one, anywhere in the form.</summary>
        public static bool Click(Control parent, string text)
        {
            foreach (Control control in parent.Controls)
            {
                if (control is Button button && button.Text.Replace("&", "") == text)
                {
                    button.PerformClick();
                    return true;
                }
                if (Click(control, text))
                    return true;
            }
            return false;
        }

        public void Dispose()
        {
            dialogTimer.Dispose();
            Form?.Close();
            Form?.Dispose();
            listener.Close();
        }
    }
}
