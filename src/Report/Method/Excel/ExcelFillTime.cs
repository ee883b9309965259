/*
 * Writes a formatted date or time into the cell in place of the marker, using the parameter text
 * 'mode|offset'.
 */
using System;
using BELNEZA.Report.Environment;
using BELNEZA.OfficeOper.Interface;
namespace BELNEZA.Report.Method.Excel
{
    public class ExcelFillByTime : ExcelMethod
    {
        private TimeDispMode m_timeMode;
        /// <summary>
        /// This is set when the object is built, before OnParseParam adds the offset. The written
        /// time is therefore construction time plus offset, not the moment Execute runs.
        /// </summary>
        private DateTime m_replaceTime=DateTime.Now;
        public ExcelFillByTime(string methodString,
                              string value,
                              int strStartPos,
                              int strEndPos,
                              ICell attachCell,
                              IOfficeOper officeOper)
            : base(methodString, MethodType.Excel_FillTime, value, strStartPos, strEndPos, attachCell,officeOper)
        {
        }
        public override bool Execute()
        {
            string replaceString = "";
            // Formats use the current culture. Modes without a case here, including the All
            // fallback, use DateTime.ToString().
            switch (m_timeMode)
            { 
                case TimeDispMode.ShortTime:
                    replaceString = m_replaceTime.ToShortTimeString();
                    break;
                case TimeDispMode.LongTime:
                    replaceString = m_replaceTime.ToLongTimeString();
                    break;
                case TimeDispMode.ShortDate:
                    replaceString=m_replaceTime.ToShortDateString();
                    break;
                case TimeDispMode.LongDate:
                    replaceString=m_replaceTime.ToLongDateString();
                    break;
                default:
                    replaceString = m_replaceTime.ToString();
                    break;
            }
            return ReplaceMarker(replaceString);
        }
        protected override bool OnParseParam(string initValue)
        {
            string[] paramArr=initValue.Split('|');
            if (paramArr.Length > 0)
            {
                // Unrecognized mode text falls back to All. Example: 'ShortDate|1.00:00:00' shows
                // tomorrow's date in short form, because TimeSpan parses '1.00:00:00' as one day.
                if (!Enum.TryParse<TimeDispMode>(paramArr[0].Trim(), out m_timeMode))
                {
                    m_timeMode = TimeDispMode.All;
                }
            }
            if (paramArr.Length > 1)
            {
                TimeSpan _tempObj;
                // An unparsable offset is ignored and the time stays unshifted.
                if (TimeSpan.TryParse(paramArr[1], out _tempObj))
                {
                    m_replaceTime = m_replaceTime + _tempObj;
                }
            }
            return true;
        }
    }
}
