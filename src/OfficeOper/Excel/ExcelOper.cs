/*
 * Wraps an NPOI workbook behind the spreadsheet interfaces. ExcelOper loads the whole file into
 * memory, and each ExcelSheet, ExcelRow and ExcelCell it hands out keeps a reference back to it.
 * Cell writes from those wrappers go through ExcelOper.WriteCell, so they share one cache of date
 * styles held by the workbook wrapper. Edits stay in memory until Save rewrites the file at the
 * constructor's path. RefreshFormula recomputes formula results in memory, so it has to run before
 * Save for the saved file to carry them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.SS.UserModel;
using BELNEZA.OfficeOper.Interface;
using NCell = NPOI.SS.UserModel.ICell;
using NRow = NPOI.SS.UserModel.IRow;
using NSheet = NPOI.SS.UserModel.ISheet;

namespace BELNEZA.OfficeOper.Excel
{
    public class ExcelOper : IExcelOper
    {
        private string m_filePath;
        private IWorkbook m_workbook;
        //原样式序号 -> 加了日期格式的样式
        private Dictionary<short, ICellStyle> m_dateStyles = new Dictionary<short, ICellStyle>();

        /// <summary>
        /// Throws if the file can't be opened or NPOI doesn't recognise it as a workbook;
        /// OfficeFactory.OpenFile turns such failures into null. WorkbookFactory.Create detects the
        /// format from the content, so both .xls and .xlsx load here.
        /// </summary>
        public ExcelOper(string filePath)
        {
            m_filePath = filePath;
            //读入后关闭文件，保存时才能写回同一路径
            using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                m_workbook = WorkbookFactory.Create(stream);
            }
        }

        public OfficeOperType GetOfficeType()
        {
            return OfficeOperType.ExcelOper;
        }

        public bool RefreshField()
        {
            //Excel没有域
            return true;
        }

        public bool RefreshFormula()
        {
            // Evaluates every formula cell in all sheets and stores the results as cached values.
            // For example, a SUM over rows filled by WriteCell then holds the new total instead of
            // the template's.
            m_workbook.GetCreationHelper().CreateFormulaEvaluator().EvaluateAll();
            return true;
        }

        public bool Save()
        {
            // FileMode.Create truncates the existing file; this works only because the constructor
            // already closed its read stream.
            using (FileStream stream = new FileStream(m_filePath, FileMode.Create, FileAccess.Write))
            {
                m_workbook.Write(stream);
            }
            return true;
        }

        public string[] GetAllSheetName()
        {
            string[] names = new string[m_workbook.NumberOfSheets];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = m_workbook.GetSheetName(i);
            }
            return names;
        }

        /// <summary>
        /// Each call builds a new wrapper, and an unknown sheet name gives null.
        /// </summary>
        public Interface.ISheet GetSheet(string sheetName)
        {
            NSheet sheet = m_workbook.GetSheet(sheetName);
            if (sheet == null)
            {
                return null;
            }
            return new ExcelSheet(this, sheet);
        }

        //按值的类型写入单元格
        internal bool WriteCell(NCell cell, object value)
        {
            // Both null and DBNull clear the cell to blank.
            if (value == null || value is DBNull)
            {
                cell.SetBlank();
            }
            else if (value is int || value is long || value is float || value is double || value is decimal)
            {
                // Numeric cell values are doubles, so every listed type is converted; a long above
                // 2^53 or a decimal with more than about 15 significant digits loses precision.
                // Numeric types not listed, such as short or byte, fall through to the text
                // branch.
                cell.SetCellValue(Convert.ToDouble(value));
            }
            else if (value is DateTime)
            {
                // The DateTime is stored as a date serial number, which shows as a plain number
                // unless the cell's format is a date format; hence the check below.
                cell.SetCellValue((DateTime)value);
                if (!DateUtil.IsCellDateFormatted(cell))
                {
                    // Only cells whose current format isn't a date get the replacement style, so a
                    // template cell already formatted as a date keeps its own format.
                    cell.CellStyle = GetDateStyle(cell.CellStyle);
                }
            }
            else
            {
                // Everything else, including bool and short, is stored as its ToString text; true
                // becomes the string "True".
                cell.SetCellValue(value.ToString());
            }
            return true;
        }

        /// <summary>
        /// Returns a copy of baseStyle with the yyyy-mm-dd number format. The copy is created once
        /// per base style index and reused after that, so many dates written into cells sharing one
        /// style add only one style to the workbook.
        /// </summary>
        private ICellStyle GetDateStyle(ICellStyle baseStyle)
        {
            ICellStyle dateStyle;
            if (!m_dateStyles.TryGetValue(baseStyle.Index, out dateStyle))
            {
                dateStyle = m_workbook.CreateCellStyle();
                dateStyle.CloneStyleFrom(baseStyle);
                // GetFormat returns the index of the format string, registering the string in the
                // workbook first if it isn't there yet.
                dateStyle.DataFormat = m_workbook.CreateDataFormat().GetFormat("yyyy-mm-dd");
                m_dateStyles[baseStyle.Index] = dateStyle;
            }
            return dateStyle;
        }
    }

    /// <summary>
    /// Holds no state beyond the NPOI sheet, so two wrappers over the same sheet see each other's
    /// changes.
    /// </summary>
    public class ExcelSheet : Interface.ISheet
    {
        private ExcelOper m_oper;
        private NSheet m_sheet;

        public ExcelSheet(ExcelOper oper, NSheet sheet)
        {
            m_oper = oper;
            m_sheet = sheet;
        }

        public Interface.ICell[] GetAllCells()
        {
            List<Interface.ICell> cells = new List<Interface.ICell>();
            // Only rows and cells that physically exist are visited, row by row, so cells that
            // were never written are absent from the result.
            foreach (NRow row in m_sheet)
            {
                foreach (NCell cell in row.Cells)
                {
                    cells.Add(new ExcelCell(m_oper, cell));
                }
            }
            return cells.ToArray();
        }

        public Interface.IRow GetRow(int rowIndex)
        {
            // Missing rows are created, so even a caller that only reads adds an empty row to the
            // sheet.
            NRow row = m_sheet.GetRow(rowIndex) ?? m_sheet.CreateRow(rowIndex);
            return new ExcelRow(m_oper, row);
        }

        /// <summary>
        /// Opens a gap of count rows at rowIndex and can format the new rows from formatRow. For
        /// example, with rows 0 to 5 present, InsertRow(4, 2, …) moves rows 4 and 5 to 6 and 7,
        /// then creates new rows 4 and 5.
        /// </summary>
        public bool InsertRow(int rowIndex, int count, Interface.IRow formatRow)
        {
            // When rowIndex is past the last row, nothing lies below it, so rows are only created.
            if (rowIndex <= m_sheet.LastRowNum)
            {
                // The flags copy the moved rows' heights and leave the heights at the vacated
                // positions as they were.
                m_sheet.ShiftRows(rowIndex, m_sheet.LastRowNum, count, true, false);
            }
            // Only an ExcelRow can supply formatting; any other IRow, or null, leaves the new rows
            // unformatted.
            NRow format = (formatRow as ExcelRow)?.m_row;
            for (int i = rowIndex; i < rowIndex + count; i++)
            {
                NRow row = m_sheet.CreateRow(i);
                if (format == null)
                {
                    continue;
                }
                //新行采用格式行的行高及单元格样式
                row.Height = format.Height;
                foreach (NCell cell in format.Cells)
                {
                    // Only styles are copied, not values, so the new cells start blank; columns
                    // with no cell in the format row get no cell.
                    row.CreateCell(cell.ColumnIndex).CellStyle = cell.CellStyle;
                }
            }
            return true;
        }
    }

    public class ExcelRow : Interface.IRow
    {
        private ExcelOper m_oper;
        /// <summary>
        /// Internal so that ExcelSheet.InsertRow can reach the NPOI row behind a format row.
        /// </summary>
        internal NRow m_row;

        public ExcelRow(ExcelOper oper, NRow row)
        {
            m_oper = oper;
            m_row = row;
        }

        public bool SetValue(int columnIndex, object value)
        {
            // Creates the cell when the column has none, then uses the shared WriteCell so dates
            // get the cached date style.
            NCell cell = m_row.GetCell(columnIndex) ?? m_row.CreateCell(columnIndex);
            return m_oper.WriteCell(cell, value);
        }
    }

    public class ExcelCell : Interface.ICell
    {
        private ExcelOper m_oper;
        private NCell m_cell;

        public ExcelCell(ExcelOper oper, NCell cell)
        {
            m_oper = oper;
            m_cell = cell;
        }

        public string GetString()
        {
            // The text follows NPOI's rendering for the cell's type, not a formatted display value
            // chosen here.
            return m_cell.ToString();
        }

        public bool SetValue(object value)
        {
            return m_oper.WriteCell(m_cell, value);
        }

        public int GetRowIndex()
        {
            return m_cell.RowIndex;
        }

        public int GetColumnIndex()
        {
            return m_cell.ColumnIndex;
        }

        public Interface.ISheet GetAttachSheet()
        {
            // The new sheet wrapper shares this cell's ExcelOper, so writes through it use the
            // same date-style cache.
            return new ExcelSheet(m_oper, m_cell.Sheet);
        }
    }
}
