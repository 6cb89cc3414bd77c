/*
 * Tests the installer window and the program start: decoding a numeric code, translating error
 * codes from the key service, the arguments Main accepts, keyboard and checkbox behaviour, how far
 * Install gets with different fields, and the update path. Private members are reached by
 * reflection. Outcomes are read from the installer's log and from AppHelpers.CompanyName, which
 * gets filled once a connection is opened. The last test compiles a small program that writes its
 * arguments to a file, zips it, and runs the extract, start and shortcut helpers on it to show
 * what an installed app receives.
 */
using System;
using System.CodeDom.Compiler;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenviNia;
using Microsoft.CSharp;
using Norletia;
using Xunit;

public class InstallerTests
{
    private const string Connection = "Data Source=127.0.0.1;Initial Catalog=Security;User Id=iris;Password=iris;";

    public InstallerTests()
    {
        AppHelpers.AppName = "WelmevexSetup";
    }

    /// <summary>
    /// Calls the private static DecodeCode. As asserted below, 55 = 5 × 11 gives 5, 91 = 7 × 13
    /// gives 7, and 10 gives -1.
    /// </summary>
    private static int DecodeCode(int code)
    {
        return (int)typeof(InstallerForm).GetMethod("DecodeCode", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { code });
    }

    private static T Field<T>(InstallerForm form, string name)
    {
        return (T)typeof(InstallerForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    private static string LastLogLine()
    {
        return File.ReadAllLines(Path.Combine(AppHelpers.AppDirectory, AppHelpers.AppName + ".log")).Last();
    }

    [Fact]
    public void DecodeCodeDividesByTheFirstDivisorFrom11To19()
    {
        Assert.Equal(5, DecodeCode(55));
        Assert.Equal(7, DecodeCode(7 * 13));
        Assert.Equal(-1, DecodeCode(10));
    }

    [Fact]
    public void TranslateErrorCodeMapsRefusalsAndPassesKeys()
    {
        Assert.Equal("Argumentos inválidos", InstallerForm.TranslateErrorCode("ARGUMENTS_ERROR"));
        Assert.Equal("Licencia expirada", InstallerForm.TranslateErrorCode("EXPIRED_ERROR"));
        // A text that is not a known error code translates to an empty string, so a returned key
        // reads as no error.
        Assert.Equal("", InstallerForm.TranslateErrorCode("ABCD-1234"));
    }

    // The program's start; the window, if it opens, is read and closed from a timer.
    private static string Launch(params string[] args)
    {
        // Stays null when Main returns without an installer window ever being seen.
        string seen = null;
        using (Timer timer = new Timer { Interval = 100 })
        {
            // The Windows Forms timer ticks on the UI message loop, so it fires only while Main is
            // pumping messages for an open window. It records that window's title and folder and
            // closes it.
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (!(form is InstallerForm)) continue;
                    seen = form.Text + "|" + Field<TextBox>((InstallerForm)form, "txtFolder").Text;
                    form.Close();
                }
            };
            timer.Start();
            Program.Main(args);
        }
        return seen;
    }

    [Fact]
    public void StartRefusesMissingArgumentsAndNamesTheWindowAfterShortcutOrFirstApp()
    {
        string log = Path.Combine(AppHelpers.AppDirectory, "WelmevexSetup.log");
        // The line count before launching, so the next assertion shows that a launch without a
        // code writes exactly one log line.
        int lines = File.Exists(log) ? File.ReadAllLines(log).Length : 0;
        AppHelpers.AppName = "";
        Assert.Null(Launch("demo", "IrisAnnual"));
        Assert.Equal(lines + 1, File.ReadAllLines(log).Length);
        // An app list made only of a separator opens no window.
        Assert.Null(Launch("demo", ";", "55"));
        // Without a fourth argument, the window and the default folder take the first name in the
        // semicolon list. A fourth argument replaces both.
        Assert.Equal("Instalar Aplicaciones de Terceros: IrisAnnual|C:\\IrisAnnual", Launch("demo", "IrisAnnual;IreneAnnual", "55"));
        Assert.Equal("Instalar Aplicaciones de Terceros: Saint|C:\\Saint", Launch("demo", "IrisAnnual;IreneAnnual", "55", "Saint"));
    }

