/*
 * Exercises the data helpers against a live SQL Server database: opening connections from a typed
 * connection string, building insert and update commands that run with or without a transaction,
 * writing decimals into SQL, and reading a null date. Both tests set the app name first; the first
 * one then reads the failure from the log of that same app. The second test switches the thread
 * culture to Spanish, whose decimal separator is a comma, so any culture-dependent number text
 * would break the SQL. Its finally block puts the caller's culture back.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Irene;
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
        // A wrong password gives null instead of an exception. The login failure is written as the
        // last line of the app's log, which the next assertion reads.
        Assert.Null(AppHelpers.OpenWithCompanyInfo("Data Source=127.0.0.1;Initial Catalog=Security;User ID=iris;Password=wrong"));
        Assert.Contains("Login failed for user 'iris'", File.ReadAllLines(Path.Combine(AppHelpers.AppDirectory, "IreneAnnual.log")).Last());
    }

    [Fact]
    public void InsertCommandPassesItsParametersFailsOnUntouchedRowsAndWritesDecimalPoints()
    {
        AppHelpers.AppName = "IreneAnnual";
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new CultureInfo("es-ES");
        QuerySchema schema = new QuerySchema();
        MaxLengthStringColumn body = new MaxLengthStringColumn(schema, "Body");
        using (SqlConnection conn = AppHelpers.OpenWithCompanyInfo("Server=127.0.0.1;Database=Security;User Id=iris;Password=iris;"))
        {
            // Makes sure the campaign table exists before the insert below targets it.
            CampaignRepository.CreateTableIfMissing(conn);
            try
            {
                // A parameter-bound text, copied into another command and saved inside a transaction.
                SqlTransaction tx = conn.BeginTransaction();
                // The inner command sets Body through a column object, and passing it to Set
                // copies its values into the outer command, so the one saved row carries both
                // Campaign and Body.
                InsertCommand copy = InsertCommand.Create(CampaignRepository.TableName).Set("Campaign", "Parametros").Set(InsertCommand.Create(CampaignRepository.TableName).Set(body, "Texto"));
                Assert.True(copy.Save(conn, tx, WriteOptions.Insert, false), "insert");
                tx.Commit();
                Assert.Equal("Texto", AppHelpers.QueryFirstRow(conn, "SELECT Body FROM SACAMPAIGN_IRENE WHERE Campaign = 'Parametros'")[0]);
                // Deletes the row so a rerun starts from the same table contents.
                AppHelpers.ExecuteSimple(conn, "DELETE FROM SACAMPAIGN_IRENE WHERE Campaign = 'Parametros'");
                // An update that touches no row is no success, with or without a transaction.
                Func<InsertCommand> none = () => (InsertCommand)InsertCommand.Create(CampaignRepository.TableName).Set(body, "Otro").AddCondition("Campaign", "Ninguna");
                // Save returns false when its condition matches no row. The lambda builds a fresh
                // command for each call, so the two Save calls don't share state.
                Assert.False(none().Save(conn, WriteOptions.Update), "update");
                tx = conn.BeginTransaction();
                Assert.False(none().Save(conn, tx, WriteOptions.Update, false), "update in a transaction");
                tx.Rollback();
                // Decimals go into the SQL with a point whatever the culture: C001's balance, written as it is (undone) and searched.
                tx = conn.BeginTransaction();
                // Under es-ES, 1250.50m would print as 1250,50. The update succeeding shows that
                // the value reached the SQL with a point. C001 already holds this balance, and the
                // rollback leaves the row as it was.
                Assert.True(((InsertCommand)InsertCommand.Create(ClientRepository.ClienteTableName).Set("Saldo", 1250.50m).AddCondition("CodClie", "C001")).Save(conn, tx, WriteOptions.Update, false), "decimal");
                tx.Rollback();
                // Filters on the same decimal; getting back exactly C001 shows the condition is
                // written with a point as well.
                Assert.Equal(new[] { "C001" }, ((TableQuery)TableQuery.Create(ClientRepository.ClienteTableName).SelectColumns(ClientRepository.CodeColumn).AddCondition(ClientRepository.BalanceColumn, 1250.50m))
                    .ReadAll(conn, ClientRepository.Schema).Select(ClientRepository.CodeColumn.ReadString));
            }
            finally
            {
                // Runs even when an assertion fails, so later code on this thread does not keep
                // formatting numbers in Spanish.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
        // A null date reads as the default, as the other readers do.
        DataTable table = new DataTable();
        table.Columns.Add("Fecha", typeof(DateTime));
        table.Rows.Add(DBNull.Value);
        // RecordRow wraps the DataRow for the schema. A DBNull cell read as a date gives
        // DateTime.MinValue.
        Assert.Equal(DateTime.MinValue, new DateTimeColumn(schema, "Fecha").ReadDateTime(new RecordRow(schema, table.Rows[0])));
    }
}
