using System.Reflection;
using System.Windows.Forms;
using FenviNia;
using Norletia;
using Xunit;

public class ConfigFormTests
{
    internal static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    [Fact]
    public void SettingsWrittenByConfigFormAreReadBack()
    {
        ConfigForm.WriteBoolSetting("MailNoSSL", true);
        ConfigForm.WriteSetting("passConfig", "clave 1");
        Assert.True(ConfigForm.ReadBoolSetting("MailNoSSL"));
        Assert.Equal("clave 1", ConfigForm.ReadSetting("passConfig"));
        ConfigForm.WriteBoolSetting("MailNoSSL", false);
        Assert.False(ConfigForm.ReadBoolSetting("MailNoSSL"));
    }

    [Fact]
    public void TheWindowOpensOnTheLicenceFrameBecauseTheLicenceIsRefused()
    {
        AppHelpers.AppName = "IrisAnnual";
        Assert.False(ConfigForm.IsLicenseValid());
        using (ConfigForm form = new ConfigForm())
        {
            form.Show();
            Application.DoEvents();
            Assert.True(Field<GroupBox>(form, "frameKey").Visible);
        }
    }
}
