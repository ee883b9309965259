/*
 * Produces a report by copying a template file, finding marker text in the copy and running the
 * matching actions against a data source. ApplyTemplate must succeed before Export. Export opens
 * the copy through OfficeFactory, has InitAllMethod collect markers and their carriers, attaches
 * the data source to each action and executes them in collection order. It then refreshes fields
 * and formulas once and saves. Excel markers come from cell text; Word markers come from bookmark
 * text and from table and chart descriptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using BELNEZA.Report.DataModel;
using BELNEZA.Report.Interface;
using BELNEZA.OfficeOper.Interface;

namespace BELNEZA.Report
{
    public class Report
    {
        protected string m_templatePath = "";
        protected List<IMethod> m_methodList = new List<IMethod>();
        protected IOfficeOper m_officeOpr;
        public bool ApplyTemplate(string templatePath)
        {
            if (!File.Exists(templatePath))
            {
                return false;
            }
            // Only an existing path is stored, so a failed call keeps the previous template.
            m_templatePath = templatePath;
            return true;
        }
        public bool Export(string exportFilePath,BasReportData source, BELNEZA.OfficeOper.OperType implType= BELNEZA.OfficeOper.OperType.OleIml32Oper)
        {
            //1 复制文件
            if (!File.Exists(m_templatePath))
            {
                return false;
            }
            // Overwrites any existing file at the export path. All later edits go to this copy;
            // the template itself is only copied.
            File.Copy(m_templatePath, exportFilePath,true);

            //2 初始化操作入口
            m_officeOpr = BELNEZA.OfficeOper.OfficeFactory.Instance.OpenFile(exportFilePath, implType);
            if (m_officeOpr == null)
            {
                return false;
            }

            //3 初始化方法
            m_methodList.Clear();
            // This fails when the document type is neither Excel nor Word or the typed handle is
            // missing. Markers that do not parse are simply left out.
            if (!InitAllMethod())
            {
                return false;
            }

            //4 挨各执行方法
            foreach (IMethod method in m_methodList)
            {
                //4.1 添加数据源
                method.AttachDS(source);
                //4.2 执行方法
                method.Execute();
            }

            //5 刷新域和公式，统一刷新优于各方法中刷新
            m_officeOpr.RefreshField();
            m_officeOpr.RefreshFormula();

            //6 保存并关闭文档
            m_officeOpr.Save();

            // True means the copy was processed and saved. It does not mean every action
            // succeeded, since the results of AttachDS and Execute are ignored.
            return true;
        }
        /// <summary>
        /// 初始化所有方法，并将方法添加到方法列表
        /// </summary>
        protected bool InitAllMethod()
        {
            //1 清空方法列表
            m_methodList.Clear();

            //2 初始化标记列表
            bool _success = false;
            // These are parallel lists: the marker at index i was read from the carrier at index
            // i, and CreateMethod needs the two together.
            List<string> markerList = new List<string>();
            List<IOfficeObject> markerDataList = new List<IOfficeObject>();

            //3 解析所有标记
            if (m_officeOpr.GetOfficeType() == OfficeOperType.ExcelOper)
            {
                // Both scans append to the lists; an unsupported office type leaves _success
                // false.
                _success = ParseAllMarkersByExcel(m_officeOpr as IExcelOper, markerList, markerDataList);
            }
            else if (m_officeOpr.GetOfficeType() == OfficeOperType.WordOper)
            {
                _success = ParseAllMarkersByWord(m_officeOpr as IWordOper, markerList, markerDataList);
            }
            if (!_success)
            {
                return false;
            }

            //4 根据标记及其数据创建方法，并添加到方法列表中
            for (int markerpos = 0; markerpos < markerList.Count && markerpos < markerDataList.Count; markerpos++)
            {
                // A null result means the text held no supported marker, which is common for Excel
                // because every non-empty cell is scanned.
                IMethod method = MethodFactory.Instance.CreateMethod(markerList[markerpos], markerDataList[markerpos], m_officeOpr);
                if (method != null)
                {
                    m_methodList.Add(method);
                }
            }

            return true;
        }
        /// <summary>
        /// 解析Excel中所有的标记及其载体
        /// </summary>
        protected bool ParseAllMarkersByExcel(IExcelOper oper, List<string> markerList, List<IOfficeObject> markerDataList)
        {
            if (oper == null)
            {
                return false;
            }
            string[] allSheetName = oper.GetAllSheetName();
            foreach (string sheetName in allSheetName)
            {
                ISheet sheet = oper.GetSheet(sheetName);
                if (sheet == null)
                {
                    continue;
                }
                // Every non-empty cell string becomes a candidate marker, and the factory discards
                // text without a valid marker.
                ICell[] markerCell = sheet.GetAllCells();
                foreach (ICell cell in markerCell)
                {
                    string markerString = cell.GetString();
                    if (string.IsNullOrEmpty(markerString))
                    {
                        continue;
                    }
                    markerList.Add(markerString);
                    markerDataList.Add(cell);
                }
            }
            return true;
        }
        /// <summary>
        /// 解析Word中所有的标记及其载体
        /// </summary>
        protected bool ParseAllMarkersByWord(IWordOper oper, List<string> markerList, List<IOfficeObject> markerDataList)
        {
            if (oper == null)
            {
                return false;
            }
            // Bookmarks are collected first, then tables, then charts, and this order fixes the
            // execution order in Export.
            IBookmark[] allBookmark = oper.GetAllBookmarks();
            foreach (IBookmark bookmark in allBookmark)
            {
                string bookmarkString = bookmark.GetMarkText();
                if (string.IsNullOrEmpty(bookmarkString))
                {
                    continue;
                }
                markerList.Add(bookmarkString);
                markerDataList.Add(bookmark);
            }
            ITable[] allTable = oper.GetAllTables();
            foreach (ITable table in allTable)
            {
                string markText = table.GetDescription();
                if (string.IsNullOrEmpty(markText))
                {
                    continue;
                }
                // A description may hold several markers separated by '&', each bound to the same
                // table, such as a fill marker and a color marker. They run in the order written.
                string[] arrText = markText.Split('&');
                foreach (string tbval in arrText)
                {
                    markerList.Add(tbval.Trim());
                    markerDataList.Add(table);
                }
            }
            IChartData[] allCharts = oper.GetAllChartData();
            foreach (IChartData chart in allCharts)
            {
                string markText = chart.GetDescription();
                if (string.IsNullOrEmpty(markText))
                {
                    continue;
                }
                string[] arrText = markText.Split('&');
                foreach (string tbval in arrText)
                {
                    markerList.Add(tbval.Trim());
                    markerDataList.Add(chart);
                }
            }
            return true;
        }

    }
}
