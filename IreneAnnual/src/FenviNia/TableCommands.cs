/*
 * Builds SQL text for one table from typed column objects and runs it through AppHelpers.
 * WhereBuilder collects equality and raw conditions joined by AND. TableQuery adds a select list
 * and returns rows as RecordRow objects. InsertCommand keeps parallel insert and update lists so
 * one set of values can drive either statement. Values are inlined as literals, with strings
 * passed through AppHelpers.QuoteSqlString, except VARCHAR (MAX) text, which travels as @
 * parameters. Save tries the INSERT first and, when that is skipped or does not save, an UPDATE
 * limited by the collected conditions.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Globalization;

namespace FenviNia
{
    /// <summary>
    /// Pairs a name with a decimal amount, both stored as given to the constructor.
    /// </summary>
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

    /// <summary>
    /// QuerySchema.ColumnTypeSql maps these values to SQL types, and InsertCommand.Set(RecordRow)
    /// uses them to pick how a value is written.
    /// </summary>
    enum ColumnType { Varchar, Int, Decimal, DateTime };

    class Placeholder
    {
    }

    enum Mode { Default };

    /// <summary>
    /// Chooses what InsertCommand.Save runs: only INSERT, only UPDATE, or INSERT with UPDATE as the
    /// fallback.
    /// </summary>
    enum WriteOptions { Insert, Update, InsertOrUpdate };

    // A key and a value with its surrounding single quotes removed
    class QuotedValue
    {
        internal string Key;
        internal string Value;

        /// <summary>
        /// Removes at most one trailing and one leading single quote, and only from text of two or
        /// more characters. "'abc'" becomes "abc", "'ab" becomes "ab" and "''" becomes empty, while
        /// "'" stays unchanged. Text must not be null.
        /// </summary>
        internal static string TrimQuotes(string text)
        {
            if (text.Length >= 2)
            {
                // The end is trimmed first, so the start check looks at the already shortened
                // text; this is how "''" ends up empty.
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
        /// <summary>
        /// Conditions in the order they were added, each already rendered as SQL text.
        /// </summary>
        private List<string> criteria = new List<string>();

        internal WhereBuilder(string _name)
        {
            TableName = _name;
        }

        /* Add a WHERE argument to the next SQL statement */
        internal WhereBuilder AddCondition(string key, string eq)
        {
            // String values go through AppHelpers.QuoteSqlString before they are compared.
            AddComparison(key, AppHelpers.QuoteSqlString(eq));
            return this;
        }

        /* Add a WHERE argument to the next SQL statement */
        internal WhereBuilder AddCondition(string key, int eq)
        {
            // The int is concatenated as text without quotes.
            AddComparison(key, "" + eq);
            return this;
        }

        /* Add a WHERE argument to the next SQL statement */
        internal WhereBuilder AddCondition(string key, decimal eq)
        {
            // InvariantCulture keeps a dot as the decimal separator on any machine, so 12.5m
            // becomes 12.5 and not 12,5.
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
            // Compares the column with the entry's Key string, which is quoted like any other
            // string.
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

        /// <summary>
        /// Stores "key = val" with val inserted verbatim, so callers must pass an already quoted or
        /// numeric literal.
        /// </summary>
        internal WhereBuilder AddComparison(string key, string val)
        {
            criteria.Add(key + " = " + val);
            return this;
        }

        /* Add a WHERE argument to the next SQL statement */
        internal WhereBuilder AddCondition(string condition)
        {
            // The condition text is used exactly as given, for tests other than plain equality.
            criteria.Add(condition);
            return this;
        }

        /// <summary>
        /// Returns an empty string when there are no conditions. Otherwise it returns text such as
        /// " WHERE Activo = 1 AND Saldo = 0", with conditions in the order they were added.
        /// </summary>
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
        /// <summary>
        /// Set by CountAll so that ReadRow reads the result through the static count Schema instead
        /// of the caller's.
        /// </summary>
        private bool counting;
        /// <summary>
        /// Column names or expressions for the SELECT list, in order; at least one must be added
        /// before reading.
        /// </summary>
        private List<string> columns = new List<string>();

        internal TableQuery(string _name) : base(_name)
        {
        }

        internal static TableQuery Create(string tableName)
        {
            return new TableQuery(tableName);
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

        /// <summary>
        /// Adds COUNT(*) aliased as Count to the select list. Read the result through ReadRow and
        /// CountColumn.ReadInt.
        /// </summary>
        internal TableQuery CountAll()
        {
            counting = true;
            columns.Add("COUNT(*) as Count");
            return this;
        }

        /// <summary>
        /// Produces text such as "SELECT CodClie, Descrip FROM dbo.SACLIE  WITH (NOLOCK)  WHERE
        /// Activo = 1". The NOLOCK table hint makes SQL Server read without taking shared locks.
        /// </summary>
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

        /// <summary>
        /// Returns a RecordRow for the first result row, or null when AppHelpers.QueryFirstRow
        /// returns none.
        /// </summary>
        internal RecordRow ReadRow(SqlConnection conn, QuerySchema schema, bool deleteAfterRead)
        {
            DataRow row = AppHelpers.QueryFirstRow(conn, selectStatement() + " ");

            if (row != null)
                return new RecordRow(counting ? Schema : schema, row, deleteAfterRead);

            return null;
        }

        /// <summary>
        /// Wraps every returned row; a null table yields an empty list rather than null.
        /// </summary>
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

        /// <summary>
        /// Declared before CountColumn because static fields initialize in text order, so the
        /// IntField constructor receives an existing schema.
        /// </summary>
        internal static QuerySchema Schema = new QuerySchema();
        /// <summary>
        /// Its name matches the "Count" alias that CountAll adds to the select list.
        /// </summary>
        internal static IntField CountColumn = new IntField(Schema, "Count");
    }

    // Builds and runs an INSERT or UPDATE statement for one table row
    class InsertCommand : WhereBuilder
    {
        internal InsertCommand(string _name) : base(_name)
        {
        }

        internal static InsertCommand Create(string tableName)
        {
            return new InsertCommand(tableName);
        }

        /// <summary>
        /// Quotes the string through AppHelpers.QuoteSqlString and stores it for both the INSERT
        /// and the UPDATE.
        /// </summary>
        internal InsertCommand Set(string _col, string _val)
        {
            SetLiteral(_col, AppHelpers.QuoteSqlString(_val));
            return this;
        }

        internal InsertCommand SetParameter(string key, string value)
        {
            SetLiteral(key, "@" + key);
            parameters.Add(key, value);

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

        internal InsertCommand Set(MaxLengthStringColumn key, string value)
        {
            return SetParameter(key.Name, value);
        }

        internal InsertCommand Set(EnumField _col, RegistryEntry _val)
        {
            return this.Set(_col.Name, _val.Key);
        }

        /// <summary>
        /// Merges another command into this one. Its insert values replace or extend this
        /// command's, its update assignments are copied whole, and its parameters overwrite any
        /// with the same name. Its WHERE conditions are not copied.
        /// </summary>
        internal InsertCommand Set(InsertCommand other)
        {
            for (int i = 0; i < other.insertColumns.Count; i++)
                SetColumn(other.insertColumns[i], other.insertValues[i]);

            for (int i = 0; i < other.updateColumns.Count; i++)
                SetColumn(other.updateColumns[i], other.updateAssignments[i], true);

            foreach (KeyValuePair<string, string> par in other.parameters)
                parameters[par.Key] = par.Value;

            return this;
        }

        /// <summary>
        /// Copies a read row into the command and skips DBNull values. DATETIME, DECIMAL and INT
        /// values go through their typed Set overloads. VARCHAR (MAX) values become parameters, and
        /// other VARCHAR values become quoted literals.
        /// </summary>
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

                    // The length check comes before the VARCHAR check so that VARCHAR (MAX) text
                    // is sent as a parameter instead of a literal.
                    if (col.Length == -1)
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

        /// <summary>
        /// Formats the value as yyyy-MM-ddTHH:mm:ss, an ISO 8601 form SQL Server reads whatever its
        /// language setting, and then quotes it as a string.
        /// </summary>
        internal InsertCommand Set(string _col, DateTime _val)
        {
            this.Set(_col, _val.ToString("yyyy-MM-ddTHH:mm:ss"));
            return this;
        }

        /// <summary>
        /// Records one value for both statements. For key Saldo and val 12.5 it sets the INSERT
        /// value to 12.5 and the UPDATE assignment to "Saldo = 12.5". Any earlier value for Saldo
        /// is replaced in place, so column order is kept.
        /// </summary>
        internal InsertCommand SetLiteral(string key, string val)
        {
            // insertColumns and insertValues stay index-aligned, as do updateColumns and
            // updateAssignments, so every change updates both lists of a pair.
            int i = insertColumns.IndexOf(key);

            if (i >= 0)
            {
                insertValues[i] = val;
            }
            else
            {
                insertColumns.Add(key);
                insertValues.Add(val);
            }

            i = updateColumns.IndexOf(key);

            if (i >= 0)
            {
                updateAssignments[i] = key + " = " + val;
            }
            else
            {
                updateColumns.Add(key);
                updateAssignments.Add(key + " = " + val);
            }

            return this;
        }

        /// <summary>
        /// Changes only the INSERT lists; the merge in Set(InsertCommand) uses this.
        /// </summary>
        internal InsertCommand SetColumn(string key, string value)
        {
            int i = insertColumns.IndexOf(key);

            if (i >= 0)
            {
                insertValues[i] = value;
            }
            else
            {
                insertColumns.Add(key);
                insertValues.Add(value);
            }

            return this;
        }

        /// <summary>
        /// Changes only the UPDATE lists. With isAssignment the value is already a full "col = val"
        /// assignment and is stored unchanged.
        /// </summary>
        internal InsertCommand SetColumn(string key, string value, bool isAssignment)
        {
            int i = updateColumns.IndexOf(key);

            if (i >= 0)
            {
                updateAssignments[i] = isAssignment ? value : key + " = " + value;
            }
            else if (isAssignment)
            {
                updateColumns.Add(key);
                updateAssignments.Add(value);
            }
            else
            {
                updateColumns.Add(key);
                updateAssignments.Add(key + " = " + value);
            }

            return this;
        }

        /* - - - - - - - - - - - - - - - - - - - -
         SQL statement Generating and Executing methods
         * - - - - - - - - - - - - - - - - - - - -*/

        string insertStatement()
        {
            // Produces text such as "INSERT INTO SACLIE (CodClie, Saldo) VALUES (<quoted code>,
            // 12.5)". The values are the literals or @ placeholders recorded by SetLiteral.
            return "INSERT INTO " + TableName +
                " (" + AppHelpers.JoinStrings(insertColumns, ", ") +
                ") VALUES (" + AppHelpers.JoinStrings(insertValues, ", ") + ")";
        }

        string updateStatement()
        {
            // With no conditions, WhereClause is empty and the UPDATE applies to every row of the
            // table.
            return "UPDATE " + TableName + " SET " +
                AppHelpers.JoinStrings(updateAssignments, ", ") +
                WhereClause();
        }

        internal bool Save(SqlConnection conn, WriteOptions action)
        {
            return Save(conn, action, false);
        }

        /// <summary>
        /// Runs without a transaction.
        /// </summary>
        internal bool Save(SqlConnection conn, WriteOptions action, bool readOnly)
        {
            return Save(conn, null, action, readOnly);
        }

        /// <summary>
        /// Runs the INSERT when asked to. If nothing was saved, Update and InsertOrUpdate fall back
        /// to the UPDATE. With readOnly no statement runs: Update reports true and Insert reports
        /// false. A command that has parameters is logged and rejected before anything else.
        /// </summary>
        internal bool Save(SqlConnection conn, SqlTransaction transaction, WriteOptions action, bool readOnly)
        {
            bool saved = false;

            if (readOnly && parameters.Count > 0)
            {
                AppHelpers.LogAndNotify("NOT_IMPLEMENTED_ERROR", true);
                return false;
            }

            if (action == WriteOptions.Insert || action == WriteOptions.InsertOrUpdate)
            {
                string iStatement = this.insertStatement();

                if (!readOnly)
                {
                    if(transaction==null)
                        saved = AppHelpers.TryExecuteWithParams(conn, iStatement, parameters);
                    else
                        saved = AppHelpers.ExecuteWithRetry(conn, transaction, iStatement, false, parameters);
                }
            }

            // Reached after an INSERT that was skipped or did not save, so InsertOrUpdate updates
            // only in that case.
            if (!saved)
            {
                if (action == WriteOptions.Update || action == WriteOptions.InsertOrUpdate)
                {
                    string uStatement = this.updateStatement();

                    if (!readOnly)
                    {
                        if (transaction == null)
                            saved = AppHelpers.ExecuteCommand(conn, uStatement, parameters) > 0;
                        else
                            saved = AppHelpers.ExecuteWithRetry(conn, transaction, uStatement,true, parameters);
                    }
                    else
                        saved = true;
                }
            }

            return saved;
        }
        
        /// <summary>
        /// Column names and their literal or placeholder values for the INSERT, index-aligned.
        /// </summary>
        List<string> insertColumns = new List<string>();
        List<string> insertValues = new List<string>();

        /// <summary>
        /// Column names and full "col = value" assignments for the UPDATE, index-aligned.
        /// </summary>
        List<string> updateColumns = new List<string>();
        List<string> updateAssignments = new List<string>();

        /// <summary>
        /// Values behind the @ placeholders, keyed by column name without the @.
        /// </summary>
        Dictionary<string, string> parameters = new Dictionary<string, string>();
 
    } // end of InsertCommand class

}
