/*
 * Runs as a Windows service that periodically emails campaign messages to clients read from SQL
 * Server. Each timer tick goes through OnTimerElapsed to RunCampaigns, which loads the campaigns
 * into a static list and checks the SMTP settings and each campaign's schedule. Chosen campaigns
 * go to SendCampaign, which reloads the clients, groups the recipients, fills the HTML body's
 * placeholders and sends each group through SmtpClient or CDO. The outcome of each send is read
 * back from the shared static lastMailError.
 */
namespace Iris {
    using System.Collections.Generic;

    using System;
    using System.Runtime.InteropServices;
    using System.Timers;
    using System.ServiceProcess;
    using System.Threading;
    using System.Globalization;
    using System.Net;
    using System.Net.Mail;

    using Irene;

    using CDO;
    using ADODB;
    using System.Data.SqlClient;
    using Norletia;

    internal class CampaignService : ServiceBase {

        /// <summary>
        /// Native exports from Confx.dll. String arguments are marshaled as BSTR, and string
        /// results come back as ANSI pointers that are converted to managed strings.
        /// </summary>
        [DllImport("Confx.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        internal static extern decimal ParseDecimal([MarshalAs(UnmanagedType.BStr)] string value);

        [DllImport("Confx.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string FormatDecimal(decimal value);

        [DllImport("Confx.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string FormatCurrency(decimal value);

        [DllImport("Confx.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string GetCursorText([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Norletia.NorletiaCur")] object value);

        [DllImport("Confx.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string GetCursorDetails([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Norletia.NorletiaCur")] object value);

        [DllImport("Confx.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string GetCursorCode([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Norletia.NorletiaCur")] object value);

        [DllImport("Confx.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        internal static extern void ReleaseLibrary();

        [DllImport("Confx.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string PadText([MarshalAs(UnmanagedType.BStr)] string value, int newsize, [MarshalAs(UnmanagedType.BStr)] string padChar);

        [DllImport("Confx.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string TruncateText([MarshalAs(UnmanagedType.BStr)] string value, int newsize);

        [DllImport("Confx.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string PadLeftText([MarshalAs(UnmanagedType.BStr)] string value, int newsize);

        [DllImport("Confx.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string FormatInteger(int value, int newsize);

        [DllImport("Confx.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string FormatInteger(uint value, int newsize);

        [DllImport("Confx.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string FormatText([MarshalAs(UnmanagedType.BStr)] string value, int newsize);

        /// <summary>
        /// The managed name SetWindowOwner binds to the export CloseHandlerEx.
        /// </summary>
        [DllImport("Confx.dll", EntryPoint = "CloseHandlerEx", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        internal static extern void SetWindowOwner(IntPtr hwnd, int handle);

        private int defaultInterval = 60000;

        public const string DataMessengerTitle = "Mensajera de Datos";

        public const string ThirdPartyAppsTitle = "Aplicaciones de Terceros: IreneAnnual";

        public const string ServiceKey = "IreneAnnual";

        /// <summary>
        /// These are placeholders in a campaign body: #MES becomes the current month's name and
        /// #SALDO becomes the client's balance.
        /// </summary>
        private string monthTag = "#MES";

        private string balanceTag = "#SALDO";

        /// <summary>
        /// Campaigns are loaded once and kept for the life of the process, while clients are
        /// reloaded on every send.
        /// </summary>
        private static List<CampaignData> campaigns = null;

        private static List<Cliente> clients = null;

        internal string statusText;

        /// <summary>
        /// Both send methods set this to an exception message, or to empty on success, and
        /// SendCampaign reads it to choose the log text.
        /// </summary>
        internal static string lastMailError = "";

        internal bool isEnabled = false;

        /// <summary>
        /// A static guard: a second RunCampaigns call returns at once while one is already running.
        /// </summary>
        private static bool running = false;

        private System.ComponentModel.IContainer components;

        internal System.Timers.Timer sendTimer;

        private bool stopping = false;

        /// <summary>
        /// Without RunningAsSystem, every campaign is sent on each run regardless of schedule; when
        /// running as system, only campaigns that IsDue accepts are sent. An exception while
        /// sending one campaign is logged and the loop moves on. The finally block clears the
        /// running flag even when loading throws.
        /// </summary>
        public void RunCampaigns() {
            if (running) {
                return;
            }
            running = true;
            try {
                FenviNia.AppHelpers.BeginWaitCursor();
                LoadCampaigns();
                if (campaigns != null) {
                    foreach (CampaignData campaign in campaigns) {
                        // Missing SMTP settings skip every campaign, with one notification per
                        // campaign.
                        if (ValidateMailSettings()) {
                            bool isDue = IsDue(campaign);
                            if (!FenviNia.AppHelpers.RunningAsSystem || isDue) {
                                FenviNia.AppHelpers.WriteTimeline("Iniciando Envio: " + campaign.Campaign);
                                try {
                                    SendCampaign(campaign);
                                }
                                catch (Exception ex) {
                                    FenviNia.AppHelpers.LogAndNotify("Ocurrió un error en campaña " + campaign.Campaign + ": " + ex.Message, true);
                                }
                            }
                        }
                    }
                }
            }
            finally {
                FenviNia.AppHelpers.EndWaitCursor();
                running = false;
            }
        }

        /// <summary>
        /// Does nothing once campaigns are loaded. A failed connection leaves the list null, so the
        /// next run tries again.
        /// </summary>
        private void LoadCampaigns() {
            if (campaigns == null) {
                SqlConnection sqlConnection = ConfigForm.ConnectToDatabase();
                if (sqlConnection != null) {
                    try {
                        campaigns = CampaignRepository.LoadAll(sqlConnection);
                    }
                    finally {
                        sqlConnection.Close();
                    }
                } else {
                    FenviNia.AppHelpers.WriteTimeline("No se pudo conectar al servidor SQL");
                }
            }
        }

        /// <summary>
        /// On a failed connection, the previous client list stays in place.
        /// </summary>
        private void LoadClients() {
            SqlConnection sqlConnection = ConfigForm.ConnectToDatabase();
            if (sqlConnection != null) {
                try {
                    clients = ClientRepository.LoadClientes(sqlConnection);
                }
                finally {
                    sqlConnection.Close();
                }
            } else {
                FenviNia.AppHelpers.WriteTimeline("No se pudo conectar al servidor SQL");
            }
        }

        /// <summary>
        /// A campaign is due when today is its scheduled day, today's date is not yet in Tags, and
        /// the time is from the scheduled minute up to 4 minutes after it. Hour must begin with
        /// four digits in HHmm form. For example, "0930" gives 570 minutes and matches from 09:30
        /// through 09:34.
        /// </summary>
        private bool IsDue(CampaignData campaign) {
            DateTime now = DateTime.Now;
            string today = now.ToString("yyyy-MM-dd");
            int currentMinutes = now.Hour * 60 + now.Minute;
            int scheduledMinutes = int.Parse(campaign.Hour.Substring(0, 2)) * 60 + int.Parse(campaign.Hour.Substring(2, 2));
            // A day past the month's end falls back to the month's last day; for example, day 31
            // in April becomes 30.
            int day = Math.Min(campaign.Day, DateTime.DaysInMonth(now.Year, now.Month));
            if (now.Month == 2) {
                if (now.Day == 28 && !DateTime.IsLeapYear(now.Year) && day >= 29) {
                    day = 28;
                }
                if (now.Day == 29 && day == 30) {
                    day = 29;
                }
            }
            return day == now.Day && campaign.Tags.IndexOf(today) == -1 && currentMinutes >= scheduledMinutes && Math.Abs(currentMinutes - scheduledMinutes) < 5;
        }

        /// <summary>
        /// Returns true when the doConfig value contains the option followed by ';', for example
        /// "B" in "A;B;".
        /// </summary>
        private bool HasConfigOption(string option) {
            return ConfigForm.GetConfigValue("doConfig").IndexOf(option + ";") >= 0;
        }

        /// <summary>
        /// Sending needs the server, port, sender, password and subject all to be non-empty.
        /// </summary>
        internal bool ValidateMailSettings() {
            if (ConfigForm.GetConfigValue("MailFromSMTP") == "" || ConfigForm.GetConfigValue("MailFromPort") == "" || ConfigForm.GetConfigValue("MailFrom") == "" || ConfigForm.GetConfigValue("MailFromPassword") == "" || ConfigForm.GetConfigValue("MailFromSubject") == "") {
                FenviNia.AppHelpers.LogAndNotify("", true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the Spanish upper-case month name for 1 to 12, and an empty string for any other
        /// value.
        /// </summary>
        private string MonthName(int month) {
            switch (month) {
                case 1:
                    return "ENERO";
                case 2:
                    return "FEBRERO";
                case 3:
                    return "MARZO";
                case 4:
                    return "ABRIL";
                case 5:
                    return "MAYO";
                case 6:
                    return "JUNIO";
                case 7:
                    return "JULIO";
                case 8:
                    return "AGOSTO";
                case 9:
                    return "SEPTIEMBRE";
                case 10:
                    return "OCTUBRE";
                case 11:
                    return "NOVIEMBRE";
                case 12:
                    return "DICIEMBRE";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Marks today in Tags before sending, so IsDue rejects the campaign for the rest of the
        /// day even if sending fails. Recipients are clients listed in the campaign with a positive
        /// balance and a well-formed address. Without #SALDO, they share one group and get one
        /// mail. With #SALDO, each client gets its own group and balance, aligned by index, and so
        /// gets a personal mail.
        /// </summary>
        internal void SendCampaign(CampaignData campaign) {
            // From here on, number formatting on this thread uses '.' for decimals and no
            // grouping, until SendWithCdo switches to the invariant culture.
            CultureInfo cultureInfo = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
            cultureInfo.NumberFormat.NumberDecimalSeparator = ".";
            cultureInfo.NumberFormat.NumberGroupSeparator = "";
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            bool hasBalance = campaign.Body.IndexOf(balanceTag) != -1;
            campaign.Tags.Add(DateTime.Now.ToString("yyyy-MM-dd"));
            LoadClients();
            List<List<string>> recipientGroups = new List<List<string>>();
            if (!hasBalance) {
                recipientGroups.Add(new List<string>());
            }
            List<decimal> balances = new List<decimal>();
            foreach (Cliente cliente in clients) {
                if (campaign.Clients.Contains(cliente.Code) && cliente.Balance > 0m && IsValidEmail(cliente.Email)) {
                    if (hasBalance) {
                        recipientGroups.Add(new List<string>());
                        balances.Add(cliente.Balance);
                    }
                    recipientGroups[recipientGroups.Count - 1].Add(cliente.Email);
                }
            }
            // This also covers the case where #SALDO is used and no client qualifies, which leaves
            // no groups at all.
            if (recipientGroups.Count == 0 || recipientGroups[recipientGroups.Count - 1].Count == 0) {
                FenviNia.AppHelpers.WriteTimeline("No hay emails validos");
                return;
            }
            int index = 0;
            foreach (List<string> recipients in recipientGroups) {
                // Line breaks become <br/> and #MES becomes the month name. The body is rebuilt
                // from the template for every group.
                string body = "<p style='display: block'>" + campaign.Body.Replace("\r\n", "<br/>").Replace(monthTag, MonthName(DateTime.Now.Month)) + "</p>";
                if (hasBalance) {
                    // balances[index] belongs to the current group, and a null result inserts
                    // nothing.
                    body = body.Replace(balanceTag, GetCursorDetails(balances[index]) ?? "");
                    index++;
                }
                if (campaign.ImageHeader != "") {
                    body = "<p style='display: block'><img src='" + campaign.ImageHeader + "'/></p>" + body;
                }
                if (campaign.ImageFooter != "") {
                    body = body + "<p style='display: block'><img src='" + campaign.ImageFooter + "'/></p>";
                }
                try {
                    // The MailNoSSL flag selects SmtpClient; otherwise CDO sends the message. Send
                    // failures come back in lastMailError, and other exceptions are caught here.
                    // In both cases the loop continues with the next group.
                    if (ConfigForm.ReadFlag("MailNoSSL")) {
                        SendWithSmtpClient(recipients, body);
                    } else {
                        SendWithCdo(recipients, body);
                    }
                    if (lastMailError == "") {
                        FenviNia.AppHelpers.LogAndNotify("", false);
                    } else {
                        FenviNia.AppHelpers.LogAndNotify("No se puedo enviar e-mail. " + lastMailError, false);
                    }
                }
                catch (Exception ex) {
                    FenviNia.AppHelpers.LogAndNotify("No se puedo enviar e-mail. " + ex.Message, true);
                }
            }
        }

        private static bool IsValidEmail(string email) {
            if (email == null) {
                email = "";
            }
            string[] parts = FenviNia.AppHelpers.SplitNonEmpty(email, "@");
            return email != "" && parts.Length == 2 && parts[0] != "" && parts[1] != "";
        }

        /// <summary>
        /// All recipients go in Bcc, so they do not see each other's addresses. A non-numeric port
        /// throws out to SendCampaign, while a failed Send is stored in lastMailError.
        /// </summary>
        private void SendWithSmtpClient(List<string> recipients, string body) {
            using SmtpClient smtpClient = new SmtpClient();
            smtpClient.Host = ConfigForm.GetConfigValue("MailFromSMTP");
            smtpClient.Port = int.Parse(ConfigForm.GetConfigValue("MailFromPort"));
            smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
            smtpClient.UseDefaultCredentials = false;
            smtpClient.Credentials = new NetworkCredential(ConfigForm.GetConfigValue("MailFrom"), ConfigForm.GetConfigValue("MailFromPassword"));
            using MailMessage mailMessage = new MailMessage();
            mailMessage.From = new MailAddress(ConfigForm.GetConfigValue("MailFrom"));
            foreach (string recipient in recipients) {
                mailMessage.Bcc.Add(recipient);
            }
            mailMessage.Subject = ConfigForm.GetConfigValue("MailFromSubject");
            mailMessage.IsBodyHtml = true;
            mailMessage.Body = body;
            smtpClient.EnableSsl = true;
            try {
                smtpClient.Send(mailMessage);
                lastMailError = "";
            }
            catch (Exception ex) {
                lastMailError = ex.Message;
            }
        }

        /// <summary>
        /// Clears lastMailError first, so a value left by an earlier send does not carry over, and
        /// switches this thread to the invariant culture. It then fills the CDO configuration
        /// fields: server, port, sending through the network port, basic authentication, sender
        /// credentials and SSL. Update commits these before the message is built, and recipients
        /// are joined with ';' into the BCC line.
        /// </summary>
        private void SendWithCdo(List<string> recipients, string body) {
			lastMailError = "";
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			Message message = new MessageClass();
			Fields fields = message.Configuration.Fields;
			fields["http://schemas.microsoft.com/cdo/configuration/smtpserver"].Value = ConfigForm.GetConfigValue("MailFromSMTP");
			fields["http://schemas.microsoft.com/cdo/configuration/smtpserverport"].Value = ConfigForm.GetConfigValue("MailFromPort");
			fields["http://schemas.microsoft.com/cdo/configuration/sendusing"].Value = CdoSendUsing.cdoSendUsingPort;
			fields["http://schemas.microsoft.com/cdo/configuration/smtpauthenticate"].Value = CdoProtocolsAuthentication.cdoBasic;
			fields["http://schemas.microsoft.com/cdo/configuration/sendusername"].Value = ConfigForm.GetConfigValue("MailFrom");
			fields["http://schemas.microsoft.com/cdo/configuration/sendpassword"].Value = ConfigForm.GetConfigValue("MailFromPassword");
			fields["http://schemas.microsoft.com/cdo/configuration/smtpusessl"].Value = "true";
			fields.Update();
			message.HTMLBody = body;
			message.Subject = ConfigForm.GetConfigValue("MailFromSubject");
			message.From = ConfigForm.GetConfigValue("MailFrom");
			message.BCC = FenviNia.AppHelpers.JoinStrings(recipients, ";");
			try {
				message.Send();
			}
			catch (Exception ex) {
				lastMailError = ex.Message;
			}
		}

		/// <summary>
		/// Disposes the component container only on an explicit dispose, then disposes the base
		/// service.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.ServiceName = "IreneAnnual";
		}

		/// <summary>
		/// The stored period is multiplied by 100 to get milliseconds, so 600 gives 60000 ms. A
		/// missing, unparsable or zero value falls back to 3000 ms. When running as system,
		/// ConfigForm.VerifyStoredKey runs first.
		/// </summary>
		public CampaignService() {
			InitializeComponent();
			int interval = 0;
			if (FenviNia.AppHelpers.RunningAsSystem) {
				ConfigForm.VerifyStoredKey();
			}
			int.TryParse(ConfigForm.GetConfigValue(ConfigForm.ServicePeriodKey), out interval);
			interval *= 100;
			if (interval == 0) {
				interval = 3000;
			}
			sendTimer = new System.Timers.Timer(interval);
			sendTimer.Elapsed += new ElapsedEventHandler(OnTimerElapsed);
		}

		/// <summary>
		/// The timer is disabled while campaigns run so that ticks cannot pile up. The finally
		/// block re-enables it even when RunCampaigns throws.
		/// </summary>
		public void OnTimerElapsed(object sender, ElapsedEventArgs e) {
			sendTimer.Enabled = false;
			try {
				RunCampaigns();
			}
			finally {
				sendTimer.Enabled = true;
			}
		}

		/// <summary>
		/// Starting and stopping the service only starts and stops the send timer.
		/// </summary>
		protected override void OnStart(string[] args) {
			sendTimer.Start();
		}

		protected override void OnStop() {
			sendTimer.Stop();
		}
	}
}
