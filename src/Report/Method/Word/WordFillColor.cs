/*
 * Colors one cell of a Word table with a color taken from the data source, using the parameter
 * text 'row|col|key'.
 */
using System;
using System.Drawing;
using BELNEZA.Report.Environment;
using BELNEZA.OfficeOper.Interface;

namespace BELNEZA.Report.Method.Word
{
    public class WordFillByColor: WordMethod
    {
        private ITable m_attachTable;
        /// <summary>
        /// Both indexes stay -1 if fewer than three parts are given, because parsing stops early
        /// and the constructor ignores that failure.
        /// </summary>
        private int m_rowIndex = -1;
        private int m_colIndex = -1;
        private string m_colorKey = "";
        public WordFillByColor(string methodString,
                              string value,
                              int strStartPos,
                              int strEndPos,
                              ITable attachTable,
                              IOfficeOper officeOper)
            : base(methodString, MethodType.Word_FillColor, value, strStartPos, strEndPos, officeOper)
        {
            m_attachTable = attachTable;
        }

        public override bool Execute()
        {
            var value = m_reportData.MatchKey(m_colorKey);
            if (value == null)
            {
                return false;
            }
            // The looked-up value must be a boxed Color; any other type throws
            // InvalidCastException here.
            Color fillColor = (Color)value;
            m_attachTable.SetCellFillColor(m_rowIndex, m_colIndex, fillColor);
            return true;
        }
        protected override bool OnParseParam(string initValue)
        {
            string[] paramArr = initValue.Split('|');
            if (paramArr.Length < 3)
            {
                return false;
            }
            // int.TryParse sets the index to 0 when the text is not a number, replacing the -1
            // default.
            int.TryParse(paramArr[0],out m_rowIndex);
            int.TryParse(paramArr[1],out m_colIndex);
            m_colorKey = paramArr[2];
            return true;
        }
    }
}
