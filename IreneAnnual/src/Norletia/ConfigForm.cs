/*
 * Drives the configuration window of a tray or service program that sends scheduled e-mail
 * campaigns to clients loaded from SQL Server. It edits the mail settings, the campaigns (day,
 * hour, body, images) and which clients each campaign applies to, and it gates the program behind
 * a native license library and a configuration password. On load, ShowLicenseState either shows
 * the key overlay or calls CheckLicense, which on a valid key runs LoadSettings and then
 * LoadFromDatabase to fill the client and campaign lists. Editing handlers write straight into the
 * selected campaign object, and SaveAll persists settings through SetConfigValue and rewrites the
 * whole campaign table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;
using System.Net;
using System.Net.Mail;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Reflection;

using Peltenor;
using Iris;
using KApplication;
using FenviNia;
using Irene;

namespace Norletia
{
	// CLASS ConfigForm
	internal class ConfigForm : Form
	{
		// ++ CONSTANTS
		private const string ErrorPrefix = "Error: ";

		private TextBox errorIndicator = new TextBox();
        /// <summary>
        /// Maps the long alias shown in listClientes back to its client, so ItemCheck can find the
        /// client's code from the displayed text. It is filled only in LoadClientes and entries are
        /// never removed; Dictionary.Add throws if two clients share a long alias.
        /// </summary>
        Dictionary<string, Cliente> ClientesInverso = new Dictionary<string, Cliente>();
        /// <summary>
        /// Flags are stored as this text when true and as an empty string when false; ReadFlag
        /// treats any other stored text as false.
        /// </summary>
        internal const string CheckedValue = "X";
        /// <summary>
        /// Config key whose flag, when set, makes RunInTray start timer2 before entering the
        /// message loop.
        /// </summary>
        internal const string NotifyErrors = "notifyErrors";
        internal const string CurrencyMainSymbol = "currencyMainSymbol";
        private const string AllMailsPlaceholder = "(Todas)";
        /// <summary>
        /// Product number sent to the license web service when computing activation codes and
        /// requesting keys.
        /// </summary>
        public const int ProductId = 5811;
        /// <summary>
        /// Declared with new because Control already exposes a ProductName property; this constant
        /// is sent to the update service and must match what ValidateLicenseKey returns in
        /// ConnectToDatabase.
        /// </summary>
        public new const string ProductName = "IRIS";
        /// <summary>
        /// Config key holding the id of the last update applied; DownloadUpdate sends it to the
        /// service and overwrites it after a successful download.
        /// </summary>
        private const string LastUpdateKey = "lastUpdateWelmevex";
        /// <summary>
        /// These three names are used as relative paths by DownloadUpdate, so they resolve against
        /// the process's current directory.
        /// </summary>
        internal const string UploadFileName = "upload.zip";
        internal const string UpdateFolder = "UPDATE";
        internal const string UpdateExeName = "update.exe";

        // -- CONSTANSTS
        internal static string ServicePeriodKey = "servicePeriod";
        /// <summary>
        /// Cleared just before this form closes after an update download or a verification through
        /// btnNewKey2.
        /// </summary>
        internal static bool KeepRunning = true;
        private static List<string> pendingItems = new List<string>();
        /// <summary>
        /// Config key of the password compared against txtAccessConfig to unlock the configuration
        /// and service frames.
        /// </summary>
        internal static string PassConfigKey = "passConfig";
        /// <summary>
        /// Read once when the type is initialized, from the file version info of the running
        /// assembly, and shown in txtVersion by LoadSettings.
        /// </summary>
        private static string installedVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
        private static string fiscalPath = AppHelpers.AppendPathEntries(new string[] { "Interop", "Fiscal" });

        private IContainer components;
		private MaskedTextBox txtHours;
		private Label label9;
		private Label label14;
        private TextBox txtAsunto;
        private TextBox txtCorreoDestino;
        private Label label13;
        private Label label11;
		private TextBox txtPuerto;
		private TextBox txtPassword;
		private Label label10;
		private TextBox txtSMTP;
		private TextBox txtCorreoOrigen;
		private Label label8;
		private Label label7;
		/// <summary>
		/// Public so other code can read or set the connection string; OpenConnection passes its
		/// text to AppHelpers.OpenWithCompanyInfo, and SaveAll stores it under the ConnectionString
		/// key.
		/// </summary>
		public TextBox ConnectionStringTextBox;
		private GroupBox frameEmail;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem styleMenuItem;
		private ToolStripMenuItem sendMenuItem;
		private ToolStripMenuItem exitMenuItem;
		private NotifyIcon notifyIcon1;
        private Button btnTryMail;
        private ToolStripMenuItem iniciarToolStripMenuItem;
        private ToolStripMenuItem detenerToolStripMenuItem;
        private GroupBox frameDetails;
		private GroupBox frameTime;
		private Timer timer1;
		private Label label1;
		private GroupBox frameConfig;
        private TranslatedRoundedBox btnPasswordReset;
		private TranslatedRoundedPanel kLabel1;
        private TextBox txtPassConfig;
        private Button btnClose;
		private Button btnSave;
		private GroupBox frameInstall;
        private TranslatedRoundedBox btnUpdate;
        private TranslatedRoundedBox btnNewKey2;
		private Label label15;
		private Label label18;
        private Button btnInstall;
        private Button btnUninstall;
        private TextBox txtVersion;
        private TextBox txtLastDate;
        private CheckBox chkIrisAnnual;
		private GroupBox frameKey;
        private TranslatedRoundedBox btnNewKey;
		private TextBox txtKey;
		private TranslatedRoundedPanel kLabel6;
        private GroupBox frameAccessConfig;
        private TranslatedRoundedBox btnAccessConfig;
        private TextBox textBox2;
        private TextBox txtAccessConfig;
        private Label label2;
		private Timer timer2;
        private MonthCalendar calendarEnvio;
        private CheckedListBox listClientes;
        private ListBox listCampaign;
        private Button btnAddCampaign;
        private Button btnDeleteCampaign;
        private Label label4;
        private Label label5;
		private Label label12;
        private CheckBox chkCorreoNoSSL;
        private Panel panel1;
        private Label label6;
        private Label txtDayEnvio;
		private TextBox txtNewCampaign;
        private TextBox txtImageFooter;
        private Label label16;
        private TextBox txtImageHeader;
        private Button btnFilter;
		private TextBox txtFilter;
        private Button btnSelectAll;
        private Button btnCopy;
        private Label label3;
        private TextBox txtCampaign;
        /// <summary>
        /// Kept index-aligned with listCampaign.Items; GetCurrentCampaign and
        /// btnDeleteCampaign_Click depend on both lists having the same order and count.
        /// </summary>
        private List<Irene.CampaignData> currentCampaigns;
        /// <summary>
        /// Filled by LoadClientes; FillCheckList and btnSelectAll_Click iterate it.
        /// </summary>
        private List<Cliente> currentClientes;
        /// <summary>
        /// Set by reportError; btnSave_Click clears it before saving.
        /// </summary>
        private bool hasError;
        /// <summary>
        /// HKCU Run key opened writable on first use by LoadStartupState and reused by
        /// UpdateStartupEntry.
        /// </summary>
        private RegistryKey runKey;
        /// <summary>
        /// When true, SaveAll with notify skips its closing message; CheckLicense and
        /// btnNewKey_Click set it around their own saves.
        /// </summary>
        internal bool IsVerified;

        /// <summary>
        /// All imports below call into the native Confx.dll. String arguments are marshalled as
        /// BSTR, and returned strings are marshalled as ANSI LPStr. Callers in this class treat an
        /// empty returned string as "not present".
        /// </summary>
        [DllImport("Confx.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string BuildInstallationId([MarshalAs(UnmanagedType.BStr)] string code, [MarshalAs(UnmanagedType.BStr)] string name);

        [DllImport("Confx.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string GetNativeInfo();

        [DllImport("Confx.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string GetNativeInfoAlt();

        /// <summary>
        /// Checks a key typed or supplied by a pending update; CheckLicense uses it when it is not
        /// told to use the stored key.
        /// </summary>
        [DllImport("Confx.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool VerifyKey([MarshalAs(UnmanagedType.BStr)] string key);

        [DllImport("Confx.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern void RegisterValue([MarshalAs(UnmanagedType.BStr)] string value);

        [DllImport("Confx.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern void UnregisterValue([MarshalAs(UnmanagedType.BStr)] string value);

        /// <summary>
        /// Checks the key already held by the native library; used by CheckLicense when
        /// useStoredKey is true.
        /// </summary>
        [DllImport("Confx.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern bool VerifyStoredKey();

        [DllImport("Confx.dll", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string GetExpirationDate();

        [DllImport("Confx.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern void ResetLicense();

        [DllImport("Confx.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern void StoreCompanyCode([MarshalAs(UnmanagedType.BStr)] string code);

        /// <summary>
        /// Every setting this form reads, including mail options, the connection string and the
        /// configuration password, comes through this call.
        /// </summary>
        [DllImport("Confx.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string GetConfigValue([MarshalAs(UnmanagedType.BStr)] string key);

        [DllImport("Confx.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern void SetConfigValue([MarshalAs(UnmanagedType.BStr)] string key, [MarshalAs(UnmanagedType.BStr)] string value);

        [DllImport("Confx.dll", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string GetInstallationCode();

        /// <summary>
        /// Its result is compared with AppHelpers.CompanyName in ValidateLicenseKey and copied into
        /// CompanyName when the key overlay is shown.
        /// </summary>
        [DllImport("Confx.dll", EntryPoint = "\u000B\u0006\t\u000C\u000B\u0002\t", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string GetActivationValue();

        [DllImport("Confx.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern void SetActivationValue([MarshalAs(UnmanagedType.BStr)] string value);

        [DllImport("Confx.dll", CallingConvention = CallingConvention.StdCall)]
        internal static extern void ReleaseLicense();

        /// <summary>
        /// Builds the controls, then hides the tray icon that the designer made visible and syncs
        /// chkIrisAnnual from the Run key. The title gets an extra marker when the type referred to
        /// as NativeLibraries has the simple name Debug.
        /// </summary>
        internal ConfigForm()
        {
            InitializeComponent();
            HideTrayIcon();
            if (typeof(NativeLibraries).Name == "Debug")
            {
                this.Text += " [Interno]";
            }
        }

        /// <summary>
        /// Fills the combo and selects the item equal to the stored value for key, falling back as
        /// FillComboBox does.
        /// </summary>
        internal static void FillComboFromConfig(ICollection items, ComboBox combo, string key)
        {
            FillComboBox(items, combo, GetConfigValue(key));
        }

        /// <summary>
        /// True only when the stored text is exactly the checked marker; a missing key or any other
        /// text reads as false.
        /// </summary>
        internal static bool ReadFlag(string key)
        {
            return GetConfigValue(key) == CheckedValue;
        }

        internal static void WriteFlag(string key, bool value)
        {
            SetConfigValue(key, value ? CheckedValue : "");
        }

        /// <summary>
        /// Same as ReadIntOrDefault with a default of 0.
        /// </summary>
        internal static int ReadInt(string key)
        {
            return ReadIntOrDefault(key, 0);
        }

        /// <summary>
        /// Parses the stored text as an int. A stored -1 is reported as 0, and text that does not
        /// parse, including an empty value, yields defaultValue. For example, "7" gives 7, "-1"
        /// gives 0, and "abc" with a default of 5 gives 5.
        /// </summary>
        internal static int ReadIntOrDefault(string key, int defaultValue)
        {
            int value;
            if (int.TryParse(GetConfigValue(key), out value))
            {
                if (value == -1)
                {
                    value = 0;
                }
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns defaultValue when the stored value is empty; otherwise returns the stored text
        /// unchanged.
        /// </summary>
        internal static string ReadSetting(string key, string defaultValue)
        {
            string value = GetConfigValue(key);
            if (value == "")
            {
                return defaultValue;
            }
            return value;
        }

        /// <summary>
        /// Looks for the token wrapped in colons, so the list text must carry colons at both ends.
        /// For example, ":A:B:" contains "B", but "A:B" does not, because no ":B:" occurs.
        /// </summary>
        internal static bool ContainsToken(string text, string token)
        {
            return text.IndexOf(":" + token + ":") >= 0;
        }

        private void ShowForm()
        {
            this.Visible = true;
            Activate();
        }

        /// <summary>
        /// Puts both overlay frames at the form's top-left corner. At 960x392 they cover nearly the
        /// whole 973x406 client area whenever they are visible.
        /// </summary>
        private void PositionOverlayFrames()
        {
            frameAccessConfig.Location = frameKey.Location = new Point(2, 3);
        }

        /// <summary>
        /// Runs when the form closes. When the checkbox is ticked, it writes the quoted executable
        /// path under the Run key and starts the service process with no arguments. Otherwise it
        /// deletes the value, and the exception DeleteValue throws when the value is absent is
        /// swallowed.
        /// </summary>
        private void UpdateStartupEntry()
        {
            if (chkIrisAnnual.Checked)
            {
                runKey.SetValue("IreneAnnual", "\"" + Application.ExecutablePath + "\"");
                AppHelpers.RunServiceProcess("");
                return;
            }
            try
            {
                runKey.DeleteValue("IreneAnnual");
            }
            catch (Exception)
            {
            }
        }

        private void ExitTray()
        {
            // The icon is hidden before exiting so it does not linger in the notification area.
            notifyIcon1.Visible = false;
            Application.Exit();
        }

        /// <summary>
        /// When no startup entry exists and the service is enabled, it hands off to the service
        /// process with -config and returns without a message loop. Otherwise it shows the tray
        /// icon and runs a message loop that has no main form, so the process lives until something
        /// calls Application.Exit.
        /// </summary>
        public void RunInTray()
        {
            if (!LoadStartupState() && AppHelpers.ServiceEnabled)
            {
                AppHelpers.RunServiceProcess("-config");
                return;
            }
            notifyIcon1.Visible = true;
            if (ReadFlag(NotifyErrors))
            {
                timer2.Start();
            }
            Application.Run();
        }

        /// <summary>
        /// Also refreshes chkIrisAnnual from the registry, since this runs from the constructor.
        /// </summary>
        public void HideTrayIcon()
        {
            notifyIcon1.Visible = false;
            LoadStartupState();
        }

        /// <summary>
        /// Opens the Run key only on the first call. The checkbox mirrors whether the value exists,
        /// and that same state is returned.
        /// </summary>
        private bool LoadStartupState()
        {
            runKey ??= Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            chkIrisAnnual.Checked = runKey.GetValue("IreneAnnual") != null;
            return chkIrisAnnual.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out every control and wires the event handlers. frameConfig and
        /// frameInstall start hidden until btnAccessConfig_Click unlocks them. frameKey and
        /// frameAccessConfig are the full-size overlays later moved by PositionOverlayFrames.
        /// txtPuerto takes at most three digits through txtSMTP_KeyPress. The calendar's range is
        /// set here and again in SetupCalendar.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.txtHours = new MaskedTextBox();
            this.label9 = new Label();
            this.label14 = new Label();
            this.txtAsunto = new TextBox();
            this.txtCorreoDestino = new TextBox();
            this.label13 = new Label();
            this.label11 = new Label();
            this.txtPuerto = new TextBox();
            this.txtPassword = new TextBox();
            this.label10 = new Label();
            this.txtSMTP = new TextBox();
            this.label8 = new Label();
            this.txtCorreoOrigen = new TextBox();
            this.label7 = new Label();
            this.ConnectionStringTextBox = new TextBox();
            this.frameEmail = new GroupBox();
            this.btnTryMail = new Button();
            this.chkCorreoNoSSL = new CheckBox();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.styleMenuItem = new ToolStripMenuItem();
            this.sendMenuItem = new ToolStripMenuItem();
            this.iniciarToolStripMenuItem = new ToolStripMenuItem();
            this.detenerToolStripMenuItem = new ToolStripMenuItem();
            this.exitMenuItem = new ToolStripMenuItem();
            this.notifyIcon1 = new NotifyIcon(this.components);
            this.frameDetails = new GroupBox();
            this.btnSelectAll = new Button();
            this.btnCopy = new Button();
            this.listCampaign = new ListBox();
            this.txtFilter = new TextBox();
            this.txtNewCampaign = new TextBox();
            this.listClientes = new CheckedListBox();
            this.btnDeleteCampaign = new Button();
            this.btnFilter = new Button();
            this.btnAddCampaign = new Button();
            this.label4 = new Label();
            this.txtImageHeader = new TextBox();
            this.txtCampaign = new TextBox();
            this.label3 = new Label();
            this.frameTime = new GroupBox();
            this.txtImageFooter = new TextBox();
            this.panel1 = new Panel();
            this.label1 = new Label();
            this.txtDayEnvio = new Label();
            this.label5 = new Label();
            this.label6 = new Label();
            this.calendarEnvio = new MonthCalendar();
            this.label16 = new Label();
            this.label12 = new Label();
            this.timer1 = new Timer(this.components);
            this.frameConfig = new GroupBox();
            this.btnPasswordReset = new TranslatedRoundedBox();
            this.kLabel1 = new TranslatedRoundedPanel();
            this.txtPassConfig = new TextBox();
            this.btnClose = new Button();
            this.btnSave = new Button();
            this.frameInstall = new GroupBox();
            this.btnUpdate = new TranslatedRoundedBox();
            this.chkIrisAnnual = new CheckBox();
            this.btnNewKey2 = new TranslatedRoundedBox();
            this.label15 = new Label();
            this.label18 = new Label();
            this.btnInstall = new Button();
            this.btnUninstall = new Button();
            this.txtVersion = new TextBox();
            this.txtLastDate = new TextBox();
            this.frameKey = new GroupBox();
            this.btnNewKey = new TranslatedRoundedBox();
            this.txtKey = new TextBox();
            this.kLabel6 = new TranslatedRoundedPanel();
            this.frameAccessConfig = new GroupBox();
            this.btnAccessConfig = new TranslatedRoundedBox();
            this.textBox2 = new TextBox();
            this.txtAccessConfig = new TextBox();
            this.label2 = new Label();
            this.timer2 = new Timer(this.components);
            this.frameEmail.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.frameDetails.SuspendLayout();
            this.frameTime.SuspendLayout();
            this.panel1.SuspendLayout();
            this.frameConfig.SuspendLayout();
            this.frameInstall.SuspendLayout();
            this.frameKey.SuspendLayout();
            this.frameAccessConfig.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtHours
            // 
            this.txtHours.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtHours.Location = new Point(98, 7);
            this.txtHours.Mask = "00:00";
            this.txtHours.Name = "txtHours";
            this.txtHours.Size = new Size(34, 20);
            this.txtHours.TabIndex = 38;
            this.txtHours.ValidatingType = typeof(DateTime);
            this.txtHours.TextChanged += new EventHandler(this.txtHours_TextChanged);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label9.ForeColor = Color.White;
            this.label9.Location = new Point(19, 7);
            this.label9.Name = "label9";
            this.label9.Size = new Size(73, 13);
            this.label9.TabIndex = 31;
            this.label9.Text = "Agregar Hora:";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label14.Location = new Point(6, 109);
            this.label14.Name = "label14";
            this.label14.Size = new Size(40, 13);
            this.label14.TabIndex = 55;
            this.label14.Text = "Asunto";
            // 
            // txtAsunto
            // 
            this.txtAsunto.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtAsunto.Location = new Point(83, 107);
            this.txtAsunto.MaxLength = 128;
            this.txtAsunto.Name = "txtAsunto";
            this.txtAsunto.Size = new Size(210, 20);
            this.txtAsunto.TabIndex = 54;
            // 
            // txtCorreoDestino
            // 
            this.txtCorreoDestino.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtCorreoDestino.Location = new Point(83, 229);
            this.txtCorreoDestino.MaxLength = 128;
            this.txtCorreoDestino.Multiline = true;
            this.txtCorreoDestino.Name = "txtCorreoDestino";
            this.txtCorreoDestino.Size = new Size(210, 23);
            this.txtCorreoDestino.TabIndex = 52;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new Point(6, 232);
            this.label13.Name = "label13";
            this.label13.Size = new Size(55, 13);
            this.label13.TabIndex = 53;
            this.label13.Text = "Enviar a...";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new Point(137, 81);
            this.label11.Name = "label11";
            this.label11.Size = new Size(61, 13);
            this.label11.TabIndex = 51;
            this.label11.Text = "Contraseña";
            // 
            // txtPuerto
            // 
            this.txtPuerto.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtPuerto.Location = new Point(83, 78);
            this.txtPuerto.MaxLength = 3;
            this.txtPuerto.Multiline = true;
            this.txtPuerto.Name = "txtPuerto";
            this.txtPuerto.Size = new Size(48, 23);
            this.txtPuerto.TabIndex = 48;
            this.txtPuerto.KeyPress += new KeyPressEventHandler(this.txtSMTP_KeyPress);
            // 
            // txtPassword
            // 
            this.txtPassword.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtPassword.Location = new Point(210, 78);
            this.txtPassword.MaxLength = 128;
            this.txtPassword.Multiline = true;
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new Size(83, 23);
            this.txtPassword.TabIndex = 46;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new Point(6, 81);
            this.label10.Name = "label10";
            this.label10.Size = new Size(38, 13);
            this.label10.TabIndex = 47;
            this.label10.Text = "Puerto";
            // 
            // txtSMTP
            // 
            this.txtSMTP.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtSMTP.Location = new Point(83, 49);
            this.txtSMTP.MaxLength = 128;
            this.txtSMTP.Multiline = true;
            this.txtSMTP.Name = "txtSMTP";
            this.txtSMTP.Size = new Size(210, 23);
            this.txtSMTP.TabIndex = 44;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new Point(6, 52);
            this.label8.Name = "label8";
            this.label8.Size = new Size(37, 13);
            this.label8.TabIndex = 45;
            this.label8.Text = "SMTP";
            // 
            // txtCorreoOrigen
            // 
            this.txtCorreoOrigen.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtCorreoOrigen.Location = new Point(83, 20);
            this.txtCorreoOrigen.MaxLength = 128;
            this.txtCorreoOrigen.Multiline = true;
            this.txtCorreoOrigen.Name = "txtCorreoOrigen";
            this.txtCorreoOrigen.Size = new Size(210, 23);
            this.txtCorreoOrigen.TabIndex = 42;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new Point(6, 23);
            this.label7.Name = "label7";
            this.label7.Size = new Size(61, 13);
            this.label7.TabIndex = 43;
            this.label7.Text = "Enviar de...";
            // 
            // ConnectionStringTextBox
            // 
            this.ConnectionStringTextBox.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.ConnectionStringTextBox.Location = new Point(110, 562);
            this.ConnectionStringTextBox.MaxLength = 512;
            this.ConnectionStringTextBox.Multiline = true;
            this.ConnectionStringTextBox.Name = "txtStringConnection";
            this.ConnectionStringTextBox.Size = new Size(60, 31);
            this.ConnectionStringTextBox.TabIndex = 61;
            // 
            // frameEmail
            // 
            this.frameEmail.Controls.Add(this.label7);
            this.frameEmail.Controls.Add(this.txtCorreoOrigen);
            this.frameEmail.Controls.Add(this.label13);
            this.frameEmail.Controls.Add(this.txtCorreoDestino);
            this.frameEmail.Controls.Add(this.label11);
            this.frameEmail.Controls.Add(this.btnTryMail);
            this.frameEmail.Controls.Add(this.txtPuerto);
            this.frameEmail.Controls.Add(this.txtAsunto);
            this.frameEmail.Controls.Add(this.chkCorreoNoSSL);
            this.frameEmail.Controls.Add(this.label10);
            this.frameEmail.Controls.Add(this.label14);
            this.frameEmail.Controls.Add(this.txtSMTP);
            this.frameEmail.Controls.Add(this.txtPassword);
            this.frameEmail.Controls.Add(this.label8);
            this.frameEmail.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.frameEmail.ForeColor = Color.White;
            this.frameEmail.Location = new Point(3, 3);
            this.frameEmail.Name = "frameEmail";
            this.frameEmail.Size = new Size(308, 173);
            this.frameEmail.TabIndex = 68;
            this.frameEmail.TabStop = false;
            this.frameEmail.Text = "Opciones de Mensajería";
            // 
            // btnTryMail
            // 
            this.btnTryMail.BackColor = Color.FromArgb(122, 162, 248);
            this.btnTryMail.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnTryMail.ForeColor = Color.White;
            this.btnTryMail.Location = new Point(196, 137);
            this.btnTryMail.Name = "btnTryMail";
            this.btnTryMail.Size = new Size(97, 28);
            this.btnTryMail.TabIndex = 64;
            this.btnTryMail.Text = "Probar envios";
            this.btnTryMail.UseVisualStyleBackColor = false;
            this.btnTryMail.Click += new EventHandler(this.btnTryMail_Click);
            // 
            // chkCorreoNoSSL
            // 
            this.chkCorreoNoSSL.AutoSize = true;
            this.chkCorreoNoSSL.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkCorreoNoSSL.ForeColor = Color.White;
            this.chkCorreoNoSSL.Location = new Point(6, 132);
            this.chkCorreoNoSSL.Name = "chkCorreoNoSSL";
            this.chkCorreoNoSSL.Size = new Size(139, 17);
            this.chkCorreoNoSSL.TabIndex = 80;
            this.chkCorreoNoSSL.TabStop = false;
            this.chkCorreoNoSSL.Text = "No usa Windows 7 SP1";
            this.chkCorreoNoSSL.UseVisualStyleBackColor = true;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                this.styleMenuItem,
                this.sendMenuItem,
                this.iniciarToolStripMenuItem,
                this.detenerToolStripMenuItem,
                this.exitMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new Size(180, 114);
            // 
            // styleMenuItem
            // 
            this.styleMenuItem.Name = "styleMenuItem";
            this.styleMenuItem.Size = new Size(179, 22);
            this.styleMenuItem.Text = "Configurar...";
            this.styleMenuItem.Click += new EventHandler(this.styleMenuItem_Click);
            // 
            // sendMenuItem
            // 
            this.sendMenuItem.Name = "sendMenuItem";
            this.sendMenuItem.Size = new Size(179, 22);
            this.sendMenuItem.Text = "Enviar Mensaje Ahora";
            this.sendMenuItem.Click += new EventHandler(this.sendMenuItem_Click);
            // 
            // iniciarToolStripMenuItem
            // 
            this.iniciarToolStripMenuItem.Name = "iniciarToolStripMenuItem";
            this.iniciarToolStripMenuItem.Size = new Size(179, 22);
            this.iniciarToolStripMenuItem.Text = "Iniciar Servicio";
            this.iniciarToolStripMenuItem.Click += new EventHandler(this.iniciarToolStripMenuItem_Click);
            // 
            // detenerToolStripMenuItem
            // 
            this.detenerToolStripMenuItem.Name = "detenerToolStripMenuItem";
            this.detenerToolStripMenuItem.Size = new Size(179, 22);
            this.detenerToolStripMenuItem.Text = "Detener Servicio";
            this.detenerToolStripMenuItem.Click += new EventHandler(this.detenerToolStripMenuItem_Click);
            // 
            // exitMenuItem
            // 
            this.exitMenuItem.Name = "exitMenuItem";
            this.exitMenuItem.Size = new Size(179, 22);
            this.exitMenuItem.Text = "Salir";
            this.exitMenuItem.Click += new EventHandler(this.exitMenuItem_Click);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = KApplication.Resources.nmsicon;
            this.notifyIcon1.Text = "Aplicaciones de Terceros: IreneAnnual";
            this.notifyIcon1.Visible = true;
            // 
            // frameDetails
            // 
            this.frameDetails.Controls.Add(this.btnSelectAll);
            this.frameDetails.Controls.Add(this.btnCopy);
            this.frameDetails.Controls.Add(this.listCampaign);
            this.frameDetails.Controls.Add(this.txtFilter);
            this.frameDetails.Controls.Add(this.txtNewCampaign);
            this.frameDetails.Controls.Add(this.listClientes);
            this.frameDetails.Controls.Add(this.btnDeleteCampaign);
            this.frameDetails.Controls.Add(this.btnFilter);
            this.frameDetails.Controls.Add(this.btnAddCampaign);
            this.frameDetails.Controls.Add(this.label4);
            this.frameDetails.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.frameDetails.ForeColor = Color.White;
            this.frameDetails.Location = new Point(597, 6);
            this.frameDetails.Name = "frameDetails";
            this.frameDetails.Size = new Size(366, 389);
            this.frameDetails.TabIndex = 75;
            this.frameDetails.TabStop = false;
            this.frameDetails.Text = "Detalles de Campaña";
            // 
            // btnSelectAll
            // 
            this.btnSelectAll.BackColor = Color.FromArgb(0, 187, 212);
            this.btnSelectAll.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnSelectAll.ForeColor = Color.White;
            this.btnSelectAll.Location = new Point(262, 123);
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.Size = new Size(97, 39);
            this.btnSelectAll.TabIndex = 115;
            this.btnSelectAll.Text = "Seleccionar \r\nTodos";
            this.btnSelectAll.UseVisualStyleBackColor = false;
            this.btnSelectAll.Click += new EventHandler(this.btnSelectAll_Click);
            // 
            // btnCopy
            // 
            this.btnCopy.BackColor = Color.FromArgb(122, 162, 248);
            this.btnCopy.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnCopy.ForeColor = Color.White;
            this.btnCopy.Location = new Point(262, 55);
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.Size = new Size(97, 28);
            this.btnCopy.TabIndex = 115;
            this.btnCopy.Text = "Copiar";
            this.btnCopy.UseVisualStyleBackColor = false;
            this.btnCopy.Click += new EventHandler(this.btnCopy_Click);
            // 
            // listCampaign
            // 
            this.listCampaign.FormattingEnabled = true;
            this.listCampaign.Location = new Point(14, 55);
            this.listCampaign.Name = "listCampaign";
            this.listCampaign.Size = new Size(242, 95);
            this.listCampaign.TabIndex = 1;
            this.listCampaign.SelectedIndexChanged += new EventHandler(this.listCampaign_SelectedIndexChanged);
            // 
            // txtFilter
            // 
            this.txtFilter.Location = new Point(14, 355);
            this.txtFilter.MaxLength = 120;
            this.txtFilter.Name = "txtFilter";
            this.txtFilter.Size = new Size(242, 20);
            this.txtFilter.TabIndex = 114;
            this.txtFilter.KeyUp += new KeyEventHandler(this.txtFilter_KeyUp);
            // 
            // txtNewCampaign
            // 
            this.txtNewCampaign.Location = new Point(14, 21);
            this.txtNewCampaign.MaxLength = 120;
            this.txtNewCampaign.Name = "txtNewCampaign";
            this.txtNewCampaign.Size = new Size(242, 20);
            this.txtNewCampaign.TabIndex = 114;
            this.txtNewCampaign.KeyUp += new KeyEventHandler(this.txtNewCampaign_KeyUp);
            // 
            // listClientes
            // 
            this.listClientes.Font = new Font("Homizio", 12F, FontStyle.Bold);
            this.listClientes.FormattingEnabled = true;
            this.listClientes.Location = new Point(14, 173);
            this.listClientes.Name = "listClientes";
            this.listClientes.Size = new Size(345, 172);
            this.listClientes.TabIndex = 113;
            this.listClientes.ItemCheck += new ItemCheckEventHandler(this.listClientes_ItemCheck);
            // 
            // btnDeleteCampaign
            // 
            this.btnDeleteCampaign.BackColor = Color.FromArgb(122, 162, 248);
            this.btnDeleteCampaign.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnDeleteCampaign.ForeColor = Color.White;
            this.btnDeleteCampaign.Location = new Point(263, 89);
            this.btnDeleteCampaign.Name = "btnDeleteCampaign";
            this.btnDeleteCampaign.Size = new Size(97, 28);
            this.btnDeleteCampaign.TabIndex = 64;
            this.btnDeleteCampaign.Text = "Borrar";
            this.btnDeleteCampaign.UseVisualStyleBackColor = false;
            this.btnDeleteCampaign.Click += new EventHandler(this.btnDeleteCampaign_Click);
            // 
            // btnFilter
            // 
            this.btnFilter.BackColor = Color.FromArgb(0, 112, 168);
            this.btnFilter.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnFilter.ForeColor = Color.White;
            this.btnFilter.Location = new Point(262, 355);
            this.btnFilter.Name = "btnFilter";
            this.btnFilter.Size = new Size(97, 24);
            this.btnFilter.TabIndex = 64;
            this.btnFilter.Text = "Buscar";
            this.btnFilter.UseVisualStyleBackColor = false;
            this.btnFilter.Click += new EventHandler(this.btnFilter_Click);
            // 
            // btnAddCampaign
            // 
            this.btnAddCampaign.BackColor = Color.FromArgb(122, 162, 248);
            this.btnAddCampaign.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnAddCampaign.ForeColor = Color.White;
            this.btnAddCampaign.Location = new Point(262, 20);
            this.btnAddCampaign.Name = "btnAddCampaign";
            this.btnAddCampaign.Size = new Size(97, 28);
            this.btnAddCampaign.TabIndex = 64;
            this.btnAddCampaign.Text = "Agregar";
            this.btnAddCampaign.UseVisualStyleBackColor = false;
            this.btnAddCampaign.Click += new EventHandler(this.btnAddCampaign_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label4.ForeColor = Color.White;
            this.label4.Location = new Point(11, 156);
            this.label4.Name = "label4";
            this.label4.Size = new Size(48, 13);
            this.label4.TabIndex = 31;
            this.label4.Text = "Aplica a:";
            // 
            // txtImageHeader
            // 
            this.txtImageHeader.Location = new Point(90, 223);
            this.txtImageHeader.MaxLength = 256;
            this.txtImageHeader.Name = "txtImageHeader";
            this.txtImageHeader.Size = new Size(158, 20);
            this.txtImageHeader.TabIndex = 114;
            this.txtImageHeader.TextChanged += new EventHandler(this.txtLogo_TextChanged);
            // 
            // txtCampaign
            // 
            this.txtCampaign.Location = new Point(20, 290);
            this.txtCampaign.MaxLength = 6000;
            this.txtCampaign.Multiline = true;
            this.txtCampaign.Name = "txtCampaign";
            this.txtCampaign.Size = new Size(227, 89);
            this.txtCampaign.TabIndex = 0;
            this.txtCampaign.TextChanged += new EventHandler(this.txtplantilla_TextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = Color.White;
            this.label3.Location = new Point(18, 274);
            this.label3.Name = "label3";
            this.label3.Size = new Size(226, 13);
            this.label3.TabIndex = 31;
            this.label3.Text = "Texto:                     (Macros:  #MES #SALDO)";
            // 
            // frameTime
            // 
            this.frameTime.Controls.Add(this.txtImageFooter);
            this.frameTime.Controls.Add(this.txtImageHeader);
            this.frameTime.Controls.Add(this.panel1);
            this.frameTime.Controls.Add(this.label6);
            this.frameTime.Controls.Add(this.txtCampaign);
            this.frameTime.Controls.Add(this.calendarEnvio);
            this.frameTime.Controls.Add(this.label16);
            this.frameTime.Controls.Add(this.label12);
            this.frameTime.Controls.Add(this.label3);
            this.frameTime.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.frameTime.ForeColor = Color.White;
            this.frameTime.Location = new Point(317, 6);
            this.frameTime.Name = "frameTime";
            this.frameTime.Size = new Size(274, 389);
            this.frameTime.TabIndex = 67;
            this.frameTime.TabStop = false;
            this.frameTime.Text = "Fecha de Campaña";
            // 
            // txtImageFooter
            // 
            this.txtImageFooter.Location = new Point(90, 249);
            this.txtImageFooter.MaxLength = 256;
            this.txtImageFooter.Name = "txtImageFooter";
            this.txtImageFooter.Size = new Size(158, 20);
            this.txtImageFooter.TabIndex = 114;
            this.txtImageFooter.TextChanged += new EventHandler(this.txtImageFooter_TextChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.label9);
            this.panel1.Controls.Add(this.txtHours);
            this.panel1.Controls.Add(this.txtDayEnvio);
            this.panel1.Controls.Add(this.label5);
            this.panel1.Location = new Point(6, 21);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(251, 80);
            this.panel1.TabIndex = 115;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = Color.White;
            this.label1.Location = new Point(19, 33);
            this.label1.Name = "label1";
            this.label1.Size = new Size(147, 13);
            this.label1.TabIndex = 31;
            this.label1.Text = "Formato             00:00 - 23:59";
            // 
            // txtDayEnvio
            // 
            this.txtDayEnvio.AutoSize = true;
            this.txtDayEnvio.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtDayEnvio.ForeColor = Color.White;
            this.txtDayEnvio.Location = new Point(127, 53);
            this.txtDayEnvio.Name = "txtDayEnvio";
            this.txtDayEnvio.Size = new Size(0, 13);
            this.txtDayEnvio.TabIndex = 31;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label5.ForeColor = Color.White;
            this.label5.Location = new Point(19, 53);
            this.label5.Name = "label5";
            this.label5.Size = new Size(102, 13);
            this.label5.TabIndex = 113;
            this.label5.Text = "Día de la Campaña:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(12, 9);
            this.label6.Name = "label6";
            this.label6.Size = new Size(0, 13);
            this.label6.TabIndex = 114;
            // 
            // calendarEnvio
            // 
            this.calendarEnvio.FirstDayOfWeek = System.Windows.Forms.Day.Sunday;
            this.calendarEnvio.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.calendarEnvio.Location = new Point(28, 42);
            this.calendarEnvio.MaxDate = new DateTime(2007, 4, 30, 0, 0, 0, 0);
            this.calendarEnvio.MaxSelectionCount = 1;
            this.calendarEnvio.MinDate = new DateTime(2007, 4, 1, 0, 0, 0, 0);
            this.calendarEnvio.Name = "calendarEnvio";
            this.calendarEnvio.ShowToday = false;
            this.calendarEnvio.ShowTodayCircle = false;
            this.calendarEnvio.TabIndex = 112;
            this.calendarEnvio.DateSelected += new DateRangeEventHandler(this.calendarEnvio_DateSelected);
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label16.ForeColor = Color.White;
            this.label16.Location = new Point(18, 252);
            this.label16.Name = "label16";
            this.label16.Size = new Size(66, 13);
            this.label16.TabIndex = 31;
            this.label16.Text = "Imagen (Pie)";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label12.ForeColor = Color.White;
            this.label12.Location = new Point(18, 226);
            this.label12.Name = "label12";
            this.label12.Size = new Size(42, 13);
            this.label12.TabIndex = 31;
            this.label12.Text = "Imagen";
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            // 
            // frameConfig
            // 
            this.frameConfig.Controls.Add(this.btnPasswordReset);
            this.frameConfig.Controls.Add(this.kLabel1);
            this.frameConfig.Controls.Add(this.txtPassConfig);
            this.frameConfig.Controls.Add(this.btnClose);
            this.frameConfig.Controls.Add(this.btnSave);
            this.frameConfig.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.frameConfig.ForeColor = Color.White;
            this.frameConfig.Location = new Point(3, 182);
            this.frameConfig.Name = "frameConfig";
            this.frameConfig.Size = new Size(308, 81);
            this.frameConfig.TabIndex = 76;
            this.frameConfig.TabStop = false;
            this.frameConfig.Text = "Configuración";
            this.frameConfig.Visible = false;
            // 
            // btnPasswordReset
            // 
            this.btnPasswordReset.BackColor = Color.FromArgb(168, 54, 54);
            this.btnPasswordReset.FlatStyle = FlatStyle.Flat;
            this.btnPasswordReset.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);
            this.btnPasswordReset.Location = new Point(201, 18);
            this.btnPasswordReset.Name = "btnPasswordReset";
            this.btnPasswordReset.RectBottom = false;
            this.btnPasswordReset.RectLeft = false;
            this.btnPasswordReset.RectRight = false;
            this.btnPasswordReset.RectTop = false;
            this.btnPasswordReset.Size = new Size(94, 22);
            this.btnPasswordReset.TabIndex = 85;
            this.btnPasswordReset.TabStop = false;
            this.btnPasswordReset.Text = "RESET";
            this.btnPasswordReset.UseVisualStyleBackColor = false;
            this.btnPasswordReset.Click += new EventHandler(this.btnPasswordReset_Click);
            // 
            // kLabel1
            // 
            this.kLabel1.AutoSize = true;
            this.kLabel1.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.kLabel1.ForeColor = Color.White;
            this.kLabel1.Location = new Point(8, 19);
            this.kLabel1.Name = "kLabel1";
            this.kLabel1.Size = new Size(73, 15);
            this.kLabel1.TabIndex = 87;
            this.kLabel1.Text = "Contraseña:";
            this.kLabel1.TextTranslated.AddRange(new string[] {
                "Password:"});
            // 
            // txtPassConfig
            // 
            this.txtPassConfig.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtPassConfig.Location = new Point(105, 19);
            this.txtPassConfig.MaxLength = 15;
            this.txtPassConfig.Name = "txtPassConfig";
            this.txtPassConfig.PasswordChar = '*';
            this.txtPassConfig.Size = new Size(90, 21);
            this.txtPassConfig.TabIndex = 19;
            this.txtPassConfig.TabStop = false;
            // 
            // btnClose
            // 
            this.btnClose.BackColor = Color.FromArgb(212, 64, 64);
            this.btnClose.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.ForeColor = Color.White;
            this.btnClose.Location = new Point(214, 46);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(79, 28);
            this.btnClose.TabIndex = 86;
            this.btnClose.TabStop = false;
            this.btnClose.Text = "Cancelar";
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // btnSave
            // 
            this.btnSave.BackColor = Color.FromArgb(0, 187, 212);
            this.btnSave.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnSave.ForeColor = Color.White;
            this.btnSave.Location = new Point(129, 46);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(79, 28);
            this.btnSave.TabIndex = 85;
            this.btnSave.TabStop = false;
            this.btnSave.Text = "Guardar";
            this.btnSave.UseVisualStyleBackColor = false;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // frameInstall
            // 
            this.frameInstall.Controls.Add(this.btnUpdate);
            this.frameInstall.Controls.Add(this.chkIrisAnnual);
            this.frameInstall.Controls.Add(this.btnNewKey2);
            this.frameInstall.Controls.Add(this.label15);
            this.frameInstall.Controls.Add(this.label18);
            this.frameInstall.Controls.Add(this.btnInstall);
            this.frameInstall.Controls.Add(this.btnUninstall);
            this.frameInstall.Controls.Add(this.txtVersion);
            this.frameInstall.Controls.Add(this.txtLastDate);
            this.frameInstall.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.frameInstall.ForeColor = Color.White;
            this.frameInstall.Location = new Point(3, 269);
            this.frameInstall.Name = "frameInstall";
            this.frameInstall.Size = new Size(308, 126);
            this.frameInstall.TabIndex = 77;
            this.frameInstall.TabStop = false;
            this.frameInstall.Text = "Servicio Windows";
            this.frameInstall.Visible = false;
            // 
            // btnUpdate
            // 
            this.btnUpdate.BackColor = Color.FromArgb(112, 0, 168);
            this.btnUpdate.FlatStyle = FlatStyle.Flat;
            this.btnUpdate.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);
            this.btnUpdate.ForeColor = Color.White;
            this.btnUpdate.Location = new Point(201, 50);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.RectBottom = false;
            this.btnUpdate.RectLeft = false;
            this.btnUpdate.RectRight = false;
            this.btnUpdate.RectTop = false;
            this.btnUpdate.Size = new Size(94, 26);
            this.btnUpdate.TabIndex = 96;
            this.btnUpdate.TabStop = false;
            this.btnUpdate.Text = "ACTUALIZAR";
            this.btnUpdate.UseVisualStyleBackColor = false;
            this.btnUpdate.Click += new EventHandler(this.btnUpdate_Click);
            // 
            // chkIrisAnnual
            // 
            this.chkIrisAnnual.AutoSize = true;
            this.chkIrisAnnual.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkIrisAnnual.ForeColor = Color.White;
            this.chkIrisAnnual.Location = new Point(11, 87);
            this.chkIrisAnnual.Name = "chkIrisAnnual";
            this.chkIrisAnnual.Size = new Size(97, 30);
            this.chkIrisAnnual.TabIndex = 80;
            this.chkIrisAnnual.TabStop = false;
            this.chkIrisAnnual.Text = "Agregar a \r\nbarra de tareas";
            this.chkIrisAnnual.UseVisualStyleBackColor = true;
            // 
            // btnNewKey2
            // 
            this.btnNewKey2.BackColor = Color.FromArgb(112, 0, 168);
            this.btnNewKey2.FlatStyle = FlatStyle.Flat;
            this.btnNewKey2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);
            this.btnNewKey2.ForeColor = Color.White;
            this.btnNewKey2.Location = new Point(201, 22);
            this.btnNewKey2.Name = "btnNewKey2";
            this.btnNewKey2.RectBottom = false;
            this.btnNewKey2.RectLeft = false;
            this.btnNewKey2.RectRight = false;
            this.btnNewKey2.RectTop = false;
            this.btnNewKey2.Size = new Size(94, 21);
            this.btnNewKey2.TabIndex = 95;
            this.btnNewKey2.TabStop = false;
            this.btnNewKey2.Text = "VERIFICAR";
            this.btnNewKey2.UseVisualStyleBackColor = false;
            this.btnNewKey2.Click += new EventHandler(this.btnNewKey_Click);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label15.ForeColor = Color.White;
            this.label15.Location = new Point(6, 57);
            this.label15.Name = "label15";
            this.label15.Size = new Size(45, 13);
            this.label15.TabIndex = 79;
            this.label15.Text = "Versión:";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label18.ForeColor = Color.White;
            this.label18.Location = new Point(6, 27);
            this.label18.Name = "label18";
            this.label18.Size = new Size(59, 13);
            this.label18.TabIndex = 79;
            this.label18.Text = "Expiracion:";
            // 
            // btnInstall
            // 
            this.btnInstall.BackColor = Color.FromArgb(0, 187, 212);
            this.btnInstall.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnInstall.ForeColor = Color.White;
            this.btnInstall.Location = new Point(129, 87);
            this.btnInstall.Name = "btnInstall";
            this.btnInstall.Size = new Size(79, 29);
            this.btnInstall.TabIndex = 85;
            this.btnInstall.TabStop = false;
            this.btnInstall.Text = "Instalar";
            this.btnInstall.UseVisualStyleBackColor = false;
            this.btnInstall.Click += new EventHandler(this.btnInstall_Click);
            // 
            // btnUninstall
            // 
            this.btnUninstall.BackColor = Color.FromArgb(212, 64, 64);
            this.btnUninstall.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnUninstall.ForeColor = Color.White;
            this.btnUninstall.Location = new Point(216, 87);
            this.btnUninstall.Name = "btnUninstall";
            this.btnUninstall.Size = new Size(77, 29);
            this.btnUninstall.TabIndex = 86;
            this.btnUninstall.TabStop = false;
            this.btnUninstall.Text = "Eliminar";
            this.btnUninstall.UseVisualStyleBackColor = false;
            this.btnUninstall.Click += new EventHandler(this.btnUninstall_Click);
            // 
            // txtVersion
            // 
            this.txtVersion.Enabled = false;
            this.txtVersion.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtVersion.Location = new Point(63, 54);
            this.txtVersion.MaxLength = 512;
            this.txtVersion.Name = "txtVersion";
            this.txtVersion.Size = new Size(132, 20);
            this.txtVersion.TabIndex = 66;
            this.txtVersion.TabStop = false;
            // 
            // txtLastDate
            // 
            this.txtLastDate.Enabled = false;
            this.txtLastDate.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtLastDate.Location = new Point(83, 23);
            this.txtLastDate.MaxLength = 512;
            this.txtLastDate.Name = "txtLastDate";
            this.txtLastDate.Size = new Size(112, 20);
            this.txtLastDate.TabIndex = 66;
            this.txtLastDate.TabStop = false;
            // 
            // frameKey
            // 
            this.frameKey.Controls.Add(this.btnNewKey);
            this.frameKey.Controls.Add(this.txtKey);
            this.frameKey.Controls.Add(this.kLabel6);
            this.frameKey.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.frameKey.ForeColor = Color.White;
            this.frameKey.Location = new Point(57, 425);
            this.frameKey.Name = "frameKey";
            this.frameKey.Size = new Size(960, 392);
            this.frameKey.TabIndex = 78;
            this.frameKey.TabStop = false;
            // 
            // btnNewKey
            // 
            this.btnNewKey.FlatStyle = FlatStyle.Flat;
            this.btnNewKey.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold);
            this.btnNewKey.ForeColor = Color.White;
            this.btnNewKey.Location = new Point(439, 178);
            this.btnNewKey.Name = "btnNewKey";
            this.btnNewKey.RectBottom = false;
            this.btnNewKey.RectLeft = false;
            this.btnNewKey.RectRight = false;
            this.btnNewKey.RectTop = false;
            this.btnNewKey.Size = new Size(200, 45);
            this.btnNewKey.TabIndex = 66;
            this.btnNewKey.Text = "VERIFICAR LICENCIA";
            this.btnNewKey.UseVisualStyleBackColor = true;
            this.btnNewKey.Click += new EventHandler(this.btnNewKey_Click);
            // 
            // txtKey
            // 
            this.txtKey.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtKey.Location = new Point(1110, 95);
            this.txtKey.Name = "txtKey";
            this.txtKey.PasswordChar = '*';
            this.txtKey.Size = new Size(217, 20);
            this.txtKey.TabIndex = 61;
            // 
            // kLabel6
            // 
            this.kLabel6.AutoSize = true;
            this.kLabel6.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.kLabel6.ForeColor = Color.Coral;
            this.kLabel6.Location = new Point(361, 104);
            this.kLabel6.Name = "kLabel6";
            this.kLabel6.Size = new Size(361, 40);
            this.kLabel6.TabIndex = 65;
            this.kLabel6.Text = "LICENCIA EXPIRADA O NO ENCONTRADA\r\nCONTACTE EL ADMINISTRADOR";
            this.kLabel6.TextAlign = ContentAlignment.MiddleCenter;
            this.kLabel6.TextTranslated.AddRange(new string[] {
                "Image:"});
            // 
            // frameAccessConfig
            // 
            this.frameAccessConfig.Controls.Add(this.btnAccessConfig);
            this.frameAccessConfig.Controls.Add(this.textBox2);
            this.frameAccessConfig.Controls.Add(this.txtAccessConfig);
            this.frameAccessConfig.Controls.Add(this.label2);
            this.frameAccessConfig.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.frameAccessConfig.ForeColor = Color.White;
            this.frameAccessConfig.Location = new Point(285, 442);
            this.frameAccessConfig.Name = "frameAccessConfig";
            this.frameAccessConfig.Size = new Size(960, 392);
            this.frameAccessConfig.TabIndex = 84;
            this.frameAccessConfig.TabStop = false;
            this.frameAccessConfig.Text = "Configuración";
            // 
            // btnAccessConfig
            // 
            this.btnAccessConfig.BackColor = Color.FromArgb(54, 168, 54);
            this.btnAccessConfig.FlatStyle = FlatStyle.Flat;
            this.btnAccessConfig.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);
            this.btnAccessConfig.Location = new Point(387, 205);
            this.btnAccessConfig.Name = "btnAccessConfig";
            this.btnAccessConfig.RectBottom = false;
            this.btnAccessConfig.RectLeft = false;
            this.btnAccessConfig.RectRight = false;
            this.btnAccessConfig.RectTop = false;
            this.btnAccessConfig.Size = new Size(94, 22);
            this.btnAccessConfig.TabIndex = 86;
            this.btnAccessConfig.Text = "OK";
            this.btnAccessConfig.UseVisualStyleBackColor = false;
            this.btnAccessConfig.Click += new EventHandler(this.btnAccessConfig_Click);
            // 
            // textBox2
            // 
            this.textBox2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.textBox2.Location = new Point(1110, 95);
            this.textBox2.Name = "textBox2";
            this.textBox2.PasswordChar = '*';
            this.textBox2.Size = new Size(217, 20);
            this.textBox2.TabIndex = 61;
            // 
            // txtAccessConfig
            // 
            this.txtAccessConfig.BackColor = Color.White;
            this.txtAccessConfig.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtAccessConfig.Location = new Point(387, 179);
            this.txtAccessConfig.MaxLength = 512;
            this.txtAccessConfig.Name = "txtAccessConfig";
            this.txtAccessConfig.PasswordChar = '*';
            this.txtAccessConfig.Size = new Size(124, 20);
            this.txtAccessConfig.TabIndex = 0;
            this.txtAccessConfig.KeyDown += new KeyEventHandler(this.txtAccessConfig_KeyDown);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new Point(317, 182);
            this.label2.Name = "label2";
            this.label2.Size = new Size(64, 13);
            this.label2.TabIndex = 82;
            this.label2.Text = "Contraseña:";
            // 
            // timer2
            // 
            this.timer2.Interval = 1000;
            // 
            // Config
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(0, 112, 168);
            this.ClientSize = new Size(973, 406);
            this.Controls.Add(this.frameKey);
            this.Controls.Add(this.frameAccessConfig);
            this.Controls.Add(this.frameInstall);
            this.Controls.Add(this.frameConfig);
            this.Controls.Add(this.frameEmail);
            this.Controls.Add(this.ConnectionStringTextBox);
            this.Controls.Add(this.frameDetails);
            this.Controls.Add(this.frameTime);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = KApplication.Resources.nmsicon;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Config";
            this.Text = "Aplicaciones de Terceros: IreneAnnual";
            this.Load += new EventHandler(this.Config_Load);
            this.FormClosed += new FormClosedEventHandler(this.Config_FormClosed);
            this.frameEmail.ResumeLayout(false);
            this.frameEmail.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.frameDetails.ResumeLayout(false);
            this.frameDetails.PerformLayout();
            this.frameTime.ResumeLayout(false);
            this.frameTime.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.frameConfig.ResumeLayout(false);
            this.frameConfig.PerformLayout();
            this.frameInstall.ResumeLayout(false);
            this.frameInstall.PerformLayout();
            this.frameKey.ResumeLayout(false);
            this.frameKey.PerformLayout();
            this.frameAccessConfig.ResumeLayout(false);
            this.frameAccessConfig.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            DownloadUpdate();
        }

        /// <summary>
        /// Shared by btnNewKey and btnNewKey2, and the sender decides which path runs. Without an
        /// installation code it reports and stops. Otherwise it requests a key from the service,
        /// verifies it and, on the btnNewKey2 path, saves everything and closes the form.
        /// </summary>
        private void btnNewKey_Click(object sender, EventArgs e)
        {
            string installationCode = GetInstallationCode();
            if (installationCode == "")
            {
                AppHelpers.ShowOrQueueMessage("", true);
                return;
            }
            // Only btnNewKey2 sends an expiration, parsed from txtLastDate in the exact yyyy-MM-dd
            // format; any other text makes ParseExact throw a FormatException. btnNewKey sends
            // DateTime.MinValue.
            DateTime expiration = sender == (object)btnNewKey2 ? DateTime.ParseExact(txtLastDate.Text, "yyyy-MM-dd", null) : DateTime.MinValue;
            if (AppHelpers.CompanyName == "")
            {
                // When no company name is known yet, a connection string is read from
                // Update\Connect.update under the executable's folder. The connection is opened
                // and closed at once, so only the effects of OpenWithCompanyInfo matter before
                // CompanyName is read below.
                string connectionText = AppHelpers.ReadFileText(AppHelpers.GetExecutableDirectory() + "\\Update\\Connect.update");
                if (connectionText != "")
                {
                    SqlConnection DataConn = AppHelpers.OpenWithCompanyInfo(connectionText);
                    if (DataConn != null)
                    {
                        DataConn.Close();
                    }
                }
            }
            txtKey.Text = RequestLicenseKey("", "", "", "", "", "", installationCode, AppHelpers.CompanyName, expiration, ProductId);
            // An empty key means RequestLicenseKey has already shown the error.
            if (txtKey.Text == "")
            {
                return;
            }
            // Clears any pending update so CheckLicense verifies the key just placed in txtKey
            // rather than the pending file.
            AppHelpers.PendingUpdateFile = "";
            AppHelpers.PendingUpdateTarget = "";
            // Verifies the typed key without loading settings and hides the key overlay on
            // success.
            if (CheckLicense(false, false, true))
            {
                SetConfigValue("specialCode", "");
            }
            if (sender == (object)btnNewKey2)
            {
                IsVerified = true;
                // IsVerified is set first so SaveAll skips its own message.
                SaveAll(true);
                AppHelpers.ShowOrQueueMessage("", false);
                KeepRunning = false;
                Close();
            }
        }

        /// <summary>
        /// Asks the update service for an update newer than the stored id; a null URL means there
        /// is none. The URL is unscrambled, old artifacts are deleted, and the archive is
        /// downloaded and extracted into the UPDATE folder. The extracted executable is moved to
        /// update.exe, the new id is stored, and the updater is started before this form closes.
        /// Download or service failures show a message and leave the stored id unchanged.
        /// </summary>
        internal void DownloadUpdate()
        {
            KApplication.Welmevex.Welmevex service = new KApplication.Welmevex.Welmevex();
            string lastUpdate = GetConfigValue(LastUpdateKey);
            KApplication.Welmevex.UploadData update = null;
            try
            {
                update = service.GetUpdate(ProductName, lastUpdate);
            }
            catch
            {
                AppHelpers.ShowOrQueueMessage("", true);
                return;
            }
            if (update.upl_URL == null)
            {
                AppHelpers.ShowOrQueueMessage("", false);
                return;
            }
            update.upl_URL = AppHelpers.UnscrambleText(update.upl_URL);
            WebClient client = new WebClient();
            AppHelpers.DeleteFileIfExists(UploadFileName);
            AppHelpers.DeleteFileIfExists(UpdateExeName);
            try
            {
                client.DownloadFile(update.upl_URL, UploadFileName);
            }
            catch
            {
                AppHelpers.ShowOrQueueMessage("", true);
                return;
            }
            AppHelpers.ExtractArchive(AppHelpers.AppDirectory + "\\" + UploadFileName, AppHelpers.AppDirectory + "\\" + UpdateFolder);
            File.Delete(UploadFileName);
            File.Move(UpdateFolder + "\\" + AppHelpers.AppFileName, UpdateExeName);
            SetConfigValue(LastUpdateKey, update.upl_ID);
            SaveAll(true);
            // Spaces in the program's file name become %SPC% so it travels as a single argument;
            // for example, "My App.exe" is passed as "My%SPC%App.exe".
            AppHelpers.StartProcess("", UpdateExeName, AppHelpers.FinishUploadCommand + " " + AppHelpers.AppFileName.Replace(" ", "%SPC%"), false);
            KeepRunning = false;
            Close();
        }

        /// <summary>
        /// Returns product unchanged only when the activation value equals the company name, and an
        /// empty string in every other case. With no company name it fails at once. A stored
        /// activation value must match exactly. With none stored, it computes one through the
        /// service, unless running as the system account, and stores it together with the company
        /// code only on a match.
        /// </summary>
        internal static string ValidateLicenseKey(string product)
        {
            string activation = GetActivationValue();
            string companyName = AppHelpers.CompanyName;
            if (companyName == "")
            {
                return "";
            }
            if (activation != "")
            {
                if (activation != companyName)
                {
                    return "";
                }
            }
            else
            {
                if (AppHelpers.RunningAsSystem)
                {
                    return "";
                }
                activation = ComputeActivationCode(AppHelpers.CompanyCode, AppHelpers.CompanyName);
                if (activation != companyName)
                {
                    return "";
                }
                SetActivationValue(activation);
                StoreCompanyCode(AppHelpers.CompanyCode);
            }
            return product;
        }

        /// <summary>
        /// Builds the installation id natively and sends it to the service. A reply that
        /// GetLicenseErrorMessage recognises is logged and gives an empty string. Any other reply
        /// must parse as an int; it is integer-divided by 317 and returned as text, so "6340"
        /// becomes "20". A non-numeric reply throws inside the try and is reported as a connection
        /// error.
        /// </summary>
        internal static string ComputeActivationCode(string companyCode, string companyName)
        {
            KApplication.Welmevex.Welmevex service = new KApplication.Welmevex.Welmevex();
            string installationId = BuildInstallationId(companyCode, companyName);
            string result = "";
            try
            {
                result = service.ExtractSFID(installationId, DateTime.Now, ProductId);
                string error = GetLicenseErrorMessage(result);
                if (error != "")
                {
                    AppHelpers.LogAndNotify(error + ". Contacte el administrador", true);
                    return "";
                }
                int code = int.Parse(result) / 317;
                return "" + code;
            }
            catch
            {
                AppHelpers.LogAndNotify("Error al tratar de conectar al servicio", true);
                return "";
            }
        }

        /// <summary>
        /// False only for these three exact, case-sensitive names; every other name, including an
        /// empty one, counts as supported.
        /// </summary>
        internal static bool IsSupportedPrinter(string printer)
        {
            return printer != "Bematech" && printer != "No Fiscal" && printer != "TEST";
        }

        /// <summary>
        /// Clears the combo and adds every item, which must be a string or the foreach cast throws.
        /// If several items equal selected, the last one stays selected. With no match the first
        /// item is chosen, and an empty collection leaves nothing selected.
        /// </summary>
        internal static void FillComboBox(ICollection items, ComboBox combo, string selected)
        {
            combo.Items.Clear();
            int index = 0;
            foreach (string item in items)
            {
                combo.Items.Add(item);
                if (item == selected)
                {
                    combo.SelectedIndex = index;
                }
                index++;
            }
            if (combo.SelectedIndex == -1 && combo.Items.Count >= 1)
            {
                combo.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Loads the clients and builds the alias map, makes sure the campaign table exists, then
        /// loads the campaigns. Names are appended to listCampaign in the same order as
        /// currentCampaigns so that their indices line up.
        /// </summary>
        private void LoadClientes(SqlConnection DataConn)
        {
            currentClientes = Irene.ClientRepository.LoadClientes(DataConn);
            foreach (Cliente co in this.currentClientes)
            {
                ClientesInverso.Add(co.getLongAlias(), co);
            }
            
            Irene.CampaignRepository.CreateTableIfMissing(DataConn);

            currentCampaigns = Irene.CampaignRepository.LoadAll(DataConn);
            foreach (Irene.CampaignData c in currentCampaigns)
            {
                listCampaign.Items.Add(c.Campaign);
            }
        }
        /// <summary>
        /// Rebuilds listClientes for campaign c. With an empty filter, it lists only the clients
        /// already in the campaign. With filter words, it lists every client whose upper-cased name
        /// or code contains any of the words. Each listed client is ticked according to its
        /// membership. For example, filter "ana 12" gives the words ANA and 12, so a client named
        /// Mariana matches.
        /// </summary>
        private void FillCheckList(Irene.CampaignData c){
            List<string> filterWords = new List<string>(); 
            filterWords.AddRange(AppHelpers.SplitNonEmpty(txtFilter.Text.ToUpper(), " "));
            
            listClientes.Items.Clear();
            bool matches;
            foreach (Cliente co in this.currentClientes)
            {
                matches=false;
                if( filterWords.Count == 0 ) {
                    matches = ( c.Clients.IndexOf(co.Code) != -1 );
                }
                else
                {
                    foreach(string word in filterWords){
                        // Words combine with OR; once one word matches, later words cannot clear
                        // the match.
                        matches=( matches || ( co.Name.ToUpper().IndexOf(word) != -1 || co.Code.ToUpper().IndexOf(word) != -1  ) );
                    }
                }
                if (matches)
                {
                    listClientes.Items.Add(co.getLongAlias(), (c.Clients.IndexOf(co.Code) != -1));
                }
             }
        }
        /// <summary>
        /// Replaces the stored campaigns by clearing the table and saving each campaign in list
        /// order. The connection is closed in the finally block even if a save throws. A failed
        /// connection is only written to the timeline and is not shown to the user.
        /// </summary>
        private void SaveClientes()
        {
            SqlConnection DataConn = this.OpenConnection();
            if (DataConn != null)
            {
                try
                {
                    Irene.CampaignRepository.ClearTable(DataConn);
                    foreach (Irene.CampaignData c in currentCampaigns)
                    {
                        Irene.CampaignRepository.Save(DataConn, c);
                    }
                }
                finally
                {
                    DataConn.Close();
                }
            }
            else
            {
                AppHelpers.WriteTimeline("No se pudo conectar al servidor SQL");
            }
        }

        private void LoadOptions()
        {
            LoadMailOptions();
        }

        private void SaveOptions()
        {
            SaveMailOptions();
        }

        /// <summary>
        /// Key names here must stay identical to those in SaveMailOptions, or saved values will not
        /// come back.
        /// </summary>
        private void LoadMailOptions()
        {
            txtCorreoOrigen.Text = GetConfigValue("MailFrom");
            txtPassword.Text = GetConfigValue("MailFromPassword");
            txtSMTP.Text = GetConfigValue("MailFromSMTP");
            txtPuerto.Text = GetConfigValue("MailFromPort");
            txtAsunto.Text = GetConfigValue("MailFromSubject");
            chkCorreoNoSSL.Checked = ReadFlag("MailNoSSL");
        }

        /// <summary>
        /// The password is stored through the same native configuration call as every other
        /// setting.
        /// </summary>
        private void SaveMailOptions()
        {
            SetConfigValue("MailFrom", txtCorreoOrigen.Text);
            SetConfigValue("MailFromPassword", txtPassword.Text);
            SetConfigValue("MailFromSMTP", txtSMTP.Text);
            SetConfigValue("MailFromPort", txtPuerto.Text);
            SetConfigValue("MailFromSubject", txtAsunto.Text);
            WriteFlag("MailNoSSL", chkCorreoNoSSL.Checked);
        }

        /// <summary>
        /// Opens a connection from the stored company information. Once open, it returns null
        /// unless ValidateLicenseKey confirms this product for the database. A null connection from
        /// OpenWithCompanyInfo is passed straight through.
        /// </summary>
        internal static SqlConnection ConnectToDatabase()
        {
            SqlConnection DataConn = AppHelpers.OpenWithCompanyInfo("");
            if (DataConn != null && ValidateLicenseKey(ProductName) != ProductName)
            {
                AppHelpers.LogAndNotify("Producto no instalado en esta base de datos", true);
                return null;
            }
            return DataConn;
        }

        /// <summary>
        /// Shows a wait cursor for the whole load. On success it loads clients and campaigns,
        /// closes the connection, and then calls SaveAll(false), which writes the settings and
        /// rewrites the campaign table with what was just loaded. On failure it shows a message and
        /// returns false.
        /// </summary>
        private bool LoadFromDatabase(bool notify)
        {
            AppHelpers.BeginWaitCursor();
            SqlConnection DataConn = this.OpenConnection();
            bool loaded = false;
            if (DataConn != null)
            {
                LoadClientes(DataConn);
                DataConn.Close();
                DataConn.Dispose();
                SaveAll(false);
                loaded = true;
            }
            else
            {
                AppHelpers.ShowOrQueueMessage("", true);
            }
            AppHelpers.EndWaitCursor();
            return loaded;
        }

        private void btnPasswordReset_Click(object sender, EventArgs e)
        {
            // The chained assignment empties the text box and stores the empty password in one
            // step.
            SetConfigValue(PassConfigKey, txtPassConfig.Text = "");
        }

        /// <summary>
        /// An empty box leaves the stored password unchanged, so only the RESET button can clear
        /// it; the box is emptied either way.
        /// </summary>
        private void SavePassConfig()
        {
            if (txtPassConfig.Text != "")
            {
                SetConfigValue(PassConfigKey, txtPassConfig.Text);
            }
            txtPassConfig.Text = "";
        }

        internal SqlConnection OpenConnection()
        {
            return AppHelpers.OpenWithCompanyInfo(ConnectionStringTextBox.Text);
        }

        /// <summary>
        /// License checking runs before the calendar is reset, so the campaign data may already be
        /// loaded by then.
        /// </summary>
        private void Config_Load(object sender, EventArgs e)
        {
            ShowLicenseState(true, false);
            SetupCalendar();
        }
		
        /// <summary>
        /// Repeats the designer's calendar settings but with a bold font. The fixed 30-day range
        /// means a selection only carries a day number from 1 to 30, which is all that campaign.Day
        /// keeps.
        /// </summary>
        private void SetupCalendar()
        {
            calendarEnvio.FirstDayOfWeek = Day.Sunday;
            calendarEnvio.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            calendarEnvio.MaxDate = new System.DateTime(2007, 4, 30, 0, 0, 0, 0);
            calendarEnvio.MaxSelectionCount = 1;
            calendarEnvio.MinDate = new System.DateTime(2007, 4, 1, 0, 0, 0, 0);
        }

        private void btnTryMail_Click(object sender, EventArgs e)
        {
            // Saves first so the campaign run reads the settings and campaigns currently on
            // screen.
            SaveAll(false);
            AppHelpers.ServiceInstance.RunCampaigns();
        }

	   	private void btnClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Wired to txtPuerto. It lets through digits and control keys such as Backspace and drops
		/// everything else; only typed characters pass through this handler.
		/// </summary>
		private void txtSMTP_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }

		/// <summary>
		/// Shows the message with the error prefix, puts focus on the offending box and marks the
		/// form as having an error.
		/// </summary>
		private void reportError(string message, TextBox eTextbox){
			AppHelpers.ShowOrQueueMessage(ConfigForm.ErrorPrefix + message , true);
            eTextbox.Select();
            hasError = true;

		}
		/// <summary>
		/// Reports an error only when the option is ticked but its related text box is empty.
		/// </summary>
		private void warningRedundunce(string message, CheckBox eCheckbox, TextBox eTextbox){
			if (eCheckbox.Checked && eTextbox.Text == "")
            {
                reportError( message, eTextbox);
            }
		}
        private void btnSave_Click(object sender, EventArgs e)
        {
            hasError = false;
            if(!hasError){
                SaveChanges_Click(null, null);  
            }
        }

        /// <summary>
        /// Returns the campaign at the list's selected index, relying on listCampaign and
        /// currentCampaigns sharing indices; returns null when nothing is selected.
        /// </summary>
        private Irene.CampaignData GetCurrentCampaign()
        {
            int selectedIndex = listCampaign.SelectedIndex;
            if (selectedIndex != -1)
            {
                return currentCampaigns[listCampaign.SelectedIndex];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Copies the selected campaign into the editors. Each assignment fires that editor's
        /// TextChanged handler, which writes the same value back into the same campaign because the
        /// selection has already moved. For example, Hour "0930" shows as 09:30 through the mask
        /// and is stored again as "0930".
        /// </summary>
        private void listCampaign_SelectedIndexChanged(object sender, EventArgs e)
        {
            Irene.CampaignData campaign = GetCurrentCampaign();
            if (campaign != null)
            {
               txtCampaign.Text = campaign.Body;
               txtImageHeader.Text = campaign.ImageHeader;
               txtImageFooter.Text = campaign.ImageFooter;
               // Day must lie between 1 and 30. Any other value makes the DateTime constructor
               // throw, and the calendar range rejects day 31 as well.
               calendarEnvio.SetDate(new DateTime(2007, 4, campaign.Day));
               txtDayEnvio.Text = "" + campaign.Day;
               txtHours.Text = campaign.Hour;
               FillCheckList(campaign);
            }
        }

        private void txtplantilla_TextChanged(object sender, EventArgs e)
        {
            Irene.CampaignData campaign = GetCurrentCampaign();
            if (campaign != null)
            {
                campaign.Body = txtCampaign.Text;
            }
        }

        private void txtHours_TextChanged(object sender, EventArgs e)
        {
            Irene.CampaignData campaign = GetCurrentCampaign();
            if (campaign != null)
            {
                // Blanks in the mask become zeros, the colon is removed, and the result goes to
                // PadLeftText with a width of 4; for example, "12:45" is stored as "1245".
                campaign.Hour = Iris.CampaignService.PadLeftText(txtHours.Text.Replace(" ","0").Replace(":", ""),4);
            }
        }

        private void calendarEnvio_DateSelected(object sender, DateRangeEventArgs e)
        {
            Irene.CampaignData campaign = GetCurrentCampaign();
            if (campaign != null)
            {
                // Stores the chosen day of the month and shows it in the label; picking the 15th
                // gives Day 15 and the text "15".
                txtDayEnvio.Text = "" + ( campaign.Day = calendarEnvio.SelectionStart.Day);
            }
        }

        /// <summary>
        /// ItemCheck fires before the box changes, so the new state comes from e.NewValue. The
        /// displayed alias is mapped back to the client code. The code is added only once, and
        /// Remove does nothing if the code is absent.
        /// </summary>
        private void listClientes_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            Irene.CampaignData campaign = GetCurrentCampaign();
            if (campaign != null)
            {
                Cliente cliente = ClientesInverso[((string)listClientes.Items[e.Index])];
                bool isChecked = e.NewValue == CheckState.Checked;
                if (isChecked && !(campaign.Clients.Contains(cliente.Code))) {
                    campaign.Clients.Add(cliente.Code);
                }
                if ( !isChecked ) {
                    campaign.Clients.Remove(cliente.Code);
                }
            }
        }
        /// <summary>
        /// Cleans the name by trimming it, replacing single quotes with double quotes and removing
        /// control characters. It rejects names shorter than three characters and exact,
        /// case-sensitive duplicates. The new campaign starts on day 1 with no clients and is
        /// selected, which loads it into the editors through SelectedIndexChanged. For example, "
        /// 'Ab'  " becomes "\"Ab\"", four characters, and is accepted.
        /// </summary>
        private Irene.CampaignData AddCampaign()
        {
            string campaignName = AppHelpers.RemoveControlChars(txtNewCampaign.Text.Trim().Replace("'","\""));
            if (campaignName.Length < 3)
            {
                AppHelpers.ShowOrQueueMessage("", true);
                return null;
            }
            foreach (Irene.CampaignData c in currentCampaigns)
            {
                if (c.Campaign == campaignName)
                {
                    AppHelpers.ShowOrQueueMessage("", true);
                    return null;
                }
            }
            Irene.CampaignData newCampaign = new Irene.CampaignData();
            newCampaign.Campaign = campaignName;
            newCampaign.Day = 1;
            newCampaign.Clients = new List<string>();
            currentCampaigns.Add(newCampaign);
            listCampaign.Items.Add(newCampaign.Campaign);
            listCampaign.SelectedIndex = listCampaign.Items.Count - 1;
            txtNewCampaign.Text = "";
            return newCampaign;
        }

        /// <summary>
        /// Removes the same index from both lists, then selects the item that moved into that slot,
        /// or the previous one when the last item was removed. With three items, deleting index 2
        /// selects index 1. Deleting the only item sets the index to -1, which clears the
        /// selection; the editors keep their text, but later edits have no campaign to go to.
        /// </summary>
        private void btnDeleteCampaign_Click(object sender, EventArgs e)
        {
            Irene.CampaignData campaign = GetCurrentCampaign();
            if (campaign != null)
            {
                int index = listCampaign.SelectedIndex;
                listCampaign.Items.RemoveAt(index);
                currentCampaigns.RemoveAt(index);
                if (listCampaign.Items.Count <= index)
                {
                    listCampaign.SelectedIndex = index - 1;
                }
                else
                {
                    listCampaign.SelectedIndex = index;
                }
                
            }
        }

        private void txtLogo_TextChanged(object sender, EventArgs e)
        {
            Irene.CampaignData campaign = GetCurrentCampaign();
            if (campaign != null)
            {
                campaign.ImageHeader = txtImageHeader.Text;
            }
        }

        private void txtImageFooter_TextChanged(object sender, EventArgs e)
        {
            Irene.CampaignData campaign = GetCurrentCampaign();
            if (campaign != null)
            {
                campaign.ImageFooter = txtImageFooter.Text;
            }
        }

        private void btnFilter_Click(object sender, EventArgs e)
        {
            Irene.CampaignData campaign = GetCurrentCampaign();
            if (campaign != null)
            {
                FillCheckList(campaign);
            }
        }

        private void txtFilter_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                btnFilter_Click(null, null);
            }
        }

        private void txtNewCampaign_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                btnAddCampaign_Click(null, null);
            }
        }

        /// <summary>
        /// Creates a campaign named from txtNewCampaign and copies only the source's client codes
        /// into it. Body, images, day and hour keep AddCampaign's defaults. The list is then
        /// redrawn from the source campaign, whose membership now equals the copy's.
        /// </summary>
        private void btnCopy_Click(object sender, EventArgs e)
        {
            Irene.CampaignData campaign = GetCurrentCampaign();
            if (campaign != null)
            {
                Irene.CampaignData newCampaign = AddCampaign();
                if (newCampaign != null)
                {
                    newCampaign.Clients.Clear();
                    foreach (string s in campaign.Clients)
                    {
                        newCampaign.Clients.Add(s);
                    }
                    FillCheckList(campaign);
                }
            }
        }

        /// <summary>
        /// Replaces the membership with every loaded client, whatever the current filter shows.
        /// </summary>
        private void btnSelectAll_Click(object sender, EventArgs e)
        {
            Irene.CampaignData campaign = GetCurrentCampaign();
            if (campaign != null)
            {
                campaign.Clients.Clear();
                foreach (Cliente cliente in this.currentClientes)
                {
                    campaign.Clients.Add(cliente.Code);
                }
                FillCheckList(campaign);
            }
        }

        private void btnAddCampaign_Click(object sender, EventArgs e)
        {
            AddCampaign();
        }

        /// <summary>
        /// Builds the installation id natively and asks the service for a key; a productId of -1
        /// yields the argument error without calling the service. A recognised error code shows a
        /// message and returns an empty string. The already-verified and not-found codes are shown
        /// without the contact-the-administrator suffix, with the flag false. Any exception gives
        /// the generic message. All other replies are returned as the key.
        /// </summary>
        internal string RequestLicenseKey(string name, string company, string phone, string email, string city, string country, string installationCode, string companyName, DateTime expiration, int productId)
        {
            KApplication.Welmevex.Welmevex service = new KApplication.Welmevex.Welmevex();
            string installationId = BuildInstallationId(installationCode, companyName);
            string key = "";
            try
            {
                if (productId != -1)
                {
                    key = service.GetKey(name, company, phone, email, city, country, installationId, DateTime.Now, expiration, productId);
                }
                else
                {
                    key = "ARGUMENTS_ERROR";
                }
                string error = GetLicenseErrorMessage(key);
                bool contactAdmin = true;
                if (key == "ALREADY_VERIFIED_ERROR" || key == "NO_FOUND_ERROR")
                {
                    contactAdmin = false;
                }
                if (error != "")
                {
                    AppHelpers.ShowOrQueueMessage(error + "." + (contactAdmin ? " Contacte el administrador" : ""), contactAdmin);
                    return "";
                }
            }
            catch (Exception)
            {
                AppHelpers.ShowOrQueueMessage("", true);
                return "";
            }
            return key;
        }

        /// <summary>
        /// Maps the service's fixed error codes to user messages. Any other text, including a real
        /// key, maps to an empty string, and callers read that as success.
        /// </summary>
        internal static string GetLicenseErrorMessage(string code)
        {
            if (code == "ARGUMENTS_ERROR")
            {
                return "Argumentos inválidos";
            }
            if (code == "EXPIRED_ERROR")
            {
                return "Licencia expirada";
            }
            if (code == "NO_FOUND_ERROR")
            {
                return "No hay datos predetermindados asociados con esta instalación. Agrege la información del Canal Integrador de forma manual";
            }
            if (code == "NO_SFIDF_ERROR")
            {
                return "Error de acceso: Instalación inválida";
            }
            if (code == "BLOCKED_ERROR")
            {
                return "Acceso denegado al comprobar llave";
            }
            if (code == "MAX_ACT_ERROR")
            {
                return "Máximo de activaciones alcanzado";
            }
            if (code == "DATES_MATCH_ERROR")
            {
                return "La fecha de su computadora no coincide con el servidor";
            }
            if (code == "ALREADY_VERIFIED_ERROR")
            {
                return "Licencia ya está verificada";
            }
            if (code == "SERVER_ERROR")
            {
                return "Error de comunicación";
            }
            if (code == "INTERNAL_ERROR")
            {
                return "Error interno de comunicación";
            }
            if (code == "TRIAL_USED_ERROR")
            {
                return "Máximo de instalaciones alcanzado";
            }
            return "";
        }

        private void SaveChanges_Click(object sender, EventArgs e)
        {
            SaveAll(true);
        }

        private void styleMenuItem_Click(object sender, EventArgs e)
        {
            AppHelpers.ExitApplication();
        }

        private void ShowMenuItem_Click(object sender, EventArgs e)
        {
            ShowForm();
        }

        /// <summary>
        /// Enter is swallowed so the box does not beep or pass the key on, and it acts like the OK
        /// button.
        /// </summary>
        private void txtAccessConfig_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                btnAccessConfig_Click(null, null);
            }
        }

        /// <summary>
        /// A correct password shows the configuration and install frames and hides the password
        /// overlay; a wrong one does the reverse. LoadSettings also calls this with the box's
        /// current text, so a stored password equal to that text unlocks the frames without a
        /// click.
        /// </summary>
        private void btnAccessConfig_Click(object sender, EventArgs e)
        {
            string password = GetConfigValue(PassConfigKey);
            frameAccessConfig.Visible = !(frameInstall.Visible = frameConfig.Visible = password == txtAccessConfig.Text);
        }

        private void exitMenuItem_Click(object sender, EventArgs e)
        {
            ExitTray();
        }

        private void iniciarToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AppHelpers.StartService();
        }

        private void detenerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AppHelpers.StopService();
        }

        /// <summary>
        /// Writes or removes the startup entry according to chkIrisAnnual each time the window
        /// closes.
        /// </summary>
        private void Config_FormClosed(object sender, FormClosedEventArgs e)
        {
            UpdateStartupEntry();
        }

        /// <summary>
        /// Checks the stored key, loads settings on success and hides the key overlay.
        /// </summary>
        private void VerifyLicense_Click(object sender, EventArgs e)
        {
            CheckLicense(true, true, true);
        }

        /// <summary>
        /// One-shot: ShowLicenseState enables it, and one second later it brings the form forward
        /// again and disables itself.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            this.BringToFront();
            timer1.Enabled = false;
        }

        private void CloseMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ReloadMenuItem_Click(object sender, EventArgs e)
        {
            LoadFromDatabase(true);
        }

        private void sendMenuItem_Click(object sender, EventArgs e)
        {
            AppHelpers.ServiceInstance.RunCampaigns();
        }

        private void btnInstall_Click(object sender, EventArgs e)
        {
            AppHelpers.InstallAndStartService();
        }

        private void btnUninstall_Click(object sender, EventArgs e)
        {
            AppHelpers.StopAndDeleteService();
        }

        /// <summary>
        /// Builds the license file path from the base directory, "License" and the assembly's
        /// configuration attribute with "CORECLASS_" removed; for example, "CORECLASS_X" gives
        /// BaseDirectory + "LicenseX". Indexing the first attribute throws when the assembly has no
        /// configuration attribute.
        /// </summary>
        private string GetLicenseFilePath()
        {
            AssemblyConfigurationAttribute[] attributes = (AssemblyConfigurationAttribute[])Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyConfigurationAttribute), false);
            return AppDomain.CurrentDomain.BaseDirectory + "License" + attributes[0].Configuration.Replace("CORECLASS_", "");
        }

        /// <summary>
        /// Without a license file and with no pending update, it shows the key overlay and takes
        /// the company name from the activation value. Otherwise verify checks the stored key and
        /// loads settings, and reload does the same while leaving the key overlay as it is.
        /// DoEvents lets the form paint before it is brought forward and timer1 is armed.
        /// </summary>
        private void ShowLicenseState(bool verify, bool reload)
        {
            PositionOverlayFrames();
            if (!File.Exists(GetLicenseFilePath()) && AppHelpers.PendingUpdateFile == "")
            {
                AppHelpers.CompanyName = GetActivationValue();
                frameKey.Visible = true;
            }
            else
            {
                if (verify)
                {
                    VerifyLicense_Click(null, null);
                }
                if (reload)
                {
                    CheckLicense(true, true, false);
                }
            }
            Application.DoEvents();
            this.BringToFront();
            timer1.Enabled = true;
        }

        /// <summary>
        /// Fills the expiration and version boxes, evaluates the password gate and loads the mail
        /// options. A stored connection string replaces the box's text only when it is not empty.
        /// The result of LoadFromDatabase becomes this method's result.
        /// </summary>
        private bool LoadSettings()
        {
            txtLastDate.Text = GetExpirationDate();
            txtVersion.Text = installedVersion;
            btnAccessConfig_Click(null, null);
            LoadOptions();
            string connectionString = GetConfigValue("ConnectionString");
            if (connectionString != "")
            {
                ConnectionStringTextBox.Text = connectionString;
            }
            return LoadFromDatabase(false);
        }

        /// <summary>
        /// Saves in a fixed order: mail options, the campaign table, the configuration password,
        /// then the connection string. With notify set it also stores the company code and, unless
        /// IsVerified is set, shows the saved message.
        /// </summary>
        private void SaveAll(bool notify)
        {
            SaveOptions();
            SaveClientes();
            SavePassConfig();
            SetConfigValue("ConnectionString", ConnectionStringTextBox.Text);
            if (notify)
            {
                StoreCompanyCode(AppHelpers.CompanyCode);
                if (!IsVerified)
                {
                    AppHelpers.ShowOrQueueMessage("", false);
                    IsVerified = false;
                }
            }
        }

        /// <summary>
        /// A pending update overrides the arguments: its file text becomes the key, its target
        /// becomes the connection string, and settings are always loaded. A valid key optionally
        /// loads settings, returning false if that load fails. After a pending update it saves with
        /// IsVerified briefly set so no message is shown. An invalid key shows the key overlay and
        /// an error. The pending file is cleared on both the valid and invalid paths.
        /// </summary>
        private bool CheckLicense(bool useStoredKey, bool loadSettings, bool hideKeyFrame)
        {
            if (AppHelpers.PendingUpdateFile != "")
            {
                useStoredKey = false;
                txtKey.Text = AppHelpers.PendingUpdateFile;
                ConnectionStringTextBox.Text = AppHelpers.PendingUpdateTarget;
                loadSettings = true;
            }
            bool valid;
            string key = txtKey.Text;
            if (useStoredKey)
            {
                valid = VerifyStoredKey();
            }
            else
            {
                valid = VerifyKey(key);
            }
            if (valid)
            {
                if (loadSettings && !LoadSettings())
                {
                    return false;
                }
                if (AppHelpers.PendingUpdateFile != "")
                {
                    frameKey.Visible = false;
                    IsVerified = true;
                    SaveAll(true);
                    IsVerified = false;
                }
                if (hideKeyFrame)
                {
                    frameKey.Visible = false;
                }
            }
            else
            {
                frameKey.Visible = true;
                AppHelpers.CompanyName = GetActivationValue();
                AppHelpers.ShowOrQueueMessage("", true);
            }
            AppHelpers.PendingUpdateFile = "";
            return valid;
        }
	}
}
