/*
 * Builds SQL text for sales figures read from SAFACT, SAACXC, SAITEMFAC, SACLIE and related
 * tables, filtered by station (CodEsta) and by a "since" timestamp. Every string value passes
 * through AppHelpers.QuoteSqlString. Column names and paymentKind are inserted as given, so
 * callers must pass fixed identifiers. Most reads use NOLOCK. The correlative lookup instead asks
 * for a row-level exclusive lock. An empty "since" sends the total queries to the today-only
 * variants, which use the server's date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace FenviNia
{
    internal static class SalesQueries
    {
        internal const string ProductTaxQuery = @"SELECT s.CodProd as Code, s.Monto as Tax FROM SATAXPRD s WITH (NOLOCK)";
        internal const string ServiceTaxQuery = @"SELECT s.CodServ as Code, s.Monto as Tax FROM SATAXSRV s WITH (NOLOCK)";
        internal const string ActiveSellersQuery = @"SELECT s.CodVend, s.Descrip FROM SAVEND s WITH (NOLOCK) WHERE s.Activo = 1";
        /// <summary>
        /// Parallel to FiscalTypeCodes: the name at index i belongs to the code at the same index,
        /// so both lists must keep the same order and length.
        /// </summary>
        internal static List<string> FiscalTypeNames = new List<string>()
        {
            "Consumidor Final",
            "Contribuyente Fiscal",
            "Sector Gobierno",
            "Regimen Especial"
        };
        internal static List<string> FiscalTypeCodes = new List<string>()
        {
            "FNCF",
            "FNCT",
            "FNG",
            "FNE"
        };
        /// <summary>
        /// "FNG" is found at index 2 and gives "Sector Gobierno". An unknown code makes IndexOf
        /// return -1, and the list indexer then throws ArgumentOutOfRangeException.
        /// </summary>
        internal static string FiscalTypeName(string code)
        {
            return FiscalTypeNames[FiscalTypeCodes.IndexOf(code)];
        }
        /// <summary>
        /// isString selects ValueStr or ValueInt. ROWLOCK with XLOCK holds an exclusive lock on the
        /// matched row for the enclosing transaction, so a read-then-update of the counter is not
        /// interleaved with another reader.
        /// </summary>
        internal static string CorrelativeValueQuery(string fieldName, bool isString)
        {
            return @"SELECT  s.Value" + (isString ? "Str" : "Int") + @" FROM SACORRELSIS s WITH (ROWLOCK, XLOCK) " +
                @"WHERE FieldName = " + AppHelpers.QuoteSqlString(fieldName);
        }
        /// <summary>
        /// Sums CancelTips with the same rules as FilteredTotalQuery.
        /// </summary>
        internal static string CancelTipsTotalQuery(string station, string since)
        {
            return FilteredTotalQuery(station, "CancelTips", since);
        }
        internal static string TotalAmountQuery(string station, string since)
        {
            return FilteredTotalQuery(station, "MtoTotal", since);
        }
        /// <summary>
        /// Multiplying by Signo lets negative-sign documents subtract. ISNULL turns an empty set
        /// into 0 rather than NULL. Only document types A and B dated today on the server count.
        /// </summary>
        internal static string DailyTotalQuery(string station, string column)
        {
            return @"SELECT ISNULL(SUM((s." + column + @")*s.Signo),0) AS Total " +
                @"FROM SAFACT s  WITH (NOLOCK) " +
                @"WHERE   CONVERT(date, getdate()) = CAST(s.FechaE As Date) AND s.TipoFac in ('A','B') AND s.CodEsta=" + AppHelpers.QuoteSqlString(station);
        }
        /// <summary>
        /// An empty "since" means "today"; otherwise only documents with FechaE strictly after it
        /// are summed, with no upper bound.
        /// </summary>
        internal static string FilteredTotalQuery(string station, string column, string since)
        {
            if (since == "")
            {
                return DailyTotalQuery(station, column);
            }
            return @"SELECT ISNULL(SUM((((s." + column + @"))*s.Signo)),0) AS Total " +
                @"FROM SAFACT s WITH (NOLOCK) " +
                @"WHERE s.TipoFac in ('A','B') AND s.CodEsta=" + AppHelpers.QuoteSqlString(station) + @" AND s.FechaE > " + AppHelpers.QuoteSqlString(since);
        }
        /// <summary>
        /// paymentKind is appended to "Cancel" to name the column, so "E" sums CancelE. Only
        /// TipoCxC '50' rows count.
        /// </summary>
        internal static string CancelledCxCQuery(string station, string paymentKind, string since)
        {
            return @"SELECT ISNULL(SUM(Cancel" + paymentKind + "), 0) AS Total " +
                "FROM SAACXC s WHERE s.TipoCxC = '50' AND s.CodEsta=" + AppHelpers.QuoteSqlString(station) + @" AND s.FechaE > " + AppHelpers.QuoteSqlString(since);
        }
        internal static string CxCCancelledTotalQuery(string station, string since)
        {
            return @"SELECT ISNULL(SUM(s.Monto), 0) AS Total " +
                "FROM SAACXC s WHERE s.TipoCxC = '50' AND s.CodEsta=" + AppHelpers.QuoteSqlString(station) + @" AND s.FechaE > " + AppHelpers.QuoteSqlString(since);
        }
        /// <summary>
        /// COUNT of a column skips NULLs, so rows with a NULL Monto are not counted.
        /// </summary>
        internal static string InvoiceCountQuery(string invoiceType, string station, string since)
        {
            return "SELECT COUNT(s.Monto) FROM SAFACT s WITH (NOLOCK) WHERE s.TipoFac = " + AppHelpers.QuoteSqlString(invoiceType) + @" AND s.CodEsta=" + AppHelpers.QuoteSqlString(station) +
                @" AND s.FechaE > " + AppHelpers.QuoteSqlString(since);
        }
        /// <summary>
        /// Counts type A invoices with a positive CancelA after "since".
        /// </summary>
        internal static string CancelledCountQuery(string station, string since)
        {
            return @"SELECT COUNT(s.CancelA) FROM SAFACT s WITH (NOLOCK) WHERE s.CancelA > 0 AND s.TipoFac = 'A' AND s.CodEsta=" +
                AppHelpers.QuoteSqlString(station) + @" AND s.FechaE > " + AppHelpers.QuoteSqlString(since);
        }
        internal static string CourtesyCountQuery(string station, string since)
        {
            return @"SELECT COUNT(s.Cortesia) FROM SAFACT s WITH (NOLOCK) WHERE s.Cortesia > 0 AND s.TipoFac = 'A' AND s.CodEsta=" +
                AppHelpers.QuoteSqlString(station) + @" AND s.FechaE > " + AppHelpers.QuoteSqlString(since);
        }
        /// <summary>
        /// Net means Monto minus both discounts, signed by Signo and limited to today's A and B
        /// documents.
        /// </summary>
        internal static string DailyNetTotalQuery(string station)
        {
            return @"SELECT ISNULL(SUM((s.Monto-(s.Descto1+s.Descto2))*s.Signo),0) AS Total " +
                @"FROM SAFACT s WITH (NOLOCK) " +
                @"WHERE CONVERT(date, getdate()) = CAST(s.FechaE As Date) AND s.TipoFac in ('A','B') AND s.CodEsta=" + AppHelpers.QuoteSqlString(station);
        }
        /// <summary>
        /// Probes whether SAFACT has a CancelTips column by running a one-row select through
        /// TryExecute and returning its result.
        /// </summary>
        internal static bool HasCancelTipsColumn(SqlConnection connection)
        {
            return AppHelpers.TryExecute(connection, "SELECT TOP 1 s.CancelTips FROM SAFACT s WITH (NOLOCK)");
        }
        internal static string InvoiceListQuery(bool onlyFirst, bool withCancelTips, bool withCourtesy)
        {
            // Called for its side effect each time this query is built.
            AppHelpers.UseDotDecimalCulture();
            string top = onlyFirst ? "TOP 1" : "";
            // The station filter comes from the "useEsta" setting and matches when it is
            // "(Todas)", when CodEsta appears anywhere inside it (so "01,03" matches "01" and
            // "03"), or when it equals CodEsta.
            string stations = Norletia.ConfigForm.GetConfigValue("useEsta");
            string cancelTips = withCancelTips ? "s.CancelTips, " : "";
            // Only A and B documents with a FechaT of today that have no NroUnico in
            // SAPRINTED_AELO are listed. FechaCred is the day count from FechaT to FechaV, and
            // NULL Telef, OrdenC and NumeroR come back as ''.
            return "SELECT " + top + @"  s.NroUnico, s.Signo, s.FechaI, s.FechaE, s.FechaT, s.Factor, s.EsCorrel, s.TGravable, s.TExento, s.CostoPrd, s.CostoSrv, s.Contado, s.Credito, s.TotalPrd, s.TotalSrv, s.CodUbic, s.CodUsua, s.CodSucu, s.CodClie, s.Descrip, s.ID3, s.NumeroD, s.Monto, " +
                " s.TipoFac, s.Descto1, s.DesctoP, s.MtoTax, s.MtoTotal, s.CancelE, s.Cambio, s.CancelT, s.Notas1, s.Notas2, s.Notas3, s.CancelC, s.CancelA, " +
                (withCourtesy ? "s.Cortesia, s.TaliaDocID, " : "") + cancelTips +
                @" s.Direc1, s.Direc2, s.Direc3, ISNULL(s.Telef,'') AS Telef, ISNULL(s.OrdenC,'') AS OrdenC, s.FechaV, DATEDIFF(DAY, CAST(s.FechaT As Date), CAST(s.FechaV As Date)) AS FechaCred, " +
                " s.CodVend, s.CodEsta, ISNULL(s.NumeroR,'') as NumeroR FROM SAFACT s WITH (NOLOCK) WHERE s.TipoFac in ('A','B') AND ((" + AppHelpers.QuoteSqlString(stations) + "='(Todas)') OR (CHARINDEX(s.CodEsta," + AppHelpers.QuoteSqlString(stations)
                + ") > 0 ) OR (s.CodEsta=" + AppHelpers.QuoteSqlString(stations) + @")) AND ((CAST(s.FechaT As Date) = CAST(GETDATE() As Date))) AND NOT (s.NroUnico IN (SELECT x.NroUnico FROM SAPRINTED_AELO x WITH (NOLOCK)))";
        }
        internal static string CustomerTypeQuery(string clientCode)
        {
            // Only active customers match, and DV is always the literal '00'.
            return "SELECT s.TipoCli as Tipo, ISNULL(s.Clase,''), '00' as DV FROM SACLIE s WITH (NOLOCK) WHERE s.Activo = 1 AND s.CodClie = " + AppHelpers.QuoteSqlString(clientCode);
        }
        /// <summary>
        /// document is NumeroD joined with TipoFac, as in "00012A". Without withTalia, the Talia
        /// columns come back as empty-string aliases so readers see the same names either way. Only
        /// lines with NroLineaC = 0 are returned.
        /// </summary>
        internal static string ItemDetailQuery(string document, bool withTalia, bool withTax, bool withUnits)
        {
            return @"SELECT s.CodSucu, s.Refere, " + (withUnits ? @"ISNULL((SELECT n.unidad from SAPROD n where n.codprod = s.CodItem), '') as UnitName, ISNULL((SELECT n.UndEmpaq from SAPROD n where n.codprod = s.CodItem), '') as PackName," : "")
                + @"  s.OTipo, s.ONumero, s.DEsSeri, s.Signo, s.CodUbic, s.FechaE, s.FechaV, s.FechaL, s.CantMayor, s.NumeroD, s.TipoFac," +
                (withTalia ? " s.TaliaSeat, s.TaliaItemState, s.TaliaCPrinter, s.TaliaUUID, s.TaliaComment, s.TaliaMesa, s.TaliaDocID," :
                " '' as TaliaDocID, '' as TaliaSeat, '' as TaliaItemState, '' as TaliaCPrinter, '' as TaliaUUID, '' as TaliaComment, '' as TaliaMesa,")
                + @" s.ExistAnt, s.ExistAntU, s.EsUnid, s.Costo, s.NroLinea, s.CodVend, s.CodItem, " +
                "s.Descrip1, s.Descrip2, s.Descrip3, s.Descrip4, s.Descrip5, s.Descrip6, s.Descrip7, s.Descrip8, s.Descrip9, s.Precio, s.Cantidad, " +
                " s.Descto,  s.TotalItem, s.EsServ, s.EsServ, s.EsExento," +
                (withTax ? " s.MtoTax, s.PriceO," : "") + @" s.NroLineaC, s.UsaServ, s.CodMeca, s.DEsComp, s.DEsLote, s.NroUnicoL, s.NroLote FROM SAITEMFAC s WITH (NOLOCK) WHERE (s.NroLineaC = 0 ) AND (s.NumeroD+s.TipoFac = " + AppHelpers.QuoteSqlString(document) + @") ";
        }
        internal static string SerialsQuery(string document, string invoiceType)
        {
            // Rows come back with the highest NroLinea first.
            return @"SELECT p.CodItem, p.NroLinea, p.NroSerial, p.CodUbic FROM SASEPRFAC p WITH (NOLOCK) WHERE p.NumeroD="
                + AppHelpers.QuoteSqlString(document) + @" AND p.TipoFac = " + AppHelpers.QuoteSqlString(invoiceType) + @" ORDER BY p.NroLinea DESC";
        }
    }
}
