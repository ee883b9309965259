/*
 * Fills sheet rows downward from an anchor cell with rows from a report table. OnParseParam reads
 * the table, columns, filter and sort from a '|'-separated parameter into fields that Execute
 * uses. Execute selects the matching rows and resolves the columns. It adds sheet rows for every
 * data row after the first, then writes one data row per sheet row, moving right from the anchor
 * column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BELNEZA.Report.Interface;
using BELNEZA.Report.Environment;
using BELNEZA.OfficeOper.Interface;
using System.Data;

namespace BELNEZA.Report.Method.Excel
{
    public class ExcelFillByTable:ExcelMethod
    {
        private string tableName="";
        private string[] arrColumn = null;
        /// <summary>
        /// Filter for DataTable.Select; the default "1=1" keeps every row.
        /// </summary>
        private string selectSql = "1=1";
        private string sort = "";

        public ExcelFillByTable(string methodString,string value, int strStartPos, int strEndPos,
            ICell attachCell, IOfficeOper officeOper)
            : base(methodString, MethodType.Excel_FillTable, value, strStartPos, strEndPos, 
            attachCell, officeOper)
        {
        }

        public override bool Execute()
        {
            DataTable attachTable = m_reportData.MatchTable(tableName);
            if (attachTable == null)
            {
                return false;
            }
            
            DataRow[] dataRows = null;
            if (string.IsNullOrEmpty(sort))
            {
                dataRows = attachTable.Select(selectSql);
            }
            else
            {
                dataRows = attachTable.Select(selectSql, sort);
            }

            int currentRowIndex = m_attachCell.GetRowIndex();

            int columnIndex = m_attachCell.GetColumnIndex();

            ISheet attachSheet = m_attachCell.GetAttachSheet();

            List<DataColumn> dataColumns = new List<DataColumn>();

            // With no column list, or "*" in the parameter, every table column is written in table
            // order.
            if (arrColumn == null || arrColumn.Length < 1)
            {
                foreach (DataColumn column in attachTable.Columns)
                {
                    dataColumns.Add(column);
                }
            }
            else
            {
                foreach (string sColumn in arrColumn)
                {
                    int index = 0;
                    // A token that parses to an in-range position is taken as an index before
                    // being tried as a name, so a column named "2" is read by name only when the
                    // table has two or fewer columns.
                    if (int.TryParse(sColumn, out index) && index >= 0 && index < attachTable.Columns.Count)
                    {
                        dataColumns.Add(attachTable.Columns[index]);
                    }
                    else if (attachTable.Columns.Contains(sColumn))
                    {
                        dataColumns.Add(attachTable.Columns[sColumn]);
                    }
                    else
                    {
                        // An unknown token keeps a null slot, so its sheet column is skipped and
                        // the later columns stay in place.
                        dataColumns.Add(null);
                    }
                }
            }

            // With 4 matched rows, 3 rows are inserted from anchor + 1, with the anchor row passed
            // along. With 0 or 1 rows nothing is inserted.
            if (dataRows.Length > 1)
            {
                attachSheet.InsertRow(currentRowIndex + 1, dataRows.Length - 1, attachSheet.GetRow(currentRowIndex));
            }

            foreach (DataRow row in dataRows)
            {
                // Each data row starts again at the anchor column.
                int tmpColumnIndex = columnIndex;
                IRow sheetRow =attachSheet.GetRow(currentRowIndex);
                foreach (DataColumn column in dataColumns)
                {
                    if (column != null)
                    {
                        sheetRow.SetValue(tmpColumnIndex, row[column]);
                    }
                    tmpColumnIndex++;
                }
                currentRowIndex++;
            }
            return true;
        }

        /// <summary>
        /// Example: "Orders|Name,2|Qty&gt;0|Name DESC" sets table Orders, columns Name and index 2,
        /// filter Qty&gt;0 and sort Name DESC. Missing parts keep their defaults, and column tokens
        /// are not trimmed one by one.
        /// </summary>
        protected override bool OnParseParam(string initValue)
        {
            string[] partArray = initValue.Split('|');
            //0、表名称
            if (partArray.Length > 0)
            {
                tableName = partArray[0].Trim();
            }
            //1、需要选取的列
            if (partArray.Length > 1&&!string.IsNullOrEmpty(partArray[1]))
            {
                string tmp = partArray[1].Trim();
                if (!tmp.Equals("*"))
                {
                    arrColumn = tmp.Split(',');
                }
            }
            //2、检索条件
            if (partArray.Length > 2)
            {
                // A filter part that is present but empty replaces the default with an empty
                // string.
                selectSql = partArray[2].Trim();
            }
            //3、排序方式
            if (partArray.Length>3&&!string.IsNullOrEmpty(partArray[3]))
            {
                sort = partArray[3].Trim();
            }
            return true;

        }
    }
}
