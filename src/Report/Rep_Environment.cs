using System;

namespace BELNEZA.Report.Environment
{
    /// <summary>
    /// MemoryData is the only member. Zero has no named member.
    /// </summary>
    public enum ReportDataType
    {
        MemoryData = 1
    }

    /// <summary>
    /// Excel methods are numbered from 1 and Word methods from 101. Unknow is zero, so an unset
    /// value reads as unknown.
    /// </summary>
    public enum MethodType
    {
        #region Base
        /// <summary>
        /// 未知类型
        /// </summary>
        Unknow = 0,

        /// <summary>
        /// Excel提取键值
        /// </summary>
        Excel_FillKey = 1,

        /// <summary>
        /// Excel填充列表
        /// </summary>
        Excel_FillTable = 2,

        /// <summary>
        /// Excel 填充时间
        /// </summary>
        Excel_FillTime = 3,

        /// <summary>
        /// 填写合计
        /// </summary>
        Excel_CountSum = 4,

        /// <summary>
        /// Word 写入键值
        /// </summary>
        Word_FillKey = 101,

        /// <summary>
        /// Word写入列表，每一行一个表
        /// </summary>
        Word_FillTable = 102,

        /// <summary>
        /// word 写入时间
        /// </summary>
        Word_FillTime = 103,

        /// <summary>
        /// Word 按照变量更改填写区域颜色
        /// </summary>
        Word_FillColor = 104,

        /// <summary>
        /// Word 按照数据变量填充图表
        /// </summary>
        Word_FillSeries = 105,

        /// <summary>
        /// 向图片写数据
        /// </summary>
        Word_FillImage = 106,
        #endregion

    }


    public enum TimeDispMode
    {
        All = 0,
        ShortTime = 1,
        LongTime = 2,
        ShortDate = 3,
        LongDate = 4,
        HMTime = 5,
    }
}
