/*
 * Replaces a bookmark's text with the string form of the data source value stored under a key; the
 * whole parameter text is the key.
 */
using BELNEZA.Report.Environment;
using BELNEZA.OfficeOper.Interface;
namespace BELNEZA.Report.Method.Word
{
    public class WordFillByKey : WordMethod
    {
        private IBookmark m_attachBookmark;

        private string m_key = "";
        public WordFillByKey(string methodString,
                              string value,
                              int strStartPos,
                              int strEndPos,
                              IBookmark attachBookmark,
                              IOfficeOper officeOper)
            : base(methodString, MethodType.Word_FillKey, value, strStartPos, strEndPos, officeOper)
        {
            m_attachBookmark = attachBookmark;
        }
        public override bool Execute()
        {
            // A missing bookmark and a missing value both return false and leave the bookmark's
            // marker text in place.
            if (m_attachBookmark == null)
            {
                return false;
            }
            var value = m_reportData.MatchKey(m_key);
            if (value == null)
            {
                return false;
            }
            m_attachBookmark.SetMarkText(value.ToString());
            return true;
        }
        protected override bool OnParseParam(string initValue)
        {
            m_key = initValue;
            return true;
        }
    }
}
