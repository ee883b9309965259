using System;
using System.Data;
using System.IO;
using BELNEZA.Report;
using BELNEZA.Report.DataModel;

namespace BELNEZA.Report.Example
{
    class Program
    {
        static int Main(string[] args)
        {
            string outDir = args.Length > 0 ? args[0] : ".";
            Directory.CreateDirectory(outDir);
            //模板放在程序旁的templates目录下
            string templateDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates");

            RepMemoryData data = new RepMemoryData();
            data.KeyMap["Name"] = "Northwind";
            DataTable sales = data.AttachDataSet.Tables.Add("Sales");
            sales.Columns.Add("Region", typeof(string));
            sales.Columns.Add("Amount", typeof(double));
            sales.Rows.Add("East", 100);
            sales.Rows.Add("West", 50);
            sales.Rows.Add("East", 200);

            Report report = new Report();
            string outPath = Path.Combine(outDir, "report.xlsx");
            if (!report.ApplyTemplate(Path.Combine(templateDir, "report.xlsx")) || !report.Export(outPath, data))
            {
                Console.WriteLine("export failed: " + outPath);
                return 1;
            }
            Console.WriteLine("wrote " + Path.GetFullPath(outPath));
            return 0;
        }
    }
}
