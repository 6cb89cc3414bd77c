/*
 * Describes a SQL Server table as a list of typed column objects and turns it into a CREATE TABLE
 * statement. Each field class registers itself with a schema from its constructor through
 * AddColumn, passing its SQL type, length and scale. A RecordRow is built from a DataRow and a
 * schema. It keeps the schema columns that the result actually contains and hands each cell value
 * to its column. The typed Read methods then fetch the value back for that row, with a fallback
 * for null. ClientRepository calls CompleteRead after copying each row.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;

namespace FenviNia
{
    class QuerySchema
    {
        // Creates a definition of a data table's columns.
        internal QuerySchema()
        {
        }

        /// <summary>
        /// Appends the names of the given fields to PrimaryKeys and keeps any names added earlier;
        /// an empty call adds nothing.
        /// </summary>
        public void AddPrimaryKeys(params FieldBase[] keys)
        {
            foreach (FieldBase key in keys)
                PrimaryKeys.Add(key.Name);
        }

        /// <summary>
        /// Builds the CREATE TABLE text from Columns in their order, then a PRIMARY KEY clause from
        /// PrimaryKeys once primaryKey has been added to it. Examples: a TextField of length 15
        /// gives "VARCHAR (15)", length -1 gives "VARCHAR (MAX)", a DecimalColumn without a size
        /// gives "DECIMAL (28, 4) DEFAULT 0", and an IntField gives "INT DEFAULT 0".
        /// </summary>
        public string CreateTableSql(string _tableName, params FieldBase[] primaryKey)
        {
            AddPrimaryKeys(primaryKey);

            List<string> definitions = new List<string>();
            string sqlType, length;

            foreach (FieldBase col in Columns)
            {
                sqlType = ColumnTypeSql(col.Category);

                // INT and DATETIME columns are registered with length and scale 0, so they get no
                // size suffix.
                if (col.Length + col.Scale != 0)
                {
                    if (col.Length == -1)
                        length = "MAX";
                    else
                        length = "" + col.Length;

                    sqlType += " (" + length;

                    // Scale is written only when positive, so a VARCHAR gets just its length.
                    if (col.Scale > 0)
                        sqlType += ", " + col.Scale;

                    sqlType += ")";
                }

                // Only numeric columns get DEFAULT 0; text and date columns have no default.
                if(col.Category == ColumnType.Decimal || col.Category == ColumnType.Int)
                    sqlType += " DEFAULT 0";

                definitions.Add(col.Name + " " + sqlType);
            }
            return "CREATE TABLE dbo." + _tableName + " ("
                + AppHelpers.JoinStrings(definitions, ", ")
                + ", PRIMARY KEY(" 
                + AppHelpers.JoinStrings(PrimaryKeys, ", ") 
                + "))";
        }

        /// <summary>
        /// Maps each ColumnType value to its SQL type name. Any other value, which can only arrive
        /// through a cast, is logged and yields an empty string.
        /// </summary>
        internal string ColumnTypeSql(ColumnType type)
        {
            if (type == ColumnType.Varchar)
                return "VARCHAR";

            if (type == ColumnType.Decimal)
                return "DECIMAL";

            if (type == ColumnType.Int)
                return "INT";

            if (type == ColumnType.DateTime)
                return "DATETIME";

            AppHelpers.LogAndNotify("", true);
            return "";
        }

        /// <summary>
        /// Hands this schema and the type details to the column's own Configure and returns its
        /// result. The shorter overloads below default scale and then length to 0.
        /// </summary>
        internal FieldBase AddColumn(FieldBase column, string _name, ColumnType type, int length, int scale)
        {
            return column.Configure(this, _name, type, length, scale);
        }

        internal FieldBase AddColumn(FieldBase column, string _name, ColumnType type, int length)
        {
            return AddColumn(column, _name, type, length, 0);
        }

        internal FieldBase AddColumn(FieldBase column, string _name, ColumnType type)
        {
            return AddColumn(column, _name, type, 0);
        }

        // These are the columns defined for this table
        internal List<FieldBase> Columns = new List<FieldBase>();
        
        // These are the columns that conform the primary key for this table
        internal List<string> PrimaryKeys = new List<string>();
    } // end of QuerySchema class

    // The values of one data row, read through the columns of a schema
    class RecordRow
    {
        internal bool DeleteAfterRead;

        /// <summary>
        /// Only the schema columns that were present in the source DataRow's table, in schema
        /// order.
        /// </summary>
        internal List<FieldBase> Fields = new List<FieldBase>();

        internal RecordRow(QuerySchema schema, DataRow row)
            : this(schema, row, false)
        {
        }

        /// <summary>
        /// Columns missing from the result set are skipped and never added to Fields. CompleteRead
        /// and InsertCommand.Set(RecordRow) therefore see only the columns that were returned.
        /// </summary>
        internal RecordRow(QuerySchema schema, DataRow row, bool _deleteAfterRead)
        {
            DeleteAfterRead = _deleteAfterRead;

            foreach (FieldBase col in schema.Columns)
            {
                if (row.Table.Columns.Contains(col.Name))
                {
                    Fields.Add(col);
                    // The column receives this row together with the raw cell value, which may be
                    // DBNull.Value.
                    col.SetValue(this, row[col.Name]);
                }
            }
        }

        /// <summary>
        /// Has each kept column remove its value for this row; call it once reading is finished.
        /// </summary>
        internal void CompleteRead()
        {
            foreach (FieldBase col in Fields)
                col.RemoveValue(this);
        }
    } // end of RecordRow class

    class TextField : FieldBase
    {
        internal TextField(QuerySchema schema, string _name, int length)
        {
            schema.AddColumn(this, _name, ColumnType.Varchar, length);
        }

        /// <summary>
        /// Returns an empty string when the value is null or empty, otherwise the stored value cast
        /// to string. A non-string value would throw InvalidCastException.
        /// </summary>
        public string ReadString(RecordRow row)
        {
            if (AppHelpers.IsNullOrEmpty(GetValue(row, false)))
                return "";

            return (string)GetValue(row);
        }
    }

    class IntField : FieldBase
    {
        internal IntField(QuerySchema schema, string _name)
        {
            schema.AddColumn(this, _name, ColumnType.Int);
        }

        /// <summary>
        /// Null and DBNull read as 0. Any other value must be a boxed int, because unboxing to int
        /// throws for other numeric types such as long.
        /// </summary>
        public int ReadInt(RecordRow row)
        {
            object val = GetValue(row);

            if (val == null || val == DBNull.Value)
                return 0;

            return (int)val;
        }
    }

    class DecimalColumn : FieldBase
    {
        internal DecimalColumn(QuerySchema schema, string _name, int length, int scale)
        {
            schema.AddColumn(this, _name, ColumnType.Decimal, length, scale);
        }

        internal DecimalColumn(QuerySchema schema, string _name)
        {
            // Without a size the column is DECIMAL (28, 4): 28 digits in total, 4 of them after
            // the point.
            schema.AddColumn(this, _name, ColumnType.Decimal, 28, 4);
        }

        public decimal ReadDecimal(RecordRow row)
        {
            object val = GetValue(row);

            // Null and DBNull read as 0.00m.
            if (val == DBNull.Value || val == null)
                return 0.00m;

            return (decimal)val;
        }
    }

    class DateTimeColumn : FieldBase
    {
        public DateTimeColumn(QuerySchema schema, string _name)
        {
            schema.AddColumn(this, _name, ColumnType.DateTime);
        }

        public DateTime ReadDateTime(RecordRow row)
        {
            object val = GetValue(row);

            // Null and DBNull read as DateTime.MinValue, which callers can compare against to
            // detect a missing date.
            if (val == null || val == DBNull.Value)
                return DateTime.MinValue;

            return (DateTime)val;
        }
    }

    /// <summary>
    /// Length -1 makes CreateTableSql emit VARCHAR (MAX), and InsertCommand sends values of this
    /// type as SQL parameters rather than quoted literals.
    /// </summary>
    class MaxLengthStringColumn : TextField
    {
        public MaxLengthStringColumn(QuerySchema schema, string _name)
            : base(schema, _name, -1)
        {
        }
    }

} // end of FenviNia namespace
