/*
 * Defines the marker-driven report actions. A static parser pulls a bracketed marker of the form
 * [Method=<name> Value=<params>] out of carrier text. Each concrete action receives the full
 * marker, its parameter text and the office handle in its constructor, and the base constructor
 * hands the parameter text straight to the subclass's OnParseParam. AttachDS later supplies the
 * data source, and Execute then writes into the document. ExcelMethod adds an attached cell and a
 * ReplaceMarker helper that swaps the marker text for a result, while WordMethod only keeps a
 * Word-typed handle.
 */
using System;
using System.Text;
using BELNEZA.Report.Environment;
using BELNEZA.Report.DataModel;
using BELNEZA.Report.Interface;
using BELNEZA.OfficeOper.Interface;

namespace BELNEZA.Report.Method
{
    public abstract class BaseMethod:IMethod
    {
        /// <summary>
        /// Index of the first '[' in the carrier text, as found by TryParseMethod; m_endPos holds
        /// the index of the first ']'.
        /// </summary>
        protected int m_startPos;
        protected int m_endPos;

        protected string m_value = "";
        /// <summary>
        /// The whole bracketed marker including both brackets; ReplaceMarker searches the cell text
        /// for exactly this string.
        /// </summary>
        protected string m_methodString = "";
        protected MethodType m_methodType;

        protected IOfficeOper m_officeOper;
        protected BasReportData m_reportData;

        protected static readonly string METHOD_NAME = "Method";
        protected static readonly string METHOD_VALUE = "Value";

        public BaseMethod(string methodString,
                          MethodType methodType,
                          string value,
                          int strStartPos,
                          int strEndPos,
                          IOfficeOper officeOper)
        {
            m_startPos = strStartPos;
            m_endPos = strEndPos;
            m_methodType = methodType;
            m_value = value;
            m_methodString = methodString;
            m_officeOper = officeOper;
            // This runs before the derived constructor body. Overrides can rely on derived field
            // initializers, which have already run, but not on fields the derived constructor
            // assigns, such as m_attachCell. Its return value is ignored, so a failed parse still
            // yields an object.
            OnParseParam(m_value);
        }

        #region 实现接口参数
        //尝试解析方法字符串
        public static bool TryParseMethod(string source,
                                           out string method,
                                           out string methodName, 
                                           out string value,
                                           out int startPos, 
                                           out int endPos)
        {
            method = "";
            methodName = "";
            value = "";
            // Only the first '[' and the first ']' count, so text such as 'a]b[c]' fails because
            // ']' (index 1) precedes '[' (index 2).
            startPos = source.IndexOf('[');
            endPos = source.IndexOf(']');
            if (startPos < 0 || endPos < startPos)
            {
                return false;
            }

            method = source.Substring(startPos, endPos - startPos + 1);
            //先找位置，然后求方法脚标区域和内容
            int methodNameStartIndex, methodNameValueIndex;
            // Both keywords are matched case-insensitively and must appear in order, with 'Method'
            // before 'Value'.
            methodNameStartIndex = method.IndexOf(METHOD_NAME, StringComparison.OrdinalIgnoreCase);
            methodNameValueIndex = method.IndexOf(METHOD_VALUE, StringComparison.OrdinalIgnoreCase);
            if (methodNameStartIndex < 0 || methodNameValueIndex < methodNameStartIndex)
            {
                return false;
            }
            int _pos1,_pos2;
            // The '=' is looked for only between 'Method' and 'Value', so the name is whatever
            // follows that '=' up to 'Value'. Example: '[Method=Word_FillKey Value=title]' has '='
            // at 7 and 'Value' at 21, so the name is Substring(8, 13) trimmed to 'Word_FillKey'.
            _pos1 = method.IndexOf('=', methodNameStartIndex, methodNameValueIndex - methodNameStartIndex);
            _pos2 = method.IndexOf('=', methodNameValueIndex);
            if (_pos1 < 0 || _pos2 < 0)
            {
                return false;
            }
            methodName = method.Substring(_pos1 + 1, methodNameValueIndex - _pos1 - 1).Trim();
            // Length - _pos2 - 2 stops one character short of the end, which drops the closing
            // ']'. In the example above the length is 33 and _pos2 is 26, so Substring(27, 5)
            // gives 'title'.
            value = method.Substring(_pos2 + 1, method.Length - _pos2 - 2).Trim();
            return true;
        }
        public virtual IOfficeOper GetAttachOfficeOffer()
        {
            return m_officeOper;
        }

        public virtual bool AttachDS(BasReportData dataSource)
        {
            // This must be called before Execute, because the Execute overrides read m_reportData
            // without a null check.
            m_reportData = dataSource;
            return true;
        }

        public abstract bool Execute();
        #endregion

        #region 抽象函数
        protected abstract bool OnParseParam(string initValue);//解析参数
        #endregion
    }
    public class ExcelMethod : BaseMethod, IExcelMethod, IMethod
    {
        protected ICell m_attachCell;
        protected IExcelOper m_excelOper;
        public ExcelMethod(string methodString,
                          MethodType methodType,
                          string value,
                          int strStartPos,
                          int strEndPos,
                          ICell attachCell,
                          IOfficeOper officeOper)
            : base(methodString, methodType, value, strStartPos, strEndPos, officeOper)
        {
            m_attachCell = attachCell;
            // This is null when the handle is not an Excel handle.
            m_excelOper = officeOper as IExcelOper;
        }

        public virtual ICell GetAttachCell()
        {
            return m_attachCell;
        }

        public override bool Execute()
        {
            return true;
        }

        /// <summary>
        /// Replaces every occurrence of the full marker in the attached cell's text and writes the
        /// result back, so text around the marker is kept; a cell holding 'Total: [..]' becomes
        /// 'Total: 42'.
        /// </summary>
        protected bool ReplaceMarker(string replaceString)
        {
            //标记串替换
            string methodResult = m_attachCell.GetString().Replace(m_methodString, replaceString);
            //标记串替换后设置内容到卡片
            m_attachCell.SetValue(methodResult);
            return true;
        }
        protected override bool OnParseParam(string initValue)
        {
            return true;
        }

    }
    public class WordMethod : BaseMethod, IWordMethod, IMethod
    {
        protected IWordOper m_wordOper;

        public WordMethod(string methodString,
                          MethodType methodType,
                          string value,
                          int strStartPos,
                          int strEndPos,
                          IOfficeOper officeOper)
            : base(methodString, methodType, value, strStartPos, strEndPos, officeOper)
        {
            m_wordOper = officeOper as IWordOper;
        }

        public override bool Execute()
        {
            return true;
        }
        protected override bool OnParseParam(string initValue)
        {
            return true;
        }

    }
}
