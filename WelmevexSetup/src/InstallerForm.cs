/*
 * Runs a WinForms installer that reads its setup from the command line, collects database and
 * license details, and deploys and registers the listed applications. LaunchInstaller parses the
 * arguments into static fields and then opens the form, whose constructor and Install method read
 * those fields. Install checks the input, opens the SQL connection and reads the station code, and
 * installs the trigger script once. It then asks the Welmevex service for a license key, extracts
 * the archive into the chosen folder and starts each application with that key and the connection
 * string.
 */
using KApplication;
using KApplication.Welmevex;
using FenviNia;
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.IO;

namespace Norletia
{
	internal class InstallerForm : Form
	{
		private const string LastUpdateSetting = "lastUpdateWelmevex";
		internal const string UploadArchiveName = "upload.zip";
		internal const string UpdateFolderName = "UPDATE";
		internal const string UpdateExecutableName = "update.exe";        
		
		private static string archiveName = "";
		private static string[] appNames = null;
		private static int encodedCode = 0;
		private static string shortcutName = "";
		private static string displayName = "";
		/// <summary>
		/// Set at the start of Install and used only to build the placeholder text that is replaced
		/// inside the trigger script.
		/// </summary>
		private int seedFactor;
		private string seedText;
		/// <summary>
		/// First token of the command line passed to each installed application, followed by the
		/// license key and the encoded connection string.
		/// </summary>
		internal static string InsertLicenseArgument = "insertLicense";

		/// <summary>
		/// Native call that turns the installation code and server key into the token
		/// RequestLicenseKey sends to the service; arguments marshal as BSTR and the result comes
		/// back as an ANSI string.
		/// </summary>
		[DllImport("CFXSU.dll", EntryPoint = "cy", ExactSpelling = false, CharSet = CharSet.Unicode, PreserveSig = true, CallingConvention = CallingConvention.StdCall)][return: MarshalAs(UnmanagedType.LPStr)]
		internal static extern string ComputeLicenseToken([MarshalAs(UnmanagedType.BStr)] string installationCode, [MarshalAs(UnmanagedType.BStr)] string serverKey);

		[DllImport("CFXSU.dll", EntryPoint = "db", ExactSpelling = false, CharSet = CharSet.Unicode, PreserveSig = true, CallingConvention = CallingConvention.StdCall)][return: MarshalAs(UnmanagedType.LPStr)]
		internal static extern string ReadStationCode();

		/// <summary>
		/// Returns the SQL that Install runs, after substituting the generated company name for the
		/// placeholder, when AppHelpers.CompanyName is still empty.
		/// </summary>
		[DllImport("CFXSU.dll", EntryPoint = "de", ExactSpelling = false, CharSet = CharSet.Unicode, PreserveSig = true, CallingConvention = CallingConvention.StdCall)][return: MarshalAs(UnmanagedType.LPStr)]
		internal static extern string GetTriggerScript();

		[DllImport("CFXSU.dll", EntryPoint = "dg", ExactSpelling = false, CharSet = CharSet.Unicode, PreserveSig = true, CallingConvention = CallingConvention.StdCall)][return: MarshalAs(UnmanagedType.LPStr)]
		internal static extern string ReadHostInfo();

		/// <summary>
		/// Expects an archive name, a semicolon-separated list of application names and an integer
		/// code, with an optional fourth shortcut name; it fills the static fields before the form
		/// is built, because the constructor reads displayName.
		/// </summary>
		[STAThread]
		internal static void LaunchInstaller(string[] clArgs)
		{
			if (clArgs.Length < 3)
			{                
				AppHelpers.ShowOrQueueMessage("", true);
				return;
			}

			InstallerForm.archiveName = clArgs[0];
			InstallerForm.appNames = AppHelpers.SplitNonEmpty(clArgs[1], ";");
			// int.Parse throws on non-numeric text, so a malformed third argument ends the launch
			// with an exception rather than a message.
			InstallerForm.encodedCode = int.Parse(clArgs[2]);
			// The shortcut name is taken only when exactly four arguments are given; any further
			// arguments ignore it.
			if (clArgs.Length == 4) InstallerForm.shortcutName = clArgs[3];
			if (InstallerForm.shortcutName != "") InstallerForm.displayName = InstallerForm.shortcutName;
			else
			{
				// With no shortcut name the first application name becomes the display name, so an
				// empty list is rejected here.
				if (InstallerForm.appNames.Length == 0)
				{
					AppHelpers.ShowOrQueueMessage("", true);
					return;
				}
				InstallerForm.displayName = InstallerForm.appNames[0];
			}            
            
			new InstallerForm().ShowDialog();
		}
		

		internal InstallerForm()
		{  
			AppHelpers.InstallFonts();

			this.InitializeComponent();
			this.Text = this.Text + " " + InstallerForm.displayName;
			// The folder box starts as "C:\", so a display name of "Caja" proposes "C:\Caja"; the
			// box is read-only and only the folder dialog changes it afterwards.
			txtFolder.Text += InstallerForm.displayName;
		}


		private void btnFolder_Click(object sender, EventArgs e)
		{
			DialogResult result = folderBrowserDialog.ShowDialog();
			if (result == DialogResult.OK)
			{
				txtFolder.Text = folderBrowserDialog.SelectedPath;                
			}
		}

		

		internal string BuildConnectionString()
		{
			// The builder quotes values that contain separators, so a password with a semicolon
			// still yields a valid connection string.
			return new SqlConnectionStringBuilder { DataSource = txtConnectServ.Text, InitialCatalog = txtConnectDataBase.Text, UserID = txtConnectUser.Text, Password = txtConnectPassword.Text }.ConnectionString;
		}
		