    [Fact]
    public void FormMovesOnEnterFiltersEmailAndEmptiesLicenceFieldsForPreviousData()
    {
        MethodInfo keyUp = typeof(Control).GetMethod("OnKeyUp", BindingFlags.NonPublic | BindingFlags.Instance);
        MethodInfo keyPress = typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance);
        using (InstallerForm form = new InstallerForm())
        {
            form.Show();
            Application.DoEvents();
            TextBox server = Field<TextBox>(form, "txtConnectServ");
            server.Focus();
            // Enter in the server box moves focus to the database box.
            keyUp.Invoke(server, new object[] { new KeyEventArgs(Keys.Return) });
            Assert.Same(Field<TextBox>(form, "txtConnectDataBase"), form.ActiveControl);

            TextBox email = Field<TextBox>(form, "txtLicEMail2");
            // Among these characters, only a letter, a digit, a dot or a backspace goes through.
            // The @, hyphen, underscore, space and ñ are marked handled, that is, refused.
            foreach (char c in "aZ09.\b@-_ ñ")
            {
                KeyPressEventArgs e = new KeyPressEventArgs(c);
                keyPress.Invoke(email, new object[] { e });
                Assert.Equal("aZ09.\b".IndexOf(c) < 0, e.Handled);
            }

            TextBox company = Field<TextBox>(form, "txtLicCompany");
            CheckBox previous = Field<CheckBox>(form, "chkUsePreviousData");
            company.Text = "ACME";
            // Checking the previous-data box clears and disables the company box, and unchecking
            // it enables the box again.
            previous.Checked = true;
            Assert.Equal("", company.Text);
            Assert.False(company.Enabled);
            previous.Checked = false;
            Assert.True(company.Enabled);
        }
    }

    // Install(false) with the fields filled for the SQL Server stand-in; set changes a field first.
    // True when it got past the field checks and opened the connection (which draws the server key).
    private static bool InstallConnects(string folder, Action<InstallerForm> set)
    {
        using (InstallerForm form = new InstallerForm())
        {
            string[] fields = { "txtFolder", folder, "txtConnectServ", "127.0.0.1", "txtConnectDataBase", "Security", "txtConnectUser", "iris", "txtConnectPassword", "iris",
                "txtLicCompany", "ACME", "txtLicBuyer", "Ana", "txtLicRUC", "J-1", "txtLicPhone", "555", "txtLicEMail", "ana", "txtLicEMail2", "ejemplo.com" };
            for (int i = 0; i < fields.Length; i += 2) Field<TextBox>(form, fields[i]).Text = fields[i + 1];
            set(form);
            AppHelpers.CompanyName = "";
            typeof(InstallerForm).GetMethod("Install", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { false });
            Assert.True(Field<Button>(form, "btnInstall").Enabled);
            return AppHelpers.CompanyName != "";
        }
    }

    [Fact]
    public void InstallRefusesIncompleteFieldsAndStopsAtTheHiddenQueryOfTheNamedDatabase()
    {
        string folder = Path.Combine(Path.GetTempPath(), "setup-install-" + Guid.NewGuid().ToString("N"));
        // An empty password, a blank RUC, a domain without a dot and an unknown database each stop
        // Install before CompanyName is set.
        Assert.False(InstallConnects(folder, f => Field<TextBox>(f, "txtConnectPassword").Text = ""));
        Assert.False(InstallConnects(folder, f => Field<TextBox>(f, "txtLicRUC").Text = "  "));
        Assert.False(InstallConnects(folder, f => Field<TextBox>(f, "txtLicEMail2").Text = "ejemplo"));
        Assert.False(InstallConnects(folder, f => Field<TextBox>(f, "txtConnectDataBase").Text = "NoSuchDb"));
        // With all fields valid, or with previous data chosen, Install gets as far as the
        // connection.
        Assert.True(InstallConnects(folder, f => { }));
        Assert.True(InstallConnects(folder, f => Field<CheckBox>(f, "chkUsePreviousData").Checked = true));
        // No run creates the folder, so Install stops before writing any files.
        Assert.False(Directory.Exists(folder));
    }

    [Fact]
    public void UpdateNeedsAnInstallationAndMovesItsConnectUpdateUnderUpdate()
    {
        string folder = Path.Combine(Path.GetTempPath(), "setup-update-" + Guid.NewGuid().ToString("N"));
        using (InstallerForm form = new InstallerForm())
        {
            form.Show();
            Application.DoEvents();
            Field<TextBox>(form, "txtFolder").Text = folder;
            Field<CheckBox>(form, "chkUsePreviousData").Checked = true;
            AppHelpers.CompanyName = "";
            Field<Button>(form, "btnUpdate").PerformClick();
            // With no installation in the folder, the log ends with the not-found message.
            Assert.EndsWith("No se puedo encontrar una installación que actualizar", LastLogLine());

            Directory.CreateDirectory(folder);
            // A Connect.update file at the folder's top marks an installation. Update moves it
            // unchanged into the Update subfolder and connects, which fills CompanyName.
            File.WriteAllText(Path.Combine(folder, "Connect.update"), Connection);
            Field<Button>(form, "btnUpdate").PerformClick();
            Assert.False(File.Exists(Path.Combine(folder, "Connect.update")));
            Assert.Equal(Connection, File.ReadAllText(Path.Combine(folder, "Update", "Connect.update")));
            Assert.NotEqual("", AppHelpers.CompanyName);
        }
        Directory.Delete(folder, true);
    }

    [Fact]
    public void BehindTheChecksTheLocalWelmevexRefusesAndTheAppsGetTheKeyFromTheArchive()
    {
        Assert.StartsWith("http://localhost:8089/", new KApplication.Welmevex.Welmevex().Url);
        using (InstallerForm form = new InstallerForm())
        {
            // Code 55 decodes to 5, and the local key service refuses it. Code 10 decodes to -1
            // and is reported as invalid arguments. Both calls return an empty key and log the
            // reason.
            Assert.Equal("", form.RequestLicenseKey("ACME", "Ana", "J-1", "555", "ana@ejemplo.com", "st", "", "123", DateTime.MinValue, DecodeCode(55)));
            Assert.EndsWith("Acceso denegado al comprobar llave. Contacte el administrador", LastLogLine());
            Assert.Equal("", form.RequestLicenseKey("ACME", "Ana", "J-1", "555", "ana@ejemplo.com", "st", "", "123", DateTime.MinValue, DecodeCode(10)));
            Assert.EndsWith("Argumentos inválidos. Contacte el administrador", LastLogLine());
        }

        // The code after the check, as Install runs it, with a key that the check never gave.
        string work = Path.Combine(Path.GetTempPath(), "setup-apps-" + Guid.NewGuid().ToString("N"));
        string folder = Path.Combine(work, "Saint");
        Directory.CreateDirectory(work);
        CompilerParameters options = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(work, "Demo.exe") };
        Assert.False(new CSharpCodeProvider().CompileAssemblyFromSource(options, "class P { static void Main(string[] a) { System.IO.File.WriteAllText(\"args.txt\", string.Join(\"|\", a)); } }").Errors.HasErrors);
        // The archive is rebuilt in the test's base directory on every run, after any old copy is
        // deleted.
        string archive = AppDomain.CurrentDomain.BaseDirectory + "setup-test.zip";
        File.Delete(archive);
        using (ZipArchive zip = ZipFile.Open(archive, ZipArchiveMode.Create)) zip.CreateEntryFromFile(options.OutputAssembly, "Demo.exe");

        AppHelpers.ExtractArchive(archive, folder);
        // Spaces in the connection string are replaced with %SPC% so it stays one argument. The
        // program receives insertLicense, the key and that string as three arguments, joined with
        // bars in args.txt.
        AppHelpers.StartProcess(folder, "Demo.exe", InstallerForm.InsertLicenseArgument + " " + "KEY-1" + " " + Connection.Replace(" ", "%SPC%"), true);
        AppHelpers.CreateDesktopShortcut("SetupTest", folder, "Demo.exe");
        Assert.Equal("insertLicense|KEY-1|Data%SPC%Source=127.0.0.1;Initial%SPC%Catalog=Security;User%SPC%Id=iris;Password=iris;", File.ReadAllText(Path.Combine(folder, "args.txt")));
        string shortcut = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "SetupTest.url");
        // The desktop .url shortcut refers to the program by a path with forward slashes.
        Assert.Contains("Saint/Demo.exe", File.ReadAllText(shortcut));
        // Removes the shortcut, the archive and the work folder so reruns start clean.
        File.Delete(shortcut);
        File.Delete(archive);
        Directory.Delete(work, true);
    }
}
