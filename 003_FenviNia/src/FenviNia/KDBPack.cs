using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Globalization;

namespace FenviNia
{
    class NamedAmount
    {
        internal string Name;
        internal decimal Amount;

        internal NamedAmount(string _name, decimal _value)
        {
            Name = _name;
            Amount = _value;
        }
    }

    enum ColumnType { Varchar, Int, Decimal, DateTime };

    class Placeholder
    {
    }

    enum Mode { Default };

    enum WriteOptions { Insert, Update, InsertOrUpdate };

    // A key and a value with its surrounding single quotes removed
    class QuotedValue
    {
        internal string Key;
        internal string Value;

        internal static string TrimQuotes(string text)
        {
            if (text.Length >= 2)
            {
                if (text.Substring(text.Length - 1, 1) == "'")
                    text = text.Remove(text.Length - 1);

                if (text.Substring(0, 1) == "'")
                    text = text.Remove(0, 1);
            }

            return text;
        }

        internal QuotedValue(string _key, string _value)
        {
            Key = _key;
            Value = TrimQuotes(_value);
        }
    }

    // Collects the WHERE arguments of a statement on one table
    class WhereBuilder
    {
        internal string TableName;
        private List<string> criteria = new List<string>();

        internal WhereBuilder(string _name)
        {
            TableName = _name;
        }

        /* Add a WHERE argument to the next SQL statement */
        internal WhereBuilder AddCondition(string key, string eq)
        {
            AddComparison(key, AppHelpers.QuoteSqlString(eq));
            return this;
        }

        /* Add a WHERE argument to the next SQL statement */
        internal WhereBuilder AddCondition(string key, int eq)
        {
            AddComparison(key, "" + eq);
            return this;
        }

        /* Add a WHERE argument to the next SQL statement */
        internal WhereBuilder AddCondition(string key, decimal eq)
        {
            AddComparison(key, eq.ToString(CultureInfo.InvariantCulture));
            return this;
        }

        /* Add a WHERE argument to the next SQL statement */
        internal WhereBuilder AddCondition(TextField _col, string eq)
        {
            return this.AddCondition(_col.Name, eq);
        }

        /* Add a WHERE argument to the next SQL statement */
        internal WhereBuilder AddCondition(EnumField _col, RegistryEntry eq)
        {
            return this.AddCondition(_col.Name, eq.Key);
        }

        /* Add a WHERE argument to the next SQL statement */
        internal WhereBuilder AddCondition(IntField _col, int eq)
        {
            return this.AddCondition(_col.Name, eq);
        }

        /* Add a WHERE argument to the next SQL statement */
        internal WhereBuilder AddCondition(DecimalColumn _col, decimal eq)
        {
            return this.AddCondition(_col.Name, eq);
        }

        internal WhereBuilder AddComparison(string key, string val)
        {
            criteria.Add(key + " = " + val);
            return this;
        }

        /* Add a WHERE argument to the next SQL statement */
        internal WhereBuilder AddCondition(string arr)
        {
            criteria.Add(arr);
            return this;
        }

        protected string WhereClause()
        {
            if (criteria.Count == 0)
                return "";

            return " WHERE " + AppHelpers.JoinStrings(criteria, " AND ");
        }
    }

    // Reads rows of one table
    class TableQuery : WhereBuilder
    {
        private bool counting;
        private List<string> columns = new List<string>();

        internal TableQuery(string _name) : base(_name)
        {
        }

        internal static TableQuery Create(string tabl)
        {
            return new TableQuery(tabl);
        }

        internal TableQuery SelectColumns(params FieldBase[] cols)
        {
            foreach (FieldBase col in cols)
                columns.Add(col.Name);

            return this;
        }

        internal TableQuery SelectColumns(QuerySchema schema)
        {
            foreach (FieldBase col in schema.Columns)
                columns.Add(col.Name);

            return this;
        }

        internal TableQuery CountAll()
        {
            counting = true;
            columns.Add("COUNT(*) as Count");
            return this;
        }