		private void InstallButton_Click(object sender, EventArgs e)
		{
			// Both buttons share this handler, and the sender alone decides between update and
			// fresh install.
			Install(sender == btnUpdate);
		}

		private void TrimLicenseFields()
		{
			txtLicBuyer.Text = txtLicBuyer.Text.Trim();
			txtLicCompany.Text = txtLicCompany.Text.Trim();
			txtLicEMail.Text = txtLicEMail.Text.Trim();
			txtLicEMail2.Text = txtLicEMail2.Text.Trim();
			txtLicPhone.Text = txtLicPhone.Text.Trim();
			txtLicRUC.Text = txtLicRUC.Text.Trim();
		}

		/// <summary>
		/// For an update the connection comes from the saved Connect.update file and the connection
		/// boxes are not checked; for a fresh install every connection box must be filled.
		/// </summary>
		private void Install(bool isUpdate)
		{
			TrimLicenseFields();            
			this.btnInstall.Enabled = this.btnUpdate.Enabled = false;            
			try
			{
				string savedConnection = "";           

				this.seedFactor = 59;
				this.seedText = "%8";
				string folder = txtFolder.Text;
				string updateFolder = folder + "\\Update";
				string connectFile = updateFolder + "\\Connect.update";
	            
				if (isUpdate)
				{
					string notFoundMessage = @"No se puedo encontrar una installación que actualizar";
					if (!Directory.Exists(folder))
					{
						AppHelpers.ShowOrQueueMessage(notFoundMessage, true);
						return;
					}
					// Older installs kept Connect.update in the install folder root; it is moved
					// into the Update subfolder, replacing any copy there, before the common check
					// below.
					string oldConnectFile = folder + "\\Connect.update";

					if (File.Exists(oldConnectFile))
					{
						AppHelpers.DeleteFileIfExists(connectFile);
						if (!Directory.Exists(updateFolder)) Directory.CreateDirectory(updateFolder);
	                    
						File.Move(oldConnectFile, connectFile);
					}
					if (!Directory.Exists(updateFolder) || !File.Exists(connectFile))
					{
						AppHelpers.ShowOrQueueMessage(notFoundMessage, true);
						return;
					}
					savedConnection = File.ReadAllText(connectFile);                
				}
	            else
	                if (this.txtFolder.Text == "" || this.txtConnectUser.Text == "" || this.txtConnectServ.Text == "" || this.txtConnectPassword.Text == "" || this.txtConnectDataBase.Text == "" )
	                {
	                    AppHelpers.ShowOrQueueMessage("", true);                
	                    return;
	                }

				// When previous data is used the license boxes are cleared and disabled, and empty
				// values are sent to the service.
				if (!this.chkUsePreviousData.Checked)
				{
	                if (this.txtLicBuyer.Text == "" || this.txtLicCompany.Text == "" || this.txtLicEMail.Text == "" || this.txtLicEMail2.Text == "" || this.txtLicPhone.Text == "" || this.txtLicRUC.Text == "")
	                {
	                    AppHelpers.ShowOrQueueMessage("", true);
	                    return;
	                }
	                // Only the part after "@" is checked for a dot; the two halves are joined with
	                // "@" when the key is requested.
	                if (this.txtLicEMail2.Text.IndexOf(".") < 0)
	                {
	                    AppHelpers.ShowOrQueueMessage("", true);
	                    return;
	                }
				}            

				string connectionString = savedConnection == "" ? this.BuildConnectionString() : savedConnection;
				string stationCode = "";
				SqlConnection connection = AppHelpers.OpenWithCompanyInfo(connectionString);
				bool failed = false;
				if (connection != null)
				{               
					DataRow row = AppHelpers.QueryFirstRow(connection, AppHelpers.InvertChars(""));
					if (row == null)
	                    failed = true;
	                else
	                {
	                    string value = row[0].ToString();
	                    // A blank value becomes a single space before inversion, so a found row
	                    // never leaves stationCode empty.
	                    if (value == "") value = " ";
	                    stationCode = AppHelpers.InvertChars(value);
	                }
					if (AppHelpers.CompanyName == "")
					{
						string placeholder = ((char)(seedFactor * seedText.Length)).ToString() + ("BalioAlza".Length * ((byte)seedText[0]));
						// CompanyName is assigned while the argument is evaluated, before the
						// script runs, so it stays set even when TryExecute fails and the run is
						// marked failed.
						if (!AppHelpers.TryExecute(connection, GetTriggerScript().Replace(placeholder, AppHelpers.CompanyName = Convert.ToString(1 + AppHelpers.Rng.Next(65025)))))
							failed = true;
					}                                
					connection.Close();                
				}
				else
					failed = true;
				if (failed)
				{
					AppHelpers.ShowOrQueueMessage("", true);
				}
	            else
	                if (AppHelpers.CompanyCode != "ERROR")
	                {                    
	                    string licenseKey = this.RequestLicenseKey(txtLicCompany.Text, txtLicBuyer.Text, txtLicRUC.Text, txtLicPhone.Text, txtLicEMail.Text + "@" + txtLicEMail2.Text, stationCode, AppHelpers.CompanyCode, AppHelpers.CompanyName, DateTime.MinValue, InstallerForm.DecodeCode(InstallerForm.encodedCode));
	                    // An empty key means RequestLicenseKey has already shown its message.
	                    if (licenseKey == "") return;
	                    if (!Directory.Exists(txtFolder.Text))
	                    {
	                        Directory.CreateDirectory(txtFolder.Text);
	                    }
	                    if (!Directory.Exists(updateFolder))
	                    {
	                        Directory.CreateDirectory(updateFolder);
	                    }
	                    
	                    // Only a fresh install writes the connection file; an update keeps the
	                    // file it read.
	                    if (savedConnection == "") File.WriteAllText(updateFolder + "\\Connect.update", connectionString);
	                    
	                    // The archive is looked up next to the running executable, e.g. archive
	                    // name "pos" gives "<base>pos.zip".
	                    string archivePath = AppDomain.CurrentDomain.BaseDirectory + InstallerForm.archiveName + ".zip";
	                    AppHelpers.ExtractArchive(archivePath, txtFolder.Text);

	                    // Spaces are replaced with %SPC% so that, for example, "Initial
	                    // Catalog=Pos" stays one argument token: "Initial%SPC%Catalog=Pos".
	                    string cLArgs = InsertLicenseArgument + " " + licenseKey + " " + connectionString.Replace(" ", "%SPC%");

	                    // The controls are registered only when the extracted archive contains a
	                    // Fiscal folder.
	                    if (Directory.Exists(txtFolder.Text + "\\Fiscal"))
	                    {
	                        AppHelpers.RegisterOcx((txtFolder.Text + "\\Fiscal\\mscomm32.ocx"));
	                        AppHelpers.RegisterOcx((txtFolder.Text + "\\Fiscal\\vmax.ocx"));
	                        AppHelpers.RegisterOcx((txtFolder.Text + "\\Fiscal\\FiscalPA110901.Ocx"));
	                        AppHelpers.RegisterOcx((txtFolder.Text + "\\Fiscal\\EpsonFPHostControlX.Ocx"));
	                    }

	                    // Each application is started with the same arguments and gets its own
	                    // shortcut and completion message, in list order.
	                    foreach (string s in appNames)
	                    {
	                        AppHelpers.StartProcess(txtFolder.Text, s + ".exe", cLArgs, true);

	                        if (shortcutName != "") AppHelpers.CreateDesktopShortcut(shortcutName, txtFolder.Text, s + ".exe");

	                        AppHelpers.ShowOrQueueMessage("Instalación Completa: " + s, false);
	                    }                    
	                    
	                    Close();
	                }
			}
			finally
			{
				// Runs on every exit path, including each validation return, so the buttons are
				// re-enabled even when installation stopped early.
				this.btnInstall.Enabled = true;
				this.btnUpdate.Enabled = true;
			}
		}


