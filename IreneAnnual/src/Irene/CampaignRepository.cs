/*
 * Saves and loads campaign definitions in the SACAMPAIGN_IRENE table, using column objects
 * registered on one shared QuerySchema. Save builds one insert from a CampaignData, and LoadAll
 * turns every stored row back into one. Client codes are stored as one comma-joined string and
 * split again on load. Body line breaks are swapped for a marker before saving and restored after
 * loading. Tags are neither written nor read.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using FenviNia;
using Iris;
using Norletia;

namespace Irene
{
    /// <summary>
    /// In-memory form of one campaign row; Hour holds four characters and defaults to "0000".
    /// </summary>
    internal class CampaignData
    {
        internal string Campaign;
        internal List<string> Clients;
        internal string Body = "";
        internal int Day;
        internal string Hour = "0000";
        internal string ImageHeader = "";
        internal string ImageFooter = "";
        internal List<string> Tags = new List<string>();
    }

    internal class CampaignRepository
    {
        internal const string TableName = "SACAMPAIGN_IRENE";

        /// <summary>
        /// Static and shared: every column below is created against this schema, which LoadAll also
        /// passes to ReadAll.
        /// </summary>
        internal static QuerySchema schema = new QuerySchema();
        internal static TextField campaignColumn = new TextField(schema, "Campaign", 120);
        /// <summary>
        /// Length -1 is passed for the client list, unlike the fixed sizes of the other text
        /// columns.
        /// </summary>
        internal static TextField clientsColumn = new TextField(schema, "Clientes", -1);
        internal static TextField bodyColumn = new TextField(schema, "Body", 8000);
        internal static IntField dayColumn = new IntField(schema, "Day");
        internal static TextField hourColumn = new TextField(schema, "Hour", 4);
        internal static TextField imageHeaderColumn = new TextField(schema, "ImageHeader", 256);
        internal static TextField imageFooterColumn = new TextField(schema, "ImageFooter", 256);

        internal static string createTableSql = schema.CreateTableSql(TableName, new FieldBase[] { campaignColumn });

        /// <summary>
        /// Runs the CREATE TABLE text through TryExecute instead of ExecuteSimple.
        /// </summary>
        internal static void CreateTableIfMissing(SqlConnection connection) { AppHelpers.TryExecute(connection, createTableSql); }

        internal static InsertCommand NewInsertCommand() { return InsertCommand.Create(TableName); }

        /// <summary>
        /// Removes every campaign row.
        /// </summary>
        internal static void ClearTable(SqlConnection connection) { AppHelpers.ExecuteSimple(connection, "DELETE FROM SACAMPAIGN_IRENE"); }

        /// <summary>
        /// Body line breaks become the marker before FormatText with a limit of 8000, matching the
        /// column size. The insert carries a condition on the campaign name, and LoadAll reverses
        /// the marker.
        /// </summary>
        internal static void Save(SqlConnection connection, CampaignData campaign)
        {
            ((InsertCommand)NewInsertCommand().Set(campaignColumn, campaign.Campaign).Set(clientsColumn, AppHelpers.JoinStrings(campaign.Clients, ",")).Set(bodyColumn, CampaignService.FormatText(campaign.Body.Replace("\r\n", @";ç*;ç*"), 8000))
                .Set(dayColumn, campaign.Day).Set(hourColumn, campaign.Hour).Set(imageFooterColumn, campaign.ImageFooter).Set(imageHeaderColumn, campaign.ImageHeader).AddCondition(campaignColumn, campaign.Campaign))
                .Save(connection, WriteOptions.Insert);
        }

        public static List<CampaignData> LoadAll(SqlConnection connection) {
            TableQuery query = TableQuery.Create(TableName);
            query.SelectColumns(new FieldBase[] { campaignColumn, clientsColumn, bodyColumn, dayColumn, hourColumn, imageHeaderColumn, imageFooterColumn });
            List<RecordRow> records = query.ReadAll(connection, schema);
            List<CampaignData> campaigns = new List<CampaignData>();
            CampaignData campaign;
            foreach (RecordRow record in records)
            {
                campaign = new CampaignData();
                campaign.Campaign = campaignColumn.ReadString(record);
                campaign.Clients = new List<string>();
                // SplitNonEmpty drops empty pieces, so an empty stored string gives an empty
                // client list rather than one blank code.
                campaign.Clients.AddRange(AppHelpers.SplitNonEmpty(clientsColumn.ReadString(record), ","));
                campaign.Body = bodyColumn.ReadString(record).Replace(@";ç*;ç*", "\r\n");
                campaign.ImageHeader = imageHeaderColumn.ReadString(record);
                campaign.Day = dayColumn.ReadInt(record);
                campaign.Hour = hourColumn.ReadString(record);
                campaign.ImageFooter = imageFooterColumn.ReadString(record);
                campaigns.Add(campaign);
                // Each row is marked complete once all its columns have been read.
                record.CompleteRead();
            }
            return campaigns;
        }
    }
}
