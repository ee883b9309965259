/*
 * End-to-end tests of spreadsheet export. Each test builds in-memory report data, runs Report over
 * a template to write a new file in a per-run temp folder, then reopens the output with NPOI and
 * checks cell text, types and formulas. SalesData and Export are shared with the document-export
 * tests. TryParseMethod's rejection of malformed markers is tested directly.
 */
using System;
using System.Data;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using BELNEZA.Report.DataModel;
using Xunit;

namespace BELNEZA.Report.Tests
{
    public class ExcelReportTests
    {
        /// <summary>
        /// Evaluated once per test process, so the tests here share one fresh folder; most output
        /// names add their own GUIDs to avoid clashes.
        /// </summary>
        private static readonly string m_outDir = Path.Combine(Path.GetTempPath(), "belneza-tests-" + Guid.NewGuid().ToString("N"));

        internal static string TemplatePath(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates", name);
        }

        internal static RepMemoryData SalesData()
        {
            // Adds key Name and a Sales table whose three rows give East 300 (100 + 200) and West
            // 50; the assertions below rely on these numbers.
            RepMemoryData data = new RepMemoryData();
            data.KeyMap["Name"] = "Northwind";
            DataTable sales = data.AttachDataSet.Tables.Add("Sales");
            sales.Columns.Add("Region", typeof(string));
            sales.Columns.Add("Amount", typeof(double));
            sales.Rows.Add("East", 100);
            sales.Rows.Add("West", 50);
            sales.Rows.Add("East", 200);
            return data;
        }

        //经由Report套用模板导出，返回导出文件路径
        internal static string Export(string templatePath, string outName, RepMemoryData data)
        {
            Directory.CreateDirectory(m_outDir);
            string outPath = Path.Combine(m_outDir, outName);
            Report report = new Report();
            // Fails the calling test at once when either step reports failure.
            Assert.True(report.ApplyTemplate(templatePath));
            Assert.True(report.Export(outPath, data));
            return outPath;
        }

        private static IWorkbook ExportShippedTemplate()
        {
            string outPath = Export(TemplatePath("report.xlsx"), Guid.NewGuid().ToString("N") + ".xlsx", SalesData());
            using (FileStream stream = File.OpenRead(outPath))
            {
                // The whole workbook is read before the stream closes, so the returned workbook
                // stays usable.
                return WorkbookFactory.Create(stream);
            }
        }

        private static string Text(ISheet sheet, int row, int col)
        {
            // A missing row or cell throws, so the test fails with an exception instead of an
            // assertion message.
            return sheet.GetRow(row).GetCell(col).ToString();
        }

        [Fact]
        public void FillKeyReplacesMarkerInsideCellOnEverySheet()
        {
            IWorkbook book = ExportShippedTemplate();
            // Checking two sheets confirms the marker is replaced inside surrounding text on each
            // sheet.
            Assert.Equal("Report for Northwind", Text(book.GetSheet("Report"), 0, 0));
            Assert.Equal("Prepared for Northwind", Text(book.GetSheet("Info"), 0, 0));
        }

        [Fact]
        public void FillTableWritesSortedRowsAndMovesContentBelow()
        {
            ISheet sheet = ExportShippedTemplate().GetSheet("Report");
            // The expected order differs from the insertion order (East 100, West 50, East 200).
            // Data lands on rows 4 to 6, indexes 3 to 5, with amounts kept as numeric cells.
            string[,] expected = { { "East", "200" }, { "East", "100" }, { "West", "50" } };
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(expected[i, 0], Text(sheet, 3 + i, 0));
                Assert.Equal(CellType.Numeric, sheet.GetRow(3 + i).GetCell(1).CellType);
                Assert.Equal(expected[i, 1], Text(sheet, 3 + i, 1));
            }
            //原第6行的合计下移两行
            Assert.Equal("Total", Text(sheet, 7, 0));
        }

        [Fact]
        public void FillTimeWritesShortDate()
        {
            // The date is read before and after the export, so a run that crosses midnight still
            // passes.
            string before = DateTime.Now.ToShortDateString();
            string value = Text(ExportShippedTemplate().GetSheet("Report"), 1, 0);
            Assert.Contains(value, new[] { before, DateTime.Now.ToShortDateString() });
        }

        [Fact]
        public void CountSumWritesCountAndSumPerGroup()
        {
            // East has two rows summing 300 and West one row of 50, which gives this text.
            Assert.Equal("East:2笔/300元,West:1笔/50元", Text(ExportShippedTemplate().GetSheet("Report"), 8, 0));
        }

        [Fact]
        public void FormulaOverFilledColumnIsRecalculated()
        {
            ICell total = ExportShippedTemplate().GetSheet("Report").GetRow(7).GetCell(1);
            // The formula covers the filled rows, and the value 100 + 200 + 50 = 350 shows it was
            // recalculated, not left from the template.
            Assert.Equal("SUM(B4:B7)", total.CellFormula);
            Assert.Equal(350, total.NumericCellValue);
        }

        [Fact]
        public void ApplyTemplateOfMissingFileFails()
        {
            Assert.False(new Report().ApplyTemplate(Path.Combine(m_outDir, "missing.xlsx")));
        }

        [Fact]
        public void MissingKeyAndUnknownMethodLeaveCellsAsTheyWere()
        {
            Directory.CreateDirectory(m_outDir);
            string templatePath = Path.Combine(m_outDir, "markers.xlsx");
            // Builds its own template so it controls exactly which markers exist: one names a key
            // absent from KeyMap, the other a method that doesn't exist.
            XSSFWorkbook template = new XSSFWorkbook();
            IRow row = template.CreateSheet("S").CreateRow(0);
            row.CreateCell(0).SetCellValue("[Method=Excel_FillKey Value=Missing]");
            row.CreateCell(1).SetCellValue("[Method=Excel_Nothing Value=Name]");
            using (FileStream stream = File.Create(templatePath))
            {
                template.Write(stream);
            }

            string outPath = Export(templatePath, "markers-out.xlsx", SalesData());
            using (FileStream stream = File.OpenRead(outPath))
            {
                ISheet sheet = WorkbookFactory.Create(stream).GetSheet("S");
                // Both markers are expected back unchanged.
                Assert.Equal("[Method=Excel_FillKey Value=Missing]", Text(sheet, 0, 0));
                Assert.Equal("[Method=Excel_Nothing Value=Name]", Text(sheet, 0, 1));
            }
        }

        [Theory]
        [InlineData("[Value=Name]")]
        [InlineData("[Method=Excel_FillKey]")]
        [InlineData("a] [Method=Excel_FillKey Value=Name")]
        [InlineData("[Value=Name Method=Excel_FillKey]")]
        public void TryParseMethodRefusesMalformedMarker(string source)
        {
            string method, name, value;
            int start, end;
            // The cases are: no Method, no Value, a closing bracket before the opening one, and
            // Value before Method; each must be refused.
            Assert.False(BELNEZA.Report.Method.BaseMethod.TryParseMethod(source, out method, out name, out value, out start, out end));
        }
    }
}
