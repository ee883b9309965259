/*
 * Loads rows from a data table into the series of a Word chart. Parameters are
 * 'table|columns|filter|sort': columns is a comma list or '*' for all, the filter is a
 * DataTable.Select expression defaulting to '1=1', and sort is optional. The chosen columns are
 * used in consecutive pairs, the first of each pair as x values and the second as y values, with
 * one pair per chart series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BELNEZA.Report.Environment;
using BELNEZA.OfficeOper.Interface;

namespace BELNEZA.Report.Method.Word
{
    public class WordFillBySeries : WordMethod
    {
        private string[] arrColumn;
        private string tableName = "";
        private string selectSql = "1=1";
        private string sort = "";
        private IChartData m_attachChart;
        public WordFillBySeries(string methodString,
                              string value,
                              int strStartPos,
                              int strEndPos,
                              IChartData attachChart,
                              IOfficeOper officeOper)
            : base(methodString, MethodType.Word_FillSeries, value, strStartPos, strEndPos, officeOper)
        {
            m_attachChart = attachChart;
        }

        public override bool Execute()
        {
            var table = m_reportData.MatchTable(tableName);
            if (table == null)
            {
                return false;
            }
            System.Data.DataRow[] rows = null;
            if (string.IsNullOrEmpty(sort))
            {
                rows = table.Select(selectSql);
            }
            else
            {
                rows = table.Select(selectSql, sort);
            }

            List<string> columnList = new List<string>();
            // Listed names missing from the table are dropped, which shifts the pairing of every
            // later column.
            if (arrColumn == null || arrColumn.Length < 1)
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
            //注入数据
            double val = 0;
            double minVal = double.MaxValue;
            double maxVal = double.MinValue;
            int seriesCount = m_attachChart.GetSeriesCount();
            // col points at the y column of each pair. Example: five columns and a chart with two
            // series bind (c0,c1) to series 0 and (c2,c3) to series 1, leaving c4 unused. With
            // fewer series than pairs, the extra pairs are skipped.
            for (int col = 1, series = 0; col < columnList.Count && series < seriesCount; col += 2, series++)
            {
                string columnx = columnList[col - 1];
                string columny = columnList[col];
                List<string> xValues = new List<string>();
                List<string> yValues = new List<string>();
                foreach (var row in rows)
                {
                    xValues.Add(row[columnx].ToString());
                    yValues.Add(row[columny].ToString());
                    // Only numeric x values feed the axis range, and the range is tracked across
                    // all bound series together.
                    if (double.TryParse(row[columnx].ToString(), out val))
                    {
                        if (minVal > val)
                        {
                            minVal = val;
                        }
                        if (maxVal < val)
                        {
                            maxVal = val;
                        }
                    }
                }
                m_attachChart.Bind(series, xValues, yValues);
            }
            // The range is set only when at least two different numeric x values were seen;
            // otherwise the chart keeps its current axis.
            if (minVal < maxVal)
            {
                m_attachChart.SetXAxisRange(minVal, maxVal);
            }
            m_attachChart.SaveData();
            return true;
        }
        protected override bool OnParseParam(string initValue)
        {
            string[] paramArr = initValue.Split('|');
            if (paramArr.Length < 1)
            {
                return false;
            }
            tableName = paramArr[0].Trim();
            //列指定
            if (paramArr.Length > 1 && !string.IsNullOrEmpty(paramArr[1]))
            {
                // An empty column part or '*' leaves arrColumn null, which later selects all table
                // columns.
                string columnStr = paramArr[1].Trim();
                if (!columnStr.Equals("*"))
                {
                    arrColumn = columnStr.Split(',');
                }
            }
            //过滤条件
            if (paramArr.Length > 2)
            {
                // A present but empty filter part replaces the '1=1' default with an empty string.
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
