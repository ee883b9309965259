/*
 * End-to-end tests of document export. They run the shipped .docx template through Report with
 * sales data plus a colour, an image and a Trend table. They then reopen the result with NPOI to
 * check bookmark text, the table, cell shading, chart caches and the placed picture. One test
 * first rewrites a bookmark marker through OfficeFactory and IWordOper to try other time
 * parameters.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NPOI.OpenXmlFormats.Dml.WordProcessing;
using NPOI.XWPF.UserModel;
using BELNEZA.OfficeOper;
using BELNEZA.OfficeOper.Interface;
using BELNEZA.Report.DataModel;
using Xunit;

namespace BELNEZA.Report.Tests
{
    public class WordReportTests
    {
        private static readonly XNamespace CHART = "http://schemas.openxmlformats.org/drawingml/2006/chart";

        private static RepMemoryData WordData()
        {
            RepMemoryData data = ExcelReportTests.SalesData();
            // HeaderColor and Logo feed the shading and image markers, and the bitmap is 8×4
            // pixels. Trend supplies months 1 to 3 with counts 12, 18 and 15 for the chart.
            data.KeyMap["HeaderColor"] = Color.FromArgb(0x12, 0xAB, 0xEF);
            data.KeyMap["Logo"] = new Bitmap(8, 4);
            DataTable trend = data.AttachDataSet.Tables.Add("Trend");
            trend.Columns.Add("Month", typeof(int));
            trend.Columns.Add("Count", typeof(int));
            trend.Rows.Add(1, 12);
            trend.Rows.Add(2, 18);
            trend.Rows.Add(3, 15);
            return data;
        }

        private static XWPFDocument ExportShippedTemplate(RepMemoryData data)
        {
            // Reuses the spreadsheet tests' Export, so outputs go to the same temp folder.
            string outPath = ExcelReportTests.Export(ExcelReportTests.TemplatePath("report.docx"), Guid.NewGuid().ToString("N") + ".docx", data);
            using (FileStream stream = File.OpenRead(outPath))
            {
                return new XWPFDocument(stream);
            }
        }

        [Fact]
        public void FillKeySetsBookmarkText()
        {
            Assert.Equal("Report for Northwind", ExportShippedTemplate(WordData()).Paragraphs[0].Text);
        }

        [Fact]
        public void FillTimeWritesLongDate()
        {
            string before = DateTime.Now.ToLongDateString();
            string text = ExportShippedTemplate(WordData()).Paragraphs[1].Text;
            Assert.Contains(text, new[] { "Date: " + before, "Date: " + DateTime.Now.ToLongDateString() });
        }

        //时间参数为数据键，或为显示方式加偏移时，取绑定的时间
        [Theory]
        [InlineData("ReportDate", "ReportDate", "G")]
        [InlineData("LongDate|1.00:00:00", "LongDate", "D")]
        public void FillTimeShowsBoundTime(string param, string key, string format)
        {
            // A private copy of the template is edited so the shipped file stays unchanged for the
            // other tests.
            string templatePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".docx");
            File.Copy(ExcelReportTests.TemplatePath("report.docx"), templatePath);
            IWordOper oper = (IWordOper)OfficeFactory.Instance.OpenFile(templatePath, OperType.OleIml32Oper);
            // Single fails the test unless exactly one bookmark contains the time marker. That
            // bookmark's text becomes a marker with the parameter under test and is saved before
            // the export.
            oper.GetAllBookmarks().Single(mark => mark.GetMarkText().Contains("Word_FillTime")).SetMarkText("[Method=Word_FillTime Value=" + param + "]");
            oper.Save();

            RepMemoryData data = WordData();
            DateTime bound = new DateTime(2020, 1, 2, 3, 4, 5);
            // Binds a fixed time under the key the parameter names, so the expected text doesn't
            // depend on the clock.
            data.KeyMap[key] = bound;
            string outPath = ExcelReportTests.Export(templatePath, Guid.NewGuid().ToString("N") + ".docx", data);
            using (FileStream stream = File.OpenRead(outPath))
            {
                // In both cases the expected text is the bound time itself in the given standard
                // format: "G" for a plain key and long date "D" for LongDate.
                Assert.Equal("Date: " + bound.ToString(format), new XWPFDocument(stream).Paragraphs[1].Text);
            }
        }

        [Fact]
        public void FillTableAppendsDataRowsAndRemovesFormatRow()
        {
            XWPFTable table = ExportShippedTemplate(WordData()).Tables[0];
            string[] rows = table.Rows.Select(row => string.Join(",", row.GetTableCells().Select(cell => cell.GetText()))).ToArray();
            // The header row comes first, then the data rows in the source table's order, with no
            // format row left over.
            Assert.Equal(new[] { "Region,Amount", "East,100", "West,50", "East,200" }, rows);
        }

        [Fact]
        public void FillColorShadesCell()
        {
            XWPFTable table = ExportShippedTemplate(WordData()).Tables[0];
            // FromArgb(0x12, 0xAB, 0xEF) is formatted as the hex string 12ABEF.
            Assert.Equal("12ABEF", table.GetRow(0).GetCell(1).GetColor());
        }

        [Fact]
        public void FillSeriesBindsMonthsAndCountsAndXAxisRange()
        {
            XWPFDocument document = ExportShippedTemplate(WordData());
            XDocument chart;
            // rId2 is the chart's relationship id in the shipped template.
            using (Stream stream = document.GetRelationById("rId2").GetPackagePart().GetInputStream())
            {
                chart = XDocument.Load(stream);
            }
            XElement series = chart.Descendants(CHART + "ser").Single();
            // Months fill the category cache and counts fill the value cache, each with three
            // points.
            Assert.Equal(new[] { "1", "2", "3" }, series.Element(CHART + "cat").Descendants(CHART + "v").Select(v => v.Value));
            Assert.Equal(new[] { "12", "18", "15" }, series.Element(CHART + "val").Descendants(CHART + "v").Select(v => v.Value));
            Assert.Equal("3", series.Element(CHART + "val").Descendants(CHART + "ptCount").Single().Attribute("val").Value);
            XElement scaling = chart.Descendants(CHART + "catAx").Single().Element(CHART + "scaling");
            // max and min must follow orientation in this order, as the chart schema requires.
            Assert.Equal(new[] { "orientation", "max", "min" }, scaling.Elements().Select(e => e.Name.LocalName));
            // The axis range is the months' span, 1 to 3.
            Assert.Equal("3", scaling.Element(CHART + "max").Attribute("val").Value);
            Assert.Equal("1", scaling.Element(CHART + "min").Attribute("val").Value);
        }

        [Fact]
        public void FillImagePlacesPictureOfAskedSizeAtBookmark()
        {
            XWPFParagraph paragraph = ExportShippedTemplate(WordData()).Paragraphs[2];
            Assert.Equal("", paragraph.Text);
            CT_Inline inline = paragraph.Runs.SelectMany(run => run.GetCTR().GetDrawingList()).Single().inline.Single();
            // The size comes from the marker's 120 and 60, each multiplied by 12700, not from the
            // bitmap's 8×4 pixels.
            Assert.Equal(120UL * 12700, (ulong)inline.extent.cx);
            Assert.Equal(60UL * 12700, (ulong)inline.extent.cy);
        }

        [Fact]
        public void MissingColorAndImageKeysLeaveDocumentAsItWas()
        {
            RepMemoryData data = WordData();
            data.KeyMap.Remove("HeaderColor");
            data.KeyMap.Remove("Logo");
            XWPFDocument document = ExportShippedTemplate(data);
            // Without the keys, no shading is added and the image marker's text stays in the
            // paragraph.
            Assert.Null(document.Tables[0].GetRow(0).GetCell(1).GetColor());
            Assert.Equal("[Method=Word_FillImage Value=Logo|120|60]", document.Paragraphs[2].Text);
        }
    }
}
