/*
 * Turns one piece of marker text, plus the document object it came from, into a concrete report
 * action. It parses the marker, maps the method name to a MethodType value and constructs the
 * matching class, casting the carrier to the interface that class expects. Excel actions take a
 * cell; Word key, time and image actions take a bookmark, table and color actions take a table,
 * and the series action takes chart data. Callers use the single shared Instance.
 */
using System;
using System.Collections.Concurrent;
using BELNEZA.OfficeOper.Interface;
using BELNEZA.Report.Interface;
using BELNEZA.Report.Method.Excel;
using BELNEZA.Report.Method.Word;
using BELNEZA.Report.Environment;

namespace BELNEZA.Report
{
    public class MethodFactory
    {
        //保存匹配结果
        private int m_tempMethodStartPos;
        /// <summary>
        /// These fields hold the results of the latest TryParseMethod call. Each CreateMethod call
        /// overwrites them, and every caller shares them through Instance.
        /// </summary>
        private int m_tempMethodEndPos;
        private string m_tempMethodString = "";
        private string m_tempMethodName = "";
        private string m_tempMethodValue = "";
        private MethodFactory() { }
        public IMethod CreateMethod(string source, IOfficeObject data, IOfficeOper officeOper)
        {
            //匹配出方法
            if (!BELNEZA.Report.Method.BaseMethod.TryParseMethod(
                source,
                out m_tempMethodString,
                out m_tempMethodName,
                out m_tempMethodValue,
                out m_tempMethodStartPos,
                out m_tempMethodEndPos))
            {
                // Text without a well-formed marker yields null, which Report treats as 'not a
                // marker' and skips.
                return null;
            }
            // The name must spell a MethodType member exactly, because this Enum.TryParse overload
            // is case-sensitive. Numeric text also parses, and undefined numbers end in the
            // default branch below.
            MethodType _methodType = MethodType.Unknow;
            //匹配方法是否支持
            if (!Enum.TryParse<MethodType>(m_tempMethodName, out _methodType))
            {
                return null;
            }
            // Unknow is rejected explicitly, so a marker naming it produces no action.
            if (_methodType==MethodType.Unknow)
            {
                return null;
            }

            // Each case casts the carrier with 'as', so a carrier of the wrong type becomes null
            // rather than throwing, and the created action then holds a null target.
            switch (_methodType)
            { 
                case MethodType.Excel_FillKey:
                    //体彩名.放入关键字(key)
                    return new BELNEZA.Report.Method.Excel.ExcelFillByKey(
                        m_tempMethodString,
                        m_tempMethodValue,
                        m_tempMethodStartPos,
                        m_tempMethodEndPos,
                        data as ICell,
                        officeOper);
                case MethodType.Excel_FillTable:
                    //体彩名.放入表格(tablename|columns|where|sort)
                    return new BELNEZA.Report.Method.Excel.ExcelFillByTable(
                        m_tempMethodString,
                        m_tempMethodValue,
                        m_tempMethodStartPos,
                        m_tempMethodEndPos,
                        data as ICell,
                        officeOper);
                case MethodType.Excel_FillTime:
                    //体彩名.放入时间(timetype|addtime)
                    return new BELNEZA.Report.Method.Excel.ExcelFillByTime(
                        m_tempMethodString,
                        m_tempMethodValue,
                        m_tempMethodStartPos,
                        m_tempMethodEndPos,
                        data as ICell,
                        officeOper);
                case MethodType.Excel_CountSum:
                    //统计数据.计数求和(表名|规则1|规则2|----)
                    return new BELNEZA.Report.Method.Excel.ExcelCountSum(
                        m_tempMethodString,
                        m_tempMethodValue,
                        m_tempMethodStartPos,
                        m_tempMethodEndPos,
                        data as ICell,
                        officeOper);
                case MethodType.Word_FillKey:
                    //体彩名.放入关键字(key)
                    return new BELNEZA.Report.Method.Word.WordFillByKey(
                        m_tempMethodString,
                        m_tempMethodValue,
                        m_tempMethodStartPos,
                        m_tempMethodEndPos,
                        data as IBookmark,
                        officeOper);
                case MethodType.Word_FillTable:
                    //体彩名.放入表格(tablename|columns|where|sort)
                    return new BELNEZA.Report.Method.Word.WordFillByTable(
                        m_tempMethodString,
                        m_tempMethodValue,
                        m_tempMethodStartPos,
                        m_tempMethodEndPos,
                        data as ITable,
                        officeOper);
                case MethodType.Word_FillTime:
                    //体彩名.放入时间(timetype)
                    return new BELNEZA.Report.Method.Word.WordFillByTime(
                        m_tempMethodString,
                        m_tempMethodValue,
                        m_tempMethodStartPos,
                        m_tempMethodEndPos,
                        data as IBookmark,
                        officeOper);
                case MethodType.Word_FillColor:
                    //体彩名.着色(row,col,key)
                    return new BELNEZA.Report.Method.Word.WordFillByColor(
                        m_tempMethodString,
                        m_tempMethodValue,
                        m_tempMethodStartPos,
                        m_tempMethodEndPos,
                        data as ITable,
                        officeOper);
                case MethodType.Word_FillSeries:
                    //体彩名.放入折线表格(tablename|columns|where|sort)
                    return new BELNEZA.Report.Method.Word.WordFillBySeries(
                        m_tempMethodString,
                        m_tempMethodValue,
                        m_tempMethodStartPos,
                        m_tempMethodEndPos,
                        data as IChartData,
                        officeOper);
                case MethodType.Word_FillImage:
                    //体彩名.显示图片(key|width|height)
                    return new BELNEZA.Report.Method.Word.WordFillByImage(
                        m_tempMethodString,
                        m_tempMethodValue,
                        m_tempMethodStartPos,
                        m_tempMethodEndPos,
                        data as IBookmark,
                        officeOper);
                default:
                    return null;
            }
        }

        /// <summary>
        /// All callers share this one instance and its parse fields.
        /// </summary>
        public static MethodFactory Instance = new MethodFactory();
    }
}
