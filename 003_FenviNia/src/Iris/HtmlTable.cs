using System;
using System.Collections.Generic;
using Iris;
using System.Data;

namespace Iris
{
    /// <summary>
    /// Builds an HTML table from DataRows; with totalize on, a final row shows per-column sums
    /// collected while rows were added.
    /// </summary>
    class HtmlTable{
        private HtmlRow headerRow;
        private HtmlRow totalRow;
        private List<HtmlColumn> cols;
        private List<HtmlRow> rows = new List<HtmlRow>();
        private bool totalize;
        internal HtmlTable(List<HtmlColumn> _cols, bool _totalize)
        {
            cols = _cols;
            totalize = _totalize;
            BuildHeader();
        }

        internal void BuildHeader()
        {
            headerRow = new HtmlRow();
            string colKey;
            foreach (HtmlColumn col in cols)
            {
                colKey = col.columnName;
                // The column named "Anio" is shown with the Spanish header "Año"; the data column
                // keeps its name.
                if (colKey == "Anio") colKey = "Año";
                headerRow.AddCell(col, colKey, true, true, false);
            }
        }

        internal void AddDataRow(System.Data.DataRow row)
        {
            HtmlRow newRow = new HtmlRow();
            foreach (HtmlColumn col in cols)
            {
                // Adding a cell to a totalized column casts the value to decimal, so such columns
                // must hold decimal values and not DBNull.
                newRow.AddCell(col, row[col.columnName], false, false, false);
            }
            rows.Add(newRow);
        }

        private string GettingHeader()
        {
            return headerRow.Render();
        }

        private string GettingRows()
        {
            string retRows = "";
            foreach (HtmlRow row in rows) retRows += row.Render();
            return retRows;
        }

        private string GettingTotal()
        {
            totalRow = new HtmlRow();
            string val;
            foreach (HtmlColumn col in cols)
            {
                // A column whose total stays -1 was not totalized and gets an empty cell.
                val = col.total != -1 ? "" + col.total : "";
                totalRow.AddCell(col, val, true, false, true);
            }
            return totalRow.Render();
        }

        internal string Render()
        {
            return
                "<table style='table-layout: fixed;'>"+
                GettingHeader() + GettingRows() + (totalize ? GettingTotal() : "") +
                "</table>";
        }
    }


    class HtmlRow
    {
        private List<HtmlCell> columns = new List<HtmlCell>();
        internal HtmlRow() { }

        internal string Render() {
            return "<tr>" + RenderCells() + "</tr>";
        }

        internal string RenderCells() {
            string str = "";
            foreach (HtmlCell cell in columns)
            {
                str += cell.Render();
            }
            return str;
        }

        internal void AddCell(HtmlColumn col, object val, bool _isHeader, bool _isTotal, bool _isDollar)
        {
            if (!_isHeader && col.total != -1)
            {
                // Running sums live on the shared HtmlColumn, so rendering one column list in two
                // tables mixes their totals.
                col.total += (decimal)val;
            }
            columns.Add(new HtmlCell(col, val, _isHeader, _isTotal, _isDollar));
        }
    }

    class HtmlColumn
    {
        private bool _isBold;
        private bool _imStr;
        private Col_format _dateFormat;
        private HtmlColumn _currencyColumn;
        internal bool shortDecimal;
        internal string columnName = "";
        private int _width = -1;
        private string currency = "";
        internal decimal total = -1;
        internal HtmlColumn(string name, int _width, bool isBold, bool _alignRight, Col_format _dateFormat, 
            string _str_currencyColumn, bool _totalize, bool _shortDec)
        {
            columnName = name;
            this._width = _width;
            this._isBold = isBold;
            this._imStr = _alignRight;
            this._dateFormat = _dateFormat;
            this.shortDecimal = _shortDec;
            currency = _str_currencyColumn;
            if (currency != "")
            {
                // A currency column gets a narrow companion cell rendered before the value,
                // showing the currency text except on total rows.
                _currencyColumn = new HtmlColumn("", 50, false, true, 0, "", false, false);
            }
            if (_totalize)
            {
                total = 0;
            }
        }

        private string ColStyler(bool isHeader, bool imHead)
        {
            string str = "";
            string bold = "";
            string align = "";
            if (_isBold || isHeader) bold = "bold";
            if (_imStr)
            {
                align = "right";
            }
            if (_width > 0)
            {
                if (imHead) 
                {
                    str += "width:" + _width + "px;";
                }
            }
            if (bold != "") str = str + "font-weight:" + bold + ";";
            if (align != "") str = str + "text-align:" + align + ";";

            if (str != "") return " style='"+ str +"'";
            return "";
        }

        /// <summary>
        /// Date formats assume the value is a DateTime; a DBNull there throws on the cast.
        /// </summary>
        private string WhatType(object str, bool isHeader, bool isTotal, bool isDollar)
        {
            if (isDollar) return (string)str;
            if (total == -1) { if (isTotal) return ""; }
            if (isHeader) return (string)str;
            if (_imStr)
            {
                if (str != DBNull.Value)
                {
                    if (!shortDecimal) return CampaignService.GetCursorDetails((decimal)Decimal.Parse(str.ToString()));
                    else return CampaignService.GetCursorText((decimal)Decimal.Parse(str.ToString()));
                }
                else return "0";
            }
            if (_dateFormat == Col_format.dashed)
            {
                DateTime dt = (DateTime)str;
                return dt.ToString("yyyy/MM/dd");
            }
            if (_dateFormat == Col_format.monthly)
            {
                DateTime dt = (DateTime)str;
                return dt.ToString("yyyy/MM");
            }

            if (_dateFormat == Col_format.weeky)
            {
                // Week number counts seven-day blocks from 1 January, e.g. day 10 gives
                // "Semana 2".
                return "Semana " + ((((DateTime)str).DayOfYear - 1) / 7 + 1 );
            }

            return str.ToString();
        }

        internal string Render(object atr, bool isHeader, bool isTotal, bool isDollar, bool imHead)
        {
            return
            
                (_currencyColumn != null ? 
                _currencyColumn.Render(isTotal ? "" : currency, isHeader, isTotal, isDollar, true) : "")+
                "<td" + ColStyler(isHeader, isTotal) + ">" + WhatType(atr, isTotal, isDollar, imHead) + "</td>";
        }
    }

    class HtmlCell
    {
        private HtmlColumn _column;
        private object _value;
        private bool _isHeader;
        private bool _isTotal;
        private bool _isDollar;
        /// <summary>
        /// The parameter names are shifted: header sets _isHeader, the one named _isHeader sets
        /// _isTotal, and _isFinal sets _isDollar.
        /// </summary>
        internal HtmlCell(HtmlColumn _colGen, object value, bool header, bool _isHeader, bool _isFinal)
        {
            _column = _colGen;
            _value = value;
            this._isHeader = header;
            this._isTotal = _isHeader;
            this._isDollar = _isFinal;
        }

        internal string Render()
        {
            return _column.Render(_value, _isHeader, _isTotal, _isDollar, false);
        }
    }
}
