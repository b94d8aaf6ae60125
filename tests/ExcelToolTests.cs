/*
 * Writes a small workbook with EPPlus, runs Host.ExcelTool.Run on it and reads back what the tool
 * produced under the folder: JSON in Assets/Resources/TextAsset, XML in Assets/Temp and class
 * source in Assets/Scripts. The FarmLevel sheet becomes a list of records, and the SValue sheet
 * becomes one object.
 */
using System.IO;
using OfficeOpenXml;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ExcelToolTests
    {
        /// <summary>
        /// The layout ExcelProcess reads: the first worksheet is not read (the loop starts at index 1); in a table
        /// sheet row 1 marks a column, row 2 is its type, row 3 its field name (in the order of the class's
        /// fields), rows 4 on are records; the SValue sheet has TYPE / NAME / VALUE columns, one field a row (here with an
        /// unmarked column between TYPE and NAME, passed over).
        /// </summary>
        [Fact]
        public void WorkbookBecomesXmlJsonAndClasses()
        {
            string dir = Directory.CreateTempSubdirectory("excel").FullName;
            string workbook = Path.Combine(dir, "Data.xlsx");
            // The package is saved and disposed before Run, so the tool opens a finished file.
            using (var package = new ExcelPackage(new FileInfo(workbook)))
            {
                package.Workbook.Worksheets.Add("说明").Cells[1, 1].Value = "not read";
                var table = package.Workbook.Worksheets.Add("FarmLevel");
                // Array cells hold comma-separated items: "coin,diamond" is read as two strings,
                // and "200,5" as the ints 200 and 5.
                object[,] rows =
                {
                    { "建筑倍率", "食物倍率", "奖励类型", "奖励数量" },
                    { "int", "int", "string[]", "int[]" },
                    { "facRate", "foodRate", "rewardType", "rewardNumber" },
                    { 1, 1, "coin", "100" },
                    { 2, 3, "coin,diamond", "200,5" },
                };
                Fill(table, rows);
                var values = package.Workbook.Worksheets.Add("SValue");
                Fill(values, new object[,] { { "类型", null, "名字", "值" }, { "string", null, "string", "string" }, { "TYPE", null, "NAME", "VALUE" } });
                string[] names = { "productStackLimit", "adTimeInterval", "initCoin", "initDiamond", "maxOfflineMin", "minOfflineMin",
                    "offlineRewardRatio", "fullTruckRewardRatio", "AdCoolDown", "AdDiaGet", "ADCoinRatio", "BoostSecPerDiamond", "TruckOffline" };
                for (int i = 0; i < names.Length; i++)
                {
                    // Names ending in Ratio, except ADCoinRatio, are int[] set to 1,2,3. The rest
                    // are int set to 10 + i, so initCoin (i = 2) gets 12 and TruckOffline (i = 12)
                    // gets 22.
                    bool array = names[i].EndsWith("Ratio") && names[i] != "ADCoinRatio";
                    values.Cells[4 + i, 1].Value = array ? "int[]" : "int";
                    values.Cells[4 + i, 3].Value = names[i];
                    values.Cells[4 + i, 4].Value = array ? "1,2,3" : (10 + i).ToString();
                }
                package.Save();
            }

            Host.ExcelTool.Run(dir, workbook);

            var farmLevels = JsonUtility.FromJson<AllFarmLevel>(File.ReadAllText(Path.Combine(dir, "Assets/Resources/TextAsset/FarmLevel.json")));
            Assert.Equal(2, farmLevels.AllDatas.Count);
            Assert.Equal(3, farmLevels.AllDatas[1].foodRate);
            Assert.Equal(new[] { "coin", "diamond" }, farmLevels.AllDatas[1].rewardType);
            Assert.Equal(new[] { 200, 5 }, farmLevels.AllDatas[1].rewardNumber);
            // The XML copy is named after the sheet with _data appended and holds the same
            // records.
            Assert.Equal(2, SerilizationTool.XmlDeserilize<AllFarmLevel>("FarmLevel_data", Path.Combine(dir, "Assets/Temp")).AllDatas[1].facRate);

            var sValue = JsonUtility.FromJson<SValue>(File.ReadAllText(Path.Combine(dir, "Assets/Resources/TextAsset/SValue.json")));
            Assert.Equal(12, sValue.initCoin);
            Assert.Equal(new[] { 1, 2, 3 }, sValue.fullTruckRewardRatio);
            Assert.Equal(22, sValue.TruckOffline);
            Assert.True(File.Exists(Path.Combine(dir, "Assets/Temp/SValue_data.xml")));

            string classes = File.ReadAllText(Path.Combine(dir, "Assets/Scripts/AllDataStruct.cs"));
            // The generated class keeps the field order of row 3 and uses \n line ends and tab
            // indents, so the expected text must match them exactly.
            Assert.Contains("public class FarmLevel\n{\n\tpublic int facRate;\n\tpublic int foodRate;\n\tpublic string[] rewardType;\n\tpublic int[] rewardNumber;", classes);
            Assert.Contains("public List<FarmLevel> AllDatas = new List<FarmLevel>();", classes);
            Assert.Contains("public int[] offlineRewardRatio;", File.ReadAllText(Path.Combine(dir, "Assets/Scripts/SValue.cs")));
        }

        /// <summary>
        /// Copies a 0-based array into 1-based cells. A null entry sets an empty Value, which is
        /// how SValue's unmarked column stays blank.
        /// </summary>
        private static void Fill(ExcelWorksheet sheet, object[,] rows)
        {
            for (int r = 0; r < rows.GetLength(0); r++)
            {
                for (int c = 0; c < rows.GetLength(1); c++)
                {
                    sheet.Cells[r + 1, c + 1].Value = rows[r, c];
                }
            }
        }
    }
}
