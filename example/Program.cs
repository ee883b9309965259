/*
 * Builds one in-memory report data object holding named values (a name, a header colour and a
 * drawn logo) and two tables, Sales and Trend. It then fills an Excel template and a Word
 * template, both taken from a templates folder beside the program, and writes the results to an
 * output folder. The program exits with 1 at the first failure and with 0 once both files are
 * written.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using BELNEZA.Report;
using BELNEZA.Report.DataModel;

namespace BELNEZA.Report.Example
{
    class Program
    {
        static int Main(string[] args)
        {
            // The output folder is the first argument, or the current directory if none is given.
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
            data.KeyMap["HeaderColor"] = Color.LightSkyBlue;
            data.KeyMap["Logo"] = DrawLogo();
            DataTable trend = data.AttachDataSet.Tables.Add("Trend");
            trend.Columns.Add("Month", typeof(int));
            trend.Columns.Add("Count", typeof(int));
            trend.Rows.Add(1, 12);
            trend.Rows.Add(2, 18);
            trend.Rows.Add(3, 15);

            foreach (string name in new[] { "report.xlsx", "report.docx" })
            {
                Report report = new Report();
                string outPath = Path.Combine(outDir, name);
                // Export runs only if the template was applied; either failure ends the program
                // with code 1, keeping any file already written.
                if (!report.ApplyTemplate(Path.Combine(templateDir, name)) || !report.Export(outPath, data))
                {
                    Console.WriteLine("export failed: " + outPath);
                    return 1;
                }
                Console.WriteLine("wrote " + Path.GetFullPath(outPath));
            }
            return 0;
        }

        //画一个简单的标志图片
        static Bitmap DrawLogo()
        {
            // The bitmap is 120 by 60 pixels and is returned undisposed, because the data's KeyMap
            // keeps it for the exports.
            Bitmap logo = new Bitmap(120, 60);
            using (Graphics graphics = Graphics.FromImage(logo))
            {
                graphics.Clear(Color.White);
                graphics.FillEllipse(Brushes.SteelBlue, 10, 10, 40, 40);
                graphics.FillRectangle(Brushes.Orange, 60, 15, 50, 30);
            }
            return logo;
        }
    }
}
