using System.Data.SqlClient;
using System.IO;
using System.Linq;
using FenviNia;
using Xunit;

public class DataLayerTests
{
    [Fact]
    public void ConnectionsOpenFromWhatAUserTypesAndAWrongPasswordFails()
    {
        AppHelpers.AppName = "IreneAnnual";
        using (SqlConnection connection = AppHelpers.OpenWithCompanyInfo("Data Source=127.0.0.1;Initial Catalog=Security;User ID=iris;Password=iris"))
        {
            Assert.NotNull(connection);
        }
        Assert.Null(AppHelpers.OpenWithCompanyInfo("Data Source=127.0.0.1;Initial Catalog=Security;User ID=iris;Password=wrong"));
        Assert.Contains("Login failed for user 'iris'", File.ReadAllLines(Path.Combine(AppHelpers.AppDirectory, "IreneAnnual.log")).Last());
    }
}
