using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The Excel tool, run once on a workbook: ExcelProcess.ProcessExcel writes each table's XML (Assets/Temp),
    /// its JSON TextAsset (Assets/Resources/TextAsset) and the generated classes (Assets/Scripts) under the data
    /// folder, which stands for the project (these are the project's folders). Scripts only: the classes alone, so
    /// that a sheet for a class that does not exist yet can get it written first.
    /// </summary>
    public static class ExcelTool
    {
        public static void Run(string dataFolder, string workbook, bool scriptsOnly = false)
        {
            Engine.Reset(dataFolder);
            foreach (string folder in new[] { "Temp", "Scripts", "Resources/TextAsset" })
            {
                Directory.CreateDirectory(Path.Combine(Application.dataPath, folder));
            }
            ExcelProcess.ProcessExcel(workbook, scriptsOnly, 0, ExcelProcess.DataFileType.文档);
        }
    }
}
