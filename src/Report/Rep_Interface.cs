/*
 * Contracts for report methods, which take a data source and execute; Excel methods also expose
 * the cell they are anchored to.
 */
using BELNEZA.OfficeOper.Interface;
using BELNEZA.Report.DataModel;
using BELNEZA.Report.Environment;

namespace BELNEZA.Report.Interface
{
    public interface IMethod
    {
        /// <summary>
        /// 采用附加数据源
        /// </summary>
        bool AttachDS(BasReportData dataSource);

        /// <summary>
        /// 执行方法
        /// </summary>
        bool Execute();
    }

    public interface IExcelMethod:IMethod
    {
        ICell GetAttachCell();
    }

    public interface IWordMethod:IMethod
    {
    }
}
