/*
 * A single entry point, reached through the static Instance, that opens a file as a spreadsheet or
 * word-processing wrapper chosen by its extension.
 */
using System;
using System.IO;
using BELNEZA.OfficeOper.Interface;
using BELNEZA.OfficeOper.Excel;
using BELNEZA.OfficeOper.Word;

namespace BELNEZA.OfficeOper
{
    public class OfficeFactory
    {
        private OfficeFactory() { }

        /// <summary>
        /// 按扩展名打开文件，不支持的格式或打开失败返回null
        /// </summary>
        public IOfficeOper OpenFile(string filePath, OperType operType)
        {
            // The extension is lowercased, so ".XLSX" and ".xlsx" both open; ".doc" and any other
            // extension give null.
            string extension = Path.GetExtension(filePath).ToLowerInvariant();
            try
            {
                switch (extension)
                {
                    case ".xls":
                    case ".xlsx":
                        return new ExcelOper(filePath);
                    case ".docx":
                        return new WordOper(filePath);
                    default:
                        return null;
                }
            }
            catch (Exception)
            {
                // Constructor failures, such as a missing or unreadable file, also come back as
                // null, so callers can't tell them from an unsupported extension.
                return null;
            }
        }

        public static OfficeFactory Instance = new OfficeFactory();
    }
}