        string selectStatement()
        {
            return "SELECT " + AppHelpers.JoinStrings(columns, ", ") +
                " FROM dbo." + TableName +
                "  WITH (NOLOCK) " + WhereClause();
        }

        internal RecordRow ReadRow(SqlConnection conn, QuerySchema schema)
        {
            return ReadRow(conn, schema, false);
        }

        internal RecordRow ReadRow(SqlConnection conn, QuerySchema schema, bool deleteAfterRead)
        {
            DataRow row = AppHelpers.QueryFirstRow(conn, selectStatement() + " ");

            if (row != null)
                return new RecordRow(counting ? Schema : schema, row, deleteAfterRead);

            return null;
        }

        internal List<RecordRow> ReadAll(SqlConnection conn, QuerySchema schema)
        {
            DataTable table = AppHelpers.QueryTable(conn, selectStatement() + " ");
            List<RecordRow> rows = new List<RecordRow>();

            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                    rows.Add(new RecordRow(schema, row, false));
            }

            return rows;
        }

        internal static QuerySchema Schema = new QuerySchema();
        internal static IntField CountColumn = new IntField(Schema, "Count");
    }

    // Builds and runs an INSERT or UPDATE statement for one table row
    class InsertCommand : WhereBuilder
    {
        internal InsertCommand(string _name) : base(_name)
        {
        }

        internal static InsertCommand Create(string tabl)
        {
            return new InsertCommand(tabl);
        }

        internal InsertCommand Set(string _col, string _val)
        {
            SetLiteral(_col, AppHelpers.QuoteSqlString(_val));
            return this;
        }

        internal InsertCommand SetParameter(string key, string par_nam)
        {
            SetLiteral(key, "@" + key);
            captual.Add(key, par_nam);

            return this;
        }

        internal InsertCommand Set(IntField _col, int _val)
        {
            return this.Set(_col.Name, _val);
        }

        internal InsertCommand Set(DateTimeColumn _col, DateTime _val)
        {
            return this.Set(_col.Name, _val);
        }

        internal InsertCommand Set(TextField _col, string _val)
        {
            return this.Set(_col.Name, _val);
        }

        internal InsertCommand Set(MaxLengthStringColumn key, string par_nam)
        {
            return SetParameter(key.Name, par_nam);
        }

        internal InsertCommand Set(EnumField _col, RegistryEntry _val)
        {
            return this.Set(_col.Name, _val.Key);
        }

        internal InsertCommand Set(InsertCommand other)
        {
            for (int i = 0; i < other.linien.Count; i++)
                SetColumn(other.linien[i], other.valuen[i]);

            for (int i = 0; i < other.linie.Count; i++)
                SetColumn(other.linie[i], other.valuU[i], true);

            foreach (KeyValuePair<string, string> par in other.captual)
                captual[par.Key] = par.Value;

            return this;
        }

        internal InsertCommand Set(RecordRow row)
        {
            object val;
            string key;

            foreach (FieldBase col in row.Fields)
            {
                val = col.GetValue(row);
                key = col.Name;

                if (val != DBNull.Value)
                {
                    if (col.Category == ColumnType.DateTime)
                        this.Set(key, (DateTime)val);

                    if (col.Category == ColumnType.Decimal)
                        this.Set(key, (decimal)val);

                    if (col.Category == ColumnType.Int)
                        this.Set(key, (int)val);

                    if (col.Position == -1)
                        SetParameter(key, (string)val);
                    else if (col.Category == ColumnType.Varchar)
                        this.Set(key, (string)val);
                }
            }

            return this;
        }

        internal InsertCommand Set(DecimalColumn _col, decimal _val)
        {
            return this.Set(_col.Name, _val);
        }

        internal InsertCommand Set(string _col, int _val)
        {
            SetLiteral(_col, "" + _val);
            return this;
        }

        internal InsertCommand Set(string _col, decimal _val)
        {
            SetLiteral(_col, _val.ToString(CultureInfo.InvariantCulture));
            return this;
        }

        internal InsertCommand Set(string _col, DateTime _val)
        {
            this.Set(_col, _val.ToString("yyyy-MM-ddTHH:mm:ss"));
            return this;
        }

        internal InsertCommand SetLiteral(string key, string val)
        {
            int i = linien.IndexOf(key);

            if (i >= 0)
            {
                valuen[i] = val;
            }
            else
            {
                linien.Add(key);
                valuen.Add(val);
            }

            i = linie.IndexOf(key);

            if (i >= 0)
            {
                valuU[i] = key + " = " + val;
            }
            else
            {
                linie.Add(key);
                valuU.Add(key + " = " + val);
            }

            return this;
        }

        internal InsertCommand SetColumn(string key, string dtm)
        {
            int i = linien.IndexOf(key);

            if (i >= 0)
            {
                valuen[i] = dtm;
            }
            else
            {
                linien.Add(key);
                valuen.Add(dtm);
            }

            return this;
        }

        internal InsertCommand SetColumn(string key, string dtm, bool BY_VAL)
        {
            int i = linie.IndexOf(key);

            if (i >= 0)
            {
                valuU[i] = BY_VAL ? dtm : key + " = " + dtm;
            }
            else if (BY_VAL)
            {
                linie.Add(key);
                valuU.Add(dtm);
            }
            else
            {
                linie.Add(key);
                valuU.Add(key + " = " + dtm);
            }

            return this;
        }

        /* - - - - - - - - - - - - - - - - - - - -
         SQL statement Generating and Executing methods
         * - - - - - - - - - - - - - - - - - - - -*/

        string insertStatement()
        {
            return "INSERT INTO " + TableName +
                " (" + AppHelpers.JoinStrings(linien, ", ") +
                ") VALUES (" + AppHelpers.JoinStrings(valuen, ", ") + ")";
        }

        string updateStatement()
        {
            return "UPDATE " + TableName + " SET " +
                AppHelpers.JoinStrings(valuU, ", ") +
                WhereClause();
        }

        internal bool Save(SqlConnection conn, WriteOptions action)
        {
            return Save(conn, action, false);
        }

        internal bool Save(SqlConnection conn, WriteOptions action, bool readOnly)
        {
            return Save(conn, null, action, readOnly);
        }

        internal bool Save(SqlConnection conn, SqlTransaction TRANSACT, WriteOptions action, bool readOnly)
        {
            bool sRes = false;

            if (readOnly && captual.Count > 0)
            {
                AppHelpers.LogAndNotify("NOT_IMPLEMENTED_ERROR", true);
                return false;
            }

            if (action == WriteOptions.Insert || action == WriteOptions.InsertOrUpdate)
            {
                string iStatement = this.insertStatement();

                if (!readOnly)
                {
                    if(TRANSACT==null)
                        sRes = AppHelpers.TryExecuteWithParams(conn, iStatement, captual);
                    else
                        sRes = AppHelpers.ExecuteWithRetry(conn, TRANSACT, iStatement, false, captual);
                }
            }

            if (!sRes)
            {
                if (action == WriteOptions.Update || action == WriteOptions.InsertOrUpdate)
                {
                    string uStatement = this.updateStatement();

                    if (!readOnly)
                    {
                        if (TRANSACT == null)
                            sRes = AppHelpers.ExecuteCommand(conn, uStatement, captual) > 0;
                        else
                            sRes = AppHelpers.ExecuteWithRetry(conn, TRANSACT, uStatement,true, captual);
                    }
                    else
                        sRes = true;
                }
            }

            return sRes;
        }
        
        List<string> linien = new List<string>();
        List<string> valuen = new List<string>();

        List<string> linie = new List<string>();
        List<string> valuU = new List<string>();

        Dictionary<string, string> captual = new Dictionary<string, string>();
 
    } // end of InsertCommand class

}
