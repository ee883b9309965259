/*
 * Builds a grouped count-and-sum summary of a data table and writes it into the cell in place of
 * the marker. The parameter text names a table followed by '|'-separated rules, and each rule
 * becomes an ECSStatParam. Rules run in sequence: the first splits all rows by the value of its
 * count column, and each later rule splits every group the previous one produced, so keys grow
 * from 'A' to 'A-x'. Each rule returns its own text, and the non-empty texts are joined with
 * ',其中'.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using BELNEZA.Report.Environment;
using BELNEZA.OfficeOper.Interface;
namespace BELNEZA.Report.Method.Excel
{
    public class ExcelCountSum : ExcelMethod
    {
        private string tableName = "";
        private List<ECSStatParam> m_paramList = new List<ECSStatParam>();
        public ExcelCountSum(string methodString,
                              string value,
                              int strStartPos,
                              int strEndPos,
                              ICell attachCell,
                              IOfficeOper officeOper)
            : base(methodString, MethodType.Excel_CountSum, value, strStartPos, strEndPos, attachCell,officeOper)
        {
        }

        public override bool Execute()
        {
            //体彩名.计数求和(表名|规则1|规则2|----)
            //规则：体彩名:第一列,","
            //取数据源
            var table = m_reportData.MatchTable(tableName);
            if (table == null)
            {
                return false;
            }

            // Copies all rows into one root group keyed by the empty string, which is the starting
            // input for the first rule.
            List<DataRow> resultList = new List<DataRow>();
            foreach (DataRow row in table.Rows)
            {
                resultList.Add(row);
            }
            StringBuilder valueBuilder = new StringBuilder();
            Dictionary<string, List<DataRow>> inData;
            Dictionary<string, List<DataRow>> outData;
            inData = new Dictionary<string, List<DataRow>>();
            outData = new Dictionary<string, List<DataRow>>();
            inData.Add("", resultList);
            //挨个进行统计
            foreach (ECSStatParam statParam in m_paramList)
            {
                //将每次统计结果存到此函数中
                string tempValue = statParam.Statistics(inData, outData, table.Columns);
                // The groups this rule produced become the next rule's input. If a rule's count
                // column is missing it adds no groups, so every later rule sees no input and also
                // returns empty text.
                inData.Clear();
                inData = outData;
                outData = new Dictionary<string, List<DataRow>>();
                if (string.IsNullOrEmpty(tempValue))
                {
                    continue;
                }
                if (valueBuilder.Length > 0)
                {
                    valueBuilder.Append(",其中");
                }
                valueBuilder.Append(tempValue);
            }
            return ReplaceMarker(valueBuilder.ToString());
        }
        protected override bool OnParseParam(string initValue)
        {
            //体彩名.计数求和(表名|统计项1|统计项2|----)
            //统计项：列名,单位,列名2,单位2
            //作用：按表统计列，x类N注，x类N注，……，其中y类M张，y类M张，……
            string[] paramArr = initValue.Split('|');
            if (paramArr.Length < 1)
            {
                return false;
            }
            // The parameter layout is table|rule|rule. The table name is trimmed, but each rule's
            // text is passed on unchanged.
            tableName = paramArr[0].Trim();
            for (int i = 1; i < paramArr.Length; i++)
            {
                m_paramList.Add(new ECSStatParam(paramArr[i]));
            }
            return true;
        }
    }
    /// <summary>
    /// One counting rule parsed from 'countColumn,countUnit,sumColumn,sumUnit'. Omitted trailing
    /// parts keep the defaults, which are '个' as the count unit and no sum. Example:
    /// 'Kind,pcs,Amount,yuan' counts rows by Kind and sums Amount.
    /// </summary>
    public class ECSStatParam
    {
        //默认一些值
        public string CountColumn = "";
        public string SumColumn = "";
        public string CountUnit = "个";
        public string SumUnit = "";
        public ECSStatParam(string initString)
        {
            InitByStr(initString);
        }
        public bool InitByStr(string initString)
        {
            string[] paramArr = initString.Split(',');
            //列名,单位,列名2,单位2
            if (paramArr.Length < 1)
            {
                return false;
            }
            // Parts are not trimmed, so 'Kind, pcs' yields the unit ' pcs' with a leading space.
            CountColumn = paramArr[0];
            if (paramArr.Length > 1)
            {
                CountUnit = paramArr[1];
            }
            if (paramArr.Length > 2)
            {
                SumColumn = paramArr[2];
            }
            if (paramArr.Length > 3)
            {
                SumUnit = paramArr[3];
            }
            return true;
        }
        /// <summary>
        /// Splits each input group by the string value of CountColumn and adds each subgroup to
        /// outputData. It returns text listing 'key:count unit' or 'key:count unit/sum unit' for
        /// each subgroup.
        /// </summary>
        public string Statistics(Dictionary<string, List<DataRow>> inputData, Dictionary<string, List<DataRow>> outputData, DataColumnCollection dtCols)
        {
            if (!dtCols.Contains(CountColumn))
            {
                return "";
            }
            //最后输出的返回值
            StringBuilder retSB = new StringBuilder("");
            //防止end 逗号的操作
            int endRemoveCount = 1;
            //计数列统计字典
            string countKey = "";
            string outputkey = "";
            string cValue = "";
            double sSumValue = 0;
            double sItemValue = 0;
            Dictionary<string, List<DataRow>> orderDictionary = new Dictionary<string, List<DataRow>>();
            foreach (var item in inputData)
            {
                orderDictionary.Clear();
                countKey = item.Key;
                //【2】按计数列顺序统计
                foreach (var row in item.Value)
                {
                    cValue = row[CountColumn].ToString();
                    if (!orderDictionary.ContainsKey(cValue))
                    {
                        orderDictionary.Add(cValue, new List<DataRow>());
                    }
                    orderDictionary[cValue].Add(row);
                }
                if (!string.IsNullOrEmpty(item.Key))
                {
                    // Child keys take the form 'parent-value'. The root group has an empty key, so
                    // keys from the first rule are just the value.
                    countKey = countKey + "-";
                }
                endRemoveCount = 1;
                //【3】按照计数结果进行求和
                foreach (var order in orderDictionary)
                {
                    //填入阶段性数据
                    outputkey = countKey + order.Key;
                    // Dictionary.Add throws if two subgroups end up with the same combined key.
                    outputData.Add(outputkey, order.Value);
                    //生成返回字符串
                    retSB.Append(outputkey);
                    retSB.Append(":");
                    retSB.Append(order.Value.Count);
                    retSB.Append(CountUnit);
                    //若无须SUM操作，则删除一个；否则先进行SUM输出
                    if (string.IsNullOrEmpty(SumColumn) || !dtCols.Contains(SumColumn))
                    {
                        // Without a usable sum column only the count is written. Setting
                        // endRemoveCount to 2 makes the final trim strip this ',' together with
                        // the group separator.
                        retSB.Append(",");
                        endRemoveCount = 2;
                        continue;
                    }
                    //输出SUM值
                    retSB.Append("/");
                    sSumValue = 0;
                    foreach (var itemval in order.Value)
                    {
                        // Values that do not parse as double are skipped and add nothing to the
                        // sum.
                        if (double.TryParse(itemval[SumColumn].ToString(), out sItemValue))
                        {
                            sSumValue += sItemValue;
                        }
                    }
                    retSB.Append(sSumValue);
                    retSB.Append(SumUnit);
                    retSB.Append(",");
                    endRemoveCount = 2;
                }
                //结束字符串，亦观看效果
                retSB.Append(",");
            }
            // Every group ends with an extra ',', so groups are separated by ',,' and only the
            // last pair is removed. Example: a root group with Kind values A (3 rows) and B (2
            // rows) builds 'A:3个,B:2个,,', and removing two characters gives 'A:3个,B:2个'. With no
            // input groups the builder stays empty and the result is empty.
            if (retSB.Length < endRemoveCount)
            {
                return "";
            }
            //过掉最后一个符号
            return retSB.Remove(retSB.Length - endRemoveCount, endRemoveCount).ToString();
        }
    }
}
