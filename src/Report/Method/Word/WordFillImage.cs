/*
 * Puts an image from the data source into a bookmark. Parameters are 'key|width|height', with a
 * default size of 200 by 200.
 */
using System;
using System.Drawing;
using BELNEZA.Report.Environment;
using BELNEZA.OfficeOper.Interface;
namespace BELNEZA.Report.Method.Word
{
    public class WordFillByImage : WordMethod
    {
        private IBookmark m_attachBookmark;

        private string m_key = "";
        private int m_width = 200;
        private int m_height = 200;
        public WordFillByImage(string methodString,
                              string value,
                              int strStartPos,
                              int strEndPos,
                              IBookmark attachBookmark,
                              IOfficeOper officeOper)
            : base(methodString, MethodType.Word_FillImage, value, strStartPos, strEndPos, officeOper)
        {
            m_attachBookmark = attachBookmark;
        }

        public override bool Execute()
        {
            if (m_attachBookmark == null)
            {
                return false;
            }
            var value = m_reportData.MatchKey(m_key);
            if (value == null)
            {
                return false;
            }
            // Values that are not an Image are refused, and the bookmark is left untouched.
            Image image = value as Image;
            if (image == null)
            {
                return false;
            }
            // Clears the bookmark's marker text before inserting the image, so the marker does not
            // remain beside it.
            m_attachBookmark.SetMarkText("");
            m_attachBookmark.SetImage(image, m_width, m_height);
            return true;
        }
        protected override bool OnParseParam(string initValue)
        {
            string[] paramArr = initValue.Split('|');
            if(paramArr.Length>0)
            {
                m_key=paramArr[0];
            }
            if(paramArr.Length>1)
            {
                // A non-numeric width or height becomes 0, because int.TryParse writes 0 on
                // failure rather than keeping the default.
                int.TryParse(paramArr[1],out m_width);
            }
            if(paramArr.Length>2)
            {
                int.TryParse(paramArr[2],out m_height);
            }
            return true;
        }
    }
}
