using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using FenviNia;
using Irene;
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

    [Fact]
    public void ClientesAndCampaignsGoThroughTheDataLayer()
    {
        using (SqlConnection connection = AppHelpers.OpenWithCompanyInfo("Server=127.0.0.1;Database=Security;User Id=iris;Password=iris;"))
        {
            List<Cliente> clientes = ClientRepository.LoadClientes(connection);
            Assert.Equal(4, clientes.Count);
            Assert.Contains(clientes, c => c.Balance != decimal.Truncate(c.Balance));
            CampaignRepository.ExecuteSelect(connection);
            CampaignRepository.ExecuteSelect(connection);
            CampaignRepository.ClearTable(connection);
            CampaignData campaign = new CampaignData { Campaign = "Datos", Clients = new List<string> { "C001", "C002" }, Body = "Hola\r\n#SALDO\r\nAdios", Day = 3, Hour = "0930" };
            CampaignRepository.Save(connection, campaign);
            // Save inserts: the same name again is refused by the table's key (Guardar clears the table first).
            campaign.Day = 4;
            CampaignRepository.Save(connection, campaign);
            CampaignData loaded = CampaignRepository.LoadAll(connection).Single();
            Assert.Equal(new object[] { "Datos", "C001,C002", "Hola\r\n#SALDO\r\nAdios", 3, "0930" }, new object[] { loaded.Campaign, string.Join(",", loaded.Clients), loaded.Body, loaded.Day, loaded.Hour });
        }
    }
}
