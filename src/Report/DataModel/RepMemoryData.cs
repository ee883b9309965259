/*
 * Serves report data from an in-memory DataSet and key dictionary that callers fill directly
 * through the public fields; query strings are not supported and yield null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using BELNEZA.Report.Environment;

namespace BELNEZA.Report.DataModel
{
    public class RepMemoryData:BasReportData
    {
        public DataSet AttachDataSet = new DataSet();
        public Dictionary<string, Object> KeyMap = new Dictionary<string, object>();

        public override ReportDataType DataType
        {
            get
            {
                return ReportDataType.MemoryData;
            }
        }

        /// <summary>
        /// Tries the text as a table name first, then as a zero-based index: "1" gives the second
        /// table unless a table is named "1". Anything else returns null.
        /// </summary>
        public override DataTable MatchTable(string tableName)
        {
            if (AttachDataSet.Tables.Contains(tableName))
            {
                return AttachDataSet.Tables[tableName];   
            }
            int index = -1;
            if (!int.TryParse(tableName, out index))
            {
                return null;
            }
            if (index >= AttachDataSet.Tables.Count || index < 0)
            {
                return null;
            }
            return AttachDataSet.Tables[index];
        }

        /// <summary>
        /// A missing key gives null, just as a key stored with a null value does.
        /// </summary>
        public override object MatchKey(string key)
        {
            if (!KeyMap.ContainsKey(key))
            {
                return null;
            }
            return KeyMap[key];
        }

        public override System.Data.DataTable AskTable(string askSql)
        {
            return null;
        }
    }
}
