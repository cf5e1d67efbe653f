/*
 * Drives a USB HID device from one window. It loads an update catalogue and a local config, finds
 * the device by matching its interface path against Module1.DeviceVidPid, and then queries,
 * programs, resets, tunes, tests or reconfigures it with 65-byte reports. Most device work runs on
 * a worker thread: a handler sets usbThreadState, clears that operation's result byte and starts
 * the thread. The 10 ms timer polls the result, logs it and usually queries the device again.
 * Workers pass log text through StatusQueue under a lock. A successful query feeds
 * UpdateButtonStates, which compares the loaded file with the device's versions and signatures to
 * decide what the Update button will do.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace IxlaDor
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Whole contents of the loaded update file. ProgramThreadStart sends it in 56-byte slices
		/// and adds up its bytes for the closing checksum report.
		/// </summary>
		private byte[] binData;

		/// <summary>
		/// Firmware signature from the query reply, stored as '*' plus up to five characters. It is
		/// compared with the loaded file's sig and used to find the device's catalogue entry.
		/// </summary>
		private string progSig;

		private string fpgaSig;

		private string extSig;

		private string extName;

		private string wvwSig;

		private string netFilename;

		private string lastPassword;

		private string appDataPath;

		private string localDataPath;

		private bool useLocalTestFiles;

		private bool useManufacturerVersions;

		/// <summary>
		/// Version of the loaded file, cut to 16 bits. It is compared with the device's version for
		/// the same file type; the value 425 is shown as 4.25.
		/// </summary>
		private ushort FileVersion;

		/// <summary>
		/// Byte count of binData, set together with it in TakeUpdateFile. It bounds the programming
		/// loop and is the divisor for the progress percentage.
		/// </summary>
		private uint FileLength;

		/// <summary>
		/// Percent of the file sent so far. The program thread writes it and the timer reads it,
		/// clamping it to 100 before showing it.
		/// </summary>
		private uint progressStatus;

		/// <summary>
		/// The operation the timer waits on: 7 catalogue load, 0 query, 1 program, 2 settings, 6
		/// reset, 128 test. byte.MaxValue means nothing is pending; tuning sets 3, which has no
		/// timer case.
		/// </summary>
		private byte usbThreadState;

		private byte bytesPerInstructionWord;

		private byte bytesPerAddressInHex;

		private bool unlockStatus;

		/// <summary>
		/// While false, the timer leaves status strings in StatusQueue instead of moving them into
		/// the list box.
		/// </summary>
		private bool enablePrint;

		private byte bytesPerAddress;

		private byte bytesPerPacket;

		/// <summary>
		/// Stops the timer handler running inside itself, which could happen when something it
		/// calls shows a modal message box that keeps pumping timer messages.
		/// </summary>
		private bool inTimer;

		/// <summary>
		/// Access level from the query reply. At 1 or more DFU is shown, and at 4 or more the tune
		/// buttons (both also need bootVersion 3). Level 4 allows backdating and level 5 a program
		/// change.
		/// </summary>
		private int passLevel;

		private int testResultCode;

		/// <summary>
		/// Set when the file's signature matches the device but the file is not newer; RunUpdate
		/// then asks before programming.
		/// </summary>
		private bool backDating;

		/// <summary>
		/// Set when a firmware file whose signature shares its first three characters with progSig
		/// is accepted at pass level 5. RunUpdate then warns that the serial number will be lost.
		/// </summary>
		private bool progChanging;

		/// <summary>
		/// True while an update picked by RunAutoUpdate is pending. It changes RunUpdate's wording
		/// and is cleared when the program result arrives.
		/// </summary>
		private bool isAutoUpdate;

		/// <summary>
		/// Set once RunAutoUpdate finds nothing newer to program. DeviceRemoved clears it, so the
		/// next device attached is checked again.
		/// </summary>
		private bool autoUpdateComplete;

		private bool readSettingsAfterReset;

		private bool firmwareSupportsFullReset;

		/// <summary>
		/// Boot version from the query reply. It gates DFU and tuning (3 or more), web files (4 or
		/// more) and the device-supplied ext name (13 or more).
		/// </summary>
		private byte bootVersion;

		private int readFunctionCounter;

		private bool gotNewVersionInfo;

		/// <summary>
		/// Thirteen characters from the query reply; PrintLabel splits them 6 + 1 + 6.
		/// </summary>
		private string serialNumberString;

		private string stickerTextString;

		/// <summary>
		/// The loaded update file. It starts as a placeholder so that UpdateButtonStates can read
		/// its type and sig before any file is opened.
		/// </summary>
		private VelderelFileInfo fileInfo;

		private FileStream fileStream;

		private BinaryReader binaryReader;

		private Stream myStream;

		private bool configuredForPrint;

		private bool configuredForManufacture;

		private bool manufactureRegionSN;

		private bool configuredForNewSerialTest;

		private string printAppType;

		private bool hideUpdaterUi;

		private PrinterInfo silverPrinter;

		private PrinterInfo whitePrinter;

		private Thread ProgramThread;

		private Thread QueryThread;

		private Thread ResetThread;

		private Thread ControlThread;

		private Thread SettingsThread;

		private Thread TuneThread;

		private Thread FileUpdateThread;

		private Thread TestThread;

		private unsafe void* ProgramThreadHandle;

		/// <summary>
		/// Only ever reaches 1; the catalogue load has no failure value. The other result bytes use
		/// 0 while running, 1 for success and 2 for failure.
		/// </summary>
		private byte FileUpdateThreadResults;

		/// <summary>
		/// Result of the settings thread. StartSettingsThread does not clear it, so the timer
		/// resets it to 0 after reporting it.
		/// </summary>
		private byte ThreadResult;

		private byte QueryThreadResults;

		private byte ProgramThreadResults;

		private byte TestThreadResults;

		private byte ResetThreadResults;

		private SaveFileDialog dialog_ExportHex;

		private ListBox listBox1;

		private ProgressBar progressBar_Status;

		private IContainer components;

		private MenuStrip menuStrip1;

		private ToolStripMenuItem fileToolStripMenuItem;

		private ToolStripMenuItem openUpdateFileToolStripMenuItem;

		private StatusStrip statusStrip1;

		private ToolStripStatusLabel toolStripStatusLabel1;

		private ToolStripMenuItem settingsToolStripMenuItem;

		private ToolStripMenuItem mnuChangeSettings;

		private ToolStripStatusLabel toolStripStatusLabel2;

		private Label lblTune;

		private TextBox txtTuneValue;

		private TrackBar trackTuneValue;

		private Button btnNudgeUp;

		private Button btnNudgeDn;

		private Button btnTuneSave;

		private Button btnOpen;

		private Button btnUpdate;

		private Button btnSettings;

		private Button btnTuneVcxo;

		private Button btnTuneRf;

		private Button btnReset;

		private Panel panel1;

		private Panel panel2;

		private Panel panel3;

		private Button btnDFU;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel updateButtonsLayout;
        private TableLayoutPanel tuneTable;
        private TableLayoutPanel printButtonsLayout;
        private Button btnPrint;
        private Button btnBarcode;
        private Button btnROW;
        private Button btnUSA;

        /// <summary>
        /// Only one tune button is shown as selected: each click handler deselects the other.
        /// UpdateButtonStates turns these flags into Module1.WhichTune.
        /// </summary>
        private bool vcxoIsSelected;

		private bool rfIsSelected;

		/// <summary>
		/// Catalogue entries parsed by the file-update thread before it sets its result to 1.
		/// </summary>
		private List<VelderelDeviceInfo> DeviceInfoList;

		/// <summary>
		/// Keyed by the updater's platform attribute; Dictionary.Add throws if a platform appears
		/// twice.
		/// </summary>
		private Dictionary<string, IxlaDorInfo> UpdatersByPlatform;

		/// <summary>
		/// Filled by worker threads and drained by the timer, always under a Monitor lock on the
		/// queue itself.
		/// </summary>
		private Queue<string> StatusQueue;

		/// <summary>
		/// Picks SettingsCommand 64 (US/CAN) or 1 when a region serial number is written.
		/// </summary>
		private bool usCanadaSelected;

		private GaldavioSerialUpdateState galdavioSerialUpdateState;

		private string galdavioSerialChars;

		private System.Windows.Forms.Timer tmr_ThreadStatus;

		private ToolStripMenuItem mnuCrashLog;

		/// <summary>
		/// Base address with a trailing slash; getRemoteFile appends the file name to it.
		/// </summary>
		private string updateServerUrl;

		/// <summary>
		/// Static copy of progSig for the static predicate IsInfoForConnectedDevice, which
		/// List.Find cannot pass an extra argument to.
		/// </summary>
		private static string progSigForPredicate;

		private static bool amInProgramReadFunction = false;

		public Form1()
		{
			// If any step throws, the partly built form is disposed before the exception
			// propagates.
			try
			{
				InitializeComponent();
                fileInfo = new VelderelFileInfo("NO FILE", "");
                passLevel = 0;
				unlockStatus = false;
				enablePrint = false;
				inTimer = false;
				// Starts as disconnected; DeviceAttached sets it once a device has been found.
				Module1.DeviceConnectedFlag = 0;
				Module1.BarCodePrintBoxSelected = 0;
				progressStatus = 0u;
				StatusQueue = new Queue<string>();
				DeviceInfoList = new List<VelderelDeviceInfo>();
				UpdatersByPlatform = new Dictionary<string, IxlaDorInfo>();
				// byte.MaxValue means no operation is pending; OnShown replaces it with 7.
				usbThreadState = byte.MaxValue;
				ProgramThreadResults = byte.MaxValue;
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The return inside try still runs the finally, so base.Dispose(true) follows
                // DisposeComponents even if that throws. base.Dispose(false) runs only when
                // disposing is false.
                try
                {
                    DisposeComponents();
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }


        private void DisposeComponents()
		{
			if (components != null)
			{
				components.Dispose();
			}
		}

		protected void ReadAppConfig()
		{
			// Every setting is reset first, so a missing file or element leaves plain updater mode
			// and the built-in server address.
			configuredForPrint = false;
			configuredForManufacture = false;
			manufactureRegionSN = false;
			configuredForNewSerialTest = false;
			printAppType = "";
			hideUpdaterUi = false;
			updateServerUrl = "http://updates.example/UsbUpdate/";
			if (File.Exists(appDataPath + "AppConfig.xml"))
			{
				XmlTextReader xmlTextReader = new XmlTextReader(appDataPath + "AppConfig.xml");
				// A null resolver stops the reader from fetching external resources such as a DTD.
				xmlTextReader.XmlResolver = null;
				while (xmlTextReader.Read())
				{
					if (xmlTextReader.NodeType != XmlNodeType.Element)
					{
						continue;
					}
					if (xmlTextReader.Name == "ManufacturerApp")
					{
						configuredForManufacture = true;
						// An element with no attributes still switches the mode on; continue skips
						// the attribute loop.
						if (!xmlTextReader.MoveToNextAttribute())
						{
							continue;
						}
						while (true)
						{
							if (xmlTextReader.Name == "hide_updater_ui")
							{
								hideUpdaterUi = xmlTextReader.Value.Equals("true");
							}
							else if (xmlTextReader.Name == "region_sn")
							{
								manufactureRegionSN = xmlTextReader.Value.Equals("true");
							}
							if (!xmlTextReader.MoveToNextAttribute())
							{
								break;
							}
						}
					}
					else if (xmlTextReader.Name == "PrintApp")
					{
						configuredForPrint = true;
						if (!xmlTextReader.MoveToNextAttribute())
						{
							continue;
						}
						while (true)
						{
							if (xmlTextReader.Name == "type")
							{
								printAppType = xmlTextReader.Value;
							}
							else if (xmlTextReader.Name == "hide_updater_ui")
							{
								hideUpdaterUi = xmlTextReader.Value.Equals("true");
							}
							else if (xmlTextReader.Name == "region_sn")
							{
								manufactureRegionSN = xmlTextReader.Value.Equals("true");
							}
							if (!xmlTextReader.MoveToNextAttribute())
							{
								break;
							}
						}
					}
					else
					{
						// Any element other than Printer only sets the NewSerialTest flag or
						// replaces the server URL; unknown names are skipped.
						if (xmlTextReader.Name != "Printer")
						{
							if (xmlTextReader.Name == "NewSerialTest")
							{
								configuredForNewSerialTest = true;
							}
							else if (xmlTextReader.Name == "UpdateServer")
							{
								updateServerUrl = xmlTextReader.GetAttribute("url");
							}
							continue;
						}
						string type = "";
						string shareName = "";
						// Used when a Printer element has no separators attribute.
						string separatorsBegin = "${";
						string separatorsEnd = "}$";
						int xAlign = 0;
						int yAlign = 0;
						if (xmlTextReader.MoveToNextAttribute())
						{
							while (true)
							{
								if (xmlTextReader.Name == "type")
								{
									type = xmlTextReader.Value;
								}
								else if (xmlTextReader.Name == "share_name")
								{
									shareName = xmlTextReader.Value;
								}
								else if (xmlTextReader.Name == "separators")
								{
									// The attribute holds the begin and end pairs back to back,
									// e.g. "<<>>" gives "<<" and ">>". It needs at least four
									// characters.
									separatorsBegin = xmlTextReader.Value.Substring(0, 2);
									separatorsEnd = xmlTextReader.Value.Substring(2, 2);
								}
								else if (xmlTextReader.Name == "x_align")
								{
									// Convert.ToInt32 throws on a non-numeric value, which ends
									// the config read.
									xAlign = Convert.ToInt32(xmlTextReader.Value);
								}
								else if (xmlTextReader.Name == "y_align")
								{
									yAlign = Convert.ToInt32(xmlTextReader.Value);
								}
								if (!xmlTextReader.MoveToNextAttribute())
								{
									break;
								}
							}
						}
						// Only White and Silver types are kept. A later Printer of the same type
						// replaces the earlier one.
						if (type == "White")
						{
							whitePrinter = new PrinterInfo(type, shareName, separatorsBegin, separatorsEnd, xAlign, yAlign);
						}
						else if (type == "Silver")
						{
							silverPrinter = new PrinterInfo(type, shareName, separatorsBegin, separatorsEnd, xAlign, yAlign);
						}
					}
				}
				xmlTextReader.Close();
			}
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// State 7 makes the timer wait for the catalogue thread before it searches for a
			// device.
			usbThreadState = 7;
			appDataPath = Environment.GetEnvironmentVariable("APPDATA") + "\\USBUpdater\\";
			localDataPath = appDataPath + "TestFiles\\";
			// Must run before the visibility rules below and before the catalogue thread, which
			// uses updateServerUrl and useManufacturerVersions.
			ReadAppConfig();
            // The print row appears for the print app, or for the manufacturer app with region
            // serials. Barcode and Print need the print app; US/CAN and ROW need region serials.
            printButtonsLayout.Visible = configuredForPrint || (configuredForManufacture && manufactureRegionSN);
            btnBarcode.Visible = configuredForPrint;
			btnPrint.Visible = configuredForPrint;
			btnUSA.Visible = manufactureRegionSN;
			btnROW.Visible = manufactureRegionSN;
			// US/CAN starts highlighted to match usCanadaSelected = true.
			btnUSA.BackColor = Color.FromArgb(255, 20, 20);
			btnROW.BackColor = Color.FromArgb(200, 200, 200);
			usCanadaSelected = true;
            updateButtonsLayout.Visible = !hideUpdaterUi;
            SetPrintButtonsEnabled(enable: false);
			UpdateButtonStates(0);
			// The 42-pixel margin is kept in step by Form1_SizeChanged.
			listBox1.Width = Size.Width - 42;
			progressBar_Status.Width = Size.Width - 42;
			useLocalTestFiles = false;
            useManufacturerVersions = printAppType == "Manufacturer" || configuredForManufacture;
            // The question is asked only if the TestFiles folder exists. Answering Yes makes
            // getRemoteFile prefer copies from that folder.
            if (new DirectoryInfo(localDataPath).Exists)
			{
				if (MessageBox.Show(this, "This machine has one or more test update files installed locally. Should the updater use these files?", "Test Files Available", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					useLocalTestFiles = true;
				}
			}
			// Needs the window handle. Device-change notifications then reach WndProc.
			RegisterForDeviceNotifications();
			FileUpdateThreadResults = 0;
			// The timer starts after the thread so that state 7 polls FileUpdateThreadResults.
			FileUpdateThread = new Thread(FileUpdateThreadStart);
			FileUpdateThread.Start();
			tmr_ThreadStatus.Enabled = true;
			tmr_ThreadStatus.Start();
		}

        /// <summary>
        /// Builds the controls. The trackbar's 900-1800 range is replaced by UpdateButtonStates
        /// whenever tuning is shown, and the 10 ms timer tick handles every worker result.
        /// </summary>
        protected void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IxlaDor.Form1));
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.progressBar_Status = new System.Windows.Forms.ProgressBar();
			this.tmr_ThreadStatus = new System.Windows.Forms.Timer(this.components);
			this.dialog_ExportHex = new System.Windows.Forms.SaveFileDialog();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openUpdateFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuChangeSettings = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuCrashLog = new System.Windows.Forms.ToolStripMenuItem();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblTune = new System.Windows.Forms.Label();
			this.txtTuneValue = new System.Windows.Forms.TextBox();
			this.trackTuneValue = new System.Windows.Forms.TrackBar();
			this.btnNudgeUp = new System.Windows.Forms.Button();
			this.btnNudgeDn = new System.Windows.Forms.Button();
			this.btnTuneSave = new System.Windows.Forms.Button();
			this.btnOpen = new System.Windows.Forms.Button();
			this.btnUpdate = new System.Windows.Forms.Button();
			this.btnSettings = new System.Windows.Forms.Button();
			this.btnTuneVcxo = new System.Windows.Forms.Button();
			this.btnTuneRf = new System.Windows.Forms.Button();
			this.btnReset = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.btnDFU = new System.Windows.Forms.Button();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.updateButtonsLayout = new System.Windows.Forms.TableLayoutPanel();
			this.btnBarcode = new System.Windows.Forms.Button();
			this.tuneTable = new System.Windows.Forms.TableLayoutPanel();
			this.printButtonsLayout = new System.Windows.Forms.TableLayoutPanel();
			this.btnROW = new System.Windows.Forms.Button();
			this.btnUSA = new System.Windows.Forms.Button();
			this.btnPrint = new System.Windows.Forms.Button();
			this.menuStrip1.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackTuneValue)).BeginInit();
			this.panel2.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.updateButtonsLayout.SuspendLayout();
			this.tuneTable.SuspendLayout();
			this.printButtonsLayout.SuspendLayout();
			this.SuspendLayout();
			// 
			// listBox1
			// 
			this.listBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.listBox1.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.listBox1.FormattingEnabled = true;
			this.listBox1.ItemHeight = 24;
			this.listBox1.Location = new System.Drawing.Point(18, 316);
			this.listBox1.Margin = new System.Windows.Forms.Padding(8);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(980, 292);
			this.listBox1.TabIndex = 10;
			// 
			// progressBar_Status
			// 
			this.progressBar_Status.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.progressBar_Status.Location = new System.Drawing.Point(18, 258);
			this.progressBar_Status.Margin = new System.Windows.Forms.Padding(8);
			this.progressBar_Status.Name = "progressBar_Status";
			this.progressBar_Status.Size = new System.Drawing.Size(980, 42);
			this.progressBar_Status.TabIndex = 29;
			// 
			// tmr_ThreadStatus
			// 
			this.tmr_ThreadStatus.Interval = 10;
			 this.tmr_ThreadStatus.Tick += new System.EventHandler(this.tmr_ThreadStatus_Tick); 
			// 
			// dialog_ExportHex
			// 
			this.dialog_ExportHex.DefaultExt = "hex";
			this.dialog_ExportHex.Filter = "Hex Files|*.hex|All files|*.*";
			this.dialog_ExportHex.ShowHelp = true;
			// 
			// menuStrip1
			// 
			this.menuStrip1.BackColor = System.Drawing.SystemColors.Control;
			this.menuStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.settingsToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Padding = new System.Windows.Forms.Padding(14, 4, 0, 4);
			this.menuStrip1.Size = new System.Drawing.Size(1016, 44);
			this.menuStrip1.TabIndex = 37;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openUpdateFileToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(64, 36);
			this.fileToolStripMenuItem.Text = "File";
			// 
			// openUpdateFileToolStripMenuItem
			// 
			this.openUpdateFileToolStripMenuItem.Name = "openUpdateFileToolStripMenuItem";
			this.openUpdateFileToolStripMenuItem.Size = new System.Drawing.Size(301, 38);
			this.openUpdateFileToolStripMenuItem.Text = "Open Update File";
			 this.openUpdateFileToolStripMenuItem.Click += new System.EventHandler(this.openUpdateFileToolStripMenuItem_Click); 
			// 
			// settingsToolStripMenuItem
			// 
			this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuChangeSettings});
			this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
			this.settingsToolStripMenuItem.Size = new System.Drawing.Size(113, 36);
			this.settingsToolStripMenuItem.Text = "Settings";
			// 
			// mnuChangeSettings
			// 
			this.mnuChangeSettings.Name = "mnuChangeSettings";
			this.mnuChangeSettings.Size = new System.Drawing.Size(289, 38);
			this.mnuChangeSettings.Text = "Change Settings";
			 this.mnuChangeSettings.Click += new System.EventHandler(this.changeSettingsToolStripMenuItem_Click); 
			// 
			// mnuCrashLog
			// 
			this.settingsToolStripMenuItem.DropDownItems.Add(this.mnuCrashLog);
			this.mnuCrashLog.Name = "mnuCrashLog";
			this.mnuCrashLog.Size = new System.Drawing.Size(289, 38);
			this.mnuCrashLog.Text = "Crash Log";
			this.mnuCrashLog.Click += new System.EventHandler(this.mnuCrashLog_Click);
			// 
			// statusStrip1
			// 
			this.statusStrip1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.statusStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.toolStripStatusLabel2});
			this.statusStrip1.Location = new System.Drawing.Point(0, 963);
			this.statusStrip1.Margin = new System.Windows.Forms.Padding(4, 2, 4, 2);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Padding = new System.Windows.Forms.Padding(4, 0, 32, 0);
			this.statusStrip1.Size = new System.Drawing.Size(1016, 37);
			this.statusStrip1.TabIndex = 38;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// toolStripStatusLabel1
			// 
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			this.toolStripStatusLabel1.Size = new System.Drawing.Size(216, 32);
			this.toolStripStatusLabel1.Text = "No Update Loaded";
			// 
			// toolStripStatusLabel2
			// 
			this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
			this.toolStripStatusLabel2.Size = new System.Drawing.Size(0, 32);
			// 
			// lblTune
			// 
			this.lblTune.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.lblTune.AutoSize = true;
			this.lblTune.Location = new System.Drawing.Point(8, 44);
			this.lblTune.Margin = new System.Windows.Forms.Padding(8, 0, 8, 0);
			this.lblTune.Name = "lblTune";
			this.lblTune.Size = new System.Drawing.Size(74, 29);
			this.lblTune.TabIndex = 44;
			this.lblTune.Text = "Value";
			this.lblTune.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// txtTuneValue
			// 
			this.txtTuneValue.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.txtTuneValue.Location = new System.Drawing.Point(98, 41);
			this.txtTuneValue.Margin = new System.Windows.Forms.Padding(8);
			this.txtTuneValue.Name = "txtTuneValue";
			this.txtTuneValue.ReadOnly = true;
			this.txtTuneValue.Size = new System.Drawing.Size(88, 35);
			this.txtTuneValue.TabIndex = 43;
			// 
			// trackTuneValue
			// 
			this.trackTuneValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.trackTuneValue.AutoSize = false;
			this.trackTuneValue.BackColor = System.Drawing.SystemColors.Control;
			this.trackTuneValue.Cursor = System.Windows.Forms.Cursors.Default;
			this.trackTuneValue.Location = new System.Drawing.Point(464, 39);
			this.trackTuneValue.Margin = new System.Windows.Forms.Padding(8);
			this.trackTuneValue.Maximum = 1800;
			this.trackTuneValue.Minimum = 900;
			this.trackTuneValue.Name = "trackTuneValue";
			this.trackTuneValue.Size = new System.Drawing.Size(396, 40);
			this.trackTuneValue.TabIndex = 42;
			this.trackTuneValue.TickStyle = System.Windows.Forms.TickStyle.None;
			this.trackTuneValue.Value = 900;
			 this.trackTuneValue.Scroll += new System.EventHandler(this.trackTuneValue_Scroll); 
			// 
			// btnNudgeUp
			// 
			this.btnNudgeUp.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.btnNudgeUp.AutoSize = true;
			this.btnNudgeUp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnNudgeUp.Location = new System.Drawing.Point(876, 22);
			this.btnNudgeUp.Margin = new System.Windows.Forms.Padding(8);
			this.btnNudgeUp.Name = "btnNudgeUp";
			this.btnNudgeUp.Size = new System.Drawing.Size(100, 74);
			this.btnNudgeUp.TabIndex = 41;
			this.btnNudgeUp.Text = " + ";
			this.btnNudgeUp.UseVisualStyleBackColor = true;
			 this.btnNudgeUp.Click += new System.EventHandler(this.btnNudgeUp_Click); 
			// 
			// btnNudgeDn
			// 
			this.btnNudgeDn.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.btnNudgeDn.AutoSize = true;
			this.btnNudgeDn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnNudgeDn.Location = new System.Drawing.Point(360, 22);
			this.btnNudgeDn.Margin = new System.Windows.Forms.Padding(8);
			this.btnNudgeDn.Name = "btnNudgeDn";
			this.btnNudgeDn.Size = new System.Drawing.Size(88, 74);
			this.btnNudgeDn.TabIndex = 40;
			this.btnNudgeDn.Text = " - ";
			this.btnNudgeDn.UseVisualStyleBackColor = true;
			 this.btnNudgeDn.Click += new System.EventHandler(this.btnNudgeDn_Click); 
			// 
			// btnTuneSave
			// 
			this.btnTuneSave.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.btnTuneSave.AutoSize = true;
			this.btnTuneSave.Location = new System.Drawing.Point(202, 24);
			this.btnTuneSave.Margin = new System.Windows.Forms.Padding(8);
			this.btnTuneSave.Name = "btnTuneSave";
			this.btnTuneSave.Size = new System.Drawing.Size(142, 70);
			this.btnTuneSave.TabIndex = 45;
			this.btnTuneSave.Text = "Save";
			this.btnTuneSave.UseVisualStyleBackColor = true;
			 this.btnTuneSave.Click += new System.EventHandler(this.btnTuneSave_Click); 
			// 
			// btnOpen
			// 
			this.btnOpen.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(78)))), ((int)(((byte)(83)))));
			this.btnOpen.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnOpen.BackgroundImage")));
			this.btnOpen.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.btnOpen.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnOpen.FlatAppearance.BorderSize = 0;
			this.btnOpen.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(189)))), ((int)(((byte)(41)))));
			this.btnOpen.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(82)))), ((int)(((byte)(108)))), ((int)(((byte)(72)))));
			this.btnOpen.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnOpen.Location = new System.Drawing.Point(8, 8);
			this.btnOpen.Margin = new System.Windows.Forms.Padding(8);
			this.btnOpen.Name = "btnOpen";
			this.btnOpen.Size = new System.Drawing.Size(98, 94);
			this.btnOpen.TabIndex = 47;
			this.btnOpen.UseVisualStyleBackColor = false;
			 this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click); 
			// 
			// btnUpdate
			// 
			this.btnUpdate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(78)))), ((int)(((byte)(83)))));
			this.btnUpdate.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnUpdate.BackgroundImage")));
			this.btnUpdate.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.btnUpdate.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnUpdate.FlatAppearance.BorderSize = 0;
			this.btnUpdate.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(189)))), ((int)(((byte)(41)))));
			this.btnUpdate.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(82)))), ((int)(((byte)(108)))), ((int)(((byte)(72)))));
			this.btnUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnUpdate.Location = new System.Drawing.Point(122, 8);
			this.btnUpdate.Margin = new System.Windows.Forms.Padding(8);
			this.btnUpdate.Name = "btnUpdate";
			this.btnUpdate.Size = new System.Drawing.Size(98, 94);
			this.btnUpdate.TabIndex = 48;
			this.btnUpdate.UseVisualStyleBackColor = false;
			 this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click); 
			// 
			// btnSettings
			// 
			this.btnSettings.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(78)))), ((int)(((byte)(83)))));
			this.btnSettings.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnSettings.BackgroundImage")));
			this.btnSettings.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.btnSettings.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnSettings.FlatAppearance.BorderSize = 0;
			this.btnSettings.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(189)))), ((int)(((byte)(41)))));
			this.btnSettings.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(82)))), ((int)(((byte)(108)))), ((int)(((byte)(72)))));
			this.btnSettings.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnSettings.Location = new System.Drawing.Point(350, 8);
			this.btnSettings.Margin = new System.Windows.Forms.Padding(8);
			this.btnSettings.Name = "btnSettings";
			this.btnSettings.Size = new System.Drawing.Size(98, 94);
			this.btnSettings.TabIndex = 50;
			this.btnSettings.UseVisualStyleBackColor = false;
			 this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click); 
			// 
			// btnTuneVcxo
			// 
			this.btnTuneVcxo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(78)))), ((int)(((byte)(83)))));
			this.btnTuneVcxo.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnTuneVcxo.BackgroundImage")));
			this.btnTuneVcxo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.btnTuneVcxo.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnTuneVcxo.FlatAppearance.BorderSize = 0;
			this.btnTuneVcxo.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(189)))), ((int)(((byte)(41)))));
			this.btnTuneVcxo.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(82)))), ((int)(((byte)(108)))), ((int)(((byte)(72)))));
			this.btnTuneVcxo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnTuneVcxo.Location = new System.Drawing.Point(464, 8);
			this.btnTuneVcxo.Margin = new System.Windows.Forms.Padding(8);
			this.btnTuneVcxo.Name = "btnTuneVcxo";
			this.btnTuneVcxo.Size = new System.Drawing.Size(98, 94);
			this.btnTuneVcxo.TabIndex = 51;
			this.btnTuneVcxo.UseVisualStyleBackColor = false;
			 this.btnTuneVcxo.Click += new System.EventHandler(this.btnTuneVcxo_Click); 
			// 
			// btnTuneRf
			// 
			this.btnTuneRf.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(78)))), ((int)(((byte)(83)))));
			this.btnTuneRf.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnTuneRf.BackgroundImage")));
			this.btnTuneRf.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.btnTuneRf.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnTuneRf.FlatAppearance.BorderSize = 0;
			this.btnTuneRf.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(189)))), ((int)(((byte)(41)))));
			this.btnTuneRf.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(82)))), ((int)(((byte)(108)))), ((int)(((byte)(72)))));
			this.btnTuneRf.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnTuneRf.Location = new System.Drawing.Point(578, 8);
			this.btnTuneRf.Margin = new System.Windows.Forms.Padding(8);
			this.btnTuneRf.Name = "btnTuneRf";
			this.btnTuneRf.Size = new System.Drawing.Size(98, 94);
			this.btnTuneRf.TabIndex = 52;
			this.btnTuneRf.UseVisualStyleBackColor = false;
			 this.btnTuneRf.Click += new System.EventHandler(this.btnTuneRf_Click); 
			// 
			// btnReset
			// 
			this.btnReset.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(78)))), ((int)(((byte)(83)))));
			this.btnReset.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnReset.BackgroundImage")));
			this.btnReset.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.btnReset.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnReset.FlatAppearance.BorderSize = 0;
			this.btnReset.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(189)))), ((int)(((byte)(41)))));
			this.btnReset.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(82)))), ((int)(((byte)(108)))), ((int)(((byte)(72)))));
			this.btnReset.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnReset.Location = new System.Drawing.Point(236, 8);
			this.btnReset.Margin = new System.Windows.Forms.Padding(8);
			this.btnReset.Name = "btnReset";
			this.btnReset.Size = new System.Drawing.Size(98, 94);
			this.btnReset.TabIndex = 49;
			this.btnReset.UseVisualStyleBackColor = false;
			 this.btnReset.Click += new System.EventHandler(this.btnReset_Click); 
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Transparent;
			this.panel1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel1.BackgroundImage")));
			this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.panel1.Location = new System.Drawing.Point(-24, 8);
			this.panel1.Margin = new System.Windows.Forms.Padding(0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(350, 96);
			this.panel1.TabIndex = 53;
			// 
			// panel2
			// 
			this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.panel2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel2.BackgroundImage")));
			this.panel2.Controls.Add(this.panel3);
			this.panel2.Controls.Add(this.panel1);
			this.panel2.Location = new System.Drawing.Point(0, 64);
			this.panel2.Margin = new System.Windows.Forms.Padding(8);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(1016, 112);
			this.panel2.TabIndex = 54;
			// 
			// panel3
			// 
			this.panel3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.panel3.BackColor = System.Drawing.Color.Transparent;
			this.panel3.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel3.BackgroundImage")));
			this.panel3.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.panel3.Location = new System.Drawing.Point(644, 4);
			this.panel3.Margin = new System.Windows.Forms.Padding(0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(350, 96);
			this.panel3.TabIndex = 54;
			// 
			// btnDFU
			// 
			this.btnDFU.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(78)))), ((int)(((byte)(83)))));
			this.btnDFU.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnDFU.BackgroundImage")));
			this.btnDFU.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.btnDFU.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnDFU.FlatAppearance.BorderSize = 0;
			this.btnDFU.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(189)))), ((int)(((byte)(41)))));
			this.btnDFU.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(82)))), ((int)(((byte)(108)))), ((int)(((byte)(72)))));
			this.btnDFU.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnDFU.Location = new System.Drawing.Point(692, 8);
			this.btnDFU.Margin = new System.Windows.Forms.Padding(8);
			this.btnDFU.Name = "btnDFU";
			this.btnDFU.Size = new System.Drawing.Size(98, 94);
			this.btnDFU.TabIndex = 53;
			this.btnDFU.UseVisualStyleBackColor = false;
			 this.btnDFU.Click += new System.EventHandler(this.btnDFU_Click); 
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(1016, 776);
			this.tableLayoutPanel1.AutoSize = false;
			this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Control;
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.updateButtonsLayout, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.progressBar_Status, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.listBox1, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.tuneTable, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.printButtonsLayout, 0, 1);
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 184);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.Padding = new System.Windows.Forms.Padding(10);
			this.tableLayoutPanel1.RowCount = 5;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 130F));
			this.tableLayoutPanel1.TabIndex = 56;
			// 
			// updateButtonsLayout
			// 
			this.updateButtonsLayout.AutoSize = true;
			this.updateButtonsLayout.ColumnCount = 8;
			this.updateButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.updateButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.updateButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.updateButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.updateButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.updateButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.updateButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.updateButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.updateButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
			this.updateButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
			this.updateButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
			this.updateButtonsLayout.Controls.Add(this.btnOpen, 0, 0);
			this.updateButtonsLayout.Controls.Add(this.btnUpdate, 1, 0);
			this.updateButtonsLayout.Controls.Add(this.btnReset, 2, 0);
			this.updateButtonsLayout.Controls.Add(this.btnSettings, 3, 0);
			this.updateButtonsLayout.Controls.Add(this.btnTuneVcxo, 4, 0);
			this.updateButtonsLayout.Controls.Add(this.btnTuneRf, 5, 0);
			this.updateButtonsLayout.Controls.Add(this.btnDFU, 6, 0);
			this.updateButtonsLayout.Controls.Add(this.btnBarcode, 7, 0);
			this.updateButtonsLayout.Location = new System.Drawing.Point(14, 14);
			this.updateButtonsLayout.Margin = new System.Windows.Forms.Padding(4);
			this.updateButtonsLayout.Name = "updateButtonsLayout";
			this.updateButtonsLayout.RowCount = 1;
			this.updateButtonsLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.updateButtonsLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 110F));
			this.updateButtonsLayout.Size = new System.Drawing.Size(912, 110);
			this.updateButtonsLayout.TabIndex = 0;
			// 
			// btnBarcode
			// 
			this.btnBarcode.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(78)))), ((int)(((byte)(83)))));
			this.btnBarcode.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnBarcode.BackgroundImage")));
			this.btnBarcode.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.btnBarcode.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnBarcode.FlatAppearance.BorderSize = 0;
			this.btnBarcode.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(189)))), ((int)(((byte)(41)))));
			this.btnBarcode.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(82)))), ((int)(((byte)(108)))), ((int)(((byte)(72)))));
			this.btnBarcode.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnBarcode.Location = new System.Drawing.Point(806, 8);
			this.btnBarcode.Margin = new System.Windows.Forms.Padding(8);
			this.btnBarcode.Name = "btnBarcode";
			this.btnBarcode.Size = new System.Drawing.Size(98, 94);
			this.btnBarcode.TabIndex = 54;
			this.btnBarcode.UseVisualStyleBackColor = false;
			 this.btnBarcode.Click += new System.EventHandler(this.btnBarcode_Click); 
			// 
			// tuneTable
			// 
			this.tuneTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tuneTable.ColumnCount = 6;
			this.tuneTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tuneTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tuneTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tuneTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tuneTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tuneTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tuneTable.Controls.Add(this.btnNudgeUp, 5, 0);
			this.tuneTable.Controls.Add(this.trackTuneValue, 4, 0);
			this.tuneTable.Controls.Add(this.btnNudgeDn, 3, 0);
			this.tuneTable.Controls.Add(this.btnTuneSave, 2, 0);
			this.tuneTable.Controls.Add(this.txtTuneValue, 1, 0);
			this.tuneTable.Controls.Add(this.lblTune, 0, 0);
			this.tuneTable.Location = new System.Drawing.Point(16, 642);
			this.tuneTable.Margin = new System.Windows.Forms.Padding(6);
			this.tuneTable.Name = "tuneTable";
			this.tuneTable.RowCount = 1;
			this.tuneTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tuneTable.Size = new System.Drawing.Size(984, 118);
			this.tuneTable.TabIndex = 46;
			// 
			// printButtonsLayout
			// 
			this.printButtonsLayout.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.printButtonsLayout.AutoSize = true;
			this.printButtonsLayout.ColumnCount = 5;
			this.printButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.printButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.printButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.printButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.printButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.printButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.printButtonsLayout.Controls.Add(this.btnROW, 4, 0);
			this.printButtonsLayout.Controls.Add(this.btnUSA, 3, 0);
			this.printButtonsLayout.Controls.Add(this.btnPrint, 0, 0);
			this.printButtonsLayout.Location = new System.Drawing.Point(16, 134);
			this.printButtonsLayout.Margin = new System.Windows.Forms.Padding(6);
			this.printButtonsLayout.Name = "printButtonsLayout";
			this.printButtonsLayout.Padding = new System.Windows.Forms.Padding(60, 0, 0, 0);
			this.printButtonsLayout.RowCount = 1;
			this.printButtonsLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.printButtonsLayout.Size = new System.Drawing.Size(984, 110);
			this.printButtonsLayout.TabIndex = 47;
			// 
			// btnROW
			// 
			this.btnROW.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(78)))), ((int)(((byte)(83)))));
			this.btnROW.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnROW.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnROW.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			this.btnROW.Location = new System.Drawing.Point(492, 8);
			this.btnROW.Margin = new System.Windows.Forms.Padding(8);
			this.btnROW.Name = "btnROW";
			this.btnROW.Size = new System.Drawing.Size(196, 94);
			this.btnROW.TabIndex = 59;
			this.btnROW.Text = "ROW";
			this.btnROW.UseVisualStyleBackColor = false;
			 this.btnROW.Click += new System.EventHandler(this.btnROW_Click); 
			// 
			// btnUSA
			// 
			this.btnUSA.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(78)))), ((int)(((byte)(83)))));
			this.btnUSA.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnUSA.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnUSA.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			this.btnUSA.Location = new System.Drawing.Point(280, 8);
			this.btnUSA.Margin = new System.Windows.Forms.Padding(8);
			this.btnUSA.Name = "btnUSA";
			this.btnUSA.Size = new System.Drawing.Size(196, 94);
			this.btnUSA.TabIndex = 58;
			this.btnUSA.Text = "US/CAN";
			this.btnUSA.UseVisualStyleBackColor = false;
			 this.btnUSA.Click += new System.EventHandler(this.btnUSA_Click); 
			// 
			// btnPrint
			// 
			this.btnPrint.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(78)))), ((int)(((byte)(83)))));
			this.btnPrint.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnPrint.BackgroundImage")));
			this.btnPrint.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.btnPrint.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnPrint.FlatAppearance.BorderSize = 0;
			this.btnPrint.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(189)))), ((int)(((byte)(41)))));
			this.btnPrint.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(82)))), ((int)(((byte)(108)))), ((int)(((byte)(72)))));
			this.btnPrint.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnPrint.Location = new System.Drawing.Point(68, 8);
			this.btnPrint.Margin = new System.Windows.Forms.Padding(8);
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Size = new System.Drawing.Size(196, 94);
			this.btnPrint.TabIndex = 57;
			this.btnPrint.UseVisualStyleBackColor = false;
			 this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click); 
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.ClientSize = new System.Drawing.Size(1016, 1000);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.menuStrip1);
			this.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStrip1;
			this.Margin = new System.Windows.Forms.Padding(8);
			this.MinimumSize = new System.Drawing.Size(790, 567);
			this.Name = "Form1";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Example Devices Ltd. USB Updater v4.7.0";
			 this.SizeChanged += new System.EventHandler(this.Form1_SizeChanged); 
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackTuneValue)).EndInit();
			this.panel2.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.updateButtonsLayout.ResumeLayout(false);
			this.tuneTable.ResumeLayout(false);
			this.tuneTable.PerformLayout();
			this.printButtonsLayout.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void GetDeviceStatus()
		{
			listBox1.Items.Clear();
			// Sets the state and clears the result before checking for a running thread, so an
			// older query that is still alive reports into the fresh state.
			usbThreadState = 0;
			QueryThreadResults = 0;
			if (QueryThread == null || !QueryThread.IsAlive)
			{
				enablePrint = true;
				QueryThread = new Thread(QueryThreadStart);
				QueryThread.Start();
			}
		}

		private void FileUpdateThreadStart()
		{
			// On a successful download the new catalogue replaces versions2.xml; on failure the
			// existing copy is parsed.
			if (getRemoteFile("versions2.xml", appDataPath + "versions2new.xml"))
			{
				FileInfo oldVersions = new FileInfo(appDataPath + "versions2.xml");
				if (oldVersions.Exists)
				{
					oldVersions.Delete();
				}
				// CopyTo without overwrite would throw if the old file were still there, hence the
				// delete first.
				new FileInfo(appDataPath + "versions2new.xml").CopyTo(appDataPath + "versions2.xml");
				gotNewVersionInfo = true;
			}
			else
			{
				gotNewVersionInfo = false;
			}
			XmlTextReader xmlTextReader = new XmlTextReader(appDataPath + "versions2.xml");
			xmlTextReader.XmlResolver = null;
			// file and beta elements attach to the most recent device element, so one placed
			// before any device throws NullReferenceException.
			VelderelDeviceInfo velderelDeviceInfo = null;
			while (xmlTextReader.Read())
			{
				if (xmlTextReader.NodeType != XmlNodeType.Element)
				{
					continue;
				}
				if (xmlTextReader.Name == "device")
				{
					velderelDeviceInfo = new VelderelDeviceInfo();
					if (xmlTextReader.MoveToNextAttribute())
					{
						while (true)
						{
							if (xmlTextReader.Name == "name")
							{
								velderelDeviceInfo.name = xmlTextReader.Value;
							}
							else if (xmlTextReader.Name == "sig")
							{
								velderelDeviceInfo.sig = xmlTextReader.Value;
							}
							else if (xmlTextReader.Name == "stickerText")
							{
								velderelDeviceInfo.stickerText = xmlTextReader.Value;
							}
							else if (xmlTextReader.Name == "deviceType")
							{
								velderelDeviceInfo.type = xmlTextReader.Value;
							}
							else if (xmlTextReader.Name == "updaterIncRequired")
							{
								velderelDeviceInfo.updaterIncRequired = Convert.ToInt32(xmlTextReader.Value);
							}
							else if (xmlTextReader.Name == "autoUpdate")
							{
								velderelDeviceInfo.autoUpdate = Convert.ToInt32(xmlTextReader.Value);
							}
							else if (xmlTextReader.Name == "rstfs")
							{
								velderelDeviceInfo.newResetSince = Convert.ToInt32(xmlTextReader.Value);
							}
							if (!xmlTextReader.MoveToNextAttribute())
							{
								break;
							}
						}
					}
					// The entry is added even when some attributes are absent; those fields keep
					// their defaults.
					DeviceInfoList.Add(velderelDeviceInfo);
				}
				else if (xmlTextReader.Name == "file" || xmlTextReader.Name == "beta")
				{
					string name = null;
					bool isBeta = xmlTextReader.Name == "beta";
					if (xmlTextReader.MoveToNextAttribute())
					{
						while (true)
						{
							if (xmlTextReader.Name == "name")
							{
								name = xmlTextReader.Value;
							}
							if (!xmlTextReader.MoveToNextAttribute())
							{
								break;
							}
						}
					}
					// The local path keeps only the file name, so directory parts of name affect
					// only the server address.
					VelderelFileInfo listedFile = new VelderelFileInfo(name, appDataPath + Path.GetFileName(name));
					if (isBeta)
					{
						velderelDeviceInfo.betas.Add(listedFile);
					}
					else
					{
						velderelDeviceInfo.files.Add(listedFile);
					}
					// Each missing file is downloaded here, one after another, so a long catalogue
					// delays the result.
					FetchUpdateFileIfNotPresent(listedFile);
				}
				else
				{
					if (xmlTextReader.Name != "updater")
					{
						continue;
					}
					IxlaDorInfo ixlaDorInfo = new IxlaDorInfo();
					if (xmlTextReader.MoveToNextAttribute())
					{
						while (true)
						{
							if (xmlTextReader.Name == "platform")
							{
								ixlaDorInfo.platform = xmlTextReader.Value;
							}
							else if (xmlTextReader.Name == "version")
							{
								ixlaDorInfo.version = xmlTextReader.Value;
							}
							else if (xmlTextReader.Name == "inc")
							{
								ixlaDorInfo.inc = xmlTextReader.Value;
							}
							else if (xmlTextReader.Name == "archive")
							{
								ixlaDorInfo.archive = xmlTextReader.Value;
							}
							if (!xmlTextReader.MoveToNextAttribute())
							{
								break;
							}
						}
					}
					UpdatersByPlatform.Add(ixlaDorInfo.platform, ixlaDorInfo);
				}
			}
			xmlTextReader.Close();
			if (gotNewVersionInfo)
			{
				QueueStatusString("Files update complete.");
			}
			// The result is held back two seconds after parsing, so the timer's first device
			// search comes at least that long after loading.
			Module1.Sleep(2000u);
			FileUpdateThreadResults = 1;
		}

		private void FetchUpdateFileIfNotPresent(VelderelFileInfo fileInfo)
		{
			// Only the file's presence is checked; an existing copy is never downloaded again.
			if (File.Exists(fileInfo.fullPath))
			{
				QueueStatusString(fileInfo.fullPath + " already present");
				return;
			}
			QueueStatusString("Downloading " + fileInfo.name);
			if (!getRemoteFile(fileInfo.name, fileInfo.fullPath))
			{
				QueueStatusString("Download failed");
			}
		}

		private void openUpdateFileToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ShowOpenUpdateFileDialog();
		}

		private void btnOpen_Click(object sender, EventArgs e)
		{
			ShowOpenUpdateFileDialog();
		}

		private void downloadUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
		{
		}

		private void RunTests()
		{
			// State 128 makes the timer report the test result.
			usbThreadState = 128;
			TestThreadResults = 0;
			TestThread = new Thread(TestThreadStart);
			TestThread.Start();
		}

		private void btnUpdate_Click(object sender, EventArgs e)
		{
			RunUpdate();
		}

		private void RunUpdate()
		{
			// Example: firmware 423 (shown as 4.23) on product type 7 falls in 420-426 and
			// triggers this warning. Being an else-if, this branch skips the backdate/change/auto
			// prompts.
			if (fileInfo.type == FileTypeUsb.Fpga && Module1.ProductType == 7 && Module1.FirmwareVersion >= 420 && Module1.FirmwareVersion <= 426)
			{
				string warning = $"Programming FPGA code into a Wave running firmware version {Module1.FirmwareVersion / 100.0:F2} can cause loss of EEPROM contents. Proceed with update?";
				if (MessageBox.Show(this, warning, "Possible Problem Detected", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				{
					return;
				}
			}
			else if (backDating || progChanging || isAutoUpdate)
			{
				// Bootloader files are labelled with the device's ext name only from boot version
				// 13 on.
				string extLabel = (bootVersion >= 13 && !string.IsNullOrEmpty(extName)) ? extName : "Ext Update";
				string typeName;
				switch (fileInfo.type)
				{
				case FileTypeUsb.Firmware:
					typeName = "Firmware";
					break;
				case FileTypeUsb.Fpga:
					typeName = "FPGA";
					break;
				case FileTypeUsb.Bootloader:
					typeName = extLabel;
					break;
				case FileTypeUsb.WaveFile:
					typeName = "Web data";
					break;
				default:
					typeName = "unknown file";
					break;
				}
				string message;
				string caption;
				if (isAutoUpdate)
				{
					string versionText = $"{fileInfo.version / 100.0:F2}";
					if (configuredForManufacture)
					{
						message = "Will program " + typeName + " version " + versionText;
						caption = typeName;
					}
					else
					{
						message = "Update " + typeName + " to version " + versionText + "?";
						caption = typeName + " Update Available";
					}
				}
				else if (progChanging)
				{
					message = "Are you Sure you wish to change the program?\nSerial Number will be lost!";
					caption = "Program Change";
				}
				else
				{
					message = "Are you Sure you wish to backdate or reload the program?";
					caption = "Program Backdate";
				}
				// A manufacturer auto update shows an OK-only box, so it cannot be declined.
				if (isAutoUpdate && configuredForManufacture)
				{
					MessageBox.Show(message, caption);
				}
				else if (MessageBox.Show(this, message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				{
					return;
				}
			}
			// Buttons are disabled before the thread starts. ReportAndRequery enables them again
			// through a new query or on failure.
			UpdateButtonStates(0);
			usbThreadState = 1;
			ProgramThreadResults = 0;
			if (ProgramThread == null || !ProgramThread.IsAlive)
			{
				// In manufacturer mode the log is kept across units instead of cleared.
				if (!configuredForManufacture)
				{
					listBox1.Items.Clear();
				}
				enablePrint = true;
				ProgramThread = new Thread(ProgramThreadStart);
				ProgramThread.Start();
			}
		}

		protected override void WndProc(ref Message m)
		{
			// Message 537 with one of the four listed WParam codes goes to the device-change
			// callback; every message still reaches base.WndProc.
			if (m.Msg == 537 && ((int)m.WParam == 32768 || (int)m.WParam == 32771 || (int)m.WParam == 32772 || (int)m.WParam == 24))
			{
				MyCallBackOnWM_DEVICECHANGE(ref m);
			}
			base.WndProc(ref m);
		}

		private unsafe void MyCallBackOnWM_DEVICECHANGE(ref Message m)
		{
			// Rescans all HID interfaces on each handled message, which replaces
			// Module1.DeviceInterfaceDetailData.
			Module1.DeviceFoundFlag = TryToFindHIDDeviceFromVIDPID() ? 1 : 0;
			if (Module1.DeviceFoundFlag == 1)
			{
				// When already connected, only WParam 32768 runs the attach path again; the other
				// codes change nothing.
				if (Module1.DeviceConnectedFlag == 1)
				{
					if ((int)m.WParam == 32768)
					{
						DeviceAttached(1);
					}
					return;
				}
				// Probes the found path by opening a write handle and then a read handle and
				// recording each last error. The device counts as attached only when both errors
				// are 0.
				void* testWrite = Module1.CreateFileW((char*)(Module1.DeviceInterfaceDetailData + 4), GlobalMembersCrash.GENERIC_WRITE, GlobalMembersCrash.FILE_SHARE_READ | GlobalMembersCrash.FILE_SHARE_WRITE, null, GlobalMembersCrash.OPEN_EXISTING, 0u, null);
				Module1.LastError_TestWrite = Module1.GetLastError();
				void* testRead = Module1.CreateFileW((char*)(Module1.DeviceInterfaceDetailData + 4), GlobalMembersCrash.GENERIC_READ, GlobalMembersCrash.FILE_SHARE_READ | GlobalMembersCrash.FILE_SHARE_WRITE, null, GlobalMembersCrash.OPEN_EXISTING, 0u, null);
				Module1.LastError_TestRead = Module1.GetLastError();
				Module1.CloseHandle(testWrite);
				Module1.CloseHandle(testRead);
				if (Module1.LastError_TestRead == 0 && Module1.LastError_TestWrite == 0)
				{
					DeviceAttached(1);
				}
				else
				{
					DeviceRemoved();
				}
			}
			else
			{
				DeviceRemoved();
				Module1.CloseHandle(-1);
				Module1.CloseHandle(-1);
			}
		}

		private void DeviceAttached(int showMsg)
		{
			// The flag is set before the query so that the UpdateButtonStates(1) after it can
			// enable buttons.
			Module1.DeviceConnectedFlag = 1;
			if (showMsg != 0)
			{
				// The message is added directly rather than queued. enablePrint is set again by
				// GetDeviceStatus.
				listBox1.Items.Clear();
				enablePrint = true;
				listBox1.Items.Add("Device Connected.");
				listBox1.SelectedIndex = listBox1.Items.Count - 1;
				enablePrint = false;
			}
			GetDeviceStatus();
		}

		private void DeviceRemoved()
		{
			listBox1.Items.Clear();
			// "Device removed" is logged only if a device had been connected.
			if (Module1.DeviceConnectedFlag == 1)
			{
				enablePrint = true;
				listBox1.Items.Add("Device removed");
				listBox1.SelectedIndex = listBox1.Items.Count - 1;
				enablePrint = false;
			}
			Module1.DeviceConnectedFlag = 0;
			// Clearing this lets the next device attached be auto-updated.
			autoUpdateComplete = false;
			unlockStatus = false;
			SetPrintButtonsEnabled(enable: false);
		}

		private void btnReset_Click(object sender, EventArgs e)
		{
			SendReset();
		}

		private void SendReset()
		{
			// Blocks the UI thread for 1.5 seconds before anything else happens.
			Module1.Sleep(1500u);
			listBox1.Items.Clear();
			UpdateButtonStates(0);
			// Deselects both tune modes, so UpdateButtonStates hides the tune row.
			vcxoSetSelected(selected: false);
			rfSetSelected(selected: false);
			Module1.WhichTune = 0;
			unlockStatus = false;
			usbThreadState = 6;
			ResetThreadResults = 0;
			if (ResetThread == null || !ResetThread.IsAlive)
			{
				enablePrint = true;
				ResetThread = new Thread(ResetThreadStart);
				ResetThread.Start();
			}
		}

		/// <summary>
		/// Predicate for DeviceInfoList.Find. It matches a catalogue sig against
		/// progSigForPredicate, which ShowDeviceStatus sets just before the call.
		/// </summary>
		private static bool IsInfoForConnectedDevice(VelderelDeviceInfo deviceInfo)
		{
			return deviceInfo.sig == progSigForPredicate;
		}

		private void QueueStatusString(string s)
		{
			// The Enter/Exit pair in try/finally acts as a lock statement, shared with the timer's
			// drain loop.
			Monitor.Enter(StatusQueue);
			try
			{
				StatusQueue.Enqueue(s);
			}
			finally
			{
				Monitor.Exit(StatusQueue);
			}
		}

		/// <summary>
		/// Reads hex digits right to left, weighting each by a growing power of 16; "1aF" gives 15
		/// + 10·16 + 1·256 = 431. Characters are not validated.
		/// </summary>
		private uint StringToHex(string s)
		{
			uint value = 0u;
			uint placeValue = 1u;
			byte index = 0;
			if (0 < s.Length)
			{
				do
				{
					char digit = s[s.Length - index - 1];
					digit = (digit >= 'A' && digit <= 'F') ? (char)(digit - 'A' + 10) : (digit >= 'a' && digit <= 'f') ? (char)(digit - 'a' + 10) : (char)(digit - '0');
					value += digit * placeValue;
					placeValue *= 16u;
					index++;
				}
				while (index < s.Length);
			}
			return value;
		}

		private void Form1_SizeChanged(object sender, EventArgs e)
		{
			listBox1.Width = Size.Width - 42;
			progressBar_Status.Width = Size.Width - 42;
		}

		private void UpdateButtonStates(int enabled)
		{
			// DFU needs pass level 1 and tuning needs level 4; both also need boot version 3.
			btnDFU.Visible = passLevel >= 1 && bootVersion >= 3;
			btnTuneVcxo.Visible = passLevel >= 4 && bootVersion >= 3;
			btnTuneRf.Visible = passLevel >= 4 && bootVersion >= 3;
			// VCXO selection maps to 129 and RF to 130; no selection gives 0, which hides the tune
			// row.
			if (vcxoIsSelected)
			{
				Module1.WhichTune = 129;
			}
			else if (rfIsSelected)
			{
				Module1.WhichTune = 130;
			}
			else
			{
				Module1.WhichTune = 0;
			}
			bool visible = passLevel >= 4 && bootVersion >= 3 && Module1.WhichTune != 0;
			tuneTable.Visible = visible;
			trackTuneValue.Visible = visible;
			txtTuneValue.Visible = visible;
			lblTune.Visible = visible;
			btnNudgeDn.Visible = visible;
			btnNudgeUp.Visible = visible;
			btnTuneSave.Visible = visible;
			if (visible)
			{
				if (Module1.WhichTune == 129)
				{
					// VCXO uses a 900-1600 range and RF 45-85. Each starts from the index read
					// from the device or changed by the tune controls.
					Module1.TuneValue = Module1.VcxoIndex;
					Module1.TuneMax = 1600;
					Module1.TuneMin = 900;
				}
				else
				{
					Module1.TuneValue = Module1.RfIndex;
					Module1.TuneMax = 85;
					Module1.TuneMin = 45;
				}
				txtTuneValue.Text = Convert.ToString(Module1.TuneValue);
				// The range is widened to include the current value so that setting
				// trackTuneValue.Value cannot fall outside it. Example: RfIndex 90 raises TuneMax
				// to 90.
				if (Module1.TuneValue > Module1.TuneMax)
				{
					Module1.TuneMax = Module1.TuneValue;
				}
				else if (Module1.TuneValue < Module1.TuneMin)
				{
					Module1.TuneMin = Module1.TuneValue;
				}
				trackTuneValue.Maximum = Module1.TuneMax;
				trackTuneValue.Minimum = Module1.TuneMin;
				trackTuneValue.Value = Module1.TuneValue;
			}
			// Buttons turn on only when the caller asks and a device is connected.
			if (enabled != 0 && Module1.DeviceConnectedFlag != 0)
			{
				btnReset.Enabled = true;
				btnSettings.Enabled = true;
				mnuChangeSettings.Enabled = true;
				// Both flags are worked out afresh on each enabling call.
				progChanging = false;
				backDating = false;
				FileTypeUsb type = fileInfo.type;
				string sig = fileInfo.sig;
				// Newer means the file's type and signature match the device and its version is
				// higher. Example: firmware file 430 against device 425 with matching sig.
				bool isNewer = (type == FileTypeUsb.Firmware && sig == progSig && FileVersion > Module1.FirmwareVersion)
					|| (type == FileTypeUsb.Fpga && sig == fpgaSig && FileVersion > Module1.FpgaVersion)
					|| (type == FileTypeUsb.WaveFile && sig == wvwSig && FileVersion > Module1.WebVersion && bootVersion >= 4)
					|| (type == FileTypeUsb.Bootloader && sig == extSig && FileVersion > Module1.ExtVersion);
				bool sigMatches = (type == FileTypeUsb.Firmware && sig == progSig)
					|| (type == FileTypeUsb.Fpga && sig == fpgaSig)
					|| (type == FileTypeUsb.WaveFile && sig == wvwSig && bootVersion >= 4)
					|| (type == FileTypeUsb.Bootloader && sig == extSig);
				if (isNewer)
				{
					btnUpdate.Enabled = true;
					toolStripStatusLabel2.Text = "Update Ready";
				}
				else if (passLevel >= 4 && sigMatches)
				{
					// Equal versions show "Up to date", but backDating is still set and Update
					// stays enabled, so the same version can be reloaded.
					if ((type == FileTypeUsb.Firmware && Module1.FirmwareVersion == FileVersion) || (type == FileTypeUsb.Fpga && Module1.FpgaVersion == FileVersion) || (type == FileTypeUsb.WaveFile && Module1.WebVersion == FileVersion && bootVersion >= 4) || (type == FileTypeUsb.Bootloader && Module1.ExtVersion == FileVersion))
					{
						toolStripStatusLabel2.Text = "Up to date";
					}
					else
					{
						toolStripStatusLabel2.Text = "Backdate Ready";
					}
					backDating = true;
					btnUpdate.Enabled = true;
				}
				else if (passLevel >= 5 && type == FileTypeUsb.Firmware && string.Compare(progSig, 0, sig, 0, 3) == 0)
				{
					// Compares the first three characters of progSig (including its '*') with the
					// file's sig.
					btnUpdate.Enabled = true;
					toolStripStatusLabel2.Text = "Program-Change Ready.. From " + progSig + " to " + fileInfo.sig;
					progChanging = true;
				}
				else if ((type == FileTypeUsb.Firmware && Module1.FirmwareVersion < FileVersion) || (type == FileTypeUsb.Fpga && Module1.FpgaVersion < FileVersion) || (type == FileTypeUsb.WaveFile && Module1.WebVersion < FileVersion && bootVersion >= 4) || (type == FileTypeUsb.Bootloader && Module1.ExtVersion < FileVersion))
				{
					// Reached when the file version is higher but the signature did not match
					// above.
					btnUpdate.Enabled = false;
					toolStripStatusLabel2.Text = "Wrong Update File Version";
				}
				else if (sigMatches)
				{
					// The signature matches and the device is equal or newer, but the pass level
					// is below 4, so backdating is not offered.
					btnUpdate.Enabled = false;
					toolStripStatusLabel2.Text = "Up to date";
				}
				else
				{
					btnUpdate.Enabled = false;
					toolStripStatusLabel2.Text = "";
				}
			}
			else
			{
				// Disabled or disconnected: every device action is switched off.
				btnReset.Enabled = false;
				btnUpdate.Enabled = false;
				btnSettings.Enabled = false;
				mnuChangeSettings.Enabled = false;
				toolStripStatusLabel2.Text = "";
			}
			// Dark grey for enabled and light grey for disabled, matching SetPrintButtonsEnabled.
			btnUpdate.BackColor = btnUpdate.Enabled ? Color.FromArgb(77, 78, 83) : Color.FromArgb(142, 142, 142);
			btnSettings.BackColor = btnSettings.Enabled ? Color.FromArgb(77, 78, 83) : Color.FromArgb(142, 142, 142);
			btnReset.BackColor = btnReset.Enabled ? Color.FromArgb(77, 78, 83) : Color.FromArgb(142, 142, 142);
		}

		private void btnTuneVcxo_Click(object sender, EventArgs e)
		{
			// Toggles VCXO; selecting it deselects RF.
			vcxoSetSelected(!vcxoIsSelected);
			if (vcxoIsSelected)
			{
				rfSetSelected(selected: false);
				Module1.WhichTune = 129;
				UpdateButtonStates(1);
				TuneChanged(save: false);
			}
			else
			{
				UpdateButtonStates(1);
				// Set after UpdateButtonStates, which would otherwise reset it to 0, so the device
				// is sent 128 when tuning is turned off.
				Module1.WhichTune = 128;
				TuneChanged(save: false);
			}
		}

		private void btnTuneRf_Click(object sender, EventArgs e)
		{
			rfSetSelected(!rfIsSelected);
			if (rfIsSelected)
			{
				vcxoSetSelected(selected: false);
				Module1.WhichTune = 130;
				UpdateButtonStates(1);
				TuneChanged(save: false);
			}
			else
			{
				UpdateButtonStates(1);
				Module1.WhichTune = 128;
				TuneChanged(save: false);
			}
		}

		private void trackTuneValue_Scroll(object sender, EventArgs e)
		{
			// The slider value goes into the selected index. UpdateButtonStates then copies it
			// back into Module1.TuneValue, which TuneChanged sends.
			ushort value = (ushort)trackTuneValue.Value;
			txtTuneValue.Text = Convert.ToString(value);
			if (Module1.WhichTune == 129)
			{
				Module1.VcxoIndex = value;
			}
			else if (Module1.WhichTune == 130)
			{
				Module1.RfIndex = (byte)value;
			}
			UpdateButtonStates(1);
			TuneChanged(save: false);
		}

		private void btnNudgeDn_Click(object sender, EventArgs e)
		{
			if (Module1.WhichTune == 129)
			{
				// Steps by one without clamping; UpdateButtonStates widens the slider range if the
				// value leaves it.
				Module1.VcxoIndex--;
			}
			else if (Module1.WhichTune == 130)
			{
				Module1.RfIndex--;
			}
			// Must run before TuneChanged, since it copies the new index into Module1.TuneValue.
			UpdateButtonStates(1);
			TuneChanged(save: false);
		}

		private void btnNudgeUp_Click(object sender, EventArgs e)
		{
			if (Module1.WhichTune == 129)
			{
				Module1.VcxoIndex++;
			}
			else if (Module1.WhichTune == 130)
			{
				Module1.RfIndex++;
			}
			UpdateButtonStates(1);
			TuneChanged(save: false);
		}

		private void btnTuneSave_Click(object sender, EventArgs e)
		{
			TuneChanged(save: true);
		}

		private void TuneChanged(bool save)
		{
			// Sends only when saving, or when the selection or value differs from the last one
			// sent.
			if (save || Module1.LastTuneSelection != Module1.WhichTune || Module1.LastTuneValue != Module1.TuneValue)
			{
				Module1.LastTuneValue = Module1.TuneValue;
				Module1.LastTuneSelection = Module1.WhichTune;
				// Save sends 51739 and a live change 51728. TuneThreadStart reads UsbCommand,
				// WhichTune and TuneValue when it runs.
				Module1.UsbCommand = (ushort)(save ? 51739 : 51728);
				usbThreadState = 3;
				if (TuneThread == null || !TuneThread.IsAlive)
				{
					TuneThread = new Thread(TuneThreadStart);
					TuneThread.Start();
				}
			}
		}

		private void btnSettings_Click(object sender, EventArgs e)
		{
			ChangeSettings();
		}

		private void changeSettingsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ChangeSettings();
		}

		private void doGaldavioSerial()
		{
			using (SerialNumberForm serialNumberForm = new SerialNumberForm())
			{
				if (serialNumberForm.ShowDialog(this) == DialogResult.OK)
				{
					galdavioSerialChars = serialNumberForm.serialNumber;
					// The command depends only on the US/CAN or ROW choice; the serial characters
					// travel in galdavioSerialChars.
					Module1.SettingsCommand = (ushort)(usCanadaSelected ? 64 : 1);
					StartSettingsThread();
				}
			}
		}

		private void StartSettingsThread()
		{
			// Buttons are disabled while the settings thread runs. State 2 makes the timer report
			// ThreadResult.
			UpdateButtonStates(0);
			usbThreadState = 2;
			if (SettingsThread == null || !SettingsThread.IsAlive)
			{
				listBox1.Items.Clear();
				enablePrint = true;
				SettingsThread = new Thread(SettingsThreadStart);
				SettingsThread.Start();
			}
		}

		private void vcxoSetSelected(bool selected)
		{
			vcxoIsSelected = selected;
			if (selected)
			{
				btnTuneVcxo.BackColor = Color.FromArgb(102, 189, 41);
			}
			else
			{
				btnTuneVcxo.BackColor = Color.FromArgb(77, 78, 83);
			}
		}

		private void rfSetSelected(bool selected)
		{
			rfIsSelected = selected;
			if (selected)
			{
				btnTuneRf.BackColor = Color.FromArgb(102, 189, 41);
			}
			else
			{
				btnTuneRf.BackColor = Color.FromArgb(77, 78, 83);
			}
		}

		private void SetPrintButtonsEnabled(bool enable)
		{
			btnPrint.Enabled = enable;
			btnPrint.BackColor = enable ? Color.FromArgb(77, 78, 83) : Color.FromArgb(142, 142, 142);
		}

		private void PrintLabel(string serialNumber, string stickerText, PrinterInfo printerInfo)
		{
			if (printerInfo == null)
			{
				return;
			}
			// Needs a serial of at least 13 characters, split into six, one and six.
			string serialStart = serialNumber.Substring(0, 6);
			string serialMiddle = serialNumber.Substring(6, 1);
			string serialEnd = serialNumber.Substring(7, 6);
			string label = "";
			if (printerInfo.type == "Silver")
			{
				// The label is wrapped in the printer's separator pair from AppConfig.xml.
				label = printerInfo.separatorsBegin;
				label += "CT~~CD,~CC^~CT~\n^XA~TA000~JSN^LT0^MNW^MTT^PON^PMN^LH0,0^JMA^PR2,2~SD30^JUS^LRN^CI0^XZ^XA\n^MMT\n^PW190\n^LL0112\n^LS0\n";
				// Every field position is shifted by the printer's x_align and y_align; with
				// xAlign 5 the first field starts at x 79.
				label += $"^FT{printerInfo.xAlign + 74},{printerInfo.yAlign + 77}^A0I,30,16^FB54,1,0,C^FH^FD{serialEnd}^FS^FT{printerInfo.xAlign + 164},{printerInfo.yAlign + 104}^A0I,30,16^FH^FDMODEL: {stickerText}^FS^FT{printerInfo.xAlign + 164},{printerInfo.yAlign + 77}^A0I,30,16^FH^FDS/N:  ^FS^FT{printerInfo.xAlign + 131},{printerInfo.yAlign + 77}^A0I,30,16^FH^FD{serialStart}{serialMiddle}^FS\n";
				label += "^PQ1,0,1,Y^XZ";
				label += printerInfo.separatorsEnd;
			}
			else if (printerInfo.type == "White")
			{
				label = printerInfo.separatorsBegin;
				label += "CT~~CD,~CC^~CT~\n^XA~TA000~JSN^LT0^MNW^MTT^PON^PMN^LH0, 0 ^ JMA^PR2, 2~SD23^JUS^LRN^CI0^XZ^XA\n^MMT\n^PW295\n^LL0201\n^LS-10\n";
				// White labels carry only a barcode built from the three serial parts.
				label += $"^BY2,3,133^FT{printerInfo.xAlign + 281},{printerInfo.yAlign + 44}^BCI,,Y,N^FD>;{serialStart}>6{serialMiddle}>5{serialEnd}^FS\n";
				label += "^PQ1, 0, 1, Y^XZ";
				label += printerInfo.separatorsEnd;
			}
			// Any other printer type leaves the label empty, and nothing is printed.
			if (label != "")
			{
				string printFile = appDataPath + "print.tmp";
				// The label file is overwritten on each print.
				File.WriteAllText(printFile, label);
				Process process = new Process();
				process.StartInfo.FileName = "print";
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardOutput = true;
				// Prints through the local share; shareName "Labels" gives /d:\\localhost\Labels
				// followed by the quoted file path.
				process.StartInfo.Arguments = $"/d:\\\\localhost\\{printerInfo.shareName} \"{printFile}\"";
				process.Start();
				// Reads all redirected output before waiting, so a full output pipe cannot stall
				// the child process.
				process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				process.Close();
			}
		}

		private bool getRemoteFile(string from, string to)
		{
			// In manufacturer mode the catalogue is never downloaded. The call succeeds only if a
			// hand-placed versions2new.xml already exists, which FileUpdateThreadStart then copies
			// over versions2.xml.
			if (useManufacturerVersions && from == "versions2.xml")
			{
				return File.Exists(to);
			}
			try
			{
				// A matching file in TestFiles replaces the target. Without one, the code falls
				// through to the server download.
				if (useLocalTestFiles)
				{
					FileInfo testFile = new FileInfo(localDataPath + from);
					if (testFile.Exists)
					{
						FileInfo target = new FileInfo(to);
						if (target.Exists)
						{
							target.Delete();
						}
						testFile.CopyTo(to);
						return true;
					}
				}
				WebClient webClient = new WebClient();
				string address = updateServerUrl + from;
				webClient.DownloadFile(address, to);
				return true;
			}
			catch (Exception ex)
			{
				// Logs the message of the exception and of each inner exception, outermost first.
				for (Exception cause = ex; cause != null; cause = cause.InnerException)
				{
					QueueStatusString("Exception: " + cause.Message);
				}
				return false;
			}
		}

		private void btnBarcode_Click(object sender, EventArgs e)
		{
			// Showing the print row sets BarCodePrintBoxSelected to 1; hiding it sets it to 0.
			printButtonsLayout.Visible = !printButtonsLayout.Visible;
			if (printButtonsLayout.Visible)
			{
				Module1.BarCodePrintBoxSelected = 1;
			}
			else
			{
				Module1.BarCodePrintBoxSelected = 0;
			}
		}

		private void btnPrint_Click(object sender, EventArgs e)
		{
			// Characters 7-12 all "0" means no serial was assigned, so nothing prints. The serial
			// is filled by the query before Print is enabled.
			if (serialNumberString.Substring(7, 6) == "000000")
			{
				MessageBox.Show("This unit does not have a serial number.\nNo stickers will be printed for this unit.", "STOP! Serial Number Error.");
				return;
			}
			// Prints on the white printer, then the silver one; PrintLabel skips any that
			// AppConfig.xml did not define.
			PrintLabel(serialNumberString, stickerTextString, whitePrinter);
			PrintLabel(serialNumberString, stickerTextString, silverPrinter);
		}

		private void btnUSA_Click(object sender, EventArgs e)
		{
			// The selected region is shown in red and the other in light grey.
			btnUSA.BackColor = Color.FromArgb(255, 20, 20);
			btnROW.BackColor = Color.FromArgb(200, 200, 200);
			usCanadaSelected = true;
		}

		private void btnROW_Click(object sender, EventArgs e)
		{
			btnUSA.BackColor = Color.FromArgb(200, 200, 200);
			btnROW.BackColor = Color.FromArgb(255, 20, 20);
			usCanadaSelected = false;
		}

		private unsafe void RegisterForDeviceNotifications()
		{
			// DEV_BROADCAST_DEVICEINTERFACE_W: its size, type 5 (device interface), the HID class GUID, an empty name.
			byte[] filter = new byte[32];
			Module1.HidD_GetHidGuid(out Guid hidGuid);
			// The first four bytes hold the structure size, 32.
			BitConverter.GetBytes(filter.Length).CopyTo(filter, 0);
			filter[4] = 5;
			hidGuid.ToByteArray().CopyTo(filter, 12);
			// The array is pinned only for the registration call; flags 0 direct notifications to
			// this window's handle.
			fixed (byte* notificationFilter = filter)
			{
				Module1.RegisterDeviceNotificationW(Handle, notificationFilter, 0u);
			}
		}

		private unsafe bool TryToFindHIDDeviceFromVIDPID()
		{
			Module1.HidD_GetHidGuid(out Guid hidGuid);
			// Lists the HID interfaces to walk below.
			IntPtr deviceInfoSet = Module1.SetupDiGetClassDevsW(ref hidGuid, IntPtr.Zero, IntPtr.Zero, 0x12u);
			Module1.SP_DEVICE_INTERFACE_DATA interfaceData = new Module1.SP_DEVICE_INTERFACE_DATA();
			interfaceData.cbSize = Marshal.SizeOf(interfaceData);
			Module1.DeviceInterfaceDetailData = IntPtr.Zero;
			// Stops at the first interface whose path matches or when enumeration runs out.
			for (uint index = 0u; Module1.DeviceInterfaceDetailData == IntPtr.Zero && Module1.SetupDiEnumDeviceInterfaces(deviceInfoSet, IntPtr.Zero, ref hidGuid, index, ref interfaceData) != 0; index++)
			{
				// The first call only reports the size needed for the detail buffer.
				Module1.SetupDiGetDeviceInterfaceDetailW(deviceInfoSet, ref interfaceData, IntPtr.Zero, 0u, out uint size, IntPtr.Zero);
				// The buffer's first int is set from the pointer size before the second call fills
				// it. The device path string starts 4 bytes in.
				IntPtr detail = Marshal.AllocHGlobal((int)size);
				*(int*)detail = (IntPtr.Size == 8) ? 8 : 6;
				// A lower-cased path containing DeviceVidPid is kept in
				// Module1.DeviceInterfaceDetailData for SendReport and the crash log.
				if (Module1.SetupDiGetDeviceInterfaceDetailW(deviceInfoSet, ref interfaceData, detail, size, out size, IntPtr.Zero) != 0 && new string((char*)(detail + 4)).ToLowerInvariant().Contains(Module1.DeviceVidPid))
				{
					Module1.DeviceInterfaceDetailData = detail;
				}
				else
				{
					// Buffers that do not match are freed at once.
					Marshal.FreeHGlobal(detail);
				}
			}
			Module1.SetupDiDestroyDeviceInfoList(deviceInfoSet);
			return Module1.DeviceInterfaceDetailData != IntPtr.Zero;
		}

		private static byte[] NewReport(ushort command)
		{
			// Byte 0 stays zero. The command goes little-endian into bytes 1-2; for example, 51713
			// becomes 0x01 then 0xCA.
			byte[] report = new byte[65];
			report[1] = (byte)command;
			report[2] = (byte)(command >> 8);
			return report;
		}

		private static string ReportText(byte[] report, int index, int count)
		{
			// Decodes ASCII and drops trailing NULs, so "AB1\0\0" gives "AB1".
			return System.Text.Encoding.ASCII.GetString(report, index, count).TrimEnd('\0');
		}

		/// <summary>
		/// Writes one report to the device and reads its reply into the same array. True when the reply
		/// echoes the command with status 0; false when no device was found.
		/// </summary>
		private unsafe bool SendReport(byte[] report)
		{
			if (Module1.DeviceInterfaceDetailData == IntPtr.Zero)
			{
				return false;
			}
			char* path = (char*)(Module1.DeviceInterfaceDetailData + 4);
			// Both handles are opened anew for each report and closed after it.
			void* writeHandle = Module1.CreateFileW(path, GlobalMembersCrash.GENERIC_WRITE, GlobalMembersCrash.FILE_SHARE_READ | GlobalMembersCrash.FILE_SHARE_WRITE, null, GlobalMembersCrash.OPEN_EXISTING, 0u, null);
			void* readHandle = Module1.CreateFileW(path, GlobalMembersCrash.GENERIC_READ, GlobalMembersCrash.FILE_SHARE_READ | GlobalMembersCrash.FILE_SHARE_WRITE, null, GlobalMembersCrash.OPEN_EXISTING, 0u, null);
			ushort command = BitConverter.ToUInt16(report, 1);
			uint count = 0u;
			bool good;
			fixed (byte* buffer = report)
			{
				good = Module1.WriteFile(writeHandle, buffer, 65u, &count, null) != 0 && Module1.ReadFile(readHandle, buffer, 65u, &count, null) != 0;
			}
			Module1.CloseHandle(writeHandle);
			Module1.CloseHandle(readHandle);
			// Checks that the reply echoes the command in bytes 1-2 and has status 0 in byte 3.
			return good && BitConverter.ToUInt16(report, 1) == command && report[3] == 0;
		}

		private void QueryThreadStart()
		{
			byte[] report = NewReport(51713);
			if (!SendReport(report))
			{
				QueryThreadResults = 2;
				return;
			}
			// The reply layout is read by fixed offsets; multi-byte values are little-endian.
			bootVersion = report[4];
			Module1.ProductType = report[5];
			passLevel = report[6];
			Module1.FirmwareVersion = BitConverter.ToUInt16(report, 7);
			Module1.FpgaVersion = BitConverter.ToUInt16(report, 9);
			Module1.WebVersion = BitConverter.ToUInt16(report, 11);
			Module1.ExtVersion = BitConverter.ToUInt16(report, 13);
			Module1.VcxoIndex = BitConverter.ToUInt16(report, 15);
			Module1.RfIndex = report[17];
			Module1.OemOptionWord = BitConverter.ToUInt32(report, 18);
			// Each signature is five characters with '*' added in front, matching the form the
			// file sigs are compared in.
			progSig = "*" + ReportText(report, 22, 5);
			fpgaSig = "*" + ReportText(report, 27, 5);
			extSig = "*" + ReportText(report, 32, 5);
			wvwSig = "*" + ReportText(report, 37, 5);
			// Serial occupies bytes 42-54 and ext name 55-64, the last byte of the 65-byte report.
			serialNumberString = ReportText(report, 42, 13);
			extName = ReportText(report, 55, 10);
			QueryThreadResults = 1;
		}

		private void ProgramThreadStart()
		{
			// Start report: file type in byte 3, version in bytes 4-5, length in bytes 6-9, and
			// the sig without its '*' from byte 10.
			byte[] report = NewReport(51714);
			report[3] = (byte)fileInfo.type;
			BitConverter.GetBytes(FileVersion).CopyTo(report, 4);
			BitConverter.GetBytes(FileLength).CopyTo(report, 6);
			System.Text.Encoding.ASCII.GetBytes((fileInfo.sig ?? "").TrimStart('*')).CopyTo(report, 10);
			QueueStatusString("Programming " + fileInfo.name);
			bool good = SendReport(report);
			uint sum = 0u;
			// If any report fails, the loop stops and the closing report is not sent.
			for (uint offset = 0u; good && offset < FileLength; offset += 56u)
			{
				// Slices are 56 bytes so that data from byte 8 ends at byte 63. Example: 130 bytes
				// go as 56, 56 and 18.
				byte count = (byte)Math.Min(56u, FileLength - offset);
				report = NewReport(51715);
				BitConverter.GetBytes(offset).CopyTo(report, 3);
				report[7] = count;
				// The bytes of each slice are added to a uint sum that wraps on overflow.
				Array.Copy(binData, offset, report, 8, count);
				for (uint i = 0u; i < count; i++)
				{
					sum += binData[offset + i];
				}
				good = SendReport(report);
				// For 130 bytes the progress goes 43, 86, 100.
				progressStatus = (offset + count) * 100 / FileLength;
			}
			report = NewReport(51716);
			BitConverter.GetBytes(sum).CopyTo(report, 3);
			// Success needs every data report and the checksum report to be acknowledged.
			ProgramThreadResults = (byte)((good && SendReport(report)) ? 1 : 2);
		}

		private void ResetThreadStart()
		{
			ResetThreadResults = (byte)(SendReport(NewReport(51717)) ? 1 : 2);
		}

		private void TuneThreadStart()
		{
			// Reads Module1's tune fields when the thread runs, not when TuneChanged was called.
			byte[] report = NewReport(Module1.UsbCommand);
			report[3] = Module1.WhichTune;
			BitConverter.GetBytes(Module1.TuneValue).CopyTo(report, 4);
			SendReport(report);
		}

		private void SettingsThreadStart()
		{
			byte[] report;
			// With region serials, sends the region command and the serial characters from byte 4;
			// otherwise sends the 32-bit OEM option word from byte 3.
			if (manufactureRegionSN)
			{
				galdavioSerialUpdateState = GaldavioSerialUpdateState.Writing;
				report = NewReport(51719);
				report[3] = (byte)Module1.SettingsCommand;
				System.Text.Encoding.ASCII.GetBytes(galdavioSerialChars).CopyTo(report, 4);
			}
			else
			{
				report = NewReport(51718);
				BitConverter.GetBytes(Module1.OemOptionWord).CopyTo(report, 3);
			}
			bool good = SendReport(report);
			if (manufactureRegionSN)
			{
				galdavioSerialUpdateState = good ? GaldavioSerialUpdateState.Written : GaldavioSerialUpdateState.Failed;
			}
			// ThreadResult is written last, after galdavioSerialUpdateState.
			ThreadResult = (byte)(good ? 1 : 2);
		}

		private void TestThreadStart()
		{
			byte[] report = NewReport(51721);
			bool good = SendReport(report);
			// The device's test code is kept for the failure message; only code 0 passes.
			testResultCode = report[4];
			TestThreadResults = (byte)((good && report[4] == 0) ? 1 : 2);
		}

		private void btnDFU_Click(object sender, EventArgs e)
		{
			// Sent from the UI thread, not a worker.
			if (!SendReport(NewReport(51720)))
			{
				listBox1.Items.Add("DFU request failed.");
				return;
			}
			// On success the device is treated as removed, since it leaves normal mode.
			DeviceRemoved();
			UpdateButtonStates(0);
			listBox1.Items.Add("Device switching to DFU mode.");
		}

		private void ShowOpenUpdateFileDialog()
		{
			using (OpenFileDialog openFileDialog = new OpenFileDialog())
			{
				openFileDialog.Filter = "Update Files|*.velderel;*.p32;*.a32;*.e32;*.tcg;*.wvw;*.tcx|All files|*.*";
				if (openFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					// SafeFileName gives the name shown in the status bar; FileName gives the full
					// path that is read.
					TakeUpdateFile(openFileDialog.SafeFileName, openFileDialog.FileName);
				}
			}
		}

		private void TakeUpdateFile(string name, string path)
		{
			fileInfo = new VelderelFileInfo(name, path);
			// Reads the whole file; FileVersion keeps only the low 16 bits of fileInfo.version.
			binData = File.ReadAllBytes(path);
			FileLength = (uint)binData.Length;
			FileVersion = (ushort)fileInfo.version;
			toolStripStatusLabel1.Text = name;
			// Recomputes whether Update is allowed against the device's current versions.
			UpdateButtonStates(1);
		}

		private void ChangeSettings()
		{
			// With region serials, Settings writes a serial number instead of OEM options.
			if (manufactureRegionSN)
			{
				doGaldavioSerial();
				return;
			}
			using (OemOptions oemOptions = new OemOptions(Module1.OemOptionWord))
			{
				if (oemOptions.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				// The new option word is stored first; SettingsThreadStart sends it.
				Module1.OemOptionWord = oemOptions.GetVars();
			}
			StartSettingsThread();
		}

		private unsafe void mnuCrashLog_Click(object sender, EventArgs e)
		{
			// The crash log gets the device path, or null when no device was found.
			char* path = (Module1.DeviceInterfaceDetailData == IntPtr.Zero) ? null : ((char*)(Module1.DeviceInterfaceDetailData + 4));
			using (CrashLog crashLog = new CrashLog(path))
			{
				crashLog.ShowDialog(this);
			}
		}

		private void tmr_ThreadStatus_Tick(object sender, EventArgs e)
		{
			// A nested tick is skipped while one is already running.
			if (inTimer)
			{
				return;
			}
			inTimer = true;
			try
			{
				// Drains queued status text under the same lock the workers use.
				Monitor.Enter(StatusQueue);
				try
				{
					while (enablePrint && StatusQueue.Count > 0)
					{
						listBox1.Items.Add(StatusQueue.Dequeue());
						listBox1.SelectedIndex = listBox1.Items.Count - 1;
					}
				}
				finally
				{
					Monitor.Exit(StatusQueue);
				}
				// progressStatus is clamped to 100 before it is shown.
				progressBar_Status.Value = (int)Math.Min(progressStatus, 100u);
				switch (usbThreadState)
				{
				// After the catalogue loads, looks for a device once; later connections arrive
				// through WndProc.
				case 7:
					if (FileUpdateThreadResults == 1)
					{
						usbThreadState = byte.MaxValue;
						Module1.DeviceFoundFlag = TryToFindHIDDeviceFromVIDPID() ? 1 : 0;
						if (Module1.DeviceFoundFlag == 1)
						{
							DeviceAttached(1);
						}
					}
					break;
				// A successful query lists the versions and may start an auto update or tests.
				case 0:
					if (QueryThreadResults != 0)
					{
						usbThreadState = byte.MaxValue;
						if (QueryThreadResults == 1)
						{
							ShowDeviceStatus();
						}
						else
						{
							listBox1.Items.Add("Device query failed.");
						}
					}
					break;
				// isAutoUpdate is cleared first. A successful update queries again, and
				// ShowDeviceStatus then moves RunAutoUpdate to the next file.
				case 1:
					if (ProgramThreadResults != 0)
					{
						isAutoUpdate = false;
						ReportAndRequery(ProgramThreadResults == 1, "Update");
					}
					break;
				case 2:
					if (ThreadResult != 0)
					{
						ReportAndRequery(ThreadResult == 1, manufactureRegionSN ? "Serial number write" : "Settings write");
						// Cleared because StartSettingsThread does not reset it.
						ThreadResult = 0;
					}
					break;
				case 6:
					if (ResetThreadResults != 0)
					{
						ReportAndRequery(ResetThreadResults == 1, "Reset");
					}
					break;
				// Only this state reports without querying the device again.
				case 128:
					if (TestThreadResults != 0)
					{
						usbThreadState = byte.MaxValue;
						listBox1.Items.Add((TestThreadResults == 1) ? "Device test passed" : $"Device test failed, result code {testResultCode}");
					}
					break;
				}
			}
			finally
			{
				inTimer = false;
			}
		}

		private void ReportAndRequery(bool succeeded, string action)
		{
			usbThreadState = byte.MaxValue;
			if (succeeded)
			{
				// GetDeviceStatus clears the list, so the "complete" line becomes the first entry
				// of the fresh log.
				GetDeviceStatus();
				listBox1.Items.Add(action + " complete.");
			}
			else
			{
				listBox1.Items.Add(action + " failed.");
				UpdateButtonStates(1);
			}
		}

		private void ShowDeviceStatus()
		{
			// Versions are hundredths; 425 shows as 4.25.
			listBox1.Items.Add($"Firmware Version: {Module1.FirmwareVersion / 100.0:F2}");
			listBox1.Items.Add($"FPGA Version: {Module1.FpgaVersion / 100.0:F2}");
			listBox1.Items.Add($"Web Version: {Module1.WebVersion / 100.0:F2}");
			listBox1.Items.Add($"Ext Version: {Module1.ExtVersion / 100.0:F2}");
			listBox1.Items.Add("Serial Number: " + serialNumberString);
			// Must be set just before Find, which reads it through the static predicate.
			progSigForPredicate = progSig;
			VelderelDeviceInfo deviceInfo = DeviceInfoList.Find(IsInfoForConnectedDevice);
			stickerTextString = (deviceInfo == null) ? "Unknown" : deviceInfo.stickerText;
			UpdateButtonStates(1);
			SetPrintButtonsEnabled(enable: true);
			// Auto update runs only for a catalogue entry with autoUpdate set, and only until
			// autoUpdateComplete is set.
			if (!autoUpdateComplete && deviceInfo != null && deviceInfo.autoUpdate != 0)
			{
				RunAutoUpdate(deviceInfo);
			}
			// Tests are skipped when RunAutoUpdate has just started programming (state 1).
			if (configuredForNewSerialTest && usbThreadState != 1)
			{
				RunTests();
			}
		}

		/// <summary>
		/// Takes the device's first file, firmware, FPGA, ext and web in that order, that is newer than
		/// the device and on disk, and runs the update; with none newer the auto update is complete.
		/// </summary>
		private void RunAutoUpdate(VelderelDeviceInfo deviceInfo)
		{
			// The types and versions arrays line up by index.
			FileTypeUsb[] types = { FileTypeUsb.Primary, FileTypeUsb.LedMux, FileTypeUsb.PhysExpansion, FileTypeUsb.WebView };
			ushort[] versions = { Module1.FirmwareVersion, Module1.FpgaVersion, Module1.ExtVersion, Module1.WebVersion };
			for (int i = 0; i < types.Length; i++)
			{
				VelderelFileInfo file = deviceInfo.fileInfoForType(types[i]);
				if (file != null && file.version > versions[i] && File.Exists(file.fullPath))
				{
					TakeUpdateFile(file.name, file.fullPath);
					// Set before RunUpdate so that its prompt names the version being programmed.
					isAutoUpdate = true;
					RunUpdate();
					// Stays true only if programming started; a declined prompt clears it, and the
					// next query asks again.
					isAutoUpdate = usbThreadState == 1;
					return;
				}
			}
			// Reached only when no file is both newer and present on disk.
			autoUpdateComplete = true;
		}
	}
}
