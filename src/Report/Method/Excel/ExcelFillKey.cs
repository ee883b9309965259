/*
 * Replaces the marker in its cell with the data source value found under a key; the whole
 * parameter text, untrimmed, is the key.
 */
using BELNEZA.Report.Environment;
using BELNEZA.OfficeOper.Interface;
namespace BELNEZA.Report.Method.Excel
{
    public class ExcelFillByKey : ExcelMethod
    {
        //关键字
        protected string m_key="";
        public ExcelFillByKey(string methodString,
                              string value,
                              int strStartPos,
                              int strEndPos,
                              ICell attachCell,
                              IOfficeOper officeOper)
            : base(methodString, MethodType.Excel_FillKey, value, strStartPos, strEndPos, attachCell,officeOper)
        {
        }
        public override bool Execute()
        {
            var value= m_reportData.MatchKey(m_key);
            if (value == null)
            {
                // When there is no value for the key, the marker text stays in the cell unchanged.
                return false;
            }
            return ReplaceMarker(value.ToString());
        }
        protected override bool OnParseParam(string initValue)
        {
            m_key = initValue;
            return true;
        }
    }

}
