/*
 * Fills a Word table with rows from a data table. Parameters follow 'table|columns|filter|sort',
 * parsed as for the chart fill. Each selected row becomes one table row whose cells follow the
 * chosen column order, and the table's template row is removed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BELNEZA.Report.Environment;
using BELNEZA.OfficeOper.Interface;

namespace BELNEZA.Report.Method.Word
{
    public class WordFillByTable : WordMethod
    {
        private string tableName = "";
        private string[] arrColumn;
        private string selectSql = "1=1";
        private string sort = "";
        private ITable m_attachTable;
        public WordFillByTable(string methodString,
                              string value,
                              int strStartPos,
                              int strEndPos,
                              ITable attachTable,
                              IOfficeOper officeOper)
            : base(methodString, MethodType.Word_FillTable, value, strStartPos, strEndPos, officeOper)
        {
            m_attachTable = attachTable;
        }

        public override bool Execute()
        {
            var table = m_reportData.MatchTable(tableName);
            if (table == null)
            {
                return false;
            }
            System.Data.DataRow[] rows=null;
            if (string.IsNullOrEmpty(sort))
            {
                rows = table.Select(selectSql);
            }
            else
            {
                rows = table.Select(selectSql,sort);
            }

            List<string> columnList = new List<string>();
            // Listed columns missing from the table are skipped, so such rows get fewer cells than
            // names were listed.
            if (arrColumn == null || arrColumn.Length<1)
            {
                //如果没有指定列，则获取全部列
                foreach (System.Data.DataColumn column in table.Columns)
                {
                    columnList.Add(column.ColumnName);
                }
            }
            else
            {
                //如果指定了列，则获取指定列
                foreach (string column in arrColumn)
                {
                    if (table.Columns.Contains(column))
                    {
                        columnList.Add(column);
                    }
                }
            }

            // One list is cleared and refilled for every row, so AppendRow must use its contents
            // during the call.
            List<string> rowValue = new List<string>();
            // Every row is appended relative to row 1, which RemoveRow(1) then drops. This removal
            // happens even when the filter selects no rows.
            foreach (var row in rows)
            {
                rowValue.Clear();
                foreach (var column in columnList)
                {
                    rowValue.Add(row[column].ToString());
                }
                //添加行
                m_attachTable.AppendRow(rowValue, 1);
            }
            //最后减去默认的第一行
            m_attachTable.RemoveRow(1);
            return true;
        }
        protected override bool OnParseParam(string initValue)
        {
            string[] paramArr=initValue.Split('|');
            if (paramArr.Length<1)
            {
                return false;
            }
            tableName = paramArr[0].Trim();
            //列指定
            if (paramArr.Length > 1 && !string.IsNullOrEmpty(paramArr[1]))
            {
                string columnStr = paramArr[1].Trim();
                if (!columnStr.Equals("*"))
                {
                    arrColumn = columnStr.Split(',');
                }
            }
            //过滤条件
            if (paramArr.Length > 2 )
            {
                // The filter defaults to '1=1', which selects every row.
                selectSql = paramArr[2].Trim();
            }
            //排序
            if (paramArr.Length > 3 && !string.IsNullOrEmpty(paramArr[3]))
            {
                sort = paramArr[3].Trim();
            }
            return true;
        }
    }
}
