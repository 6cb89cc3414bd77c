/*
 * Tests the report mail service: mailing an HTML report by two send paths, rendering HtmlTable
 * cells and totals, choosing report columns from the stored details, deciding the send time from
 * the day and hour settings, and running the send cycle from the tray menu, from a timer and as an
 * installed service. Private methods are reached with the Call helper imported from
 * ConfigFormTests. Settings are written right before each action because the service reads them
 * from the shared settings file. Delivered mails are read from a local mail folder and compared
 * with the rendered body.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using FenviNia;
using Iris;
using Norletia;
using Xunit;
using static ConfigFormTests;

public class ReportMailServiceTests
{
    /// <summary>
    /// Indexed by DayOfWeek, where Sunday is 0, so Days[(int)DateTime.Now.DayOfWeek] spells today
    /// the way the settings store it.
    /// </summary>
    private static readonly string[] Days = { "Domingo", "Lunes", "Martes", "Miercoles", "Jueves", "Viernes", "Sabado" };

    public ReportMailServiceTests()
    {
        AppHelpers.AppName = "IrisAnnual";
    }

    // Today checked, a send hour this minute.
    private static void SendHourNow()
    {
        Settings("doDays", Days[(int)DateTime.Now.DayOfWeek] + ";", "HoraEnvios", DateTime.Now.ToString("HH:mm") + ";");
    }

    /// <summary>
    /// Opens a new connection for each call and passes the title, currency flag and period to
    /// GenerarTable, returning its HTML.
    /// </summary>
    private static string Table(ReportMailService service, string title, bool showCurrency, Col_format period)
    {
        using (SqlConnection connection = new SqlConnection(Connection))
        {
            connection.Open();
            return (string)Call(service, "GenerarTable", connection, title, showCurrency, period);
        }
    }

    [Fact]
    public void ReportIsMailedBySmtpClientAndByCdo()
    {
        // A unique subject picks this run's two mails out of a folder that may hold earlier ones.
        string subject = "Reporte " + Guid.NewGuid();
        Settings("MailFromSMTP", "localhost", "MailFromPort", "2525", "MailFrom", "iris@localhost", "MailFromPassword", "iris", "MailTo", "jefe@localhost", "MailFromSubject", subject, "doConfig", "Ventas;VentasAnuales;", "currencyMainSymbol", "Bs");
        ReportMailService service = new ReportMailService();
        Assert.True(service.ValidateMailSettings());
        string body = Table(service, "Ventas Anuales", true, Col_format.none);
        foreach (string send in new[] { "EjecutarSmptClient", "EjecutarMessageClass" })
        {
            Call(service, send, body);
            // lastMailError is static. It is empty after each send when that path recorded no
            // error.
            Assert.Equal("", ReportMailService.lastMailError);
        }
        string[] mails = Directory.GetFiles("/tmp/security-mail/new").Select(File.ReadAllText).Where(m => m.Contains("Subject: " + subject)).ToArray();
        Assert.Equal(2, mails.Length);
        foreach (string mail in mails)
        {
            Assert.Contains("\nFrom: iris@localhost", mail);
            Assert.Contains("\nTo: jefe@localhost", mail);
            Assert.Contains("Content-Type: text/html", mail);
            // The body follows the word base64 in the mail. It is decoded as UTF-8 and must equal
            // the rendered table exactly.
            Assert.Equal(body, Encoding.UTF8.GetString(Convert.FromBase64String(mail.Substring(mail.IndexOf("base64") + 6))));
        }
    }

    [Fact]
    public void HtmlTableFormatsCellsAndTotalsMoney()
    {
        DataTable data = new DataTable();
        data.Columns.AddRange(new[] { new DataColumn("Fecha", typeof(DateTime)), new DataColumn("Anio", typeof(int)), new DataColumn("Cantidad", typeof(decimal)), new DataColumn("Monto", typeof(decimal)) });
        data.Rows.Add(new DateTime(2024, 1, 10), 2024, 2.5m, 1234.5m);
        data.Rows.Add(new DateTime(2024, 2, 1), 2024, 1m, 0.5m);
        Func<bool, string> render = totalize =>
        {
            // Three Fecha columns, one for each period format. For 2024-01-10, dashed gives
            // 2024/01/10, weeky gives Semana 2 and monthly gives 2024/01.
            List<HtmlColumn> columns = new[] { Col_format.dashed, Col_format.weeky, Col_format.monthly }.Select(period => new HtmlColumn("Fecha", 90, false, false, period, "", false, false)).ToList();
            // Monto gets the symbol Bs, which is rendered as its own cell before the amount, and
            // it takes the same totalize flag as the table.
            columns.AddRange(new[] { new HtmlColumn("Anio", 90, false, false, Col_format.none, "", false, false), new HtmlColumn("Cantidad", 80, false, true, Col_format.none, "", false, true), new HtmlColumn("Monto", 80, false, true, Col_format.none, "Bs", totalize, false) });
            HtmlTable table = new HtmlTable(columns, totalize);
            foreach (DataRow row in data.Rows)
                table.AddDataRow(row);
            return table.Render();
        };
        string html = render(true);
        // Worked total: 1234.5 + 0.5 = 1235.00, written with a thousands separator and two
        // decimals. Cantidad keeps 2.5 and 1 as they are, and the Anio header is rendered as Año.
        // Style attributes are stripped before the comparison.
        Assert.Equal("<table><tr><td>Fecha</td><td>Fecha</td><td>Fecha</td><td>Año</td><td>Cantidad</td><td></td><td>Monto</td></tr>"
            + "<tr><td>2024/01/10</td><td>Semana 2</td><td>2024/01</td><td>2024</td><td>2.5</td><td>Bs</td><td>1,234.50</td></tr>"
            + "<tr><td>2024/02/01</td><td>Semana 5</td><td>2024/02</td><td>2024</td><td>1</td><td>Bs</td><td>0.50</td></tr>"
            + "<tr><td></td><td></td><td></td><td></td><td></td><td>Bs</td><td>1,235.00</td></tr></table>", Regex.Replace(html, " style='[^']*'", ""));
        // Only the total cell is checked with its style: bold and right-aligned.
        Assert.EndsWith("<td style='font-weight:bold;text-align:right;'>1,235.00</td></tr></table>", html);
        // Without totalizing, the table ends with the last data row.
        Assert.EndsWith("0.50</td></tr></table>", render(false));
    }

    [Fact]
    public void GenerarTableColumnRules()
    {
        ReportMailService service = new ReportMailService();
        string[] tables = new[] { "", "ExistenciaMenorAMinimo;", "ExistenciaMenorAMinimo;showCosto;showExis;" }.Select(details =>
        {
            Settings("doConfig", details);
            return Table(service, "Existencia Menor A Minimo", false, Col_format.none);
        }).ToArray();
        // With no details stored, the report renders as an empty string.
        Assert.Equal("", tables[0]);
        // Minimo in both, Costo and Existencia only with showCosto and showExis.
        Assert.Equal(new[] { true, true, false, true, false, true }, new[] { ">Minimo<", ">Costo<", ">Existencia<" }.SelectMany(header => new[] { tables[1].Contains(header), tables[2].Contains(header) }));
    }

    [Fact]
    public void IsSendTimeOnCheckedDayWithinHalfHour()
    {
        int today = (int)DateTime.Now.DayOfWeek;
        ReportMailService service = new ReportMailService();
        Func<int, string, bool> isSendTime = (day, hours) =>
        {
            Settings("doDays", Days[day % 7] + ";", "HoraEnvios", hours);
            return (bool)Call(service, "IsSendTime");
        };
        string now = DateTime.Now.ToString("HH:mm") + ";";
        // A day other than today fails even at the current minute. day % 7 wraps a Saturday plus
        // one back to Sunday.
        Assert.False(isSendTime(today + 1, now));
        // An hour 40 minutes ago and one 10 minutes ahead both count as outside the send window.
        Assert.False(isSendTime(today, DateTime.Now.AddMinutes(-40).ToString("HH:mm") + ";" + DateTime.Now.AddMinutes(10).ToString("HH:mm") + ";"));
        // A single matching hour in the list is enough, whatever its position.
        Assert.True(isSendTime(today, "00:00;" + now));
    }

    [Fact]
    public void TraySendNowRunsCycleUpToLicenceCheck()
    {
        SendHourNow();
        Settings("ConnectionString", Connection);
        AppHelpers.ServiceInstance = new ReportMailService();
        // The log length before the cycle, so Substring isolates what the click appended.
        int logged = Timeline().Length;
        using (ConfigForm form = new ConfigForm())
        {
            Click(form, "sendMenuItem");
            string cycle = Timeline().Substring(logged);
            Assert.Contains("  Iniciando Envio", cycle);
            // The cycle stops at the product check for this database and then logs its end.
            Assert.Contains(" Annual Producto no instalado en esta base de datos", cycle);
            Assert.EndsWith(" Annual Fin" + Environment.NewLine, cycle);
            Click(form, "sendMenuItem");
            // A second click in the same minute adds nothing to the log.
            Assert.Equal(cycle, Timeline().Substring(logged));
        }
    }

    [Fact]
    public void ServiceRunsCycleOnTimer()
    {
        SendHourNow();
        // servicePeriod 2 gives a poll interval of 200 ms. It is read when the service is
        // constructed, so clearing it right after does not change this service.
        Settings("servicePeriod", "2");
        ReportMailService service = new ReportMailService();
        Settings("servicePeriod", "");
        Assert.Equal(200, service.pollTimer.Interval);
        int logged = Timeline().Length;
        // OnStart is protected. The empty array is cast to object so that Call passes it as a
        // single argument and not as its params array.
        Call(service, "OnStart", (object)new string[0]);
        Thread.Sleep(1000);
        Call(service, "OnStop");
        Assert.Contains("  Iniciando Envio", Timeline().Substring(logged));
    }

    [Fact]
    public void TrayStartsAndStopsServiceUnderMonoService()
    {
        // Install and remove (the window's buttons), stop and start (the tray's items); sc reports the state.
        using (ConfigForm form = new ConfigForm())
            foreach (string[] step in new[] { new[] { "btnInstall", "RUNNING" }, new[] { "detenerToolStripMenuItem", "STOPPED" }, new[] { "iniciarToolStripMenuItem", "RUNNING" }, new[] { "btnUninstall", null } })
            {
                Click(form, step[0]);
                Thread.Sleep(1500);
                // Searches sc's query output for a state word. After the uninstall step neither
                // word appears, which FirstOrDefault turns into null.
                string state = Process.Start(new ProcessStartInfo("sc", "query IrisAnnual") { UseShellExecute = false, RedirectStandardOutput = true }).StandardOutput.ReadToEnd();
                Assert.Equal(step[1], new[] { "RUNNING", "STOPPED" }.FirstOrDefault(state.Contains));
            }
    }
}
