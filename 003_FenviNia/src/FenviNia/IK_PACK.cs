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

        public void AddPrimaryKeys(params FieldBase[] keys)
        {
            foreach (FieldBase key in keys)
                PrimaryKeys.Add(key.Name);
        }

        public string CreateTableSql(string _tableName, params FieldBase[] primaryKey)
        {
            AddPrimaryKeys(primaryKey);

            List<string> defis = new List<string>();
            string sType, valD;

            foreach (FieldBase col in Columns)
            {
                sType = ColumnTypeSql(col.Category);

                if (col.Position + col.Size != 0)
                {
                    if (col.Position == -1)
                        valD = "MAX";
                    else
                        valD = "" + col.Position;

                    sType += " (" + valD;

                    if (col.Size > 0)
                        sType += ", " + col.Size;

                    sType += ")";
                }

                if(col.Category == ColumnType.Decimal || col.Category == ColumnType.Int)
                    sType += " DEFAULT 0";

                defis.Add(col.Name + " " + sType);
            }
            return "CREATE TABLE dbo." + _tableName + " ("
                + AppHelpers.JoinStrings(defis, ", ")
                + ", PRIMARY KEY(" 
                + AppHelpers.JoinStrings(PrimaryKeys, ", ") 
                + "))";
        }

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

        internal FieldBase AddColumn(FieldBase __col, string _name, ColumnType _kType, int _kSize, int _kOffset)
        {
            return __col.Configure(this, _name, _kType, _kSize, _kOffset);
        }

        internal FieldBase AddColumn(FieldBase __col, string _name, ColumnType _kType, int _kSize)
        {
            return AddColumn(__col, _name, _kType, _kSize, 0);
        }

        internal FieldBase AddColumn(FieldBase __col, string _name, ColumnType _kType)
        {
            return AddColumn(__col, _name, _kType, 0);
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

        internal List<FieldBase> Fields = new List<FieldBase>();

        internal RecordRow(QuerySchema mother, DataRow row)
            : this(mother, row, false)
        {
        }

        internal RecordRow(QuerySchema mother, DataRow row, bool _deleteAfterRead)
        {
            DeleteAfterRead = _deleteAfterRead;

            foreach (FieldBase col in mother.Columns)
            {
                if (row.Table.Columns.Contains(col.Name))
                {
                    Fields.Add(col);
                    col.SetValue(this, row[col.Name]);
                }
            }
        }

        internal void CompleteRead()
        {
            foreach (FieldBase col in Fields)
                col.RemoveValue(this);
        }
    } // end of RecordRow class

    class TextField : FieldBase
    {
        internal TextField(QuerySchema mother, string _name, int _size)
        {
            mother.AddColumn(this, _name, ColumnType.Varchar, _size);
        }

        public string ReadString(RecordRow row)
        {
            if (AppHelpers.IsNullOrEmpty(GetValue(row, false)))
                return "";

            return (string)GetValue(row);
        }
    }

    class IntField : FieldBase
    {
        internal IntField(QuerySchema mother, string _name)
        {
            mother.AddColumn(this, _name, ColumnType.Int);
        }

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
        internal DecimalColumn(QuerySchema mother, string _name, int _size, int _offs)
        {
            mother.AddColumn(this, _name, ColumnType.Decimal, _size, _offs);
        }

        internal DecimalColumn(QuerySchema mother, string _name)
        {
            mother.AddColumn(this, _name, ColumnType.Decimal, 28, 4);
        }

        public decimal ReadDecimal(RecordRow row)
        {
            object val = GetValue(row);

            if (val == DBNull.Value || val == null)
                return 0.00m;

            return (decimal)val;
        }
    }

    class DateTimeColumn : FieldBase
    {
        public DateTimeColumn(QuerySchema mother, string _name)
        {
            mother.AddColumn(this, _name, ColumnType.DateTime);
        }

        public DateTime ReadDateTime(RecordRow row)
        {
            object val = GetValue(row);

            if (val == null || val == DBNull.Value)
                return DateTime.MinValue;

            return (DateTime)val;
        }
    }

    class MaxLengthStringColumn : TextField
    {
        public MaxLengthStringColumn(QuerySchema mother, string _name)
            : base(mother, _name, -1)
        {
        }
    }

} // end of FenviNia namespace
