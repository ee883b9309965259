/*
 * Enumerations naming the file-access mode passed to OfficeFactory and the kind of document an
 * IOfficeOper reports.
 */
namespace BELNEZA.OfficeOper
{
    public enum OperType
    {
        /// <summary>
        /// 进程内打开、编辑并保存文件；此处无法运行Office自动化服务，由NPOI代替完成文件操作
        /// </summary>
        OleIml32Oper = 0
    }
}

namespace BELNEZA.OfficeOper.Interface
{
    public enum OfficeOperType
    {
        ExcelOper = 0,
        WordOper = 1
    }
}
