/*
 * Builds HTML table markup from DataRow values. HtmlTable owns the column list, a header row built
 * at construction, and the data rows. HtmlRow adds each data value to its column's running total
 * as the cell is added. HtmlColumn holds formatting and the total, and renders each cell, placing
 * a currency cell in front when it has currency text. Totals live on the HtmlColumn objects, so
 * columns reused across tables keep adding to the same sums.
 */
using System;
using System.Collections.Generic;
using Iris;
using System.Data;

namespace Iris
{
    class HtmlTable{
        private HtmlRow headerRow;
        private HtmlRow totalRow;
        private List<HtmlColumn> cols;
        private List<HtmlRow> rows = new List<HtmlRow>();
        private bool totalize;
        /// <summary>
        /// The header is built here, so cols must be complete before construction.
        /// </summary>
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
                // The "Anio" column is shown with the heading "Año".
                if (colKey == "Anio") colKey = "Año";
                headerRow.AddCell(col, colKey, true, true, false);
            }
        }

        internal void AddDataRow(System.Data.DataRow row)
        {
            HtmlRow newRow = new HtmlRow();
            foreach (HtmlColumn col in cols)
            {
                // Values are read by column name. A totalized column must hold boxed decimals,
                // because AddCell casts them.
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

        /// <summary>
        /// Rebuilt on every Render. Columns without a total (-1) get an empty cell, and totals are
        /// turned into text for FormatValue to parse.
        /// </summary>
        private string GettingTotal()
        {
            totalRow = new HtmlRow();
            string val;
            foreach (HtmlColumn col in cols)
            {
                val = col.total != -1 ? "" + col.total : "";
                totalRow.AddCell(col, val, true, false, true);
            }
            return totalRow.Render();
        }

        /// <summary>
        /// Header, then data rows, then the optional total row.
        /// </summary>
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
        private List<HtmlCell> cells = new List<HtmlCell>();
        internal HtmlRow() { }

        internal string Render() {
            return "<tr>" + RenderCells() + "</tr>";
        }

        internal string RenderCells() {
            string str = "";
            foreach (HtmlCell cell in cells)
            {
                str += cell.Render();
            }
            return str;
        }

        /// <summary>
        /// A data cell in a totalized column adds its value to col.total at once. A DBNull or
        /// non-decimal value makes the unboxing cast throw InvalidCastException.
        /// </summary>
        internal void AddCell(HtmlColumn col, object val, bool isHeaderOrTotal, bool isHeader, bool isTotal)
        {
            if (!isHeaderOrTotal && col.total != -1)
            {
                col.total += (decimal)val;
            }
            cells.Add(new HtmlCell(col, val, isHeaderOrTotal, isHeader, isTotal));
        }
    }

    class HtmlColumn
    {
        private bool _isBold;
        private bool _alignRight;
        private Col_format _dateFormat;
        private HtmlColumn _currencyColumn;
        internal bool shortDecimal;
        internal string columnName = "";
        private int _width = -1;
        private string currency = "";
        /// <summary>
        /// -1 means "not totalized"; 0 means a total is being kept.
        /// </summary>
        internal decimal total = -1;
        internal HtmlColumn(string name, int _width, bool isBold, bool _alignRight, Col_format _dateFormat, 
            string currencyText, bool _totalize, bool _shortDec)
        {
            columnName = name;
            this._width = _width;
            this._isBold = isBold;
            this._alignRight = _alignRight;
            this._dateFormat = _dateFormat;
            this.shortDecimal = _shortDec;
            currency = currencyText;
            if (currency != "")
            {
                // A currency column gets a narrow companion cell rendered before the value,
                // showing the currency text except on header rows.
                _currencyColumn = new HtmlColumn("", 50, false, true, Col_format.none, "", false, false);
            }
            if (_totalize)
            {
                total = 0;
            }
        }

        /// <summary>
        /// Width is emitted only on header cells and bold on header and total cells. A bold
        /// 80-pixel header gives " style='width:80px;font-weight:bold;'", and an empty style gives
        /// "".
        /// </summary>
        private string ColStyler(bool isHeaderOrTotal, bool isHeader)
        {
            string str = "";
            string bold = "";
            string align = "";
            if (_isBold || isHeaderOrTotal) bold = "bold";
            if (_alignRight)
            {
                align = "right";
            }
            if (_width > 0)
            {
                if (isHeader) 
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
        /// Checks run in this order: the currency cell's text is returned as is, a non-totalized
        /// column is blank on the total row, header text is returned as is, right-aligned values
        /// are parsed as decimals, then date formats apply.
        /// </summary>
        private string FormatValue(object value, bool isHeader, bool isTotal, bool isCurrencyCell)
        {
            if (isCurrencyCell) return (string)value;
            if (total == -1) { if (isTotal) return ""; }
            if (isHeader) return (string)value;
            if (_alignRight)
            {
                if (value != DBNull.Value)
                {
                    // shortDecimal picks CampaignService.GetCursorText over GetCursorDetails. A
                    // DBNull value shows as "0".
                    if (!shortDecimal) return CampaignService.GetCursorDetails(Decimal.Parse(value.ToString()));
                    else return CampaignService.GetCursorText(Decimal.Parse(value.ToString()));
                }
                else return "0";
            }
            if (_dateFormat == Col_format.dashed)
            {
                // A date in 2024-03-09 form renders as "2024/03/09".
                return ((DateTime)value).ToString("yyyy/MM/dd");
            }
            if (_dateFormat == Col_format.monthly)
            {
                return ((DateTime)value).ToString("yyyy/MM");
            }

            if (_dateFormat == Col_format.weeky)
            {
                // Week number counts seven-day blocks from 1 January, e.g. day 10 gives
                // "Semana 2".
                return "Semana " + ((((DateTime)value).DayOfYear - 1) / 7 + 1 );
            }

            // Any other column falls back to the value's ToString.
            return value.ToString();
        }

        /// <summary>
        /// The currency cell is rendered first, with blank text on header rows and the currency
        /// text elsewhere.
        /// </summary>
        internal string Render(object value, bool isHeaderOrTotal, bool isHeader, bool isTotal, bool isCurrencyCell)
        {
            return
            
                (_currencyColumn != null ? 
                _currencyColumn.Render(isHeader ? "" : currency, isHeaderOrTotal, isHeader, isTotal, true) : "")+
                "<td" + ColStyler(isHeaderOrTotal, isHeader) + ">" + FormatValue(value, isHeader, isTotal, isCurrencyCell) + "</td>";
        }
    }

    /// <summary>
    /// Holds one value and its row flags until the row is rendered.
    /// </summary>
    class HtmlCell
    {
        private HtmlColumn _column;
        private object _value;
        private bool _isHeaderOrTotal;
        private bool _isHeader;
        private bool _isTotal;
        internal HtmlCell(HtmlColumn column, object value, bool isHeaderOrTotal, bool isHeader, bool isTotal)
        {
            _column = column;
            _value = value;
            this._isHeaderOrTotal = isHeaderOrTotal;
            this._isHeader = isHeader;
            this._isTotal = isTotal;
        }

        internal string Render()
        {
            return _column.Render(_value, _isHeaderOrTotal, _isHeader, _isTotal, false);
        }
    }
}
