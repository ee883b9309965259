/*
 * Wraps an NPOI .docx document. WordOper reads the file into memory and collects bookmarks, tables
 * and embedded charts, including those inside top-level table cells, as wrapper objects. Bookmark
 * and table-row text edits share ReplaceRunsText, which keeps the first run's formatting. Chart
 * wrappers parse their chart part's XML into a private XDocument, edit it with LINQ to XML, and
 * write it back through SaveData. Nothing reaches disk until WordOper.Save rewrites the file at
 * its original path.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NPOI.OpenXml4Net.OPC;
using NPOI.OpenXmlFormats.Dml.WordProcessing;
using NPOI.OpenXmlFormats.Wordprocessing;
using NPOI.Util;
using NPOI.XWPF.UserModel;
using BELNEZA.OfficeOper.Interface;

namespace BELNEZA.OfficeOper.Word
{
    public class WordOper : IWordOper
    {
        private static readonly XNamespace RELATIONSHIP = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        private string m_filePath;
        private XWPFDocument m_document;

        public WordOper(string filePath)
        {
            m_filePath = filePath;
            //读入后关闭文件，保存时才能写回同一路径
            using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                m_document = new XWPFDocument(stream);
            }
        }

        public OfficeOperType GetOfficeType()
        {
            return OfficeOperType.WordOper;
        }

        /// <summary>
        /// Has an effect only once Save writes the document.
        /// </summary>
        public bool RefreshField()
        {
            //打开文档时由Word更新域
            m_document.EnforceUpdateFields();
            return true;
        }

        public bool RefreshFormula()
        {
            //Word没有公式
            return true;
        }

        public bool Save()
        {
            // FileMode.Create truncates the file, which works because the constructor already
            // closed its read stream.
            using (FileStream stream = new FileStream(m_filePath, FileMode.Create, FileAccess.Write))
            {
                m_document.Write(stream);
            }
            return true;
        }

        public IBookmark[] GetAllBookmarks()
        {
            List<IBookmark> bookmarks = new List<IBookmark>();
            foreach (XWPFParagraph paragraph in GetAllParagraphs())
            {
                // A bookmark whose start is in this paragraph yields one object; its end is
                // searched for in the same paragraph only.
                foreach (CT_Bookmark start in paragraph.GetCTP().GetBookmarkStartList())
                {
                    bookmarks.Add(new WordBookmark(paragraph, start.id));
                }
            }
            return bookmarks.ToArray();
        }

        public ITable[] GetAllTables()
        {
            // Only tables directly in the body are listed; tables nested in cells aren't.
            return m_document.Tables.Select(table => (ITable)new WordTable(table)).ToArray();
        }

        public IChartData[] GetAllChartData()
        {
            List<IChartData> charts = new List<IChartData>();
            foreach (XWPFParagraph paragraph in GetAllParagraphs())
            {
                foreach (XWPFRun run in paragraph.Runs)
                {
                    foreach (CT_Drawing drawing in run.GetCTR().GetDrawingList())
                    {
                        //嵌入式与浮动式图形
                        var graphics = drawing.GetInlineList().Select(inline => new { inline.docPr, inline.graphic })
                            .Concat(drawing.GetAnchorList().Select(anchor => new { anchor.docPr, anchor.graphic }));
                        foreach (var graphic in graphics)
                        {
                            // graphicData's Any holds raw XML strings, so each one is parsed to
                            // find a chart reference and its relationship id.
                            foreach (string any in graphic.graphic.graphicData.Any)
                            {
                                XElement element = XElement.Parse(any);
                                XAttribute relationId = element.Attribute(RELATIONSHIP + "id");
                                if (element.Name.LocalName == "chart" && relationId != null)
                                {
                                    // The id is resolved against the main document part's
                                    // relations, and the resolved part is the chart XML itself.
                                    PackagePart part = m_document.GetRelationById(relationId.Value).GetPackagePart();
                                    charts.Add(new WordChartData(graphic.docPr, part));
                                }
                            }
                        }
                    }
                }
            }
            return charts.ToArray();
        }

        //正文段落及表格单元格中的段落
        private List<XWPFParagraph> GetAllParagraphs()
        {
            // Body paragraphs come first, then cell paragraphs table by table and row by row; only
            // one level of tables is visited.
            List<XWPFParagraph> paragraphs = new List<XWPFParagraph>(m_document.Paragraphs);
            foreach (XWPFTable table in m_document.Tables)
            {
                foreach (XWPFTableRow row in table.Rows)
                {
                    foreach (XWPFTableCell cell in row.GetTableCells())
                    {
                        paragraphs.AddRange(cell.Paragraphs);
                    }
                }
            }
            return paragraphs;
        }

        //保留第一个文本段的格式并替换其文本，删除其余文本段
        internal static void ReplaceRunsText(XWPFParagraph paragraph, List<XWPFRun> runs, string text)
        {
            // runs must be non-empty and belong to paragraph. Position 0 overwrites the first
            // run's first text, so a marker split over several runs collapses into one run with
            // the new text and the first run's formatting.
            runs[0].SetText(text, 0);
            for (int i = runs.Count - 1; i > 0; i--)
            {
                // The index is looked up again for each removal because every removal shifts
                // positions in paragraph.Runs.
                paragraph.RemoveRun(paragraph.Runs.IndexOf(runs[i]));
            }
        }
    }

    public class WordBookmark : IBookmark
    {
        private XWPFParagraph m_paragraph;
        private string m_id;

        /// <summary>
        /// The runs are found again on every call, so each call sees text edited by an earlier one.
        /// </summary>
        public WordBookmark(XWPFParagraph paragraph, string id)
        {
            m_paragraph = paragraph;
            m_id = id;
        }

        //书签开始与结束之间的文本段
        private List<XWPFRun> GetMarkRuns()
        {
            List<XWPFRun> runs = new List<XWPFRun>();
            CT_P ctp = m_paragraph.GetCTP();
            bool inside = false;
            // Items and ItemsElementName are parallel lists: the name at i tells the element type
            // of Items[i], which is what makes the casts valid. Runs are collected only after the
            // matching start and up to the matching end. If the end is in another paragraph,
            // collection runs to this paragraph's end. Runs wrapped in other elements, such as
            // hyperlinks, aren't collected.
            for (int i = 0; i < ctp.Items.Count; i++)
            {
                ParagraphItemsChoiceType itemType = ctp.ItemsElementName[i];
                if (itemType == ParagraphItemsChoiceType.bookmarkStart && ((CT_Bookmark)ctp.Items[i]).id == m_id)
                {
                    inside = true;
                }
                else if (itemType == ParagraphItemsChoiceType.bookmarkEnd && ((CT_MarkupRange)ctp.Items[i]).id == m_id)
                {
                    break;
                }
                else if (inside && itemType == ParagraphItemsChoiceType.r)
                {
                    runs.Add(m_paragraph.GetRun((CT_R)ctp.Items[i]));
                }
            }
            return runs;
        }

        public string GetMarkText()
        {
            // An empty bookmark gives an empty string.
            return string.Concat(GetMarkRuns().Select(run => run.Text));
        }

        public bool SetMarkText(string text)
        {
            List<XWPFRun> runs = GetMarkRuns();
            if (runs.Count == 0)
            {
                // With no run there is no formatting to keep, so a bookmark with no runs can't be
                // set.
                return false;
            }
            WordOper.ReplaceRunsText(m_paragraph, runs, text);
            return true;
        }

        public bool SetImage(Image image, int width, int height)
        {
            List<XWPFRun> runs = GetMarkRuns();
            if (runs.Count == 0)
            {
                return false;
            }
            // The picture is added to the first bookmarked run; that run's text is not removed
            // here.
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                // The image is re-encoded as PNG to match the type and name given to AddPicture,
                // and the rewind lets AddPicture read from the start.
                stream.Position = 0;
                // width and height pass through Units.ToEMU, so 120 becomes 120 × 12700 EMU. They
                // set a display size that doesn't depend on the bitmap's pixel size.
                runs[0].AddPicture(stream, (int)PictureType.PNG, "image.png", Units.ToEMU(width), Units.ToEMU(height));
            }
            return true;
        }
    }

    public class WordTable : ITable
    {
        private XWPFTable m_table;

        public WordTable(XWPFTable table)
        {
            m_table = table;
        }

        public string GetDescription()
        {
            return m_table.TableDescription;
        }

        public bool SetCellFillColor(int rowIndex, int colIndex, Color color)
        {
            XWPFTableCell cell = m_table.GetRow(rowIndex)?.GetCell(colIndex);
            if (cell == null)
            {
                return false;
            }
            // Alpha is dropped, and RGB becomes six uppercase hex digits; for example, (0x12,
            // 0xAB, 0xEF) gives "12ABEF".
            cell.SetColor(string.Format("{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B));
            return true;
        }

        public bool AppendRow(List<string> values, int formatRowIndex)
        {
            //复制格式行到表尾
            XWPFTableRow row = m_table.GetRow(formatRowIndex).CloneRow();
            // Values fill the cells left to right. Values beyond the row's cell count are dropped,
            // and cells beyond the values keep the format row's text.
            List<XWPFTableCell> cells = row.GetTableCells();
            for (int i = 0; i < values.Count && i < cells.Count; i++)
            {
                // Only each cell's first paragraph is rewritten; a paragraph with no runs gets one
                // so ReplaceRunsText has a run to keep.
                XWPFParagraph paragraph = cells[i].Paragraphs[0];
                if (paragraph.Runs.Count == 0)
                {
                    paragraph.CreateRun();
                }
                // A copy of the run list is passed because ReplaceRunsText removes from
                // paragraph.Runs while it reads runs.
                WordOper.ReplaceRunsText(paragraph, new List<XWPFRun>(paragraph.Runs), values[i]);
            }
            return true;
        }

        public bool RemoveRow(int rowIndex)
        {
            return m_table.RemoveRow(rowIndex);
        }
    }

    /// <summary>
    /// Holds a parsed copy of one chart part. GetSeriesCount, Bind and SetXAxisRange read and edit
    /// only that copy, and nothing reaches the part until SaveData.
    /// </summary>
    public class WordChartData : IChartData
    {
        private static readonly XNamespace CHART = "http://schemas.openxmlformats.org/drawingml/2006/chart";
        private CT_NonVisualDrawingProps m_docPr;
        private PackagePart m_part;
        private XDocument m_chart;

        public WordChartData(CT_NonVisualDrawingProps docPr, PackagePart part)
        {
            m_docPr = docPr;
            m_part = part;
            using (Stream stream = part.GetInputStream())
            {
                // Loaded once here, so content written to the part after construction isn't seen.
                m_chart = XDocument.Load(stream);
            }
        }

        public string GetDescription()
        {
            return m_docPr.descr;
        }

        public int GetSeriesCount()
        {
            // Counts series across all chart types in the part in document order, which is the
            // same order Bind's seriesIndex uses.
            return m_chart.Descendants(CHART + "ser").Count();
        }

        public bool Bind(int seriesIndex, List<string> xValues, List<string> yValues)
        {
            // ElementAtOrDefault gives null for a negative or too-large index, and that returns
            // false.
            XElement series = m_chart.Descendants(CHART + "ser").ElementAtOrDefault(seriesIndex);
            if (series == null)
            {
                return false;
            }
            // cat/val are read for category-style series and xVal/yVal for scatter-style ones. The
            // && skips the y update after a failed x update, but a successful x update stays in
            // place when the y update fails.
            return SetPoints(series.Element(CHART + "cat") ?? series.Element(CHART + "xVal"), xValues)
                && SetPoints(series.Element(CHART + "val") ?? series.Element(CHART + "yVal"), yValues);
        }

        //替换数据缓存中的点及点数
        private bool SetPoints(XElement data, List<string> values)
        {
            // Uses the first ptCount under the element, which is the first string or number cache.
            // For example, values "1","2","3" replace the old points with ptCount val=3 followed
            // by pt idx 0, 1 and 2.
            XElement ptCount = data?.Descendants(CHART + "ptCount").FirstOrDefault();
            if (ptCount == null)
            {
                return false;
            }
            ptCount.Parent.Elements(CHART + "pt").Remove();
            ptCount.SetAttributeValue("val", values.Count);
            ptCount.AddAfterSelf(values.Select((value, index) =>
                new XElement(CHART + "pt", new XAttribute("idx", index), new XElement(CHART + "v", value))));
            return true;
        }

        public bool SetXAxisRange(double min, double max)
        {
            //水平轴：位置在底部或顶部的坐标轴
            XElement axis = m_chart.Descendants(CHART + "plotArea").Elements()
                .FirstOrDefault(element => (string)element.Element(CHART + "axPos")?.Attribute("val") == "b"
                                        || (string)element.Element(CHART + "axPos")?.Attribute("val") == "t");
            // The axis must have scaling with an orientation. Old max and min are removed so
            // repeated calls don't duplicate them. The new ones go right after orientation in
            // max-then-min order, as the chart schema sequence requires; a double such as 3.0 is
            // written as "3".
            XElement orientation = axis?.Element(CHART + "scaling")?.Element(CHART + "orientation");
            if (orientation == null)
            {
                return false;
            }
            orientation.Parent.Elements(CHART + "max").Remove();
            orientation.Parent.Elements(CHART + "min").Remove();
            orientation.AddAfterSelf(new XElement(CHART + "max", new XAttribute("val", max)),
                                     new XElement(CHART + "min", new XAttribute("val", min)));
            return true;
        }

        public bool SaveData()
        {
            // Replaces the part's content with the serialised copy, so call it after all edits to
            // this chart.
            using (Stream stream = m_part.GetOutputStream())
            {
                m_chart.Save(stream);
            }
            return true;
        }
    }
}
