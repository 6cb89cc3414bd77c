/*
 * Hosts a settings window and tray icon for a scheduled mailing service. It reads and writes mail,
 * schedule, report-detail, station and connection settings through the native ReadSetting and
 * WriteSetting entry points. The form is locked behind a license key and an access password. On
 * load, InitForm either shows the key overlay or validates the license; a valid license lets
 * LoadAll fill every control and test the database connection. SaveAll writes everything back, and
 * the hour, day, detail and station lists are kept as delimited strings that their loaders parse
 * again. Run keeps the process alive behind the tray icon, and DownloadUpdate fetches an updater,
 * launches it and closes the form.
 */
namespace Norletia
{
    using FenviNia;
    using Microsoft.Win32;
    using Peltenor;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    internal class ConfigForm : Form
    {
        /// <summary>
        /// Stored value that ReadBoolSetting treats as true; WriteBoolSetting writes it for true
        /// and an empty string for false.
        /// </summary>
        internal const string TrueMark = "X";
        internal const string NotifyErrorsKey = "notifyErrors";
        internal const string CurrencySymbolKey = "currencyMainSymbol";
        private const string AllItemsText = "(Todas)";
        public const int ProductCode = 5811;
        public new const string ProductName = "IRIS";
        private const string LastUpdateKey = "lastUpdateWelmevex";
        internal const string UploadFileName = "upload.zip";
        internal const string UpdateFolderName = "UPDATE";
        internal const string UpdateExeName = "update.exe";
        internal static string ServicePeriodKey = "servicePeriod";
        /// <summary>
        /// Cleared just before Close in the update and key-verification paths, so whoever checks it
        /// after the form closes can tell those exits from a normal close.
        /// </summary>
        internal static bool KeepRunning = true;
        private IContainer components;
        private MaskedTextBox txtHoraEnvios;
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
        private Label label8;
        private TextBox txtCorreoOrigen;
        private Label label7;
        public TextBox connectionStringBox;
        private GroupBox frameRate;
        private CheckBox chkDomingo;
        private CheckBox chkSabado;
        private CheckBox chkJueves;
        private CheckBox chkViernes;
        private CheckBox chkMiercoles;
        private CheckBox chkMartes;
        private CheckBox chkLunes;
        private GroupBox frameEmail;
        private Label label3;
        private Label label5;
        private Label label6;
        private Label label4;
        private TextBox txtSemanas;
        private TextBox txtDias;
        private TextBox txtAnos;
        private TextBox txtMeses;
        private GroupBox frameDate;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem styleMenuItem;
        private ToolStripMenuItem sendMenuItem;
        private ToolStripMenuItem exitMenuItem;
        private NotifyIcon trayIcon;
        private Button btnTryMail;
        private ToolStripMenuItem detenerToolStripMenuItem;
        private ToolStripMenuItem iniciarToolStripMenuItem;
        private GroupBox frameDetails;
        private CheckBox chkCierreIris;
        private CheckBox chkVentasDiarias;
        private CheckBox chkInventario;
        private CheckBox chkVentas;
        private CheckBox chkVentasAnuales;
        private CheckBox chkVentasMensuales;
        private CheckBox chkVentasSemanales;
        private CheckBox chkExistenciaMenorAMinimo;
        private CheckBox chkFacturacionPorItem;
        private CheckBox chkFacturacionPorTipo;
        private GroupBox frameTime;
        private Button btnAddDate;
        private ListBox lstHours;
        private Button btnDeleteHour;
        private Label label19;
        private Timer bringToFrontTimer;
        private CheckBox chkShowCosto;
        private Label label1;
        private GroupBox frameConfig;
        private Peltenor.TranslatedRoundedBox btnPasswordReset;
        private Peltenor.TranslatedRoundedPanel kLabel1;
        private TextBox txtPassConfig;
        private Button btnClose;
        private Label label12;
        private TextBox textBox1;
        private Button btnSave;
        private CheckedListBox boxEsta;
        private GroupBox frameInstall;
        private Peltenor.TranslatedRoundedBox btnUpdate;
        private Peltenor.TranslatedRoundedBox btnNewKey2;
        private Label label15;
        private Label label18;
        private Button btnUninstall;
        private TextBox txtVersion;
        private TextBox txtLastDate;
        private CheckBox chkIrisAnnual;
        private Button btnInstall;
        private GroupBox frameKey;
        private Peltenor.TranslatedRoundedBox btnNewKey;
        private TextBox txtKey;
        private Peltenor.TranslatedRoundedPanel kLabel6;
        private GroupBox frameAccessConfig;
        private Peltenor.TranslatedRoundedBox btnAccessConfig;
        private TextBox textBox2;
        private TextBox txtAccessConfig;
        private Label label2;
        private TextBox txtCurrencySymbol;
        private Label label16;
        private Timer notifyTimer;
        private CheckBox chkCorreoNoSSL;
        /// <summary>
        /// Set by ReportFieldError and reset at the start of OnSaveClick, so it records whether any
        /// RequireField check failed during the current save attempt.
        /// </summary>
        private bool validationFailed;
        private static List<string> pendingItems = new List<string>();
        internal static string passConfigKey = "passConfig";
        /// <summary>
        /// Writable handle to the current user's Run key, opened lazily by ReadStartupEntry; the
        /// constructor reaches it through HideTray, so it is open before FormClosed uses it.
        /// </summary>
        private RegistryKey runKey;
        /// <summary>
        /// Read once from the executing assembly's file version info and shown in txtVersion by
        /// LoadAll.
        /// </summary>
        private static string productVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
        private static string fiscalInterop = AppHelpers.AppendPathEntries(new string[] { "Interop", "Fiscal" });
        /// <summary>
        /// When SaveAll(true) runs with this set, the generic confirmation message is skipped; key
        /// verification and pending-update saves set it first for that reason.
        /// </summary>
        internal bool configSaved;
        private TextBox spareTextBox = new TextBox();

        /// <summary>
        /// Native entry points used below for settings, keys, license state and install ids; every
        /// string parameter goes in as a BSTR and every string result comes back as an LPStr.
        /// </summary>
        [DllImport("Confx.dll", EntryPoint = "ic", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string ExtractSfidCode([MarshalAs(UnmanagedType.BStr)] string installId, [MarshalAs(UnmanagedType.BStr)] string serial);

        [DllImport("Confx.dll", EntryPoint = "id", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string GetSerial();

        [DllImport("Confx.dll", EntryPoint = "ie", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string GetMachineId();

        [DllImport("Confx.dll", EntryPoint = "ig", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool VerifyLicense([MarshalAs(UnmanagedType.BStr)] string key);

        [DllImport("Confx.dll", EntryPoint = "ih", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern void ResetStoredKey([MarshalAs(UnmanagedType.BStr)] string key);

        [DllImport("Confx.dll", EntryPoint = "ii", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern void StoreKey([MarshalAs(UnmanagedType.BStr)] string key);

        [DllImport("Confx.dll", EntryPoint = "ij", CallingConvention = CallingConvention.StdCall)]
        internal static extern bool IsLicenseValid();

        [DllImport("Confx.dll", EntryPoint = "ik", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string GetLicenseExpiry();

        [DllImport("Confx.dll", EntryPoint = "il", CallingConvention = CallingConvention.StdCall)]
        internal static extern void ResetLicense();

        [DllImport("Confx.dll", EntryPoint = "im", CallingConvention = CallingConvention.StdCall)]
        internal static extern void ClearCache([MarshalAs(UnmanagedType.BStr)] string key);

        [DllImport("Confx.dll", EntryPoint = "io", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string ReadSetting([MarshalAs(UnmanagedType.BStr)] string name);

        [DllImport("Confx.dll", EntryPoint = "ip", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern void WriteSetting([MarshalAs(UnmanagedType.BStr)] string name, [MarshalAs(UnmanagedType.BStr)] string value);

        [DllImport("Confx.dll", EntryPoint = "iq", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string ReadKey();

        [DllImport("Confx.dll", EntryPoint = "\u000B\u0006\t\u000C\u000B\u0002\t", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string ReadInstallId();

        [DllImport("Confx.dll", EntryPoint = "it", CallingConvention = CallingConvention.StdCall)]
        internal static extern void StoreInstallId([MarshalAs(UnmanagedType.BStr)] string installId);

        [DllImport("Confx.dll", EntryPoint = "iu", CallingConvention = CallingConvention.StdCall)]
        internal static extern void ResetInstall();

        /// <summary>
        /// HideTray both hides the designer-visible tray icon and opens the Run registry key, which
        /// Run, UpdateStartupEntry and ReadStartupEntry depend on.
        /// </summary>
        internal ConfigForm()
        {
            this.InitializeComponent();
            this.HideTray();
            if ((typeof(NativeLibraries).Name == "Debug"))
            {
                this.Text += " [Interno]";
            }
        }

        /// <summary>
        /// Reads the stored selection by name and lets FillCombo pick the matching item, or the
        /// first item when none matches.
        /// </summary>
        internal static void FillComboFromSetting(ICollection items, ComboBox combo, string settingName)
        {
            ConfigForm.FillCombo(items, combo, ConfigForm.ReadSetting(settingName));
        }

        internal static bool ReadBoolSetting(string name)
        {
            return ConfigForm.ReadSetting(name) == TrueMark;
        }

        internal static void WriteBoolSetting(string name, bool value)
        {
            ConfigForm.WriteSetting(name, value ? TrueMark : "");
        }

        internal static int ReadIntSetting(string name)
        {
            return ConfigForm.ReadIntSettingWithDefault(name, 0);
        }

        /// <summary>
        /// An unparseable value falls back to defaultValue, while a stored -1 is reported as 0; for
        /// example "" gives the default, "-1" gives 0 and "15" gives 15.
        /// </summary>
        internal static int ReadIntSettingWithDefault(string name, int defaultValue)
        {
            int value;
            if (int.TryParse(ConfigForm.ReadSetting(name), out value))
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
        /// An empty stored value is replaced by defaultValue, so a setting written as an empty
        /// string can't be told apart from a missing one.
        /// </summary>
        internal static string ReadStringSetting(string name, string defaultValue)
        {
            string value = ConfigForm.ReadSetting(name);
            if ((value == ""))
            {
                return defaultValue;
            }
            return value;
        }

        /// <summary>
        /// Expects a colon-delimited list with colons at both ends; ":A:B:" contains "B" but not
        /// "A:B", and a list without the outer colons misses its first and last items.
        /// </summary>
        internal static bool ContainsItem(string list, string item)
        {
            return (list.IndexOf(":" + item + ":") >= 0);
        }

        private void ShowConfig()
        {
            this.Visible = true;
            this.Activate();
        }

        /// <summary>
        /// Called from LoadAll; SaveSettings writes the same four groups back in the same order.
        /// </summary>
        private void LoadSettings()
        {
            this.LoadHours();
            this.LoadDays();
            this.LoadDetails();
            this.LoadMail();
        }

        private void SaveSettings()
        {
            this.SaveHours();
            this.SaveDays();
            this.SaveDetails();
            this.SaveMail();
        }

        /// <summary>
        /// Parses "HoraEnvios" as fixed six-character entries "HH:MM;" as written by SaveHours;
        /// "08:30;17:00;" yields "08:30" at offset 0 and "17:00" at offset 6, then stops at 12.
        /// Entries are appended, so items already in the list stay.
        /// </summary>
        private void LoadHours()
        {
            string hours = ConfigForm.ReadSetting("HoraEnvios");
            for (int x = 0; (x < hours.Length); x += 6)
            {
                this.lstHours.Items.Add(hours.Substring(x, 5));
            }
            this.txtCurrencySymbol.Text = ConfigForm.ReadSetting(CurrencySymbolKey);
        }

        /// <summary>
        /// An empty list gets "00:00" added both to the stored string and to the visible list, so
        /// the stored schedule always has at least one hour.
        /// </summary>
        private void SaveHours()
        {
            if (this.lstHours.Items.Count == 0)
            {
                this.lstHours.Items.Add("00:00");
            }
            string hours = "";
            foreach (string hour in this.lstHours.Items)
            {
                // Each hour is followed by ";" so every entry is exactly six characters, the
                // stride LoadHours reads back.
                hours = hours + hour + ";";
            }
            ConfigForm.WriteSetting("HoraEnvios", hours);
            {
                string symbol = this.txtCurrencySymbol.Text;
                if (symbol == "")
                {
                    // A blank currency box is stored as "$" rather than empty.
                    symbol = "$";
                }
                ConfigForm.WriteSetting(CurrencySymbolKey, symbol);
            }
        }

        private void EnsureDefaultHour()
        {
            if (this.lstHours.Items.Count == 0)
            {
                this.lstHours.Items.Add("00:00");
            }
        }

        private void RemoveSelectedHour()
        {
            if ((this.lstHours.SelectedIndex >= 0))
            {
                this.lstHours.Items.RemoveAt(this.lstHours.SelectedIndex);
            }
        }

        /// <summary>
        /// Accepts only five-character "HH:MM" text whose digits, read as HHMM, are at most 2399
        /// with minutes at most 59; "08:30" becomes 830 and passes, "24:00" becomes 2400 and fails,
        /// "12:75" fails on 75. At most five hours are allowed, and duplicates are not checked.
        /// </summary>
        private void AddHour()
        {
            // The length test comes first and short-circuits, so Convert.ToInt16 only sees text
            // that is already five characters long.
            if (((this.txtHoraEnvios.Text.Length != 5) || ((Convert.ToInt16(this.txtHoraEnvios.Text.Replace(":", "")) > 2399) || ((Convert.ToInt16(this.txtHoraEnvios.Text.Replace(":", "")) % 100) > 59))))
            {
                AppHelpers.ShowOrQueueMessage("", true);
                return;
            }

            if ((this.lstHours.Items.Count >= 5))
            {
                AppHelpers.ShowOrQueueMessage("", true);
                return;
            }

            this.lstHours.Items.Add(this.txtHoraEnvios.Text);
            this.txtHoraEnvios.Text = "";
        }

        /// <summary>
        /// Every child of frameRate is cast to CheckBox, so a non-CheckBox control added to that
        /// group would throw here and in LoadDays. Each checked day adds its AccessibleDescription
        /// plus ";", e.g. "Lunes;Viernes;".
        /// </summary>
        private void SaveDays()
        {
            string days = "";
            foreach (Control x in this.frameRate.Controls)
            {
                if (((CheckBox)x).Checked)
                {
                    days = (days + (x.AccessibleDescription + ";"));
                }
            }
            ConfigForm.WriteSetting("doDays", days);
        }

        private void LoadDays()
        {
            string days = ConfigForm.ReadSetting("doDays");
            foreach (Control x in this.frameRate.Controls)
            {
                ((CheckBox)x).Checked = (days.IndexOf((x.AccessibleDescription + ";")) >= 0);
            }
        }

        /// <summary>
        /// Moves the key and password frames to the form's top-left; both are nearly the full
        /// client size, so either one covers the settings groups while visible.
        /// </summary>
        private void ResetFramePositions()
        {
            this.frameAccessConfig.Location = this.frameKey.Location = new Point(2, 3);
        }

        /// <summary>
        /// Runs when the form closes. A checked box writes the quoted executable path under
        /// "IrisAnnual" and starts the service process with an empty argument. An unchecked box
        /// deletes that value, and any exception from the delete, such as a missing value, is
        /// swallowed.
        /// </summary>
        private void UpdateStartupEntry()
        {
            if (this.chkIrisAnnual.Checked)
            {
                this.runKey.SetValue("IrisAnnual", ("\"" + (Application.ExecutablePath + "\"")));
                AppHelpers.RunServiceProcess("");
                return;
            }

            try
            {
                this.runKey.DeleteValue("IrisAnnual");
            }
            catch (Exception)
            {
            }
        }

        private void ExitApplication()
        {
            this.trayIcon.Visible = false;
            Application.Exit();
        }

        /// <summary>
        /// With no startup entry and the service enabled, the work goes to a separate service
        /// process started with "-config", and this call returns without a message loop. Otherwise
        /// the tray icon is shown and Application.Run keeps the thread pumping messages until
        /// ExitApplication calls Application.Exit.
        /// </summary>
        public void Run()
        {
            if ((!this.ReadStartupEntry() && AppHelpers.ServiceEnabled))
            {
                AppHelpers.RunServiceProcess("-config");
                return;
            }

            this.trayIcon.Visible = true;
            if (ConfigForm.ReadBoolSetting(NotifyErrorsKey))
            {
                this.notifyTimer.Start();
            }

            Application.Run();
        }

        public void HideTray()
        {
            this.trayIcon.Visible = false;
            this.ReadStartupEntry();
        }

        /// <summary>
        /// Opens the Run key only on first use and syncs the checkbox to whether the "IrisAnnual"
        /// value exists; the return value is that same presence.
        /// </summary>
        private bool ReadStartupEntry()
        {
            this.runKey ??= Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            this.chkIrisAnnual.Checked = (this.runKey.GetValue("IrisAnnual") != null);
            return this.chkIrisAnnual.Checked;
        }

        private void OnUpdateClick(object sender, EventArgs e)
        {
            this.DownloadUpdate();
        }

        /// <summary>
        /// Both verify buttons share this handler. Only btnNewKey2 parses txtLastDate as yyyy-MM-dd
        /// for the expiry, and ParseExact throws if the box holds anything else; the other button
        /// passes DateTime.MinValue.
        /// </summary>
        private void OnVerifyKeyClick(object sender, EventArgs e)
        {
            string key = ConfigForm.ReadKey();
            if (key == "")
            {
                AppHelpers.ShowOrQueueMessage("", true);
                return;
            }

            DateTime expiry = (sender == (object)this.btnNewKey2) ? DateTime.ParseExact(this.txtLastDate.Text, "yyyy-MM-dd", null) : DateTime.MinValue;
            // With no company name yet, a connection built from Update\Connect.update is opened
            // only for its side effect of filling the company info, then closed straight away.
            if (AppHelpers.CompanyName == "")
            {
                string connectionString = AppHelpers.ReadFileText(AppHelpers.GetExecutableDirectory() + "\\Update\\Connect.update");
                if (connectionString != "")
                {
                    SqlConnection connection = AppHelpers.OpenWithCompanyInfo(connectionString);
                    if (connection != null)
                    {
                        connection.Close();
                    }
                }
            }

            // RequestKey returns an empty string on any service error or error code, and that
            // stops verification here.
            this.txtKey.Text = this.RequestKey("", "", "", "", "", "", key, AppHelpers.CompanyName, expiry, ProductCode);
            if (this.txtKey.Text == "")
            {
                return;
            }

            // Clearing the pending update first matters because ValidateLicense would otherwise
            // replace txtKey with the pending file value before verifying.
            AppHelpers.PendingUpdateFile = "";
            AppHelpers.PendingUpdateTarget = "";
            if (this.ValidateLicense(false, false, true))
            {
                ConfigForm.WriteSetting("specialCode", "");
            }

            // From the installed-service panel a good key also saves everything with the
            // confirmation suppressed, shows its own message and closes the form with KeepRunning
            // cleared.
            if (sender == (object)this.btnNewKey2)
            {
                this.configSaved = true;
                this.SaveAll(true);
                AppHelpers.ShowOrQueueMessage("", false);
                KeepRunning = false;
                this.Close();
            }
        }

        /// <summary>
        /// Sends the product name and the last applied update id, so only a newer package is
        /// returned; a null URL means no update and gives an informational message. The package zip
        /// is downloaded and extracted into the UPDATE folder. Its copy of the application file is
        /// renamed to update.exe, the new id is recorded, settings are saved, and the updater is
        /// started before this form closes.
        /// </summary>
        internal void DownloadUpdate()
        {
            KApplication.Welmevex.Welmevex service = new KApplication.Welmevex.Welmevex();
            string lastUpdate = ConfigForm.ReadSetting(LastUpdateKey);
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

            // The URL comes back scrambled and must be unscrambled before WebClient can use it.
            update.upl_URL = AppHelpers.UnscrambleText(update.upl_URL);
            using WebClient client = new WebClient();
            // Old files from an earlier attempt are removed first, so neither the download nor the
            // later File.Move runs into a leftover file.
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

            AppHelpers.ExtractArchive(AppHelpers.AppDirectory + "\\" + UploadFileName, AppHelpers.AppDirectory + "\\" + UpdateFolderName);
            File.Delete(UploadFileName);
            File.Move(UpdateFolderName + "\\" + AppHelpers.AppFileName, UpdateExeName);
            // The id is recorded only after the extract and rename succeed, so a failed download
            // is offered again next time.
            ConfigForm.WriteSetting(LastUpdateKey, update.upl_ID);
            this.SaveAll(true);
            // Spaces in the application file name are replaced by "%SPC%", so the name reaches
            // update.exe as a single argument.
            AppHelpers.StartProcess("", UpdateExeName, AppHelpers.FinishUploadCommand + " " + AppHelpers.AppFileName.Replace(" ", "%SPC%"), false);
            KeepRunning = false;
            this.Close();
        }

        /// <summary>
        /// Returns product unchanged when the stored install id matches the company name, and ""
        /// otherwise. With no stored id it asks the license service for one; that step is skipped
        /// when running as SYSTEM. A matching answer is stored and the cache for the company code
        /// is cleared, so the service is called only once per installation.
        /// </summary>
        internal static string CheckLicense(string product)
        {
            string installId = ConfigForm.ReadInstallId();
            string expected = AppHelpers.CompanyName;
            if ((expected == ""))
            {
                return "";
            }

            if ((installId != ""))
            {
                if ((installId != expected))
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

                installId = ConfigForm.GetSfidCode(AppHelpers.CompanyCode, AppHelpers.CompanyName);
                if ((installId != expected))
                {
                    return "";
                }

                ConfigForm.StoreInstallId(installId);
                ConfigForm.ClearCache(AppHelpers.CompanyCode);
            }
            return product;
        }

        /// <summary>
        /// Sends the native code to the service; a known error code is logged with a contact hint
        /// and gives "". Otherwise the numeric reply is integer-divided by 317, so "3170" gives
        /// "10" and "3200" also gives "10". A non-numeric reply or a network failure throws inside
        /// the try and also gives "".
        /// </summary>
        internal static string GetSfidCode(string installId, string serial)
        {
            KApplication.Welmevex.Welmevex service = new KApplication.Welmevex.Welmevex();
            string code = ConfigForm.ExtractSfidCode(installId, serial);
            string result = "";
            try
            {
                result = service.ExtractSFID(code, DateTime.Now, ProductCode);
                string message = ConfigForm.GetLicenseErrorMessage(result);
                if (message != "")
                {
                    AppHelpers.LogAndNotify(message + ". Contacte el administrador", true);
                    return "";
                }
                int sfid = int.Parse(result) / 317;
                return sfid.ToString();
            }
            catch
            {
                AppHelpers.LogAndNotify("Error al tratar de conectar al servicio", true);
                return "";
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control. The AccessibleDescription of each day and detail checkbox is the
        /// token stored in "doDays" and "doConfig", so renaming one breaks loading of saved
        /// settings. The sub-report boxes start disabled until their parent is checked, the config
        /// and install groups start hidden until the access password matches, and frameKey is added
        /// first so it sits above frameAccessConfig.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.txtHoraEnvios = new MaskedTextBox();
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
            this.connectionStringBox = new TextBox();
            this.frameRate = new GroupBox();
            this.chkDomingo = new CheckBox();
            this.chkSabado = new CheckBox();
            this.chkJueves = new CheckBox();
            this.chkViernes = new CheckBox();
            this.chkMiercoles = new CheckBox();
            this.chkMartes = new CheckBox();
            this.chkLunes = new CheckBox();
            this.frameEmail = new GroupBox();
            this.label3 = new Label();
            this.label5 = new Label();
            this.label6 = new Label();
            this.label4 = new Label();
            this.txtSemanas = new TextBox();
            this.txtDias = new TextBox();
            this.txtAnos = new TextBox();
            this.txtMeses = new TextBox();
            this.frameDate = new GroupBox();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.styleMenuItem = new ToolStripMenuItem();
            this.sendMenuItem = new ToolStripMenuItem();
            this.iniciarToolStripMenuItem = new ToolStripMenuItem();
            this.detenerToolStripMenuItem = new ToolStripMenuItem();
            this.exitMenuItem = new ToolStripMenuItem();
            this.trayIcon = new NotifyIcon(this.components);
            this.btnTryMail = new Button();
            this.frameDetails = new GroupBox();
            this.chkCierreIris = new CheckBox();
            this.chkVentasAnuales = new CheckBox();
            this.chkVentasMensuales = new CheckBox();
            this.chkVentasSemanales = new CheckBox();
            this.chkFacturacionPorItem = new CheckBox();
            this.chkFacturacionPorTipo = new CheckBox();
            this.chkExistenciaMenorAMinimo = new CheckBox();
            this.chkVentasDiarias = new CheckBox();
            this.chkShowCosto = new CheckBox();
            this.chkInventario = new CheckBox();
            this.chkVentas = new CheckBox();
            this.frameTime = new GroupBox();
            this.label19 = new Label();
            this.lstHours = new ListBox();
            this.btnDeleteHour = new Button();
            this.btnAddDate = new Button();
            this.label1 = new Label();
            this.bringToFrontTimer = new Timer(this.components);
            this.frameConfig = new GroupBox();
            this.txtCurrencySymbol = new TextBox();
            this.txtPassConfig = new TextBox();
            this.btnClose = new Button();
            this.label16 = new Label();
            this.label12 = new Label();
            this.textBox1 = new TextBox();
            this.btnSave = new Button();
            this.boxEsta = new CheckedListBox();
            this.frameInstall = new GroupBox();
            this.label15 = new Label();
            this.label18 = new Label();
            this.btnUninstall = new Button();
            this.txtVersion = new TextBox();
            this.txtLastDate = new TextBox();
            this.chkIrisAnnual = new CheckBox();
            this.btnInstall = new Button();
            this.frameKey = new GroupBox();
            this.txtKey = new TextBox();
            this.frameAccessConfig = new GroupBox();
            this.textBox2 = new TextBox();
            this.txtAccessConfig = new TextBox();
            this.label2 = new Label();
            this.notifyTimer = new Timer(this.components);
            this.chkCorreoNoSSL = new CheckBox();
            this.btnNewKey = new Peltenor.TranslatedRoundedBox();
            this.kLabel6 = new Peltenor.TranslatedRoundedPanel();
            this.btnAccessConfig = new Peltenor.TranslatedRoundedBox();
            this.btnPasswordReset = new Peltenor.TranslatedRoundedBox();
            this.kLabel1 = new Peltenor.TranslatedRoundedPanel();
            this.btnUpdate = new Peltenor.TranslatedRoundedBox();
            this.btnNewKey2 = new Peltenor.TranslatedRoundedBox();
            this.frameRate.SuspendLayout();
            this.frameEmail.SuspendLayout();
            this.frameDate.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.frameDetails.SuspendLayout();
            this.frameTime.SuspendLayout();
            this.frameConfig.SuspendLayout();
            this.frameInstall.SuspendLayout();
            this.frameKey.SuspendLayout();
            this.frameAccessConfig.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtHoraEnvios
            // 
            this.txtHoraEnvios.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtHoraEnvios.Location = new Point(52, 114);
            this.txtHoraEnvios.Mask = "00:00";
            this.txtHoraEnvios.Name = "txtHoraEnvios";
            this.txtHoraEnvios.Size = new Size(34, 20);
            this.txtHoraEnvios.TabIndex = 38;
            this.txtHoraEnvios.ValidatingType = typeof(DateTime);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label9.ForeColor = Color.White;
            this.label9.Location = new Point(6, 94);
            this.label9.Name = "label9";
            this.label9.Size = new Size(73, 13);
            this.label9.TabIndex = 31;
            this.label9.Text = "Agregar Hora:";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label14.Location = new Point(6, 114);
            this.label14.Name = "label14";
            this.label14.Size = new Size(40, 13);
            this.label14.TabIndex = 55;
            this.label14.Text = "Asunto";
            // 
            // txtAsunto
            // 
            this.txtAsunto.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtAsunto.Location = new Point(83, 112);
            this.txtAsunto.MaxLength = 128;
            this.txtAsunto.Name = "txtAsunto";
            this.txtAsunto.Size = new Size(210, 20);
            this.txtAsunto.TabIndex = 54;
            // 
            // txtCorreoDestino
            // 
            this.txtCorreoDestino.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtCorreoDestino.Location = new Point(83, 140);
            this.txtCorreoDestino.MaxLength = 128;
            this.txtCorreoDestino.Multiline = true;
            this.txtCorreoDestino.Name = "txtCorreoDestino";
            this.txtCorreoDestino.Size = new Size(210, 23);
            this.txtCorreoDestino.TabIndex = 52;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new Point(6, 143);
            this.label13.Name = "label13";
            this.label13.Size = new Size(55, 13);
            this.label13.TabIndex = 53;
            this.label13.Text = "Enviar a...";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new Point(137, 84);
            this.label11.Name = "label11";
            this.label11.Size = new Size(61, 13);
            this.label11.TabIndex = 51;
            this.label11.Text = "Contraseña";
            // 
            // txtPuerto
            // 
            this.txtPuerto.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtPuerto.Location = new Point(83, 81);
            this.txtPuerto.MaxLength = 3;
            this.txtPuerto.Multiline = true;
            this.txtPuerto.Name = "txtPuerto";
            this.txtPuerto.Size = new Size(48, 23);
            this.txtPuerto.TabIndex = 48;
            this.txtPuerto.KeyPress += new KeyPressEventHandler(this.OnDigitKeyPress);
            // 
            // txtPassword
            // 
            this.txtPassword.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtPassword.Location = new Point(210, 81);
            this.txtPassword.MaxLength = 128;
            this.txtPassword.Multiline = true;
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new Size(83, 23);
            this.txtPassword.TabIndex = 46;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new Point(6, 84);
            this.label10.Name = "label10";
            this.label10.Size = new Size(38, 13);
            this.label10.TabIndex = 47;
            this.label10.Text = "Puerto";
            // 
            // txtSMTP
            // 
            this.txtSMTP.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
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
            this.label8.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new Point(6, 52);
            this.label8.Name = "label8";
            this.label8.Size = new Size(37, 13);
            this.label8.TabIndex = 45;
            this.label8.Text = "SMTP";
            // 
            // txtCorreoOrigen
            // 
            this.txtCorreoOrigen.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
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
            this.label7.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new Point(6, 23);
            this.label7.Name = "label7";
            this.label7.Size = new Size(61, 13);
            this.label7.TabIndex = 43;
            this.label7.Text = "Enviar de...";
            // 
            // connectionStringBox
            // 
            this.connectionStringBox.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.connectionStringBox.Location = new Point(142, 477);
            this.connectionStringBox.MaxLength = 512;
            this.connectionStringBox.Multiline = true;
            this.connectionStringBox.Name = "txtStringConnection";
            this.connectionStringBox.Size = new Size(60, 31);
            this.connectionStringBox.TabIndex = 61;
            // 
            // frameRate
            // 
            this.frameRate.Controls.Add(this.chkDomingo);
            this.frameRate.Controls.Add(this.chkSabado);
            this.frameRate.Controls.Add(this.chkJueves);
            this.frameRate.Controls.Add(this.chkViernes);
            this.frameRate.Controls.Add(this.chkMiercoles);
            this.frameRate.Controls.Add(this.chkMartes);
            this.frameRate.Controls.Add(this.chkLunes);
            this.frameRate.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.frameRate.ForeColor = Color.White;
            this.frameRate.Location = new Point(316, 3);
            this.frameRate.Name = "frameRate";
            this.frameRate.Size = new Size(110, 180);
            this.frameRate.TabIndex = 67;
            this.frameRate.TabStop = false;
            this.frameRate.Text = "Días de Envio";
            // 
            // chkDomingo
            // 
            this.chkDomingo.AccessibleDescription = "Domingo";
            this.chkDomingo.AutoSize = true;
            this.chkDomingo.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkDomingo.Location = new Point(16, 158);
            this.chkDomingo.Name = "chkDomingo";
            this.chkDomingo.Size = new Size(68, 17);
            this.chkDomingo.TabIndex = 46;
            this.chkDomingo.Text = "Domingo";
            this.chkDomingo.UseVisualStyleBackColor = true;
            // 
            // chkSabado
            // 
            this.chkSabado.AccessibleDescription = "Sabado";
            this.chkSabado.AutoSize = true;
            this.chkSabado.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkSabado.Location = new Point(16, 135);
            this.chkSabado.Name = "chkSabado";
            this.chkSabado.Size = new Size(63, 17);
            this.chkSabado.TabIndex = 45;
            this.chkSabado.Text = "Sábado";
            this.chkSabado.UseVisualStyleBackColor = true;
            // 
            // chkJueves
            // 
            this.chkJueves.AccessibleDescription = "Jueves";
            this.chkJueves.AutoSize = true;
            this.chkJueves.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkJueves.Location = new Point(16, 89);
            this.chkJueves.Name = "chkJueves";
            this.chkJueves.Size = new Size(60, 17);
            this.chkJueves.TabIndex = 44;
            this.chkJueves.Text = "Jueves";
            this.chkJueves.UseVisualStyleBackColor = true;
            // 
            // chkViernes
            // 
            this.chkViernes.AccessibleDescription = "Viernes";
            this.chkViernes.AutoSize = true;
            this.chkViernes.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkViernes.Location = new Point(16, 112);
            this.chkViernes.Name = "chkViernes";
            this.chkViernes.Size = new Size(61, 17);
            this.chkViernes.TabIndex = 43;
            this.chkViernes.Text = "Viernes";
            this.chkViernes.UseVisualStyleBackColor = true;
            // 
            // chkMiercoles
            // 
            this.chkMiercoles.AccessibleDescription = "Miercoles";
            this.chkMiercoles.AutoSize = true;
            this.chkMiercoles.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkMiercoles.Location = new Point(16, 66);
            this.chkMiercoles.Name = "chkMiercoles";
            this.chkMiercoles.Size = new Size(71, 17);
            this.chkMiercoles.TabIndex = 42;
            this.chkMiercoles.Text = "Miércoles";
            this.chkMiercoles.UseVisualStyleBackColor = true;
            // 
            // chkMartes
            // 
            this.chkMartes.AccessibleDescription = "Martes";
            this.chkMartes.AutoSize = true;
            this.chkMartes.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkMartes.Location = new Point(16, 43);
            this.chkMartes.Name = "chkMartes";
            this.chkMartes.Size = new Size(58, 17);
            this.chkMartes.TabIndex = 41;
            this.chkMartes.Text = "Martes";
            this.chkMartes.UseVisualStyleBackColor = true;
            // 
            // chkLunes
            // 
            this.chkLunes.AccessibleDescription = "Lunes";
            this.chkLunes.AutoSize = true;
            this.chkLunes.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkLunes.Location = new Point(16, 20);
            this.chkLunes.Name = "chkLunes";
            this.chkLunes.Size = new Size(55, 17);
            this.chkLunes.TabIndex = 40;
            this.chkLunes.Text = "Lunes";
            this.chkLunes.UseVisualStyleBackColor = true;
            // 
            // frameEmail
            // 
            this.frameEmail.Controls.Add(this.chkCorreoNoSSL);
            this.frameEmail.Controls.Add(this.label7);
            this.frameEmail.Controls.Add(this.txtCorreoOrigen);
            this.frameEmail.Controls.Add(this.label13);
            this.frameEmail.Controls.Add(this.txtCorreoDestino);
            this.frameEmail.Controls.Add(this.label11);
            this.frameEmail.Controls.Add(this.txtPuerto);
            this.frameEmail.Controls.Add(this.txtAsunto);
            this.frameEmail.Controls.Add(this.label10);
            this.frameEmail.Controls.Add(this.label14);
            this.frameEmail.Controls.Add(this.txtSMTP);
            this.frameEmail.Controls.Add(this.txtPassword);
            this.frameEmail.Controls.Add(this.label8);
            this.frameEmail.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.frameEmail.ForeColor = Color.White;
            this.frameEmail.Location = new Point(2, 3);
            this.frameEmail.Name = "frameEmail";
            this.frameEmail.Size = new Size(308, 191);
            this.frameEmail.TabIndex = 68;
            this.frameEmail.TabStop = false;
            this.frameEmail.Text = "Opciones de Mensajería";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new Point(70, 24);
            this.label3.Name = "label3";
            this.label3.Size = new Size(26, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "dias";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new Point(70, 84);
            this.label5.Name = "label5";
            this.label5.Size = new Size(37, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "meses";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new Point(71, 114);
            this.label6.Name = "label6";
            this.label6.Size = new Size(30, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "años";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new Point(70, 53);
            this.label4.Name = "label4";
            this.label4.Size = new Size(49, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "semanas";
            // 
            // txtSemanas
            // 
            this.txtSemanas.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtSemanas.Location = new Point(19, 50);
            this.txtSemanas.MaxLength = 4;
            this.txtSemanas.Name = "txtSemanas";
            this.txtSemanas.Size = new Size(45, 20);
            this.txtSemanas.TabIndex = 1;
            this.txtSemanas.KeyPress += new KeyPressEventHandler(this.OnDigitKeyPress);
            // 
            // txtDias
            // 
            this.txtDias.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtDias.Location = new Point(19, 21);
            this.txtDias.MaxLength = 4;
            this.txtDias.Name = "txtDias";
            this.txtDias.Size = new Size(45, 20);
            this.txtDias.TabIndex = 1;
            this.txtDias.KeyPress += new KeyPressEventHandler(this.OnDigitKeyPress);
            // 
            // txtAnos
            // 
            this.txtAnos.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtAnos.Location = new Point(20, 111);
            this.txtAnos.MaxLength = 4;
            this.txtAnos.Name = "txtAnos";
            this.txtAnos.Size = new Size(45, 20);
            this.txtAnos.TabIndex = 2;
            this.txtAnos.KeyPress += new KeyPressEventHandler(this.OnDigitKeyPress);
            // 
            // txtMeses
            // 
            this.txtMeses.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtMeses.Location = new Point(19, 81);
            this.txtMeses.MaxLength = 4;
            this.txtMeses.Name = "txtMeses";
            this.txtMeses.Size = new Size(45, 20);
            this.txtMeses.TabIndex = 2;
            this.txtMeses.KeyPress += new KeyPressEventHandler(this.OnDigitKeyPress);
            // 
            // frameDate
            // 
            this.frameDate.Controls.Add(this.txtMeses);
            this.frameDate.Controls.Add(this.txtAnos);
            this.frameDate.Controls.Add(this.txtDias);
            this.frameDate.Controls.Add(this.txtSemanas);
            this.frameDate.Controls.Add(this.label4);
            this.frameDate.Controls.Add(this.label6);
            this.frameDate.Controls.Add(this.label5);
            this.frameDate.Controls.Add(this.label3);
            this.frameDate.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.frameDate.ForeColor = Color.White;
            this.frameDate.Location = new Point(432, 189);
            this.frameDate.Name = "frameDate";
            this.frameDate.Size = new Size(157, 142);
            this.frameDate.TabIndex = 70;
            this.frameDate.TabStop = false;
            this.frameDate.Text = "Procesar los últimos...";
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
            this.styleMenuItem.Click += new EventHandler(this.OnConfigureMenuClick);
            // 
            // sendMenuItem
            // 
            this.sendMenuItem.Name = "sendMenuItem";
            this.sendMenuItem.Size = new Size(179, 22);
            this.sendMenuItem.Text = "Enviar Mensaje Ahora";
            this.sendMenuItem.Click += new EventHandler(this.OnSendNowClick);
            // 
            // iniciarToolStripMenuItem
            // 
            this.iniciarToolStripMenuItem.Name = "iniciarToolStripMenuItem";
            this.iniciarToolStripMenuItem.Size = new Size(179, 22);
            this.iniciarToolStripMenuItem.Text = "Iniciar Servicio";
            this.iniciarToolStripMenuItem.Click += new EventHandler(this.OnStartServiceClick);
            // 
            // detenerToolStripMenuItem
            // 
            this.detenerToolStripMenuItem.Name = "detenerToolStripMenuItem";
            this.detenerToolStripMenuItem.Size = new Size(179, 22);
            this.detenerToolStripMenuItem.Text = "Detener Servicio";
            this.detenerToolStripMenuItem.Click += new EventHandler(this.OnStopServiceClick);
            // 
            // exitMenuItem
            // 
            this.exitMenuItem.Name = "exitMenuItem";
            this.exitMenuItem.Size = new Size(179, 22);
            this.exitMenuItem.Text = "Salir";
            this.exitMenuItem.Click += new EventHandler(this.OnExitMenuClick);
            // 
            // trayIcon
            // 
            this.trayIcon.ContextMenuStrip = this.contextMenuStrip1;
            this.trayIcon.Icon = KApplication.Resources.nmsicon;
            this.trayIcon.Text = "Aplicaciones de Terceros: IrisAnnual";
            this.trayIcon.Visible = true;
            // 
            // btnTryMail
            // 
            this.btnTryMail.BackColor = Color.FromArgb(122, 162, 248);
            this.btnTryMail.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnTryMail.ForeColor = Color.White;
            this.btnTryMail.Location = new Point(836, 297);
            this.btnTryMail.Name = "btnTryMail";
            this.btnTryMail.Size = new Size(169, 34);
            this.btnTryMail.TabIndex = 64;
            this.btnTryMail.Text = "Probar e-mail";
            this.btnTryMail.UseVisualStyleBackColor = false;
            this.btnTryMail.Click += new EventHandler(this.OnTryMailClick);
            // 
            // frameDetails
            // 
            this.frameDetails.Controls.Add(this.chkCierreIris);
            this.frameDetails.Controls.Add(this.chkVentasAnuales);
            this.frameDetails.Controls.Add(this.chkVentasMensuales);
            this.frameDetails.Controls.Add(this.chkVentasSemanales);
            this.frameDetails.Controls.Add(this.chkFacturacionPorItem);
            this.frameDetails.Controls.Add(this.chkFacturacionPorTipo);
            this.frameDetails.Controls.Add(this.chkExistenciaMenorAMinimo);
            this.frameDetails.Controls.Add(this.chkVentasDiarias);
            this.frameDetails.Controls.Add(this.chkShowCosto);
            this.frameDetails.Controls.Add(this.chkInventario);
            this.frameDetails.Controls.Add(this.chkVentas);
            this.frameDetails.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.frameDetails.ForeColor = Color.White;
            this.frameDetails.Location = new Point(2, 194);
            this.frameDetails.Name = "frameDetails";
            this.frameDetails.Size = new Size(424, 137);
            this.frameDetails.TabIndex = 75;
            this.frameDetails.TabStop = false;
            this.frameDetails.Text = "Detalles";
            // 
            // chkCierreIris
            // 
            this.chkCierreIris.AccessibleDescription = "Cierre";
            this.chkCierreIris.AutoSize = true;
            this.chkCierreIris.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkCierreIris.Location = new Point(145, 19);
            this.chkCierreIris.Name = "chkCierreIris";
            this.chkCierreIris.Size = new Size(53, 17);
            this.chkCierreIris.TabIndex = 44;
            this.chkCierreIris.Text = "Cierre";
            this.chkCierreIris.UseVisualStyleBackColor = true;
            this.chkCierreIris.CheckedChanged += new EventHandler(this.OnCierreCheckedChanged);
            // 
            // chkVentasAnuales
            // 
            this.chkVentasAnuales.AccessibleDescription = "VentasAnuales";
            this.chkVentasAnuales.AutoSize = true;
            this.chkVentasAnuales.Enabled = false;
            this.chkVentasAnuales.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkVentasAnuales.Location = new Point(22, 110);
            this.chkVentasAnuales.Name = "chkVentasAnuales";
            this.chkVentasAnuales.Size = new Size(64, 17);
            this.chkVentasAnuales.TabIndex = 43;
            this.chkVentasAnuales.Text = "Anuales";
            this.chkVentasAnuales.UseVisualStyleBackColor = true;
            // 
            // chkVentasMensuales
            // 
            this.chkVentasMensuales.AccessibleDescription = "VentasMensuales";
            this.chkVentasMensuales.AutoSize = true;
            this.chkVentasMensuales.Enabled = false;
            this.chkVentasMensuales.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkVentasMensuales.Location = new Point(22, 88);
            this.chkVentasMensuales.Name = "chkVentasMensuales";
            this.chkVentasMensuales.Size = new Size(77, 17);
            this.chkVentasMensuales.TabIndex = 43;
            this.chkVentasMensuales.Text = "Mensuales";
            this.chkVentasMensuales.UseVisualStyleBackColor = true;
            // 
            // chkVentasSemanales
            // 
            this.chkVentasSemanales.AccessibleDescription = "VentasSemanales";
            this.chkVentasSemanales.AutoSize = true;
            this.chkVentasSemanales.Enabled = false;
            this.chkVentasSemanales.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkVentasSemanales.Location = new Point(22, 65);
            this.chkVentasSemanales.Name = "chkVentasSemanales";
            this.chkVentasSemanales.Size = new Size(78, 17);
            this.chkVentasSemanales.TabIndex = 43;
            this.chkVentasSemanales.Text = "Semanales";
            this.chkVentasSemanales.UseVisualStyleBackColor = true;
            // 
            // chkFacturacionPorItem
            // 
            this.chkFacturacionPorItem.AccessibleDescription = "FacturacionPorItem";
            this.chkFacturacionPorItem.AutoSize = true;
            this.chkFacturacionPorItem.Enabled = false;
            this.chkFacturacionPorItem.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkFacturacionPorItem.Location = new Point(151, 42);
            this.chkFacturacionPorItem.Name = "chkFacturacionPorItem";
            this.chkFacturacionPorItem.Size = new Size(91, 17);
            this.chkFacturacionPorItem.TabIndex = 43;
            this.chkFacturacionPorItem.Text = "Fact. por Item";
            this.chkFacturacionPorItem.UseVisualStyleBackColor = true;
            // 
            // chkFacturacionPorTipo
            // 
            this.chkFacturacionPorTipo.AccessibleDescription = "FacturacionPorTipo";
            this.chkFacturacionPorTipo.AutoSize = true;
            this.chkFacturacionPorTipo.Enabled = false;
            this.chkFacturacionPorTipo.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkFacturacionPorTipo.Location = new Point(151, 65);
            this.chkFacturacionPorTipo.Name = "chkFacturacionPorTipo";
            this.chkFacturacionPorTipo.Size = new Size(92, 17);
            this.chkFacturacionPorTipo.TabIndex = 43;
            this.chkFacturacionPorTipo.Text = "Fact. por Tipo";
            this.chkFacturacionPorTipo.UseVisualStyleBackColor = true;
            // 
            // chkExistenciaMenorAMinimo
            // 
            this.chkExistenciaMenorAMinimo.AccessibleDescription = "ExistenciaMenorAMinimo";
            this.chkExistenciaMenorAMinimo.AutoSize = true;
            this.chkExistenciaMenorAMinimo.Enabled = false;
            this.chkExistenciaMenorAMinimo.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkExistenciaMenorAMinimo.Location = new Point(299, 42);
            this.chkExistenciaMenorAMinimo.Name = "chkExistenciaMenorAMinimo";
            this.chkExistenciaMenorAMinimo.Size = new Size(113, 17);
            this.chkExistenciaMenorAMinimo.TabIndex = 43;
            this.chkExistenciaMenorAMinimo.Text = "Debajo de Mínimo";
            this.chkExistenciaMenorAMinimo.UseVisualStyleBackColor = true;
            // 
            // chkVentasDiarias
            // 
            this.chkVentasDiarias.AccessibleDescription = "VentasDiarias";
            this.chkVentasDiarias.AutoSize = true;
            this.chkVentasDiarias.Enabled = false;
            this.chkVentasDiarias.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkVentasDiarias.Location = new Point(22, 42);
            this.chkVentasDiarias.Name = "chkVentasDiarias";
            this.chkVentasDiarias.Size = new Size(58, 17);
            this.chkVentasDiarias.TabIndex = 43;
            this.chkVentasDiarias.Text = "Diarias";
            this.chkVentasDiarias.UseVisualStyleBackColor = true;
            // 
            // chkShowCosto
            // 
            this.chkShowCosto.AccessibleDescription = "showCosto";
            this.chkShowCosto.AutoSize = true;
            this.chkShowCosto.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkShowCosto.Location = new Point(293, 66);
            this.chkShowCosto.Name = "chkShowCosto";
            this.chkShowCosto.Size = new Size(91, 17);
            this.chkShowCosto.TabIndex = 42;
            this.chkShowCosto.Text = "Mostrar Costo";
            this.chkShowCosto.UseVisualStyleBackColor = true;
            // 
            // chkInventario
            // 
            this.chkInventario.AccessibleDescription = "Inventario";
            this.chkInventario.AutoSize = true;
            this.chkInventario.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkInventario.Location = new Point(292, 19);
            this.chkInventario.Name = "chkInventario";
            this.chkInventario.Size = new Size(73, 17);
            this.chkInventario.TabIndex = 42;
            this.chkInventario.Text = "Inventario";
            this.chkInventario.UseVisualStyleBackColor = true;
            this.chkInventario.CheckedChanged += new EventHandler(this.OnInventarioCheckedChanged);
            // 
            // chkVentas
            // 
            this.chkVentas.AccessibleDescription = "Ventas";
            this.chkVentas.AutoSize = true;
            this.chkVentas.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkVentas.Location = new Point(16, 19);
            this.chkVentas.Name = "chkVentas";
            this.chkVentas.Size = new Size(59, 17);
            this.chkVentas.TabIndex = 40;
            this.chkVentas.Text = "Ventas";
            this.chkVentas.UseVisualStyleBackColor = true;
            this.chkVentas.CheckedChanged += new EventHandler(this.OnVentasCheckedChanged);
            // 
            // frameTime
            // 
            this.frameTime.Controls.Add(this.label19);
            this.frameTime.Controls.Add(this.lstHours);
            this.frameTime.Controls.Add(this.btnDeleteHour);
            this.frameTime.Controls.Add(this.btnAddDate);
            this.frameTime.Controls.Add(this.txtHoraEnvios);
            this.frameTime.Controls.Add(this.label9);
            this.frameTime.Controls.Add(this.label1);
            this.frameTime.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.frameTime.ForeColor = Color.White;
            this.frameTime.Location = new Point(432, 3);
            this.frameTime.Name = "frameTime";
            this.frameTime.Size = new Size(157, 180);
            this.frameTime.TabIndex = 67;
            this.frameTime.TabStop = false;
            this.frameTime.Text = "Horas de Envio";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label19.ForeColor = Color.White;
            this.label19.Location = new Point(6, 19);
            this.label19.Name = "label19";
            this.label19.Size = new Size(38, 13);
            this.label19.TabIndex = 77;
            this.label19.Text = "Horas:";
            // 
            // lstHours
            // 
            this.lstHours.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lstHours.FormattingEnabled = true;
            this.lstHours.Location = new Point(52, 19);
            this.lstHours.Name = "lstHours";
            this.lstHours.Size = new Size(34, 69);
            this.lstHours.TabIndex = 65;
            // 
            // btnDeleteHour
            // 
            this.btnDeleteHour.BackColor = Color.FromArgb(168, 54, 54);
            this.btnDeleteHour.Location = new Point(94, 19);
            this.btnDeleteHour.Name = "btnDeleteHour";
            this.btnDeleteHour.Size = new Size(52, 43);
            this.btnDeleteHour.TabIndex = 64;
            this.btnDeleteHour.Text = "Borrar Hora";
            this.btnDeleteHour.UseVisualStyleBackColor = false;
            this.btnDeleteHour.Click += new EventHandler(this.OnDeleteHourClick);
            // 
            // btnAddDate
            // 
            this.btnAddDate.BackColor = Color.FromArgb(54, 54, 168);
            this.btnAddDate.Location = new Point(94, 114);
            this.btnAddDate.Name = "btnAddDate";
            this.btnAddDate.Size = new Size(52, 46);
            this.btnAddDate.TabIndex = 64;
            this.btnAddDate.Text = "Entrar Hora";
            this.btnAddDate.UseVisualStyleBackColor = false;
            this.btnAddDate.Click += new EventHandler(this.OnAddHourClick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = Color.White;
            this.label1.Location = new Point(9, 137);
            this.label1.Name = "label1";
            this.label1.Size = new Size(78, 26);
            this.label1.TabIndex = 31;
            this.label1.Text = "Formato 00:00-\r\n              23:59";
            // 
            // bringToFrontTimer
            // 
            this.bringToFrontTimer.Interval = 1000;
            this.bringToFrontTimer.Tick += new EventHandler(this.OnBringToFrontTick);
            // 
            // frameConfig
            // 
            this.frameConfig.Controls.Add(this.btnPasswordReset);
            this.frameConfig.Controls.Add(this.txtCurrencySymbol);
            this.frameConfig.Controls.Add(this.kLabel1);
            this.frameConfig.Controls.Add(this.txtPassConfig);
            this.frameConfig.Controls.Add(this.btnClose);
            this.frameConfig.Controls.Add(this.label16);
            this.frameConfig.Controls.Add(this.label12);
            this.frameConfig.Controls.Add(this.textBox1);
            this.frameConfig.Controls.Add(this.btnSave);
            this.frameConfig.Controls.Add(this.boxEsta);
            this.frameConfig.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.frameConfig.ForeColor = Color.White;
            this.frameConfig.Location = new Point(595, 143);
            this.frameConfig.Name = "frameConfig";
            this.frameConfig.Size = new Size(410, 142);
            this.frameConfig.TabIndex = 76;
            this.frameConfig.TabStop = false;
            this.frameConfig.Text = "Configuración";
            this.frameConfig.Visible = false;
            // 
            // txtCurrencySymbol
            // 
            this.txtCurrencySymbol.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtCurrencySymbol.Location = new Point(138, 90);
            this.txtCurrencySymbol.MaxLength = 4;
            this.txtCurrencySymbol.Name = "txtCurrencySymbol";
            this.txtCurrencySymbol.Size = new Size(63, 20);
            this.txtCurrencySymbol.TabIndex = 2;
            // 
            // txtPassConfig
            // 
            this.txtPassConfig.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtPassConfig.Location = new Point(309, 30);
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
            this.btnClose.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.ForeColor = Color.White;
            this.btnClose.Location = new Point(320, 90);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(79, 34);
            this.btnClose.TabIndex = 86;
            this.btnClose.TabStop = false;
            this.btnClose.Text = "Cancelar";
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new EventHandler(this.OnCloseClick);
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label16.ForeColor = Color.White;
            this.label16.Location = new Point(14, 93);
            this.label16.Name = "label16";
            this.label16.Size = new Size(91, 13);
            this.label16.TabIndex = 88;
            this.label16.Text = "Símbolo Moneda:";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label12.ForeColor = Color.White;
            this.label12.Location = new Point(14, 30);
            this.label12.Name = "label12";
            this.label12.Size = new Size(51, 13);
            this.label12.TabIndex = 88;
            this.label12.Text = "Estación:";
            // 
            // textBox1
            // 
            this.textBox1.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.textBox1.Location = new Point(441, 51);
            this.textBox1.MaxLength = 512;
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(119, 36);
            this.textBox1.TabIndex = 61;
            // 
            // btnSave
            // 
            this.btnSave.BackColor = Color.FromArgb(0, 187, 212);
            this.btnSave.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnSave.ForeColor = Color.White;
            this.btnSave.Location = new Point(230, 90);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(79, 34);
            this.btnSave.TabIndex = 85;
            this.btnSave.TabStop = false;
            this.btnSave.Text = "Guardar";
            this.btnSave.UseVisualStyleBackColor = false;
            this.btnSave.Click += new EventHandler(this.OnSaveClick);
            // 
            // boxEsta
            // 
            this.boxEsta.FormattingEnabled = true;
            this.boxEsta.Location = new Point(80, 30);
            this.boxEsta.Name = "boxEsta";
            this.boxEsta.Size = new Size(121, 49);
            this.boxEsta.TabIndex = 16;
            this.boxEsta.TabStop = false;
            // 
            // frameInstall
            // 
            this.frameInstall.Controls.Add(this.btnUpdate);
            this.frameInstall.Controls.Add(this.btnNewKey2);
            this.frameInstall.Controls.Add(this.label15);
            this.frameInstall.Controls.Add(this.label18);
            this.frameInstall.Controls.Add(this.btnUninstall);
            this.frameInstall.Controls.Add(this.txtVersion);
            this.frameInstall.Controls.Add(this.txtLastDate);
            this.frameInstall.Controls.Add(this.chkIrisAnnual);
            this.frameInstall.Controls.Add(this.btnInstall);
            this.frameInstall.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.frameInstall.ForeColor = Color.White;
            this.frameInstall.Location = new Point(595, 3);
            this.frameInstall.Name = "frameInstall";
            this.frameInstall.Size = new Size(410, 134);
            this.frameInstall.TabIndex = 77;
            this.frameInstall.TabStop = false;
            this.frameInstall.Text = "Servicio Windows";
            this.frameInstall.Visible = false;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label15.ForeColor = Color.White;
            this.label15.Location = new Point(12, 49);
            this.label15.Name = "label15";
            this.label15.Size = new Size(45, 13);
            this.label15.TabIndex = 79;
            this.label15.Text = "Versión:";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label18.ForeColor = Color.White;
            this.label18.Location = new Point(12, 22);
            this.label18.Name = "label18";
            this.label18.Size = new Size(117, 13);
            this.label18.TabIndex = 79;
            this.label18.Text = "Expiracion de Licencia:";
            // 
            // btnUninstall
            // 
            this.btnUninstall.BackColor = Color.FromArgb(212, 64, 64);
            this.btnUninstall.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnUninstall.ForeColor = Color.White;
            this.btnUninstall.Location = new Point(318, 84);
            this.btnUninstall.Name = "btnUninstall";
            this.btnUninstall.Size = new Size(79, 34);
            this.btnUninstall.TabIndex = 86;
            this.btnUninstall.TabStop = false;
            this.btnUninstall.Text = "Eliminar";
            this.btnUninstall.UseVisualStyleBackColor = false;
            this.btnUninstall.Click += new EventHandler(this.OnUninstallClick);
            // 
            // txtVersion
            // 
            this.txtVersion.Enabled = false;
            this.txtVersion.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtVersion.Location = new Point(144, 46);
            this.txtVersion.MaxLength = 512;
            this.txtVersion.Name = "txtVersion";
            this.txtVersion.Size = new Size(153, 20);
            this.txtVersion.TabIndex = 66;
            this.txtVersion.TabStop = false;
            // 
            // txtLastDate
            // 
            this.txtLastDate.Enabled = false;
            this.txtLastDate.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtLastDate.Location = new Point(144, 19);
            this.txtLastDate.MaxLength = 512;
            this.txtLastDate.Name = "txtLastDate";
            this.txtLastDate.Size = new Size(153, 20);
            this.txtLastDate.TabIndex = 66;
            this.txtLastDate.TabStop = false;
            // 
            // chkIrisAnnual
            // 
            this.chkIrisAnnual.AutoSize = true;
            this.chkIrisAnnual.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkIrisAnnual.ForeColor = Color.White;
            this.chkIrisAnnual.Location = new Point(15, 84);
            this.chkIrisAnnual.Name = "chkIrisAnnual";
            this.chkIrisAnnual.Size = new Size(146, 17);
            this.chkIrisAnnual.TabIndex = 80;
            this.chkIrisAnnual.TabStop = false;
            this.chkIrisAnnual.Text = "Agregar a barra de tareas";
            this.chkIrisAnnual.UseVisualStyleBackColor = true;
            // 
            // btnInstall
            // 
            this.btnInstall.BackColor = Color.FromArgb(0, 187, 212);
            this.btnInstall.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnInstall.ForeColor = Color.White;
            this.btnInstall.Location = new Point(228, 84);
            this.btnInstall.Name = "btnInstall";
            this.btnInstall.Size = new Size(79, 34);
            this.btnInstall.TabIndex = 85;
            this.btnInstall.TabStop = false;
            this.btnInstall.Text = "Instalar";
            this.btnInstall.UseVisualStyleBackColor = false;
            this.btnInstall.Click += new EventHandler(this.OnInstallClick);
            // 
            // frameKey
            // 
            this.frameKey.Controls.Add(this.btnNewKey);
            this.frameKey.Controls.Add(this.txtKey);
            this.frameKey.Controls.Add(this.kLabel6);
            this.frameKey.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.frameKey.ForeColor = Color.White;
            this.frameKey.Location = new Point(132, 337);
            this.frameKey.Name = "frameKey";
            this.frameKey.Size = new Size(1003, 328);
            this.frameKey.TabIndex = 78;
            this.frameKey.TabStop = false;
            // 
            // txtKey
            // 
            this.txtKey.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtKey.Location = new Point(1110, 95);
            this.txtKey.Name = "txtKey";
            this.txtKey.PasswordChar = '*';
            this.txtKey.Size = new Size(217, 20);
            this.txtKey.TabIndex = 61;
            // 
            // frameAccessConfig
            // 
            this.frameAccessConfig.Controls.Add(this.btnAccessConfig);
            this.frameAccessConfig.Controls.Add(this.textBox2);
            this.frameAccessConfig.Controls.Add(this.txtAccessConfig);
            this.frameAccessConfig.Controls.Add(this.label2);
            this.frameAccessConfig.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.frameAccessConfig.ForeColor = Color.White;
            this.frameAccessConfig.Location = new Point(621, 340);
            this.frameAccessConfig.Name = "frameAccessConfig";
            this.frameAccessConfig.Size = new Size(1003, 328);
            this.frameAccessConfig.TabIndex = 84;
            this.frameAccessConfig.TabStop = false;
            this.frameAccessConfig.Text = "Configuración";
            // 
            // textBox2
            // 
            this.textBox2.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.textBox2.Location = new Point(1110, 95);
            this.textBox2.Name = "textBox2";
            this.textBox2.PasswordChar = '*';
            this.textBox2.Size = new Size(217, 20);
            this.textBox2.TabIndex = 61;
            // 
            // txtAccessConfig
            // 
            this.txtAccessConfig.BackColor = Color.White;
            this.txtAccessConfig.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.txtAccessConfig.Location = new Point(458, 134);
            this.txtAccessConfig.MaxLength = 512;
            this.txtAccessConfig.Name = "txtAccessConfig";
            this.txtAccessConfig.PasswordChar = '*';
            this.txtAccessConfig.Size = new Size(124, 20);
            this.txtAccessConfig.TabIndex = 0;
            this.txtAccessConfig.KeyDown += new KeyEventHandler(this.OnAccessKeyDown);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new Point(388, 137);
            this.label2.Name = "label2";
            this.label2.Size = new Size(64, 13);
            this.label2.TabIndex = 82;
            this.label2.Text = "Contraseña:";
            // 
            // notifyTimer
            // 
            this.notifyTimer.Interval = 1000;
            // 
            // chkCorreoNoSSL
            // 
            this.chkCorreoNoSSL.AccessibleDescription = "";
            this.chkCorreoNoSSL.AutoSize = true;
            this.chkCorreoNoSSL.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.chkCorreoNoSSL.Location = new Point(16, 166);
            this.chkCorreoNoSSL.Name = "chkCorreoNoSSL";
            this.chkCorreoNoSSL.Size = new Size(133, 17);
            this.chkCorreoNoSSL.TabIndex = 56;
            this.chkCorreoNoSSL.Text = "No usa Windows 7 SP";
            this.chkCorreoNoSSL.UseVisualStyleBackColor = true;
            // 
            // btnNewKey
            // 
            this.btnNewKey.FlatStyle = FlatStyle.Flat;
            this.btnNewKey.Font = new Font("Microsoft Sans Serif", 10f, FontStyle.Bold);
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
            this.btnNewKey.Click += new EventHandler(this.OnVerifyKeyClick);
            // 
            // kLabel6
            // 
            this.kLabel6.AutoSize = true;
            this.kLabel6.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.kLabel6.ForeColor = Color.Coral;
            this.kLabel6.Location = new Point(361, 104);
            this.kLabel6.Name = "kLabel6";
            this.kLabel6.Size = new Size(361, 40);
            this.kLabel6.TabIndex = 65;
            this.kLabel6.Text = "LICENCIA EXPIRADA O NO ENCONTRADA\r\nCONTACTE EL ADMINISTRADOR";
            this.kLabel6.TextAlign = ContentAlignment.MiddleCenter;
            this.kLabel6.TextTranslated.AddRange(new string[] { "Image:" });
            // 
            // btnAccessConfig
            // 
            this.btnAccessConfig.BackColor = Color.FromArgb(54, 168, 54);
            this.btnAccessConfig.FlatStyle = FlatStyle.Flat;
            this.btnAccessConfig.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold);
            this.btnAccessConfig.Location = new Point(458, 160);
            this.btnAccessConfig.Name = "btnAccessConfig";
            this.btnAccessConfig.RectBottom = false;
            this.btnAccessConfig.RectLeft = false;
            this.btnAccessConfig.RectRight = false;
            this.btnAccessConfig.RectTop = false;
            this.btnAccessConfig.Size = new Size(94, 22);
            this.btnAccessConfig.TabIndex = 86;
            this.btnAccessConfig.Text = "OK";
            this.btnAccessConfig.UseVisualStyleBackColor = false;
            this.btnAccessConfig.Click += new EventHandler(this.OnAccessConfigClick);
            // 
            // btnPasswordReset
            // 
            this.btnPasswordReset.BackColor = Color.FromArgb(168, 54, 54);
            this.btnPasswordReset.FlatStyle = FlatStyle.Flat;
            this.btnPasswordReset.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold);
            this.btnPasswordReset.Location = new Point(305, 57);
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
            this.btnPasswordReset.Click += new EventHandler(this.OnPasswordResetClick);
            // 
            // kLabel1
            // 
            this.kLabel1.AutoSize = true;
            this.kLabel1.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.kLabel1.ForeColor = Color.White;
            this.kLabel1.Location = new Point(212, 30);
            this.kLabel1.Name = "kLabel1";
            this.kLabel1.Size = new Size(73, 15);
            this.kLabel1.TabIndex = 87;
            this.kLabel1.Text = "Contraseña:";
            this.kLabel1.TextTranslated.AddRange(new string[] { "Password:" });
            // 
            // btnUpdate
            // 
            this.btnUpdate.BackColor = Color.FromArgb(112, 0, 168);
            this.btnUpdate.FlatStyle = FlatStyle.Flat;
            this.btnUpdate.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold);
            this.btnUpdate.ForeColor = Color.White;
            this.btnUpdate.Location = new Point(303, 46);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.RectBottom = false;
            this.btnUpdate.RectLeft = false;
            this.btnUpdate.RectRight = false;
            this.btnUpdate.RectTop = false;
            this.btnUpdate.Size = new Size(94, 20);
            this.btnUpdate.TabIndex = 96;
            this.btnUpdate.TabStop = false;
            this.btnUpdate.Text = "ACTUALIZAR";
            this.btnUpdate.UseVisualStyleBackColor = false;
            this.btnUpdate.Click += new EventHandler(this.OnUpdateClick);
            // 
            // btnNewKey2
            // 
            this.btnNewKey2.BackColor = Color.FromArgb(112, 0, 168);
            this.btnNewKey2.FlatStyle = FlatStyle.Flat;
            this.btnNewKey2.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold);
            this.btnNewKey2.ForeColor = Color.White;
            this.btnNewKey2.Location = new Point(303, 19);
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
            this.btnNewKey2.Click += new EventHandler(this.OnVerifyKeyClick);
            // 
            // ConfigForm
            // 
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(0, 112, 168);
            this.ClientSize = new Size(1008, 340);
            this.Controls.Add(this.frameKey);
            this.Controls.Add(this.frameAccessConfig);
            this.Controls.Add(this.frameConfig);
            this.Controls.Add(this.frameInstall);
            this.Controls.Add(this.frameEmail);
            this.Controls.Add(this.frameDate);
            this.Controls.Add(this.frameDetails);
            this.Controls.Add(this.frameTime);
            this.Controls.Add(this.frameRate);
            this.Controls.Add(this.btnTryMail);
            this.Controls.Add(this.connectionStringBox);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = KApplication.Resources.nmsicon;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Config";
            this.Text = "Aplicaciones de Terceros: IrisAnnual";
            this.Load += new EventHandler(this.ConfigForm_Load);
            this.FormClosed += new FormClosedEventHandler(this.ConfigForm_FormClosed);
            this.frameRate.ResumeLayout(false);
            this.frameRate.PerformLayout();
            this.frameEmail.ResumeLayout(false);
            this.frameEmail.PerformLayout();
            this.frameDate.ResumeLayout(false);
            this.frameDate.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.frameDetails.ResumeLayout(false);
            this.frameDetails.PerformLayout();
            this.frameTime.ResumeLayout(false);
            this.frameTime.PerformLayout();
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

        /// <summary>
        /// Runs the full license check on load; OnCheckLicense already asks ValidateLicense to
        /// reload the settings.
        /// </summary>
        private void ConfigForm_Load(object sender, EventArgs e)
        {
            this.InitForm(true, false);
        }

        /// <summary>
        /// Saves silently first, so the scheduled cycle runs with the values currently on screen.
        /// </summary>
        private void OnTryMailClick(object sender, EventArgs e)
        {
            this.SaveAll(false);
            AppHelpers.ServiceInstance.TryRunScheduledCycle();
        }

        private void OnAddHourClick(object sender, EventArgs e)
        {
            this.AddHour();
        }

        private void OnDeleteHourClick(object sender, EventArgs e)
        {
            this.RemoveSelectedHour();
        }

        /// <summary>
        /// Lets only digits and control keys such as Backspace through when typing; pasted text is
        /// not filtered by this handler.
        /// </summary>
        private void OnDigitKeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Each failure shows its own message and moves focus to its field, so when several fields
        /// fail, the last one checked keeps the focus.
        /// </summary>
        private void ReportFieldError(string message, TextBox field)
        {
            AppHelpers.ShowOrQueueMessage(("Error: " + message), true);
            field.Select();
            this.validationFailed = true;
        }

        private void RequireField(string message, CheckBox option, TextBox field)
        {
            if (option.Checked && field.Text == "")
            {
                this.ReportFieldError(message, field);
            }
        }

        /// <summary>
        /// All four checks run even after one fails, and only a clean pass saves; a report period
        /// is required only when its checkbox is checked.
        /// </summary>
        private void OnSaveClick(object sender, EventArgs e)
        {
            this.validationFailed = false;
            this.RequireField("Debe especificar los días", this.chkVentasDiarias, this.txtDias);
            this.RequireField("Debe especificar las semanas", this.chkVentasSemanales, this.txtSemanas);
            this.RequireField("Debe especificar los meses", this.chkVentasMensuales, this.txtMeses);
            this.RequireField("Debe especificar los años", this.chkVentasAnuales, this.txtAnos);
            if (!this.validationFailed)
            {
                this.OnSaveConfirmed(null, null);
            }
        }

        /// <summary>
        /// Returns false for the three listed printer names and true for anything else, including
        /// an empty string.
        /// </summary>
        internal static bool IsValidFiscalPrinter(string printer)
        {
            return ((printer != "Bematech") && ((printer != "No Fiscal") && (printer != "TEST")));
        }

        /// <summary>
        /// Items.Clear resets the selection to -1. On duplicate matches the last one wins, with no
        /// match the first item is chosen, and an empty collection leaves the combo unselected.
        /// </summary>
        internal static void FillCombo(ICollection items, ComboBox combo, string selected)
        {
            combo.Items.Clear();
            int index = 0;
            foreach (string item in items)
            {
                combo.Items.Add(item);
                if ((item == selected))
                {
                    combo.SelectedIndex = index;
                }
                index++;
            }
            if (((combo.SelectedIndex == -1) && (combo.Items.Count >= 1)))
            {
                combo.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// A connection only counts when CheckLicense confirms the product for this database;
        /// otherwise the failure is logged and null is returned.
        /// </summary>
        internal static SqlConnection OpenConnection()
        {
            SqlConnection connection = AppHelpers.OpenWithCompanyInfo("");
            if (((connection != null) && (ConfigForm.CheckLicense(ProductName) != ProductName)))
            {
                AppHelpers.LogAndNotify("Producto no instalado en esta base de datos", true);
                return null;
            }
            return connection;
        }

        /// <summary>
        /// On success the station list is refilled from the database, the connection is closed, and
        /// all settings are saved without a message; on failure an error message is shown.
        /// </summary>
        private bool TestConnection(bool showResult)
        {
            AppHelpers.BeginWaitCursor();
            SqlConnection connection = this.OpenConnectionFromText();
            bool connected = false;
            if (connection != null)
            {
                this.LoadStations(connection);
                connection.Close();
                connection.Dispose();
                this.SaveAll(false);
                connected = true;
            }
            else
            {
                AppHelpers.ShowOrQueueMessage("", true);
            }
            AppHelpers.EndWaitCursor();
            return connected;
        }

        /// <summary>
        /// The assignment clears the box and yields "", so the same expression stores an empty
        /// access password.
        /// </summary>
        private void OnPasswordResetClick(object sender, EventArgs e)
        {
            ConfigForm.WriteSetting(ConfigForm.passConfigKey, this.txtPassConfig.Text = "");
        }

        /// <summary>
        /// A blank box keeps the previously stored password; the box is cleared after saving either
        /// way.
        /// </summary>
        private void SavePassConfig()
        {
            if ((this.txtPassConfig.Text != ""))
            {
                ConfigForm.WriteSetting(ConfigForm.passConfigKey, this.txtPassConfig.Text);
            }
            this.txtPassConfig.Text = "";
        }

        internal SqlConnection OpenConnectionFromText()
        {
            return AppHelpers.OpenWithCompanyInfo(this.connectionStringBox.Text);
        }

        private void LoadMail()
        {
            this.txtCorreoOrigen.Text = ConfigForm.ReadSetting("MailFrom");
            this.txtPassword.Text = ConfigForm.ReadSetting("MailFromPassword");
            this.txtSMTP.Text = ConfigForm.ReadSetting("MailFromSMTP");
            this.txtPuerto.Text = ConfigForm.ReadSetting("MailFromPort");
            this.txtAsunto.Text = ConfigForm.ReadSetting("MailFromSubject");
            this.txtCorreoDestino.Text = ConfigForm.ReadSetting("MailTo");
            this.chkCorreoNoSSL.Checked = ConfigForm.ReadBoolSetting("MailNoSSL");
        }

        private void SaveMail()
        {
            ConfigForm.WriteSetting("MailFrom", this.txtCorreoOrigen.Text);
            ConfigForm.WriteSetting("MailFromPassword", this.txtPassword.Text);
            ConfigForm.WriteSetting("MailFromSMTP", this.txtSMTP.Text);
            ConfigForm.WriteSetting("MailFromPort", this.txtPuerto.Text);
            ConfigForm.WriteSetting("MailFromSubject", this.txtAsunto.Text);
            ConfigForm.WriteSetting("MailTo", this.txtCorreoDestino.Text);
            ConfigForm.WriteBoolSetting("MailNoSSL", this.chkCorreoNoSSL.Checked);
        }

        /// <summary>
        /// Sets the four period boxes, then checks each detail box whose "Token;" is in "doConfig".
        /// Setting a parent box fires its CheckedChanged handler, which enables its sub-boxes or
        /// clears them.
        /// </summary>
        private void LoadDetails()
        {
            this.txtDias.Text = ConfigForm.ReadSetting("paramDiasAProcesar");
            this.txtSemanas.Text = ConfigForm.ReadSetting("paramSemanasAProcesar");
            this.txtMeses.Text = ConfigForm.ReadSetting("paramMesesAProcesar");
            this.txtAnos.Text = ConfigForm.ReadSetting("paramAniosAProcesar");
            string details = ConfigForm.ReadSetting("doConfig");
            foreach (Control x in this.frameDetails.Controls)
            {
                ((CheckBox)x).Checked = (details.IndexOf((x.AccessibleDescription + ";")) >= 0);
            }
        }

        /// <summary>
        /// Writes the four period values as typed, then one ";"-terminated token per checked detail
        /// box, e.g. "Ventas;VentasDiarias;Inventario;". Every child of frameDetails is cast to
        /// CheckBox, as in LoadDetails.
        /// </summary>
        private void SaveDetails()
        {
            ConfigForm.WriteSetting("paramDiasAProcesar", this.txtDias.Text);
            ConfigForm.WriteSetting("paramSemanasAProcesar", this.txtSemanas.Text);
            ConfigForm.WriteSetting("paramMesesAProcesar", this.txtMeses.Text);
            ConfigForm.WriteSetting("paramAniosAProcesar", this.txtAnos.Text);
            string details = "";
            foreach (Control x in this.frameDetails.Controls)
            {
                if (((CheckBox)x).Checked)
                {
                    details = (details + (x.AccessibleDescription + ";"));
                }
            }
            ConfigForm.WriteSetting("doConfig", details);
        }

        /// <summary>
        /// Sub-boxes are unchecked before they are disabled, so a disabled box never stays checked
        /// and gets saved into "doConfig".
        /// </summary>
        private void OnCierreCheckedChanged(object sender, EventArgs e)
        {
            if (this.chkCierreIris.Checked)
            {
                this.chkFacturacionPorItem.Enabled = this.chkFacturacionPorTipo.Enabled = true;
                return;
            }
            this.chkFacturacionPorItem.Checked = this.chkFacturacionPorTipo.Checked = false;
            this.chkFacturacionPorItem.Enabled = this.chkFacturacionPorTipo.Enabled = false;
        }

        private void OnInventarioCheckedChanged(object sender, EventArgs e)
        {
            if (this.chkInventario.Checked)
            {
                this.chkExistenciaMenorAMinimo.Enabled = true;
                return;
            }
            this.chkExistenciaMenorAMinimo.Checked = false;
            this.chkExistenciaMenorAMinimo.Enabled = false;
        }

        private void OnVentasCheckedChanged(object sender, EventArgs e)
        {
            if (this.chkVentas.Checked)
            {
                this.chkVentasAnuales.Enabled = this.chkVentasMensuales.Enabled = this.chkVentasDiarias.Enabled = this.chkVentasSemanales.Enabled = true;
                return;
            }
            this.chkVentasAnuales.Checked = this.chkVentasMensuales.Checked = this.chkVentasDiarias.Checked = this.chkVentasSemanales.Checked = false;
            this.chkVentasAnuales.Enabled = this.chkVentasMensuales.Enabled = this.chkVentasDiarias.Enabled = this.chkVentasSemanales.Enabled = false;
        }

        /// <summary>
        /// A productCode of -1 short-circuits to "ARGUMENTS_ERROR" without calling the service. Any
        /// reply that maps to a message gives "". ALREADY_VERIFIED_ERROR and NO_FOUND_ERROR are
        /// shown as plain information without the contact hint, and any exception also gives "".
        /// </summary>
        internal string RequestKey(string info1, string info2, string info3, string info4, string info5, string info6, string installId, string serial, DateTime expiry, int productCode)
        {
            KApplication.Welmevex.Welmevex service = new KApplication.Welmevex.Welmevex();
            string code = ExtractSfidCode(installId, serial);
            string key = "";
            try
            {
                if ((productCode != -1))
                {
                    key = service.GetKey(info1, info2, info3, info4, info5, info6, code, DateTime.Now, expiry, productCode);
                }
                else
                {
                    key = "ARGUMENTS_ERROR";
                }
                string message = GetLicenseErrorMessage(key);
                bool isError = true;
                if (((key == "ALREADY_VERIFIED_ERROR") || (key == "NO_FOUND_ERROR")))
                {
                    isError = false;
                }
                if ((message != ""))
                {
                    AppHelpers.ShowOrQueueMessage((message + ("." + (isError ? " Contacte el administrador" : ""))), isError);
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
        /// Maps service error codes to user messages; any other value, including a real key, gives
        /// "", which callers treat as success.
        /// </summary>
        internal static string GetLicenseErrorMessage(string code)
        {
            if ((code == "ARGUMENTS_ERROR"))
            {
                return "Argumentos inválidos";
            }

            if ((code == "EXPIRED_ERROR"))
            {
                return "Licencia expirada";
            }

            if ((code == "NO_FOUND_ERROR"))
            {
                return "No hay datos predetermindados asociados con esta instalación. Agrege la información del Canal Integrador de forma manual";
            }

            if ((code == "EXPIRED_ERROR"))
            {
                return "Licencia expirada";
            }

            if ((code == "NO_SFIDF_ERROR"))
            {
                return "Error de acceso: Instalación inválida";
            }

            if ((code == "BLOCKED_ERROR"))
            {
                return "Acceso denegado al comprobar llave";
            }

            if ((code == "MAX_ACT_ERROR"))
            {
                return "Máximo de activaciones alcanzado";
            }

            if ((code == "DATES_MATCH_ERROR"))
            {
                return "La fecha de su computadora no coincide con el servidor";
            }

            if ((code == "ALREADY_VERIFIED_ERROR"))
            {
                return "Licencia ya está verificada";
            }

            if ((code == "SERVER_ERROR"))
            {
                return "Error de comunicación";
            }

            if ((code == "INTERNAL_ERROR"))
            {
                return "Error interno de comunicación";
            }

            if ((code == "TRIAL_USED_ERROR"))
            {
                return "Máximo de instalaciones alcanzado";
            }

            return "";
        }

        private void OnSaveConfirmed(object sender, EventArgs e)
        {
            this.SaveAll(true);
        }

        private void OnConfigureMenuClick(object sender, EventArgs e)
        {
            AppHelpers.ExitApplication();
        }

        private void OnCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void OnShowClick(object sender, EventArgs e)
        {
            this.ShowConfig();
        }

        /// <summary>
        /// Enter is swallowed so the box doesn't beep, then handled like the OK button.
        /// </summary>
        private void OnAccessKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                this.OnAccessConfigClick(null, null);
            }
        }

        /// <summary>
        /// A matching password shows the config and install groups and hides the password frame; a
        /// mismatch does the opposite. LoadAll calls this with nothing typed, so an empty stored
        /// password opens the groups straight away.
        /// </summary>
        private void OnAccessConfigClick(object sender, EventArgs e)
        {
            string password = ConfigForm.ReadSetting(ConfigForm.passConfigKey);
            this.frameAccessConfig.Visible = !(this.frameInstall.Visible = this.frameConfig.Visible = password == this.txtAccessConfig.Text);
        }

        private void OnExitMenuClick(object sender, EventArgs e)
        {
            this.ExitApplication();
        }

        private void OnStartServiceClick(object sender, EventArgs e)
        {
            AppHelpers.StartService();
        }

        private void OnStopServiceClick(object sender, EventArgs e)
        {
            AppHelpers.StopService();
        }

        /// <summary>
        /// Saving the startup entry on close makes the checkbox state take effect even when the
        /// form closes without Guardar.
        /// </summary>
        private void ConfigForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.UpdateStartupEntry();
        }

        /// <summary>
        /// Uses the stored license state, reloads all settings and hides the key frame on success.
        /// </summary>
        private void OnCheckLicense(object sender, EventArgs e)
        {
            this.ValidateLicense(true, true, true);
        }

        /// <summary>
        /// A one-shot second BringToFront, one second after InitForm, for when the first call was
        /// not enough; the timer turns itself off.
        /// </summary>
        private void OnBringToFrontTick(object sender, EventArgs e)
        {
            this.BringToFront();
            this.bringToFrontTimer.Enabled = false;
        }

        private void OnCancelClick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void OnTestConnectionClick(object sender, EventArgs e)
        {
            this.TestConnection(true);
        }

        private void OnSendNowClick(object sender, EventArgs e)
        {
            AppHelpers.ServiceInstance.TryRunScheduledCycle();
        }

        private void OnInstallClick(object sender, EventArgs e)
        {
            AppHelpers.InstallAndStartService();
        }

        private void OnUninstallClick(object sender, EventArgs e)
        {
            AppHelpers.StopAndDeleteService();
        }

        /// <summary>
        /// Needs an AssemblyConfigurationAttribute on the executing assembly, or the [0] index
        /// throws. A configuration of "CORECLASS_X" gives "&lt;base directory&gt;LicenseX".
        /// </summary>
        private string GetLicensePath()
        {
            return ((AppDomain.CurrentDomain.BaseDirectory + ("License" + ((AssemblyConfigurationAttribute[])(Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyConfigurationAttribute), false)))[0].Configuration.Replace("CORECLASS_", ""))));
        }

        /// <summary>
        /// With no license file and no pending update, the key overlay is shown and the company
        /// name is taken from the stored install id. Otherwise the license is validated, with a
        /// reload when requested. The form is then pumped once, brought to front and the one-shot
        /// timer started.
        /// </summary>
        private void InitForm(bool checkLicense, bool reload)
        {
            this.ResetFramePositions();
            if (!File.Exists(this.GetLicensePath()) && (AppHelpers.PendingUpdateFile == ""))
            {
                AppHelpers.CompanyName = ConfigForm.ReadInstallId();
                this.frameKey.Visible = true;
            }
            else
            {
                if (checkLicense)
                {
                    this.OnCheckLicense(null, null);
                }
                if (reload)
                {
                    this.ValidateLicense(true, true, false);
                }
            }
            Application.DoEvents();
            this.BringToFront();
            this.bringToFrontTimer.Enabled = true;
        }

        /// <summary>
        /// Called only after the license is accepted. The expiry date and version go into the
        /// install panel, the access password is checked, settings load, and a stored connection
        /// string replaces the box text only when it is non-empty. The result is whether that
        /// connection opened.
        /// </summary>
        private bool LoadAll()
        {
            this.txtLastDate.Text = ConfigForm.GetLicenseExpiry();
            this.txtVersion.Text = productVersion;
            this.OnAccessConfigClick(null, null);
            this.LoadSettings();
            string connectionString = ConfigForm.ReadSetting("ConnectionString");
            if ((connectionString != ""))
            {
                this.connectionStringBox.Text = connectionString;
            }
            return this.TestConnection(false);
        }

        /// <summary>
        /// Writes every setting group, the stations, the password and the connection string. With
        /// notify set, the cache for the company code is cleared, and a confirmation is shown
        /// unless the caller has already set configSaved.
        /// </summary>
        private void SaveAll(bool notify)
        {
            this.SaveSettings();
            this.SaveStations();
            this.SavePassConfig();
            ConfigForm.WriteSetting("ConnectionString", this.connectionStringBox.Text);
            if (notify)
            {
                ConfigForm.ClearCache(AppHelpers.CompanyCode);
                if (!this.configSaved)
                {
                    AppHelpers.ShowOrQueueMessage("", false);
                    this.configSaved = false;
                }
            }
        }

        /// <summary>
        /// A pending update takes over: its key and connection target are used, verification is
        /// forced against that key, and settings are reloaded. With useStored the native stored
        /// state decides; otherwise the key text is verified. The pending value is cleared on every
        /// path that reaches the end, and a failed reload returns false.
        /// </summary>
        private bool ValidateLicense(bool useStored, bool reload, bool hideKeyFrame)
        {
            if ((AppHelpers.PendingUpdateFile != ""))
            {
                useStored = false;
                this.txtKey.Text = AppHelpers.PendingUpdateFile;
                this.connectionStringBox.Text = AppHelpers.PendingUpdateTarget;
                reload = true;
            }
            bool valid;
            string key = this.txtKey.Text;
            if (useStored)
            {
                valid = ConfigForm.IsLicenseValid();
            }
            else
            {
                valid = ConfigForm.VerifyLicense(key);
            }
            if (valid)
            {
                if ((reload && !this.LoadAll()))
                {
                    return false;
                }

                // After a pending update is accepted, the key frame is hidden and everything is
                // saved with the confirmation suppressed.
                if (AppHelpers.PendingUpdateFile != "")
                {
                    this.frameKey.Visible = false;
                    this.configSaved = true;
                    this.SaveAll(true);
                    this.configSaved = false;
                }
                if (hideKeyFrame)
                {
                    this.frameKey.Visible = false;
                }
            }
            else
            {
                // On failure the key overlay returns and the company name is reset from the stored
                // install id, ready for the next RequestKey.
                this.frameKey.Visible = true;
                AppHelpers.CompanyName = ConfigForm.ReadInstallId();
                AppHelpers.ShowOrQueueMessage("", true);
            }
            AppHelpers.PendingUpdateFile = "";
            return valid;
        }

        private void LoadStations(SqlConnection connection)
        {
            this.FillCheckedList(connection, this.boxEsta, "Esta", "ESTA");
        }

        /// <summary>
        /// Stores checked stations as ";;A;;B;;", starting with ";;", so FillCheckedList can match
        /// ";;code;;" for any station, including the first. No selection stores ";;".
        /// </summary>
        private void SaveStations()
        {
            ConfigForm.ResetStoredKey(AppHelpers.CompanyCode);
            string stations = ";;";
            foreach (string station in this.boxEsta.CheckedItems)
            {
                stations = stations + station + ";;";
            }
            ConfigForm.WriteSetting("useEsta", stations);
        }

        /// <summary>
        /// The setting name and the query are both built from field and table; "Esta" and "ESTA"
        /// read "useEsta" and select CodEsta from SAESTA. Each returned code is added, and it is
        /// checked when it appears wrapped in ";;" in the saved value.
        /// </summary>
        private void FillCheckedList(SqlConnection connection, CheckedListBox list, string field, string table)
        {
            string selected = ConfigForm.ReadSetting("use" + field);
            DataTable rows = AppHelpers.QueryTable(connection, "SELECT s.Cod" + field + " as Code FROM SA" + table + " s");
            list.Items.Clear();
            int index = 0;
            foreach (DataRow row in rows.Rows)
            {
                string code = row["Code"].ToString();
                list.Items.Add(code);
                if (selected.IndexOf(";;" + code + ";;") >= 0)
                {
                    list.SetItemChecked(index, true);
                }
                index++;
            }
        }
    }
}
