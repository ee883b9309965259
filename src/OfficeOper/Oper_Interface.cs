/*
 * Format-neutral contracts that the report code works against. IOfficeOper carries the shared
 * refresh and save calls. IExcelOper and IWordOper add navigation into sheets, or into bookmarks,
 * tables and charts. IOfficeObject is an empty marker shared by the editable objects. Changes made
 * through these objects stay in memory until the owning IOfficeOper's Save.
 */
using System.Collections.Generic;
using System.Drawing;

namespace BELNEZA.OfficeOper.Interface
{
    public interface IOfficeObject
    {
    }

    public interface IOfficeOper
    {
        OfficeOperType GetOfficeType();
        /// <summary>
        /// Implementations for formats that have no fields or formulas return true and do nothing.
        /// </summary>
        bool RefreshField();
        bool RefreshFormula();
        bool Save();
    }

    public interface IExcelOper : IOfficeOper
    {
        string[] GetAllSheetName();
        ISheet GetSheet(string sheetName);
    }

    public interface ISheet
    {
        ICell[] GetAllCells();
        IRow GetRow(int rowIndex);
        bool InsertRow(int rowIndex, int count, IRow formatRow);
    }

    public interface IRow
    {
        bool SetValue(int columnIndex, object value);
    }

    public interface ICell : IOfficeObject
    {
        string GetString();
        bool SetValue(object value);
        int GetRowIndex();
        int GetColumnIndex();
        ISheet GetAttachSheet();
    }

    public interface IWordOper : IOfficeOper
    {
        IBookmark[] GetAllBookmarks();
        ITable[] GetAllTables();
        IChartData[] GetAllChartData();
    }

    public interface IBookmark : IOfficeObject
    {
        string GetMarkText();
        bool SetMarkText(string text);
        bool SetImage(Image image, int width, int height);
    }

    public interface ITable : IOfficeObject
    {
        string GetDescription();
        bool SetCellFillColor(int rowIndex, int colIndex, Color color);
        bool AppendRow(List<string> values, int formatRowIndex);
        bool RemoveRow(int rowIndex);
    }

    public interface IChartData : IOfficeObject
    {
        string GetDescription();
        int GetSeriesCount();
        /// <summary>
        /// Bind and SetXAxisRange edit a cached copy of the chart; SaveData writes that copy back
        /// into the document.
        /// </summary>
        bool Bind(int seriesIndex, List<string> xValues, List<string> yValues);
        bool SetXAxisRange(double min, double max);
        bool SaveData();
    }
}
