/*
 * Writes a formatted date or time into a bookmark. The first parameter is both the display mode
 * and the data source key. If the data holds a parseable date under that name, that date is used;
 * otherwise the construction time plus the optional offset from the second parameter is used.
 */
using System;
using BELNEZA.Report.Environment;
using BELNEZA.OfficeOper.Interface;
namespace BELNEZA.Report.Method.Word
{
    public class WordFillByTime : WordMethod
    {
        private TimeDispMode m_timeMode;
        private IBookmark m_attachBookmark;
        private DateTime m_replaceTime=DateTime.Now;
        private string m_key = "";
        public WordFillByTime(string methodString,
                              string value,
                              int strStartPos,
                              int strEndPos,
                              IBookmark attachBookmark,
                              IOfficeOper officeOper)
            : base(methodString, MethodType.Word_FillTime, value, strStartPos, strEndPos, officeOper)
        {
            m_attachBookmark = attachBookmark;
        }

        public override bool Execute()
        {
            string replaceString = "";
            //支持以entity绑定的DateTime数据
            var value = m_reportData.MatchKey(m_key);
            // A matched, parseable value replaces the time entirely, so the offset is not applied
            // to it.
            if (value != null)
            {
                DateTime _value;
                if (DateTime.TryParse(value.ToString(), out _value))
                {
                    m_replaceTime = _value;
                }
            }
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
                case TimeDispMode.HMTime:
                    // Hour and minute are not zero-padded, so 9:05 is written as '9:5'.
                    replaceString=m_replaceTime.Hour+":"+m_replaceTime.Minute;
                    break;
                default:
                    replaceString = m_replaceTime.ToString();
                    break;
            }
            m_attachBookmark.SetMarkText(replaceString);
            return true;
        }

        protected override bool OnParseParam(string initValue)
        {
            string[] paramArr=initValue.Split('|');
            if (paramArr.Length > 0)
            {
                if (!Enum.TryParse<TimeDispMode>(paramArr[0].Trim(), out m_timeMode))
                {
                    m_timeMode = TimeDispMode.All;
                }
                // The mode text doubles as the key, so 'ShortDate' is also looked up in the data
                // source.
                m_key = paramArr[0].Trim();
            }
            if (paramArr.Length > 1)
            {
                TimeSpan _tempObj;
                if (TimeSpan.TryParse(paramArr[1],out _tempObj))
                {
                    m_replaceTime = m_replaceTime + _tempObj;
                }
            }
            return true;
        }
    }
}
