/*
 * Checks the IreneAnnual configuration window and its service installer. The app name is set first
 * so the helpers work on this program's settings. Field reads a private instance field by
 * reflection, which lets the test see which group box the window shows when the stored key is
 * refused.
 */
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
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
    public void TheWindowOpensOnTheLicenceFrameBecauseTheLicenceIsRefused()
    {
        AppHelpers.AppName = "IreneAnnual";
        Assert.False(ConfigForm.VerifyStoredKey());
        using (ConfigForm form = new ConfigForm())
        {
            form.Show();
            // DoEvents lets the form's load and show handlers run before the frame's visibility is
            // read.
            Application.DoEvents();
            Assert.True(Field<GroupBox>(form, "frameKey").Visible);
        }
    }

    [Fact]
    public void TheServiceInstallerRegistersTheServiceOnce()
    {
        Assert.Equal("IreneAnnual", new Taumas.IreneAnnualInstaller().Installers.OfType<ServiceInstaller>().Single().ServiceName);
        Assert.Empty(new Taumas.IreneAnnualInstaller().Installers);
    }
}
