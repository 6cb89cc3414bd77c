/*
 * Drives the configuration window, the campaign editor and the mailing service through reflection:
 * F reads private fields, while Call and On run private methods and the handlers the form wires.
 * The constructor points every test at one local database, and settings go through the shared
 * configuration file. Campaigns reach the service either by the editor saving them to the campaign
 * table or by Preset writing CampaignService's static lists directly. Mails are found as files in
 * a maildir, and each run is told apart by a fresh subject. The remaining tests check due-time
 * rules under a faked local time zone, address checks, the key service's answers and service
 * control through sc.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FenviNia;
using Irene;
using Iris;
using Norletia;
using Xunit;

// The tests share the settings file, the campaign table and CampaignService's static lists.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CampaignTests
{
    /// <summary>
    /// The same string is written as the app's setting and used for the direct connections in
    /// Preset and the editor test, so both sides see the same database.
    /// </summary>
    const string Db = "Server=127.0.0.1;Database=Security;User Id=iris;Password=iris;";
    /// <summary>
    /// Covers private, public, instance and static members, so F, Call and Preset can each reach
    /// any of them by name.
    /// </summary>
    const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test and resets the app
    /// name, system mode and connection string, whatever an earlier test saved.
    /// </summary>
    public CampaignTests()
    {
        AppHelpers.AppName = "IreneAnnual";
        AppHelpers.RunningAsSystem = true;
        ConfigForm.SetConfigValue("ConnectionString", Db);
    }

    /// <summary>
    /// A name that matches no field gives a null FieldInfo and the call throws, so a renamed
    /// control fails the test at once.
    /// </summary>
    static T F<T>(object owner, string name) { return (T)owner.GetType().GetField(name, Any).GetValue(owner); }

    /// <summary>
    /// The lookup is by name alone, so a method with several overloads makes GetMethod throw.
    /// </summary>
    static object Call(object owner, string name, params object[] args) { return owner.GetType().GetMethod(name, Any).Invoke(owner, args); }

    // Raises a control's event (On<Event>) as a user would, so the handler the form wires runs.
    static void On(object form, string control, string evt, EventArgs e = null) { Call(F<object>(form, control), "On" + evt, e ?? EventArgs.Empty); }

    /// <summary>
    /// TextBoxBase is the common base of TextBox and RichTextBox, so either kind of box is filled
    /// the same way.
    /// </summary>
    static void Text(object form, string box, string text) { F<TextBoxBase>(form, box).Text = text; }

    // The window behind the licence check: what CheckLicense runs once a key is valid.
    static ConfigForm Open()
    {
        // Showing the form and pumping messages lets its load-time handlers finish before
        // LoadSettings runs, and LoadSettings must report success.
        ConfigForm form = new ConfigForm();
        form.Show();
        Application.DoEvents();
        Assert.True((bool)Call(form, "LoadSettings"));
        return form;
    }

    static string MailSettings()
    {
        // keys and values pair by index; the last value is a subject made unique by a Guid, so
        // Mails ignores mails left by earlier tests or runs.
        string[] keys = { "MailFromSMTP", "MailFromPort", "MailFrom", "MailFromPassword", "MailFromSubject" };
        string[] values = { "localhost", "2525", "iris@localhost", "iris", "Campaign " + Guid.NewGuid().ToString("N") };
        for (int i = 0; i < keys.Length; i++) ConfigForm.SetConfigValue(keys[i], values[i]);
        return values[4];
    }

    // What LoadCampaigns and LoadClients read once ConnectToDatabase's licence check passes.
    static void Preset(params CampaignData[] campaigns)
    {
        // Replaces the service's static clients and campaigns with freshly loaded clients and
        // exactly the given campaigns; every CampaignService instance sees these lists.
        SqlConnection conn = new SqlConnection(Db);
        conn.Open();
        typeof(CampaignService).GetField("clients", Any).SetValue(null, ClientRepository.LoadClientes(conn));
        typeof(CampaignService).GetField("campaigns", Any).SetValue(null, campaigns.ToList());
        conn.Close();
    }

    static CampaignData Due(string name, string body, params string[] clients)
    {
        // Day and Hour come from the clock, so the campaign is due when run at once: at 14:07 on
        // the 9th this gives Day 9 and Hour "1407".
        return new CampaignData { Campaign = name, Body = body, Clients = clients.ToList(), Day = DateTime.Now.Day, Hour = DateTime.Now.ToString("HHmm") };
    }

    static List<string> Mails(string subject)
    {
        // Delivered mails land in the maildir's "new" folder; sorting by whole text gives the
        // fixed order the mailing test indexes into.
        string dir = (Environment.GetEnvironmentVariable("SMTP_MAILDIR") ?? "/tmp/security-mail") + "/new";
        return Directory.GetFiles(dir).Select(File.ReadAllText).Where(t => t.Contains(subject)).OrderBy(t => t).ToList();
    }

    [Fact]
    public void TheWindowOpensWithItsPasswordAndSavesAll()
    {
        ConfigForm.SetConfigValue(ConfigForm.PassConfigKey, "clave");
        // Boxes and texts pair by index, and the reopened form must show them in this same order.
        string[] boxes = { "txtSMTP", "txtPuerto", "txtCorreoOrigen", "txtPassword", "txtAsunto" };
        string[] mail = { "localhost", "2525", "iris@localhost", "iris", "Campaña" };
        using (ConfigForm form = Open())
        {
            // A wrong password must leave the settings frame hidden.
            Text(form, "txtAccessConfig", "otra");
            On(form, "btnAccessConfig", "Click");
            Assert.False(F<GroupBox>(form, "frameConfig").Visible);
            Text(form, "txtAccessConfig", "clave");
            // Return in the password box opens the settings as the button would, hiding the
            // password frame.
            On(form, "txtAccessConfig", "KeyDown", new KeyEventArgs(Keys.Return));
            Assert.True(F<GroupBox>(form, "frameConfig").Visible && !F<GroupBox>(form, "frameAccessConfig").Visible);
            for (int i = 0; i < boxes.Length; i++) Text(form, boxes[i], mail[i]);
            F<CheckBox>(form, "chkCorreoNoSSL").Checked = true;
            Text(form, "txtPassConfig", "nueva");
            On(form, "btnSave", "Click");
        }
        Assert.Equal("nueva", ConfigForm.GetConfigValue(ConfigForm.PassConfigKey));
        using (ConfigForm form = Open())
        {
            // A second window reads back what Save wrote to the settings file.
            Assert.Equal(mail, boxes.Select(b => F<TextBox>(form, b).Text));
            Assert.True(F<CheckBox>(form, "chkCorreoNoSSL").Checked);
            // The reset must leave the stored password empty.
            On(form, "btnPasswordReset", "Click");
        }
        Assert.Equal("", ConfigForm.GetConfigValue(ConfigForm.PassConfigKey));
    }

    [Fact]
    public void TheCampaignEditorAddsCopiesDeletesAndSavesCampaigns()
    {
        SqlConnection conn = new SqlConnection(Db);
        conn.Open();
        // The table is emptied so that what is read back after saving is only what this test made.
        CampaignRepository.CreateTableIfMissing(conn);
        CampaignRepository.ClearTable(conn);
        using (ConfigForm form = Open())
        {
            ListBox campaigns = F<ListBox>(form, "listCampaign");
            CheckedListBox clients = F<CheckedListBox>(form, "listClientes");
            Assert.Equal(4, F<List<Cliente>>(form, "currentClientes").Count);
            // Names are trimmed, ' becomes "; shorter than 3 or already there is refused.
            foreach (string name in new[] { "Uno", " ab ", "Uno", "Do's" })
            {
                Text(form, "txtNewCampaign", name);
                // Of the four names, only "Uno" and the quote-converted "Do\"s" are kept: " ab "
                // is too short once trimmed, and the second "Uno" is a duplicate.
                On(form, "txtNewCampaign", "KeyUp", new KeyEventArgs(Keys.Return));
            }
            Assert.Equal(new object[] { "Uno", "Do\"s" }, campaigns.Items.Cast<object>());
            campaigns.SelectedIndex = 0;
            // Holds the selected campaign's object so the next asserts can see the checkboxes
            // write straight into it.
            CampaignData uno = F<List<CampaignData>>(form, "currentCampaigns")[0];
            Text(form, "txtFilter", "gómez c001");
            On(form, "btnFilter", "Click");
            // Each filter word matches a different client, one by name and one by code, so two
            // remain listed.
            Assert.Equal(2, clients.Items.Count);
            foreach (string c in new[] { "C001 / José Pérez", "C003 / María Gómez" }) clients.SetItemChecked(clients.Items.IndexOf(c), true);
            clients.SetItemChecked(clients.Items.IndexOf("C001 / José Pérez"), false);
            // Checking two clients and then unchecking one leaves only C003 in the campaign's
            // client list.
            Assert.Equal(new[] { "C003" }, uno.Clients);
            // The copy saved later has all four clients, so Select all takes every client, not
            // only the two still listed.
            On(form, "btnSelectAll", "Click");
            Text(form, "txtCampaign", "Hola #MES\r\nSaldo: #SALDO");
            Text(form, "txtImageHeader", "h.png");
            Text(form, "txtImageFooter", "f.png");
            DateTime day = new DateTime(2007, 4, 15);
            F<MonthCalendar>(form, "calendarEnvio").SetDate(day);
            // SetDate does not raise DateSelected, so it is raised here; the handler stores the
            // day, 15.
            On(form, "calendarEnvio", "DateSelected", new DateRangeEventArgs(day, day));
            Text(form, "txtHours", "0930");
            Text(form, "txtNewCampaign", "Copia");
            // Copies the selected campaign under the name in the new-campaign box.
            On(form, "btnCopy", "Click");
            campaigns.SelectedIndex = 1;
            // Index 1 is the campaign that must not be saved: only "Copia" and "Uno" come back.
            On(form, "btnDeleteCampaign", "Click");
            On(form, "btnSave", "Click");
        }
        using (ConfigForm form = Open())
        {
            List<CampaignData> saved = F<List<CampaignData>>(form, "currentCampaigns");
            // Sorted by name because the stored order is not what is being tested.
            Assert.Equal(new[] { "Copia", "Uno" }, saved.Select(c => c.Campaign).OrderBy(n => n));
            Assert.Equal(4, saved.Single(c => c.Campaign == "Copia").Clients.Count);
            CampaignData uno = saved.Single(c => c.Campaign == "Uno");
            // Day is compared as text, so 15 must read "15".
            Assert.Equal(new[] { "Hola #MES\r\nSaldo: #SALDO", "h.png", "f.png", "15", "0930" }, new[] { uno.Body, uno.ImageHeader, uno.ImageFooter, "" + uno.Day, uno.Hour });
            // The body is stored on one line, its line breaks as the marker.
            Assert.Equal("Hola #MES;ç*;ç*Saldo: #SALDO", AppHelpers.QueryFirstRow(conn, "SELECT Body FROM SACAMPAIGN_IRENE WHERE Campaign = 'Uno'")[0]);
        }
        conn.Close();
    }

    [Fact]
    public void DueCampaignsAreMailedToCustomersWithBalanceAndEmail()
    {
        string subject = MailSettings();
        CampaignService service = new CampaignService();
        // Five clients are listed, but the test expects mail only for the two with both a balance
        // and an address.
        CampaignData each = Due("Saldos", "Hola #MES\r\nSaldo: #SALDO", "C001", "C002", "C003", "C004", "C005");
        each.ImageHeader = "h.png";
        each.ImageFooter = "f.png";
        // The flag is flipped between the two runs so both settings are tried, and the mails of
        // both runs must arrive.
        ConfigForm.WriteFlag("MailNoSSL", true);
        Preset(each);
        service.RunCampaigns();
        CampaignData later = Due("Luego", "Otro", "C001");
        // Never today's day: the 9th gives 10, the 28th gives 1 and the 31st gives 4, so this
        // campaign must send nothing.
        later.Day = DateTime.Now.Day % 28 + 1;
        ConfigForm.WriteFlag("MailNoSSL", false);
        // Preset replaces both lists, so the first campaign is not run a second time.
        Preset(Due("Todos", "Para todos", "C001", "C002", "C003", "C004"), later);
        service.RunCampaigns();
        List<string> mails = Mails(subject);
        Assert.Equal(3, mails.Count);
        // #MES becomes the current month's Spanish name in upper case.
        string month = new CultureInfo("es-ES").DateTimeFormat.GetMonthName(DateTime.Now.Month).ToUpper();
        Assert.Contains("X-Envelope-To: jose@example.com\r\n", mails[0]);
        // The visible To header is empty; the addresses appear only in X-Envelope-To.
        Assert.Contains("From: iris@localhost\r\nTo: \r\nSubject: " + subject, mails[0]);
        // Each image and the body get their own paragraph, the line break becomes <br/>, and the
        // balance is written with a comma for thousands and a point for decimals.
        Assert.Contains("<p style='display: block'><img src='h.png'/></p><p style='display: block'>Hola " + month + "<br/>Saldo: 1,250.50</p><p style='display: block'><img src='f.png'/></p>", mails[0]);
        Assert.Contains("X-Envelope-To: jose@example.com, maria@example.com\r\n", mails[1]);
        Assert.Contains("<p style='display: block'>Para todos</p>", mails[1]);
        Assert.Contains("X-Envelope-To: maria@example.com\r\n", mails[2]);
        Assert.Contains("Saldo: 310.25", mails[2]);
    }

    [Fact]
    public void TheServiceMailsDueCampaignsOnItsTimer()
    {
        string subject = MailSettings();
        ConfigForm.SetConfigValue(ConfigForm.ServicePeriodKey, "2");
        CampaignService service = new CampaignService();
        // A period of 2 gives a 200 ms interval, 100 ms per unit.
        Assert.Equal(200, service.sendTimer.Interval);
        Preset(Due("Servicio", "Desde el servicio", "C003"));
        // OnStart is not public, so it is reached through reflection with an empty argument list.
        Call(service, "OnStart", new object[] { new string[0] });
        // Polls at most 50 times, 200 ms apart, about 10 seconds in all, until a mail arrives.
        for (int i = 0; i < 50 && Mails(subject).Count == 0; i++) Thread.Sleep(200);
        Call(service, "OnStop");
        service.sendTimer.Elapsed -= service.OnTimerElapsed;  // a cycle still running starts the timer again
        // Exactly one mail despite many timer ticks: the once-a-day rule holds across cycles.
        Assert.Single(Mails(subject));
    }

    [Fact]
    public void ACampaignHourThatFailsLeavesTheServiceToRunAgain()
    {
        MailSettings();
        CampaignService service = new CampaignService();
        CampaignData bad = Due("Mala", "Hora", "C001");
        // "9" is not four HHmm digits, so reading the hour must fail.
        bad.Hour = "9";
        Preset(bad);
        // Called directly, not through Call, so the exception arrives unwrapped for ThrowsAny.
        Assert.ThrowsAny<ArgumentException>(() => service.OnTimerElapsed(null, null));
        // After the failure the timer must still run and the static running flag must be false, so
        // the next cycle can start.
        Assert.True(service.sendTimer.Enabled);
        service.sendTimer.Stop();
        Assert.False((bool)typeof(CampaignService).GetField("running", Any).GetValue(null));
    }

    [Fact]
    public void IsDueTakesTheDayFiveMinutesFromTheHourOnceADayAndFebruaryRules()
    {
        CampaignService service = new CampaignService();
        // The runtime's cached time-zone data; replacing its local zone changes what DateTime.Now
        // returns.
        object cache = typeof(TimeZoneInfo).GetField("s_cachedData", Any).GetValue(null);
        bool due(string now, int day, bool sentToday = false)
        {
            // DateTime.Now is UtcNow plus the local zone's offset: a zone whose offset gives `now`.
            TimeZoneInfo zone = TimeZoneInfo.CreateCustomTimeZone("now", TimeSpan.Zero, "now", "now");
            // An offset of the wanted time minus UtcNow makes DateTime.Now read as the wanted
            // time.
            typeof(TimeZoneInfo).GetField("_baseUtcOffset", Any).SetValue(zone, DateTime.Parse(now) - DateTime.UtcNow);
            cache.GetType().GetField("_localTimeZone", Any).SetValue(cache, zone);
            CampaignData c = new CampaignData { Day = day, Hour = "0930" };
            // A tag holding today's date, as yyyy-MM-dd, marks the campaign as already sent today.
            if (sentToday) c.Tags.Add(now.Substring(0, 10));
            return (bool)Call(service, "IsDue", c);
        }
        try
        {
            string may = "2025-05-10 09:", feb = "2025-02-28 09:30", leap = "2024-02-2";
            // With Hour 0930, 09:30 and 09:34 are due but 09:35 and 09:29 are not, nor day 11, nor
            // a campaign already sent today.
            Assert.Equal(new[] { true, true, false, false, false, false },
                new[] { due(may + "30", 10), due(may + "34", 10), due(may + "35", 10), due(may + "29", 10), due(may + "30", 11), due(may + "30", 10, true) });
            // The last day of a month takes the later days: 28 February the days 29 to 31 unless the year is a leap year.
            Assert.Equal(new[] { true, true, true, false, true, true, true, false, true },
                new[] { due(feb, 28), due(feb, 29), due(feb, 30), due(leap + "8 09:30", 29), due(leap + "9 09:30", 29), due(leap + "9 09:30", 30), due(leap + "9 09:30", 31), due("2025-03-28 09:30", 30), due("2025-04-30 09:30", 31) });
        }
        finally
        {
            // Restores the real local zone even when an assert has failed.
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void IsValidEmailWantsOneAtWithTextOnBothSides()
    {
        MethodInfo valid = typeof(CampaignService).GetMethod("IsValidEmail", Any);
        // Only text, one @ and more text passes; null, empty, a missing side or a second @ fails.
        Assert.Equal(new object[] { true, false, false, false, false, false },
            new[] { "ana@example.com", null, "", "ana@", "@example.com", "ana@x@y" }.Select(m => valid.Invoke(null, new object[] { m })));
    }

    [Fact]
    public void KeyRequestAndUpdateGetTheLocalWelmevexAnswers()
    {
        // The service proxy's default address must be the local one.
        Assert.Equal("http://localhost:8089/Welmevex.asmx", new KApplication.Welmevex.Welmevex().Url);
        using (ConfigForm form = new ConfigForm())
        {
            On(form, "btnNewKey", "Click");
            Assert.EndsWith("Acceso denegado al comprobar llave. Contacte el administrador" + Environment.NewLine, File.ReadAllText(AppHelpers.AppDirectory + "/IreneAnnual.log"));
            // A refused key request ends the log with the denial message and leaves the key box
            // empty.
            Assert.Equal("", F<TextBox>(form, "txtKey").Text);
            ConfigForm.SetConfigValue("lastUpdateWelmevex", "");
            On(form, "btnUpdate", "Click");
            // An update that gets no usable answer must not record a last-update value.
            Assert.Equal("", ConfigForm.GetConfigValue("lastUpdateWelmevex"));
        }
    }

    [Fact]
    public void TrayServiceButtonsRunAndStopTheProgramUnderMonoService()
    {
        // Puts the repository's sc script first on PATH so the tray buttons and state() call it.
        string sc = Path.GetFullPath(AppHelpers.AppDirectory + "/../../../../../stubs/sc");
        Environment.SetEnvironmentVariable("PATH", sc + ":" + Environment.GetEnvironmentVariable("PATH"));
        // A second after a start, so that a program that fails to load has ended.
        string state(bool started)
        {
            Thread.Sleep(started ? 1000 : 0);
            ProcessStartInfo info = new ProcessStartInfo("sc", "query IreneAnnual") { UseShellExecute = false, RedirectStandardOutput = true };
            string text = Process.Start(info).StandardOutput.ReadToEnd();
            // Reads the service state from sc's output; a service that is not installed gives
            // "NONE".
            return text.Contains("RUNNING") ? "RUNNING" : text.Contains("STOPPED") ? "STOPPED" : "NONE";
        }
        using (ConfigForm form = new ConfigForm())
        {
            On(form, "btnInstall", "Click");
            Assert.Equal("RUNNING", state(true));
            On(form, "detenerToolStripMenuItem", "Click");
            Assert.Equal("STOPPED", state(false));
            On(form, "iniciarToolStripMenuItem", "Click");
            Assert.Equal("RUNNING", state(true));
            On(form, "btnUninstall", "Click");
            Assert.Equal("NONE", state(false));
        }
    }
}
