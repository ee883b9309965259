using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using BELNEZA.Report.Environment;
using BELNEZA.OfficeOper.Interface;
namespace BELNEZA.Report.Method.Excel
{
    public class ExcelFillByTable : ExcelMethod
    {
        private string tableName = "";
        private string[] arrColumn;
        private string selectSql = "1=1";
        private string sort = "";
        public ExcelFillByTable(string methodString,
                              string value,
                              int strStartPos,
                              int strEndPos,
                              ICell attachCell,
                              IOfficeOper officeOper)
            : base(methodString, MethodType.Excel_FillTable, value, strStartPos, strEndPos, attachCell,officeOper)
        {
        }

        public override bool Execute()
        {
            if (m_reportData == null)
            {
                return ReplaceMarker("");
            }
            var value = m_reportData.MatchTable(tableName);
            if (value == null)
            {
                return ReplaceMarker("");
            }
            DataRow[] rows;
            if (string.IsNullOrEmpty(sort))
            {
                rows = value.Select(selectSql);
            }
            else
            {
                rows = value.Select(selectSql, sort);
            }

            List<string> columnList = new List<string>();
            if (arrColumn == null || arrColumn.Length < 1)
            {
                //如果没有指定列，则获取全部列
                foreach (DataColumn column in value.Columns)
                {
                    columnList.Add(column.ColumnName);
                }
            }
            else
            {
                //如果指定了列，片区获取制定列
                foreach (string column in arrColumn)
                {
                    if (value.Columns.Contains(column))
                    {
                        columnList.Add(column);
                    }
                }
            }
            StringBuilder tableText = new StringBuilder();
            foreach (DataRow row in rows)
            {
                foreach (string column in columnList)
                {
                    tableText.Append(row[column]);
                    tableText.Append(',');
                }
                tableText.Remove(tableText.Length - 1, 1);
                tableText.Append('\n');
            }
            if (tableText.Length > 0)
            {
                tableText.Remove(tableText.Length - 1, 1);
            }
            return ReplaceMarker(tableText.ToString());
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
