/*
 * Runs as a Windows service that periodically builds an HTML sales and inventory report from SQL
 * queries and mails it. A timer, with its period read from settings, calls TryRunScheduledCycle. A
 * static flag blocks overlapping cycles, and IsSendTime limits sending to the configured days and
 * time slots. SendDailyReport validates the mail settings and builds each enabled section through
 * GenerarTable. It then sends the report through either SmtpClient or CDO, depending on a setting.
 * Both send paths record their failure text in lastMailError, which SendDailyReport reads to
 * decide what to log.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using System.Net.Mail;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Net;
using System.Globalization;
using CDO;
using ADODB;


namespace Iris
{
    class ReportMailService : ServiceBase
    {
        // Constantes para la instalación del servicio
        public const string MessengerDisplayName = "Mensajera de Datos";
        public const string ThirdPartyApplicationLabel = "Aplicaciones de Terceros: IrisAnnual";
        public const string AnnualServiceName = "IrisAnnual";
        
        public ReportMailService()
        {
            InitializeComponent();

            int interval = 0;

            // The license check runs only under the system account, before the period setting is
            // read.
            if ( FenviNia.AppHelpers.RunningAsSystem )
                Norletia.ConfigForm.IsLicenseValid();

            // The setting is multiplied by 100 to give timer milliseconds: "5" becomes 500 ms,
            // while an empty, unparsable or zero value becomes 3000 ms.
            int.TryParse( Norletia.ConfigForm.ReadSetting( Norletia.ConfigForm.ServicePeriodKey ), out interval );
            interval = interval * 100;
            if ( interval == 0 )
                interval = 3000;
            pollTimer = new System.Timers.Timer(interval);
            pollTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimerElapsed);
        }

        private System.ComponentModel.IContainer components = null;
        internal string reportBody;
        /// <summary>
        /// Cleared or set by both send paths and read by SendDailyReport right after the send.
        /// </summary>
        internal static string lastMailError = "";
        /// <summary>
        /// Static, so the overlap guard in TryRunScheduledCycle covers every instance in the
        /// process.
        /// </summary>
        static bool running = false;
        /// <summary>
        /// Set by GenerarTable whenever a table yields rows, and cleared before the closing section
        /// so that section can detect an empty day.
        /// </summary>
        internal bool salesDataFound;
        internal System.Timers.Timer pollTimer;

        [DllImport("Confx.dll", EntryPoint = "N5D", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern decimal ParseDecimal([MarshalAs(UnmanagedType.BStr)] string value);

        [DllImport("Confx.dll", EntryPoint = "HtZ", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string FormatDecimal(decimal value);

        [DllImport("Confx.dll", EntryPoint = "qyY", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string FormatAmount(decimal value);

        /// <summary>
        /// These three pass their argument through the custom marshaler type named
        /// Norletia.NorletiaCur.
        /// </summary>
        [DllImport("Confx.dll", EntryPoint = "bF2", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string CurrencyToText([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Norletia.NorletiaCur")] object value);

        [DllImport("Confx.dll", EntryPoint = "cNE", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string CurrencyToWords([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Norletia.NorletiaCur")] object value);

        [DllImport("Confx.dll", EntryPoint = "yhmO", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string CurrencyToLetters([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "Norletia.NorletiaCur")] object value);

        [DllImport("Confx.dll", EntryPoint = "e0KN", CallingConvention = CallingConvention.StdCall)]
        internal static extern void ResetLibrary();

        [DllImport("Confx.dll", EntryPoint = "HNBh", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string PadRightText([MarshalAs(UnmanagedType.BStr)] string value, int newsize, [MarshalAs(UnmanagedType.BStr)] string padChar);

        [DllImport("Confx.dll", EntryPoint = "Mp4", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string PadLeftText([MarshalAs(UnmanagedType.BStr)] string value, int newsize);

        [DllImport("Confx.dll", EntryPoint = "LeftStr", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string TruncateText([MarshalAs(UnmanagedType.BStr)] string value, int newsize);

        [DllImport("Confx.dll", EntryPoint = "yoxF", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string FormatIntegerField(int value, int newsize);

        /// <summary>
        /// Binds the same export as FormatIntegerField, but with an unsigned first parameter.
        /// </summary>
        [DllImport("Confx.dll", EntryPoint = "yoxF", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string FormatUnsignedField(UInt32 value, int newsize);

        [DllImport("Confx.dll", EntryPoint = "yYtI", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        internal static extern string TruncateRightText([MarshalAs(UnmanagedType.BStr)] string value, int newsize);

        [DllImport("Confx.dll", EntryPoint = "XI5m", CallingConvention = CallingConvention.StdCall)]
        internal static extern void AttachWindowHandle(IntPtr hwnd, int handle);

        # region Crear Servicio
        // ------------------------------------------------
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.ServiceName = Iris.ReportMailService.AnnualServiceName;  // Nombre del servicio.
        }

        protected override void OnStart( string[] args )
        {
            pollTimer.Start();
        }

        protected override void OnStop()
        {
            pollTimer.Stop();
        }

        #endregion

        private bool IsDetailEnabled( string key )
        {
            // "doConfig" holds keys each followed by ";", e.g. "Ventas;Cierre;" enables "Ventas";
            // it is a substring test, so any key ending the same way as a listed one also matches.
            return ( Norletia.ConfigForm.ReadSetting( "doConfig" ).IndexOf( key + ";" ) >= 0 );
        }

        internal bool ValidateMailSettings()
        {
            // All six mail settings must be non-empty; if any is missing, the failure is logged
            // with empty text and SendDailyReport aborts with an exception.
            if ( Norletia.ConfigForm.ReadSetting("MailFromSMTP") == "" || Norletia.ConfigForm.ReadSetting("MailFromPort") == "" || Norletia.ConfigForm.ReadSetting("MailFrom") == "" || Norletia.ConfigForm.ReadSetting("MailFromPassword") == "" || Norletia.ConfigForm.ReadSetting("MailTo") == "" || Norletia.ConfigForm.ReadSetting("MailFromSubject") == "")
            {
                FenviNia.AppHelpers.LogAndNotify( "", true );
                return false;
            }
            return ( true );
        }

        private string GenerarTable( SqlConnection connection, string title, bool showCurrency, Col_format period )
        {
            // Titles become keys without spaces, e.g. "Ventas Diarias" checks "VentasDiarias;" and
            // then runs the query named "QueryVentasDiarias".
            if ( ! IsDetailEnabled( title.Replace( " ", "" ) ) )
                return ( "" );

            string currencySymbol = Norletia.ConfigForm.ReadSetting( "currencyMainSymbol" );
            // An empty currency setting falls back to "$".
            if ( currencySymbol == "" )
                currencySymbol = "$";

            DataTable table = FenviNia.AppHelpers.OpenDataTable( connection, "Query" + title.Replace( " ", "" ) );
            if ( table.Rows.Count == 0 )
                return ( "" );

            bool showCost = IsDetailEnabled( "showCosto" );
            bool showStock = IsDetailEnabled( "showExis" );

            List<HtmlColumn> columns = new List<HtmlColumn>();
            foreach ( DataColumn column in table.Columns )
            {
                string caption = column.Caption;
                int width = 90;
                bool isBold = false;
                bool isDecimal = ( column.DataType == typeof(decimal) );
                bool useSymbol = isDecimal && showCurrency;
                string symbol = currencySymbol;
                bool isQuantity = false;

                // Captions starting with "Cant" or "Exis" are quantities and never get a currency
                // symbol, even in a currency table.
                if ( caption.IndexOf( "Cant" ) == 0 || caption.IndexOf( "Exis" ) == 0 )
                {
                    symbol = "";
                    useSymbol = false;
                    isQuantity = true;
                }

                if ( isDecimal )
                    width = 80;
                // Stock and cost columns are dropped entirely unless their display keys are
                // enabled; this check comes after the width and symbol setup, which skipped
                // columns simply discard.
                if ( caption.IndexOf( "Exis" ) == 0 && !showStock )
                    continue;
                if ( caption.IndexOf( "Cost" ) == 0 && !showCost )
                    continue;

                // Only DateTime columns get the section's period format, and only decimal columns
                // carry a symbol.
                HtmlColumn reportColumn = new HtmlColumn( caption, width, isBold, isDecimal, ( column.DataType == typeof(DateTime) ? period : Col_format.none ), ( column.DataType == typeof(decimal) ? symbol : "" ), useSymbol, isQuantity );

                columns.Add( reportColumn );
            }

            HtmlTable builder = new HtmlTable( columns, showCurrency );
            
            // ACTIVAR FLAG SI HAY DATOS
            salesDataFound = true;

            // salesDataFound is set only once the table has rows, so empty or disabled sections
            // leave it unchanged.
            foreach ( DataRow row in table.Rows )
            {
                builder.AddDataRow( row );
            }
            // Each section is a heading followed by the rendered table; disabled or empty sections
            // contribute an empty string.
            return ( "<h3 style='color: #0c08c1;'>" + title + "</h3><p>" + builder.Render() + "</p>" );
        }

        internal void SendDailyReport()
        {
            SqlConnection connection = Norletia.ConfigForm.OpenConnection();
            if ( connection == null )
                return;

            if ( !ValidateMailSettings() )
            {
                connection.Close();
                throw new Exception("No se puede enviar correo");
            }

            // A cloned culture with "." as decimal separator and no grouping is installed on the
            // running thread, so numbers formatted into the report look like 1234.50 whatever the
            // machine locale.
            CultureInfo culture = ( CultureInfo )( CultureInfo.CurrentCulture.Clone() );
            culture.NumberFormat.NumberDecimalSeparator = ".";
            culture.NumberFormat.NumberGroupSeparator = "";

            System.Threading.Thread.CurrentThread.CurrentCulture = culture;

            // The result of CheckTableVersion is stored under "paramSeconds" before the log table
            // check.
            Norletia.ConfigForm.WriteSetting("paramSeconds", FenviNia.AppHelpers.CheckTableVersion(""));

            // Crear tabla de LOGs
            if ( !FenviNia.AppHelpers.CheckTable() )
            {
                // If the log table check fails, the open connection is closed and the cycle ends
                // after logging, without sending anything.
                connection.Close();
                FenviNia.AppHelpers.LogAndNotify("", true);
                return;
            }

            // The report is rebuilt from scratch on every send.
            reportBody = "";

            if ( IsDetailEnabled( "Ventas" ) )
            {
                reportBody += "<h2><b>RESUMEN DE VENTAS</b></h2><hr/>";
                reportBody += GenerarTable(connection, "Ventas Diarias", true, Col_format.dashed);
                reportBody += GenerarTable(connection, "Ventas Semanales", true, Col_format.weeky);
                reportBody += GenerarTable(connection, "Ventas Mensuales", true, Col_format.monthly);
                reportBody += GenerarTable(connection, "Ventas Anuales", true, Col_format.none);
            }
            if ( IsDetailEnabled( "Cierre" ) )
            {
                reportBody += "<h2><b>CIERRE DE DIA</b></h2><hr/>";
                // Reset here so that "no sales" refers only to the two closing tables, not to the
                // sales section above.
                salesDataFound = false;
                reportBody += GenerarTable(connection, "Facturacion Por Item", true, Col_format.none);
                reportBody += GenerarTable(connection, "Facturacion Por Tipo", true, Col_format.none);
                if ( !salesDataFound )
                    reportBody += "<b>No hay información de ventas para este día</b></br>";
            }
            
            if ( IsDetailEnabled( "Inventario" ) )
            {
                reportBody += "<h2><b>INVENTARIO</b></h2><hr/>";
                reportBody += GenerarTable(connection, "Existencia Menor A Minimo", false, Col_format.none);
            }

            // The connection is closed before the send, so a slow or failing mail server does not
            // hold it open.
            connection.Close();

            try
            {
                // A true "MailNoSSL" selects the SmtpClient path; otherwise the message goes
                // through CDO.
                if ( Norletia.ConfigForm.ReadBoolSetting( "MailNoSSL" ) )
                    EjecutarSmptClient( reportBody );
                else
                    EjecutarMessageClass( reportBody );

                // Both paths catch their own send errors and record them in lastMailError, so
                // success and failure are told apart here, while the catch below handles errors
                // raised outside the send call.
                if ( lastMailError == "" )
                    FenviNia.AppHelpers.LogAndNotify( "", false );
                else
                    FenviNia.AppHelpers.LogAndNotify("No se puedo enviar e-mail. " + lastMailError, false );
            }
            catch ( Exception ex )
            {
                FenviNia.AppHelpers.LogAndNotify("No se puedo enviar e-mail. " + ex.Message, true);
            }
        }

        private void EjecutarSmptClient(string body)
        {
            // COLOCAR AUTHENTICACION
            using SmtpClient client = new SmtpClient();
            client.Host = Norletia.ConfigForm.ReadSetting( "MailFromSMTP" );
            // int.Parse throws on a non-numeric port; that exception reaches the catch in
            // SendDailyReport.
            client.Port = int.Parse( Norletia.ConfigForm.ReadSetting( "MailFromPort" ) );
            client.DeliveryMethod = SmtpDeliveryMethod.Network;
            client.UseDefaultCredentials = false;
            client.Credentials = new System.Net.NetworkCredential( Norletia.ConfigForm.ReadSetting( "MailFrom" ), Norletia.ConfigForm.ReadSetting( "MailFromPassword" ) );

            using MailMessage message = new MailMessage(Norletia.ConfigForm.ReadSetting("MailFrom"), Norletia.ConfigForm.ReadSetting("MailTo"));

            message.Subject = Norletia.ConfigForm.ReadSetting("MailFromSubject");
            message.IsBodyHtml = true;
            message.Body = body;
            client.EnableSsl = true;
            try
            {
                client.Send( message );
                // Cleared only on a successful send; a failure stores the message text for
                // SendDailyReport to log.
                lastMailError = "";
            }
            catch ( Exception ex )
            {
                lastMailError = ex.Message;
            }
        }

        private void EjecutarMessageClass( string body )
        {
            lastMailError = "";
            // The thread culture is switched to invariant before the COM configuration values are
            // set.
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            CDO.Message message = new CDO.MessageClass();
            CDO.IConfiguration iconfig = message.Configuration;
            ADODB.Fields field = iconfig.Fields;

            // CDO reads its SMTP server, port, basic authentication credentials and SSL flag from
            // these configuration fields.
            field["http://schemas.microsoft.com/cdo/configuration/smtpserver"].Value = Norletia.ConfigForm.ReadSetting("MailFromSMTP");
            field["http://schemas.microsoft.com/cdo/configuration/smtpserverport"].Value = Norletia.ConfigForm.ReadSetting("MailFromPort");
            field["http://schemas.microsoft.com/cdo/configuration/sendusing"].Value = CDO.CdoSendUsing.cdoSendUsingPort;
            field["http://schemas.microsoft.com/cdo/configuration/smtpauthenticate"].Value = CDO.CdoProtocolsAuthentication.cdoBasic;
            field["http://schemas.microsoft.com/cdo/configuration/sendusername"].Value = Norletia.ConfigForm.ReadSetting("MailFrom");
            field["http://schemas.microsoft.com/cdo/configuration/sendpassword"].Value = Norletia.ConfigForm.ReadSetting("MailFromPassword");
            field["http://schemas.microsoft.com/cdo/configuration/smtpusessl"].Value = "true";

            // The field values are committed to the message configuration before the message is
            // filled in and sent.
            field.Update();

            message.HTMLBody = body;
            message.Subject = Norletia.ConfigForm.ReadSetting("MailFromSubject");
            message.From = Norletia.ConfigForm.ReadSetting("MailFrom");
            message.To = Norletia.ConfigForm.ReadSetting("MailTo");

            try
            {
                message.Send();
            }
            catch ( Exception ex )
            {
                // Only the Send call is guarded; failures while setting up configuration propagate
                // to SendDailyReport's catch.
                lastMailError = ex.Message;
            }

        }

        public void TryRunScheduledCycle()
        {
            // Evitar Dobles
            if ( running )
                return;
            // The flag is set before any work, so a second caller arriving during the cycle
            // returns at once.
            running = true;

            FenviNia.AppHelpers.Refresh();

            bool isSendTime = IsSendTime();
            // When not running as the system account, the report is sent on every cycle without
            // the schedule check; under the service account it is sent only when IsSendTime
            // agrees.
            if ( !FenviNia.AppHelpers.RunningAsSystem || isSendTime )
            {
                FenviNia.AppHelpers.WriteTimeline( "Iniciando Envio" );
                FenviNia.AppHelpers.CurrentModule = "Annual";
                try
                {
                    SendDailyReport();
                }
                catch ( Exception ex )
                {
                    FenviNia.AppHelpers.LogAndNotify( "Ocurrió un error: " + ex.Message, true );
                }
            }
            // Runs whether or not a report was sent; the report's own exceptions are caught above,
            // so the flag is cleared after them.
            FenviNia.AppHelpers.FinishCycle();
            running = false;
        }

        public void OnTimerElapsed( object sender, System.Timers.ElapsedEventArgs e )
        {
            // The timer is disabled during the cycle so a long send does not stack further Elapsed
            // calls.
            pollTimer.Enabled = false;
            TryRunScheduledCycle();
            pollTimer.Enabled = true;
        }

        private bool IsSendTime()
        {
            TimeSpan elapsed = DateTime.Now.Subtract( LastSendTime );
            // Within 30 minutes of the last send, no slot is checked at all.
            if ( elapsed.TotalMinutes < 30 )
                return ( false );

            string[] days = { "Domingo", "Lunes", "Martes", "Miercoles", "Jueves", "Viernes", "Sabado" };
            int day = ( int )( DateTime.Now.DayOfWeek );
            // Names are indexed by DayOfWeek, which starts at Sunday as 0; "doDays" must contain
            // the Spanish name followed by ";", e.g. "Lunes;Viernes;".
            if ( Norletia.ConfigForm.ReadSetting( "doDays" ).IndexOf( days[ day ] + ";" ) >= 0 )
            {
                string sendTimes = Norletia.ConfigForm.ReadSetting( "HoraEnvios" );

                // "HoraEnvios" is read as fixed 6-character steps of "HH:mm" plus one separator,
                // e.g. "08:00;17:30;" yields slots "08:00" and "17:30".
                for ( int i = 0; i < sendTimes.Length; i+= 6 )
                {
                    string timeText = DateTime.Today.ToString("yyyy-MM-dd") + " "+ sendTimes.Substring( i, 5 );

                    DateTime slotTime = DateTime.Parse( timeText );
                    TimeSpan sinceSlot = DateTime.Now.Subtract( slotTime );
                    // A slot fires from its start until 30 minutes after it: for slot 17:30, a
                    // tick at 17:45 is 15 minutes past and returns true.
                    if ( sinceSlot.TotalMinutes >= 0 && sinceSlot.TotalMinutes < 30 )
                    {
                        // No se vuelve a enviar en los próximos 30 minutos
                        LastSendTime = DateTime.Now;
                        return ( true );
                    }
                }
            }

            return ( false );
        }

        /// <summary>
        /// Starts at MinValue so the first check is never blocked by the 30-minute guard; it is set
        /// only when a slot matches.
        /// </summary>
        DateTime LastSendTime = DateTime.MinValue;
    }
}
