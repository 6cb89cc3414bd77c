using System.Reflection;
using Norletia;
using Xunit;

public class InstallerTests
{
    private static int DecodeCode(int code)
    {
        return (int)typeof(InstallerForm).GetMethod("DecodeCode", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { code });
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
        Assert.Equal("", InstallerForm.TranslateErrorCode("ABCD-1234"));
    }
}