		private void Field_KeyUp(object sender, KeyEventArgs e)
		{
			// Enter moves focus to the next tab stop and wraps at the end, so the fields can be
			// filled without the mouse.
			if (e.KeyCode == Keys.Return) this.SelectNextControl((Control)sender, true, true, true, true);
		}

		private void EmailField_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Only digits, control keys, ASCII letters and '.' get through; any other character,
			// including '@', is dropped by setting Handled.
			if ( !Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar) )
			{
				if( e.KeyChar < 65 || e.KeyChar > 90 )
				{
					if( e.KeyChar < 97 || e.KeyChar > 122 )
					{
						if (e.KeyChar != '.') e.Handled = true;
					}
				}
			}			
		}

		private void InstallerForm_Load(object sender, EventArgs e)
		{
			AppHelpers.AppName = "WelmevexSetup";

			if (typeof(Program).Name == "Debug") this.Text += " [Interno]";
		}

		/// <summary>
		/// Returns the quotient for the first divisor from 11 to 19 that divides the code evenly:
		/// 26 gives 2 (divisor 13), 33 gives 3 (divisor 11), 0 gives 0, and 7 gives -1, which
		/// RequestLicenseKey turns into ARGUMENTS_ERROR.
		/// </summary>
		private static int DecodeCode(int code)
		{
			for (int divisor = 11; divisor <= 19; divisor++)
			{
				if (code % divisor == 0) return code / divisor;
			}
			return -1;
		}

		private void chkUsePreviousData_CheckedChanged(object sender, EventArgs e)
		{           
            // Checking the box disables and clears all the license boxes, and Install then skips
            // their validation.
            this.txtLicBuyer.Enabled = this.txtLicCompany.Enabled = this.txtLicEMail.Enabled = this.txtLicEMail2.Enabled = this.txtLicPhone.Enabled = this.txtLicBuyer.Enabled = this.txtLicCompany.Enabled = this.txtLicRUC.Enabled = !this.chkUsePreviousData.Checked;
			if (chkUsePreviousData.Checked)
			{
                txtLicBuyer.Text = txtLicCompany.Text = txtLicEMail.Text = txtLicEMail2.Text = txtLicPhone.Text = txtLicBuyer.Text = txtLicCompany.Text = txtLicRUC.Text = "";
			}
		}

		internal static void Reserved()
		{
		}

		/// <summary>
		/// The token is computed outside the try, so a native failure there propagates to Install;
		/// a failure of the service call itself becomes a generic message and an empty result.
		/// </summary>
		internal string RequestLicenseKey(string company, string buyer, string ruc, string phone, string email, string stationCode, string installationCode, string serverKey, DateTime expiration, int code)
		{
			KApplication.Welmevex.Welmevex service = new KApplication.Welmevex.Welmevex();
			string token = ComputeLicenseToken(installationCode, serverKey);
			string result = "";
			try
			{
				if (code != -1)
					result = service.GetKey(company, buyer, ruc, phone, email, stationCode, token, DateTime.Now, expiration, code);
				else
					result = "ARGUMENTS_ERROR";
				// Any known error code yields a non-empty message and an empty return; any other
				// result, including unrecognised text, is returned as the key.
				string message = TranslateErrorCode(result);
				bool contactAdmin = true;
				// These two results are shown without the contact-administrator suffix and with
				// false as the second argument to ShowOrQueueMessage.
				if (result == "ALREADY_VERIFIED_ERROR" || result == "NO_FOUND_ERROR") contactAdmin = false;
				if (message != "")
				{
					AppHelpers.ShowOrQueueMessage(message + "." + (contactAdmin ? " Contacte el administrador" : ""), contactAdmin);
					return "";
				}
			}
			catch (Exception)
			{
				AppHelpers.ShowOrQueueMessage("", true);
				return "";
			}
			return result;
		}

		/// <summary>
		/// Maps service result codes to Spanish messages; an empty return means the code is not a
		/// known error and callers treat it as success.
		/// </summary>
		internal static string TranslateErrorCode(string code)
		{
			if (code == "ARGUMENTS_ERROR") return "Argumentos inválidos";
			if (code == "EXPIRED_ERROR") return "Licencia expirada";
			if (code == "NO_FOUND_ERROR") return "No hay datos predetermindados asociados con esta instalación. Agrege la información del Canal Integrador de forma manual";
			if (code == "NO_SFIDF_ERROR") return "Error de acceso: Instalación inválida";
			if (code == "BLOCKED_ERROR") return "Acceso denegado al comprobar llave";
			if (code == "MAX_ACT_ERROR") return "Máximo de activaciones alcanzado";
			if (code == "DATES_MATCH_ERROR") return "La fecha de su computadora no coincide con el servidor";
			if (code == "ALREADY_VERIFIED_ERROR") return "Licencia ya está verificada";
			if (code == "SERVER_ERROR") return "Error de comunicación";
			if (code == "INTERNAL_ERROR") return "Error interno de comunicación";
			if (code == "TRIAL_USED_ERROR") return "Máximo de instalaciones alcanzado";
			return "";
		}

		#region Windows Form Designer generated code
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) components.Dispose();
			}
			base.Dispose(disposing);
		}



		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Designer layout; the constructor calls it before touching txtFolder, and it wires the
		/// click, key and checkbox handlers above.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblFolder = new System.Windows.Forms.Label();
			this.txtFolder = new System.Windows.Forms.TextBox();
			this.grpInstallation = new System.Windows.Forms.GroupBox();
            this.btnFolder = new System.Windows.Forms.Button();
			this.frameKey = new System.Windows.Forms.GroupBox();
            this.chkShowKey = new System.Windows.Forms.CheckBox();
			this.lblKey = new System.Windows.Forms.Label();
			this.txtKey = new System.Windows.Forms.TextBox();
			this.btnLastKey = new System.Windows.Forms.Button();
			this.btnKey = new System.Windows.Forms.Button();
			this.lblStation = new System.Windows.Forms.Label();
			this.btnInstall = new System.Windows.Forms.Button();
			this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.grpLicense = new System.Windows.Forms.GroupBox();
            this.chkUsePreviousData = new System.Windows.Forms.CheckBox();
			this.txtLicEMail2 = new System.Windows.Forms.TextBox();
			this.txtLicEMail = new System.Windows.Forms.TextBox();
			this.lblEmail = new System.Windows.Forms.Label();
			this.txtLicRUC = new System.Windows.Forms.TextBox();
			this.txtLicPhone = new System.Windows.Forms.TextBox();
			this.lblRuc = new System.Windows.Forms.Label();
			this.txtLicBuyer = new System.Windows.Forms.TextBox();
			this.lblPhone = new System.Windows.Forms.Label();
			this.lblBuyer = new System.Windows.Forms.Label();
			this.txtLicCompany = new System.Windows.Forms.TextBox();
			this.lblCompany = new System.Windows.Forms.Label();
			this.grpConnection = new System.Windows.Forms.GroupBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.lblUser = new System.Windows.Forms.Label();
			this.lblDatabase = new System.Windows.Forms.Label();
			this.txtConnectPassword = new System.Windows.Forms.TextBox();
			this.lblServer = new System.Windows.Forms.Label();
			this.txtConnectUser = new System.Windows.Forms.TextBox();
			this.txtConnectDataBase = new System.Windows.Forms.TextBox();
			this.txtConnectServ = new System.Windows.Forms.TextBox();
            this.btnUpdate = new System.Windows.Forms.Button();            
            this.chkComandasWeb = new System.Windows.Forms.CheckBox();
            this.txtSQLComandaWeb = new System.Windows.Forms.TextBox();
            this.txtSQLComandaWebTrigger = new System.Windows.Forms.TextBox();
            this.grpInstallation.SuspendLayout();
			this.frameKey.SuspendLayout();
			this.grpLicense.SuspendLayout();
			this.grpConnection.SuspendLayout();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.lblFolder.AutoSize = true;
			this.lblFolder.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
			this.lblFolder.Location = new System.Drawing.Point(12, 23);
			this.lblFolder.Name = "label2";
			this.lblFolder.Size = new System.Drawing.Size(55, 13);
			this.lblFolder.TabIndex = 62;
			this.lblFolder.Text = "Directorio:";
			// 
			// txtFolder
			// 
			this.txtFolder.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
			this.txtFolder.Location = new System.Drawing.Point(73, 20);
			this.txtFolder.MaxLength = 512;
			this.txtFolder.Name = "txtFolder";
            this.txtFolder.ReadOnly = true;
			this.txtFolder.Size = new System.Drawing.Size(256, 20);
			this.txtFolder.TabIndex = 61;
			this.txtFolder.Text = "C:\\";
			// 
			// boxConnect
			// 
			this.grpInstallation.Controls.Add(this.btnFolder);
			this.grpInstallation.Controls.Add(this.lblFolder);
			this.grpInstallation.Controls.Add(this.txtFolder);
			this.grpInstallation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold);
			this.grpInstallation.ForeColor = System.Drawing.Color.White;
			this.grpInstallation.Location = new System.Drawing.Point(2, 3);
			this.grpInstallation.Name = "boxConnect";
			this.grpInstallation.Size = new System.Drawing.Size(379, 54);
			this.grpInstallation.TabIndex = 69;
			this.grpInstallation.TabStop = false;
			this.grpInstallation.Text = "Instalación";
            // 
            // btnFolder
            // 
            this.btnFolder.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
            this.btnFolder.ForeColor = System.Drawing.Color.White;
            this.btnFolder.Location = new System.Drawing.Point(333, 20);
            this.btnFolder.Name = "btnFolder";
            this.btnFolder.Size = new System.Drawing.Size(31, 24);
            this.btnFolder.TabIndex = 84;
            this.btnFolder.Text = "...";
            this.btnFolder.UseVisualStyleBackColor = true;
            this.btnFolder.Click += new System.EventHandler(this.btnFolder_Click);
			// 
			// frameKey
			// 
			this.frameKey.Controls.Add(this.chkShowKey);
			this.frameKey.Controls.Add(this.lblKey);
			this.frameKey.Controls.Add(this.txtKey);
			this.frameKey.Controls.Add(this.btnLastKey);
			this.frameKey.Controls.Add(this.btnKey);
			this.frameKey.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold);
			this.frameKey.ForeColor = System.Drawing.Color.White;
			this.frameKey.Location = new System.Drawing.Point(369, 509);
			this.frameKey.Name = "frameKey";
			this.frameKey.Size = new System.Drawing.Size(370, 482);
			this.frameKey.TabIndex = 74;
			this.frameKey.TabStop = false;
			this.frameKey.Text = "Introduzca la Llave";
			// 
			// chkShowKey
			// 
			this.chkShowKey.AutoSize = true;
			this.chkShowKey.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
			this.chkShowKey.Location = new System.Drawing.Point(210, 104);            
			this.chkShowKey.Name = "chkShowKey";
			this.chkShowKey.Size = new System.Drawing.Size(90, 17);
			this.chkShowKey.TabIndex = 65;
			this.chkShowKey.Text = "Mostrar Llave";
			this.chkShowKey.UseVisualStyleBackColor = true;
			// 
			// label17
			// 
			this.lblKey.AutoSize = true;
			this.lblKey.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
			this.lblKey.Location = new System.Drawing.Point(80, 59);
			this.lblKey.Name = "label17";
			this.lblKey.Size = new System.Drawing.Size(36, 13);
			this.lblKey.TabIndex = 62;
			this.lblKey.Text = "Llave:";
			// 
			// txtKey
			// 
			this.txtKey.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
			this.txtKey.Location = new System.Drawing.Point(83, 78);
			this.txtKey.Name = "txtKey";
			this.txtKey.PasswordChar = '*';
			this.txtKey.Size = new System.Drawing.Size(217, 20);
			this.txtKey.TabIndex = 61;
			// 
			// btnLastKey
			// 
			this.btnLastKey.Location = new System.Drawing.Point(103, 181);
			this.btnLastKey.Name = "btnLastKey";
			this.btnLastKey.Size = new System.Drawing.Size(163, 27);
			this.btnLastKey.TabIndex = 64;
			this.btnLastKey.Text = "Usar Última Llave";
			this.btnLastKey.UseVisualStyleBackColor = true;
			// 
			// btnKey
			// 
			this.btnKey.Location = new System.Drawing.Point(103, 150);
			this.btnKey.Name = "btnKey";
			this.btnKey.Size = new System.Drawing.Size(162, 27);
			this.btnKey.TabIndex = 64;
			this.btnKey.Text = "Entrar con Nueva Llave";
			this.btnKey.UseVisualStyleBackColor = true;
			// 
			// label4
			// 
			this.lblStation.AutoSize = true;
			this.lblStation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
			this.lblStation.ForeColor = System.Drawing.Color.White;
			this.lblStation.Location = new System.Drawing.Point(-178, 130);
			this.lblStation.Name = "label4";
			this.lblStation.Size = new System.Drawing.Size(51, 13);
			this.lblStation.TabIndex = 77;
			this.lblStation.Text = "Estación:";
			// 
			// btnInstall
			// 
			this.btnInstall.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
			this.btnInstall.ForeColor = System.Drawing.Color.White;
			this.btnInstall.Location = new System.Drawing.Point(177, 363);
			this.btnInstall.Name = "btnInstall";
			this.btnInstall.Size = new System.Drawing.Size(94, 39);
			this.btnInstall.TabIndex = 84;
			this.btnInstall.Text = "Instalar";            
			this.btnInstall.UseVisualStyleBackColor = true;
			this.btnInstall.Click += new System.EventHandler(this.InstallButton_Click);
			// 
			// folderBrowserDialog
			// 
			this.folderBrowserDialog.Description = "Escoja un folder para iniciar la instalación";
			this.folderBrowserDialog.RootFolder = System.Environment.SpecialFolder.MyComputer;
			this.folderBrowserDialog.SelectedPath = "C:\\SAINTPOS";
			// 
			// groupBox1
			// 
            this.grpLicense.Controls.Add(this.chkUsePreviousData);
			this.grpLicense.Controls.Add(this.txtLicEMail2);
			this.grpLicense.Controls.Add(this.txtLicEMail);
			this.grpLicense.Controls.Add(this.lblEmail);
			this.grpLicense.Controls.Add(this.txtLicRUC);
			this.grpLicense.Controls.Add(this.txtLicPhone);
			this.grpLicense.Controls.Add(this.lblRuc);
			this.grpLicense.Controls.Add(this.txtLicBuyer);
			this.grpLicense.Controls.Add(this.lblPhone);
			this.grpLicense.Controls.Add(this.lblBuyer);
			this.grpLicense.Controls.Add(this.txtLicCompany);
			this.grpLicense.Controls.Add(this.lblCompany);
			this.grpLicense.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.grpLicense.ForeColor = System.Drawing.Color.White;
			this.grpLicense.Location = new System.Drawing.Point(3, 179);
			this.grpLicense.Name = "groupBox1";
			this.grpLicense.Size = new System.Drawing.Size(378, 175);
			this.grpLicense.TabIndex = 2;
			this.grpLicense.TabStop = false;
			this.grpLicense.Text = "Información de Canal Integrador Saint";
            // 
            // chkUsePreviousData
            // 
            this.chkUsePreviousData.AutoSize = true;
            this.chkUsePreviousData.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
            this.chkUsePreviousData.Location = new System.Drawing.Point(14, 147);
            this.chkUsePreviousData.Name = "chkUsePreviousData";
            this.chkUsePreviousData.Size = new System.Drawing.Size(225, 17);
            this.chkUsePreviousData.TabIndex = 90;
            this.chkUsePreviousData.Text = "Usar datos asociados con esta instalación";
            this.chkUsePreviousData.UseVisualStyleBackColor = true;
            this.chkUsePreviousData.CheckedChanged += new System.EventHandler(this.chkUsePreviousData_CheckedChanged);
			// 
			// txtLicEMail2
			// 
			this.txtLicEMail2.Location = new System.Drawing.Point(241, 121);
			this.txtLicEMail2.MaxLength = 32;
			this.txtLicEMail2.Name = "txtLicEMail2";
			this.txtLicEMail2.Size = new System.Drawing.Size(122, 20);
			this.txtLicEMail2.TabIndex = 10;
			this.txtLicEMail2.Tag = "";
			this.txtLicEMail2.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Field_KeyUp);
			this.txtLicEMail2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.EmailField_KeyPress);
			// 
			// txtLicEMail
			// 
			this.txtLicEMail.Location = new System.Drawing.Point(106, 121);
			this.txtLicEMail.MaxLength = 32;
			this.txtLicEMail.Name = "txtLicEMail";
			this.txtLicEMail.Size = new System.Drawing.Size(110, 20);
			this.txtLicEMail.TabIndex = 9;
			this.txtLicEMail.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Field_KeyUp);
			this.txtLicEMail.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.EmailField_KeyPress);
			// 
			// label8
			// 
			this.lblEmail.AutoSize = true;
			this.lblEmail.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.lblEmail.Location = new System.Drawing.Point(12, 124);
			this.lblEmail.Name = "label8";
			this.lblEmail.Size = new System.Drawing.Size(223, 13);
			this.lblEmail.TabIndex = 89;
			this.lblEmail.Text = "E-mail:                                                          @";
			// 
			// txtLicRUC
			// 
			this.txtLicRUC.Location = new System.Drawing.Point(106, 71);
			this.txtLicRUC.MaxLength = 32;
			this.txtLicRUC.Name = "txtLicRUC";
			this.txtLicRUC.Size = new System.Drawing.Size(258, 20);
			this.txtLicRUC.TabIndex = 7;
			this.txtLicRUC.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Field_KeyUp);
			// 
			// txtLicPhone
			// 
			this.txtLicPhone.Location = new System.Drawing.Point(106, 96);
			this.txtLicPhone.MaxLength = 32;
			this.txtLicPhone.Name = "txtLicPhone";
			this.txtLicPhone.Size = new System.Drawing.Size(258, 20);
			this.txtLicPhone.TabIndex = 8;
			this.txtLicPhone.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Field_KeyUp);
			// 
			// label15
			// 
			this.lblRuc.AutoSize = true;
			this.lblRuc.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.lblRuc.Location = new System.Drawing.Point(12, 74);
			this.lblRuc.Name = "label15";
			this.lblRuc.Size = new System.Drawing.Size(33, 13);
			this.lblRuc.TabIndex = 62;
			this.lblRuc.Text = "RUC:";
			// 
			// txtLicBuyer
			// 
			this.txtLicBuyer.Location = new System.Drawing.Point(106, 44);
			this.txtLicBuyer.MaxLength = 64;
			this.txtLicBuyer.Name = "txtLicBuyer";
			this.txtLicBuyer.Size = new System.Drawing.Size(258, 20);
			this.txtLicBuyer.TabIndex = 6;
			this.txtLicBuyer.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Field_KeyUp);
			// 
			// label6
			// 
			this.lblPhone.AutoSize = true;
			this.lblPhone.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.lblPhone.Location = new System.Drawing.Point(12, 99);
			this.lblPhone.Name = "label6";
			this.lblPhone.Size = new System.Drawing.Size(52, 13);
			this.lblPhone.TabIndex = 62;
			this.lblPhone.Text = "Teléfono:";
			// 
			// label5
			// 
			this.lblBuyer.AutoSize = true;
			this.lblBuyer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.lblBuyer.Location = new System.Drawing.Point(12, 47);
			this.lblBuyer.Name = "label5";
			this.lblBuyer.Size = new System.Drawing.Size(80, 13);
			this.lblBuyer.TabIndex = 62;
			this.lblBuyer.Text = "Representante:";
			// 
			// txtLicCompany
			// 
			this.txtLicCompany.Location = new System.Drawing.Point(106, 19);
			this.txtLicCompany.MaxLength = 64;
			this.txtLicCompany.Name = "txtLicCompany";
			this.txtLicCompany.Size = new System.Drawing.Size(258, 20);
			this.txtLicCompany.TabIndex = 5;
			this.txtLicCompany.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Field_KeyUp);
			// 
			// label3
			// 
			this.lblCompany.AutoSize = true;
			this.lblCompany.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.lblCompany.Location = new System.Drawing.Point(12, 22);
			this.lblCompany.Name = "label3";
			this.lblCompany.Size = new System.Drawing.Size(59, 13);
			this.lblCompany.TabIndex = 62;
			this.lblCompany.Text = "Companía:";
			// 
			// groupBox2
			// 
			this.grpConnection.Controls.Add(this.lblPassword);
			this.grpConnection.Controls.Add(this.lblUser);
			this.grpConnection.Controls.Add(this.lblDatabase);
			this.grpConnection.Controls.Add(this.txtConnectPassword);
			this.grpConnection.Controls.Add(this.lblServer);
			this.grpConnection.Controls.Add(this.txtConnectUser);
			this.grpConnection.Controls.Add(this.txtConnectDataBase);
			this.grpConnection.Controls.Add(this.txtConnectServ);
			this.grpConnection.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.grpConnection.ForeColor = System.Drawing.Color.White;
			this.grpConnection.Location = new System.Drawing.Point(2, 63);
			this.grpConnection.Name = "groupBox2";
			this.grpConnection.Size = new System.Drawing.Size(379, 110);
			this.grpConnection.TabIndex = 1;
			this.grpConnection.TabStop = false;
			this.grpConnection.Text = "Conección";
			// 
			// label10
			// 
			this.lblPassword.AutoSize = true;
			this.lblPassword.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.lblPassword.Location = new System.Drawing.Point(195, 74);
			this.lblPassword.Name = "label10";
			this.lblPassword.Size = new System.Drawing.Size(64, 13);
			this.lblPassword.TabIndex = 87;
			this.lblPassword.Text = "Contraseña:";
			// 
			// label9
			// 
			this.lblUser.AutoSize = true;
			this.lblUser.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.lblUser.Location = new System.Drawing.Point(13, 74);
			this.lblUser.Name = "label9";
			this.lblUser.Size = new System.Drawing.Size(46, 13);
			this.lblUser.TabIndex = 87;
			this.lblUser.Text = "Usuario:";
			// 
			// label7
			// 
			this.lblDatabase.AutoSize = true;
			this.lblDatabase.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.lblDatabase.Location = new System.Drawing.Point(13, 48);
			this.lblDatabase.Name = "label7";
			this.lblDatabase.Size = new System.Drawing.Size(80, 13);
			this.lblDatabase.TabIndex = 87;
			this.lblDatabase.Text = "Base de Datos:";
			// 
			// txtConnectPassword
			// 
			this.txtConnectPassword.Location = new System.Drawing.Point(283, 71);
			this.txtConnectPassword.MaxLength = 32;
			this.txtConnectPassword.Name = "txtConnectPassword";
			this.txtConnectPassword.PasswordChar = '*';
			this.txtConnectPassword.Size = new System.Drawing.Size(82, 20);
			this.txtConnectPassword.TabIndex = 4;
			this.txtConnectPassword.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Field_KeyUp);
			// 
			// label1
			// 
			this.lblServer.AutoSize = true;
			this.lblServer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.lblServer.Location = new System.Drawing.Point(13, 22);
			this.lblServer.Name = "label1";
			this.lblServer.Size = new System.Drawing.Size(49, 13);
			this.lblServer.TabIndex = 87;
			this.lblServer.Text = "Servidor:";
			// 
			// txtConnectUser
			// 
			this.txtConnectUser.Location = new System.Drawing.Point(107, 71);
			this.txtConnectUser.MaxLength = 32;
			this.txtConnectUser.Name = "txtConnectUser";
			this.txtConnectUser.Size = new System.Drawing.Size(82, 20);
			this.txtConnectUser.TabIndex = 3;
			this.txtConnectUser.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Field_KeyUp);
			// 
			// txtConnectDataBase
			// 
			this.txtConnectDataBase.Location = new System.Drawing.Point(107, 45);
			this.txtConnectDataBase.MaxLength = 32;
			this.txtConnectDataBase.Name = "txtConnectDataBase";
			this.txtConnectDataBase.Size = new System.Drawing.Size(258, 20);
			this.txtConnectDataBase.TabIndex = 2;
			this.txtConnectDataBase.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Field_KeyUp);
			// 
			// txtConnectServ
			// 
			this.txtConnectServ.Location = new System.Drawing.Point(107, 19);
			this.txtConnectServ.MaxLength = 96;
			this.txtConnectServ.Name = "txtConnectServ";
			this.txtConnectServ.Size = new System.Drawing.Size(258, 20);
			this.txtConnectServ.TabIndex = 1;
			this.txtConnectServ.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Field_KeyUp);
			// 
			// btnUpdate
			// 
            this.btnUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
            this.btnUpdate.ForeColor = System.Drawing.Color.White;
			this.btnUpdate.Location = new System.Drawing.Point(285, 363);
			this.btnUpdate.Name = "btnUpdate";
			this.btnUpdate.Size = new System.Drawing.Size(94, 39);
			this.btnUpdate.TabIndex = 84;
			this.btnUpdate.Text = "Actualizar";
			this.btnUpdate.UseVisualStyleBackColor = true;
			this.btnUpdate.Click += new System.EventHandler(this.InstallButton_Click);
			// 
            // chkComandasWeb
            // 
            this.chkComandasWeb.AutoSize = true;
            this.chkComandasWeb.ForeColor = System.Drawing.Color.White;
            this.chkComandasWeb.Location = new System.Drawing.Point(12, 423);
			this.chkComandasWeb.Name = "chkComandasWeb";
            this.chkComandasWeb.Size = new System.Drawing.Size(154, 17);
            this.chkComandasWeb.TabIndex = 85;
            this.chkComandasWeb.Text = "Instalar Visor de Comandas";
            this.chkComandasWeb.UseVisualStyleBackColor = true;
			// 
			// txtSQLComandaWeb
			// 
            this.txtSQLComandaWeb.Location = new System.Drawing.Point(27, 419);
            this.txtSQLComandaWeb.Name = "txtSQLComandaWeb";
            this.txtSQLComandaWeb.Size = new System.Drawing.Size(20, 20);
            this.txtSQLComandaWeb.TabIndex = 86;
			// 
			// txtSQLComandaWebTrigger
			// 
            this.txtSQLComandaWebTrigger.Location = new System.Drawing.Point(65, 419);
            this.txtSQLComandaWebTrigger.Name = "txtSQLComandaWebTrigger";
            this.txtSQLComandaWebTrigger.Size = new System.Drawing.Size(20, 20);
            this.txtSQLComandaWebTrigger.TabIndex = 86;
			// 
			// Config
			// 
			this.BackColor = System.Drawing.Color.FromArgb(0, 112, 168);
            this.ClientSize = new System.Drawing.Size(384, 414);
            this.Controls.Add(this.txtSQLComandaWebTrigger);
            this.Controls.Add(this.txtSQLComandaWeb);
            this.Controls.Add(this.chkComandasWeb);
			this.Controls.Add(this.grpLicense);
			this.Controls.Add(this.btnUpdate);
			this.Controls.Add(this.btnInstall);
			this.Controls.Add(this.frameKey);
			this.Controls.Add(this.lblStation);
			this.Controls.Add(this.grpConnection);
			this.Controls.Add(this.grpInstallation);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;            
			this.Icon = KApplication.Resources.nmsicon;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Config";
			this.Text = "Instalar Aplicaciones de Terceros:";
			this.Load += new System.EventHandler(this.InstallerForm_Load);
			this.grpInstallation.ResumeLayout(false);
			this.grpInstallation.PerformLayout();
			this.frameKey.ResumeLayout(false);
			this.frameKey.PerformLayout();
			this.grpLicense.ResumeLayout(false);
			this.grpLicense.PerformLayout();
            this.grpConnection.ResumeLayout(false);            
			this.grpConnection.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();            
		}
		#endregion

		/// <summary>
		/// Controls created in InitializeComponent; Install reads the connection and license boxes
		/// and toggles btnInstall and btnUpdate.
		/// </summary>
		private System.Windows.Forms.Label lblFolder;
		private System.Windows.Forms.TextBox txtFolder;
		private System.Windows.Forms.GroupBox grpInstallation;
		private System.Windows.Forms.GroupBox frameKey;
		private System.Windows.Forms.Label lblKey;
		private System.Windows.Forms.TextBox txtKey;
		private System.Windows.Forms.Button btnKey;
		private System.Windows.Forms.CheckBox chkShowKey;
		private System.Windows.Forms.Button btnLastKey;
		private System.Windows.Forms.Label lblStation;
		private System.Windows.Forms.Button btnInstall;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.Button btnFolder;
		private System.Windows.Forms.GroupBox grpLicense;
		private System.Windows.Forms.TextBox txtLicPhone;
		private System.Windows.Forms.TextBox txtLicBuyer;
		private System.Windows.Forms.Label lblPhone;
		private System.Windows.Forms.Label lblBuyer;
		private System.Windows.Forms.TextBox txtLicCompany;
		private System.Windows.Forms.Label lblCompany;
		private System.Windows.Forms.TextBox txtLicEMail;
		private System.Windows.Forms.Label lblEmail;
		private System.Windows.Forms.TextBox txtLicRUC;
		private System.Windows.Forms.Label lblRuc;
		private System.Windows.Forms.GroupBox grpConnection;
		private System.Windows.Forms.Label lblServer;
		private System.Windows.Forms.TextBox txtConnectDataBase;
		private System.Windows.Forms.TextBox txtConnectServ;
		private System.Windows.Forms.Label lblDatabase;
		private System.Windows.Forms.Label lblUser;
		private System.Windows.Forms.TextBox txtConnectUser;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtConnectPassword;
		private System.Windows.Forms.TextBox txtLicEMail2;
        private System.Windows.Forms.Button btnUpdate;
        private System.Windows.Forms.CheckBox chkUsePreviousData;
        private System.Windows.Forms.CheckBox chkComandasWeb;
        private System.Windows.Forms.TextBox txtSQLComandaWeb;
        private System.Windows.Forms.TextBox txtSQLComandaWebTrigger;
	}
}
