/*
 * Report data source contract: tables looked up by name, single values by key, tables from a query
 * string; data type defaults to memory data.
 */
using System;
using BELNEZA.Report.Environment;
using System.Data;

namespace BELNEZA.Report.DataModel
{
    public abstract class BasReportData
    {
        public abstract DataTable MatchTable(string tableName);
        public abstract Object MatchKey(string key);
        public abstract DataTable AskTable(string askSql);
        public virtual ReportDataType DataType
        {
            get { return ReportDataType.MemoryData; }
        }
    }
}
