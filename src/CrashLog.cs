/*
 * Opens a USB device by path, once for writing and once for reading. When the window is first
 * shown, it asks the device for a crash-log summary and then for each stored crash record, and
 * lists them. Each request runs on a worker thread. GetCrashLog stores the request type and index
 * in fields, starts ReadCrashLogThread, waits 100 ms, and reports success only if the worker has
 * already finished. The worker leaves its parsed reply in reportData, and Dispose closes whichever
 * handles were opened.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Threading;

namespace IxlaDor
{
    public partial class CrashLog : Form
    {
        //
        // Define local variables.
        //
        public unsafe char*         UsbDevicePath;  // The USB device path we're talking to.
        private unsafe void*        ReadHandleToMyDevice;  //Read Handle to USB device
        private unsafe void*        WriteHandleToMyDevice;  //Write Handle to USB device
        private uint                BytesReceived;  // Count of bytes received from the USB device
        public uint                 ErrorStatusWrite;
        public uint                 ErrorStatusRead;
        private byte                CrashType;      // 0=Summary, 1=Crash Record
        private byte                CrashIdxCnt;    // Log index or count
        /// <summary>
        /// Set only by the constructor, when both opens report no error; while it is false
        /// GetCrashLog returns false at once.
        /// </summary>
        private bool                UsbGood;
        private uint                ErrorStatus;
        /// <summary>
        /// Written by the worker thread and read by CrashLog_Shown after GetCrashLog returns true;
        /// it is null after any failed write or read.
        /// </summary>
        private uint[] reportData;
        private Label label1;
        private TextBox errorCountBox;
        private Label label2;
        private TextBox errorReportsBox;
        private ListBox crashList;
        private System.ComponentModel.Container components;



        /// <summary>
        /// Both handles start at -1 so WindUp can tell which ones were opened. Each open counts as
        /// successful when GetLastError returns 0, and the read handle is opened only after the
        /// write open succeeds. A null path skips both opens and leaves UsbGood false, so every
        /// later GetCrashLog call returns false.
        /// </summary>
        public unsafe CrashLog(char* usbDevicePath)
        {
            //
            // Initialize local variables.
            //
            ErrorStatusWrite = 0;
            ErrorStatusRead = 0;
            WriteHandleToMyDevice = (void*)-1;
            ReadHandleToMyDevice = (void*)-1;

            // If an open or InitializeComponent throws, constructed stays false and the finally
            // block disposes the form before the exception leaves the constructor.
            bool constructed = false;
            try
            {

                //
                // Store the USB device path and open the device.
                //

                UsbDevicePath = usbDevicePath;
                UsbGood = false;
                if (usbDevicePath != null)
                {
                    WriteHandleToMyDevice = GlobalMembersCrash.CreateFileW(usbDevicePath, GlobalMembersCrash.GENERIC_WRITE, GlobalMembersCrash.FILE_SHARE_READ | GlobalMembersCrash.FILE_SHARE_WRITE, null, GlobalMembersCrash.OPEN_EXISTING, 0, null);

                    if (GlobalMembersCrash.GetLastError() == 0)
                    {
                        ReadHandleToMyDevice = GlobalMembersCrash.CreateFileW(UsbDevicePath, GlobalMembersCrash.GENERIC_READ, GlobalMembersCrash.FILE_SHARE_READ | GlobalMembersCrash.FILE_SHARE_WRITE, null, GlobalMembersCrash.OPEN_EXISTING, 0, null);

                        if (GlobalMembersCrash.GetLastError() == 0)
                        {
                            UsbGood = true;
                        }
                    }
                }
                InitializeComponent();
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// WindUp runs inside a try so base.Dispose(true) still runs if closing a handle throws;
        /// the disposing-false path touches neither components nor handles.
        /// </summary>
        [HandleProcessCorruptedStateExceptions] //This function disposes of anything the form was using
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.WindUp();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        /// <summary>
        /// Closes only the handles that no longer hold the -1 they were initialised to.
        /// </summary>
        private unsafe void WindUp()
        {
            if (components != null)
                components.Dispose();
            if (WriteHandleToMyDevice != (void*)-1)
                GlobalMembersCrash.CloseHandle(WriteHandleToMyDevice);
            if (ReadHandleToMyDevice != (void*)-1)
                GlobalMembersCrash.CloseHandle(ReadHandleToMyDevice);
        }

        /// <summary>
        /// Returns true only when the worker has ended within the 100 ms sleep, so a true result
        /// means reportData and CrashIdxCnt already hold that worker's outcome. A slower transfer
        /// returns false and is not waited for. True does not mean the transfer succeeded: a failed
        /// write or read also ends the thread quickly and leaves reportData null, which is why
        /// callers check it.
        /// </summary>
        public bool GetCrashLog(byte type, byte idx)
        {
            bool status;    // return status

            if (!UsbGood)
                return false;

            var thread = new Thread(ReadCrashLogThread);
            if (thread != null)
            {
                // The request fields are set before Start so the worker sends this call's type and
                // index.
                CrashType = type;
                CrashIdxCnt = idx;
                thread.Start();
                GlobalMembersCrash.Sleep(100);      // wait for thread to start
                if (thread.IsAlive)
                    status = false;
                else
                    status = true;
            }
            else
            {
                status = true;
            }

            return status;

        }

        /// <summary>
        /// Sends the crash log request for CrashType and CrashIdxCnt and reads the reply: fifteen
        /// words into reportData and, for the summary, the record count into CrashIdxCnt. A failed
        /// write or read leaves reportData null and its error in ErrorStatusWrite or ErrorStatusRead.
        /// </summary>
        private unsafe void ReadCrashLogThread()
        {
            // 65 bytes hold the request (byte 0 left at zero) and the reply, whose bytes 5 to 64
            // hold fifteen words in the machine's byte order; the last word starts at 5 + 4*14 =
            // 61.
            byte[] report = new byte[65];
            uint bytesWritten = 0;
            report[1] = 0x0A;
            report[2] = 0xCA;
            report[3] = CrashType;
            report[4] = CrashIdxCnt;
            reportData = null;
            fixed (byte* buffer = report)
            {
                if (GlobalMembersCrash.WriteFile(WriteHandleToMyDevice, buffer, 65, &bytesWritten, null) == 0)
                {
                    ErrorStatusWrite = GlobalMembersCrash.GetLastError();
                    return;
                }
                uint bytesReceived = 0;
                // The reply is read into the same buffer, overwriting the request bytes.
                if (GlobalMembersCrash.ReadFile(ReadHandleToMyDevice, buffer, 65, &bytesReceived, null) == 0)
                {
                    ErrorStatusRead = GlobalMembersCrash.GetLastError();
                    return;
                }
                BytesReceived = bytesReceived;
            }
            uint[] words = new uint[15];
            for (int i = 0; i < words.Length; i++)
                words[i] = BitConverter.ToUInt32(report, 5 + 4 * i);
            // For a summary request, reply byte 4 becomes the number of stored records; record
            // requests leave CrashIdxCnt at the index that was asked for.
            if (CrashType == 0)
                CrashIdxCnt = report[4];
            reportData = words;
        }

        private void InitializeComponent()
        {
            this.crashList = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.errorCountBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.errorReportsBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // crashList
            // 
            this.crashList.FormattingEnabled = true;
            this.crashList.Location = new System.Drawing.Point(20, 75);
            this.crashList.Name = "crashList";
            this.crashList.Size = new System.Drawing.Size(480, 277);
            this.crashList.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(20, 27);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Error Counts";
            // 
            // errorCountBox
            // 
            this.errorCountBox.Location = new System.Drawing.Point(92, 25);
            this.errorCountBox.Name = "errorCountBox";
            this.errorCountBox.Size = new System.Drawing.Size(77, 20);
            this.errorCountBox.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(200, 27);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(69, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Error Reports";
            // 
            // errorReportsBox
            // 
            this.errorReportsBox.Location = new System.Drawing.Point(279, 24);
            this.errorReportsBox.Name = "errorReportsBox";
            this.errorReportsBox.Size = new System.Drawing.Size(68, 20);
            this.errorReportsBox.TabIndex = 4;
            // 
            // CrashLog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(512, 377);
            this.Controls.Add(this.errorReportsBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.errorCountBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.crashList);
            this.Name = "CrashLog";
            this.Text = "CrashLog";
            this.Shown += new System.EventHandler(this.CrashLog_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// A summary request (type 0, index 0) fills the two boxes, with word 0 in hex and the
        /// record count in decimal. Records 1 through that count are then requested one at a time.
        /// If the summary fails, the list shows only Not available.
        /// </summary>
        private void CrashLog_Shown(object sender, EventArgs e)
        {
            crashList.Items.Clear();
            if (GetCrashLog(0, 0) && this.reportData != null)
            {
                string lineString;
                byte type;
                byte seqCnt;
                uint word0;

                errorCountBox.Text = String.Format("{0:X}", reportData[0]);
                lineString = String.Format("{0:D}", CrashIdxCnt);
                errorReportsBox.Text = lineString;
                int i;
                // The bound is taken once here, because each GetCrashLog(1, i) call below
                // overwrites CrashIdxCnt with i. It is an int, so 255 records are all read.
                int logCnt = CrashIdxCnt + 1;
                // Example: a count of 3 gives logCnt 4 and requests records 1, 2 and 3. A record
                // whose request returns false, or whose reportData is null, adds nothing to the
                // list.
                for (i = 1; i < logCnt; i++)
                {
                    if (this.GetCrashLog(1, (byte)i))
                    {
                        if (this.reportData != null)
                        {
                            word0 = reportData[0];
                            // Word 0 packs the record layout: bits 0-7 are the type and bits 8-11
                            // a count that decides how many data lines follow. Example: 0x00000A12
                            // gives type 0x12 and seqCnt 10, so the D0-D4 and D5-D9 lines are
                            // added but not D10-D13, which need more than 10.
                            seqCnt = (byte)((word0 >> 8) & 0xF);
                            type = (byte)(word0 & 0xFF);
                            if (type != 0x63)
                            {
                                // The type byte is appended in decimal, so type 0x12 shows as
                                // Fault 18.
                                this.crashList.Items.Add("Log " + i + ") Fault " + type);
                                lineString = String.Format("  D0 {0:X8}   D1 {1:X8}   D2 {2:X8}   D3 {3:X8}   D4 {4:X8}",
                                    reportData[1], reportData[2], reportData[3],
                                    reportData[4], reportData[5]);
                                this.crashList.Items.Add(lineString);
                                if (seqCnt > 5)
                                {
                                    lineString = String.Format("  D5 {0:X8}   D6 {1:X8}   D7 {2:X8}   D8 {3:X8}   D9 {4:X8}",
                                        reportData[6], reportData[7], reportData[8],
                                        reportData[9], reportData[10]);
                                    this.crashList.Items.Add(lineString);
                                }
                                if (seqCnt > 10)
                                {
                                    lineString = string.Format("  D10 {0:X8}  D11 {1:X8}  D12 {2:X8}  D13 {3:X8}",
                                        reportData[11], reportData[12], reportData[13],
                                        reportData[14]);
                                    this.crashList.Items.Add(lineString);
                                }
                            }
                            else
                            {
                                // Type 0x63 always prints two lines from words 1 to 10, whatever
                                // seqCnt holds.
                                this.crashList.Items.Add("Log " + i + ") Hard-Fault");
                                lineString = String.Format("  R0 {0:X8}   R1 {1:X8}   R2 {2:X8}   R3 {3:X8}   R6 {4:X8}",
                                    reportData[1], reportData[2], reportData[3],
                                    reportData[4], reportData[5]);
                                this.crashList.Items.Add(lineString);
                                lineString = String.Format("  A0 {0:X8}   A* {1:X8}   C0 {2:X8}   C1 {3:X8}   C2 {4:X8}",
                                    reportData[6], reportData[7], reportData[8],
                                    reportData[9], reportData[10]);
                                this.crashList.Items.Add(lineString);
                            }
                        }
                    }
                }
            }
            else
            {
                crashList.Items.Add("Not available");
            }
            // Selects the last line added; with an empty list this sets -1, meaning no selection.
            crashList.SelectedIndex = (crashList.Items.Count - 1);
        }
    }
}
