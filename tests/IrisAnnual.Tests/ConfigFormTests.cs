/*
 * Drives the IrisAnnual configuration window by reflection. Private fields are fetched by name,
 * private handlers are invoked directly, and clicks are raised through each control's protected
 * OnClick so that the form's own handlers run. Settings are written and read through ConfigForm's
 * static accessors. The program's log is read back as a timeline to see what a click did. xUnit
 * builds a new instance for each test, so the constructor sets the app name before every test. All
 * tests share one settings file and log, which is why parallel runs are turned off.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenviNia;
using Norletia;
using Xunit;

// The tests share the program's settings file and timeline: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ConfigFormTests
{
    /// <summary>
    /// The report service tests reuse this connection string through a static import.
    /// </summary>
    internal const string Connection = "Server=127.0.0.1;Database=Security;User Id=iris;Password=iris;";

    public ConfigFormTests()
    {
        AppHelpers.AppName = "IrisAnnual";
    }

    internal static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    /// <summary>
    /// Looks up a non-public instance method by name alone, so the method must not be overloaded or
    /// the lookup is ambiguous. The arguments go to Invoke unchanged.
    /// </summary>
    internal static object Call(object owner, string name, params object[] args)
    {
        return owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
    }

    // A click as the control raises it, through the handler that the form wires to it.
    internal static void Click(object owner, string name)
    {
        Call(Field<object>(owner, name), "OnClick", EventArgs.Empty);
    }

    /// <summary>
    /// Takes alternating keys and values. For example, Settings("a", "1", "b", "2") writes a=1 and
    /// then b=2. An odd count makes pairs[i + 1] run past the end for the last key.
    /// </summary>
    internal static void Settings(params string[] pairs)
    {
        for (int i = 0; i < pairs.Length; i += 2)
            ConfigForm.WriteSetting(pairs[i], pairs[i + 1]);
    }

    internal static string Timeline()
    {
        // Returns the whole log. Callers note its length before an action and use Substring to get
        // only what the action appended.
        return AppHelpers.ReadFileText(Path.Combine(AppHelpers.AppDirectory, "IrisAnnual.log"));
    }

    [Fact]
    public void TheWindowOpensOnTheLicenceFrameBecauseTheLicenceIsRefused()
    {
        Assert.False(ConfigForm.IsLicenseValid());
        using (ConfigForm form = new ConfigForm())
        {
            form.Show();
            Application.DoEvents();
            Assert.True(Field<GroupBox>(form, "frameKey").Visible);
        }
    }

    [Fact]
    public void KeyRequestShowsWelmevexRefusalAndNoUpdate()
    {
        // Confirms the service client points at a local endpoint before the key request is made.
        Assert.StartsWith("http://localhost:8089/", new KApplication.Welmevex.Welmevex().Url);
        // Clears the last-update mark, so the assertion after Update shows that nothing was
        // stored.
        ConfigForm.WriteSetting("lastUpdateWelmevex", "");
        using (ConfigForm form = new ConfigForm())
        {
            Click(form, "btnNewKey");
            // The key service's refusal is appended as the last log line, and the key box stays
            // empty.
            Assert.EndsWith(" Acceso denegado al comprobar llave. Contacte el administrador" + Environment.NewLine, Timeline());
            Assert.Equal("", Field<TextBox>(form, "txtKey").Text);
            Click(form, "btnUpdate");
        }
        Assert.Equal("", ConfigForm.ReadSetting("lastUpdateWelmevex"));
        // The refused request and update leave the program's run flag set.
        Assert.True(ConfigForm.KeepRunning);
    }

    [Fact]
    public void WindowListsStationsAndSavesItsSettings()
    {
        // Stores the database, the access password for the config frame, and empty detail and day
        // lists, so only the choices made below end up saved.
        Settings("ConnectionString", Connection, "passConfig", "clave", "doConfig", "", "doDays", "");
        using (ConfigForm form = new ConfigForm())
        {
            form.Show();
            Application.DoEvents();
            Call(form, "LoadAll");
            // The config frame stays hidden until the typed access password matches passConfig.
            Assert.False(Field<GroupBox>(form, "frameConfig").Visible);
            Field<TextBox>(form, "txtAccessConfig").Text = "clave";
            Click(form, "btnAccessConfig");
            Assert.True(Field<GroupBox>(form, "frameConfig").Visible);
            CheckedListBox stations = Field<CheckedListBox>(form, "boxEsta");
            stations.SetItemChecked(stations.Items.IndexOf("CAJA01"), true);
            // Empties the loaded hours, so the single hour added below is the only one saved.
            Field<ListBox>(form, "lstHours").Items.Clear();
            // The masked text 0830 is saved as 08:30; in HoraEnvios.
            Field<MaskedTextBox>(form, "txtHoraEnvios").Text = "0830";
            Click(form, "btnAddDate");
            Field<CheckBox>(form, "chkLunes").Checked = true;
            Field<CheckBox>(form, "chkVentas").Checked = true;
            Field<CheckBox>(form, "chkVentasDiarias").Checked = true;
            Field<TextBox>(form, "txtDias").Text = "7";
            Field<TextBox>(form, "txtCorreoDestino").Text = "jefe@localhost";
            Field<TextBox>(form, "txtCurrencySymbol").Text = "Bs";
            Click(form, "btnSave");
            Click(form, "btnPasswordReset");
        }
        // Settings are stored as semicolon-terminated lists. The detail VentasDiarias comes before
        // its parent Ventas, the checked station sits between double semicolons, and the password
        // reset leaves passConfig empty.
        Assert.Equal(new[] { "08:30;", "Lunes;", "VentasDiarias;Ventas;", "7", "jefe@localhost", "Bs", ";;CAJA01;;", "" },
            new[] { "HoraEnvios", "doDays", "doConfig", "paramDiasAProcesar", "MailTo", "currencyMainSymbol", "useEsta", "passConfig" }.Select(ConfigForm.ReadSetting));
    }

    [Fact]
    public void HourChecks()
    {
        using (ConfigForm form = new ConfigForm())
        {
            MaskedTextBox hour = Field<MaskedTextBox>(form, "txtHoraEnvios");
            ListBox hours = Field<ListBox>(form, "lstHours");
            // 2400 and 2360 are out of range and 073 is incomplete, so none of them is added. The
            // five hours from 1000 to 1400 are added, but the sixth valid hour, 1500, is not.
            foreach (string text in new[] { "2400", "2360", "073", "1000", "1100", "1200", "1300", "1400", "1500" })
            {
                hour.Text = text;
                Call(form, "AddHour");
            }
            Assert.Equal(new[] { "10:00", "11:00", "12:00", "13:00", "14:00" }, hours.Items.Cast<string>());
            hours.SelectedIndex = 1;
            // Removing index 1 (11:00) leaves four hours.
            Call(form, "RemoveSelectedHour");
            Assert.Equal(4, hours.Items.Count);
            hours.Items.Clear();
            // Saving an empty list stores the single hour 00:00;.
            Call(form, "SaveHours");
        }
        Assert.Equal("00:00;", ConfigForm.ReadSetting("HoraEnvios"));
    }

    [Fact]
    public void DetailBoxesAndRequiredCounts()
    {
        ConfigForm.WriteSetting("doConfig", "Ventas;");
        using (ConfigForm form = new ConfigForm())
        {
            // Each pair is a parent option and its detail box. The detail is enabled only while
            // the parent is checked, and unchecking the parent also unchecks the detail.
            foreach (string[] pair in new[] { new[] { "chkVentas", "chkVentasAnuales" }, new[] { "chkCierreIris", "chkFacturacionPorTipo" }, new[] { "chkInventario", "chkExistenciaMenorAMinimo" } })
            {
                CheckBox parent = Field<CheckBox>(form, pair[0]), child = Field<CheckBox>(form, pair[1]);
                parent.Checked = true;
                Assert.True(child.Enabled);
                child.Checked = true;
                parent.Checked = false;
                Assert.False(child.Enabled || child.Checked);
            }
            Field<CheckBox>(form, "chkVentas").Checked = true;
            Field<CheckBox>(form, "chkVentasSemanales").Checked = true;
            // The handler is called with null sender and args. Since doConfig still reads Ventas;
            // afterwards, the choice of Ventas with VentasSemanales was not saved.
            Call(form, "OnSaveClick", null, null);
        }
        Assert.Equal("Ventas;", ConfigForm.ReadSetting("doConfig"));
        ConfigForm.WriteSetting("doConfig", "ExistenciaMenorAMinimo;showCosto;Inventario;");
        using (ConfigForm form = new ConfigForm())
        {
            // LoadDetails checks the detail box from the stored list even with the showCosto entry
            // between its items.
            Call(form, "LoadDetails");
            Assert.True(Field<CheckBox>(form, "chkExistenciaMenorAMinimo").Checked);
        }
    }
}
