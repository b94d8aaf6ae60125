/*
 * Turns an Excel workbook into generated C# data classes and, unless only scripts are requested,
 * into XML and JSON data files. ProcessExcel opens a temporary copy of the workbook for
 * AnalyzeExcelData. AnalyzeExcelData collects the class source for every ordinary sheet into one
 * combined script and sends the SVALUE sheet to DealWithSValue, which writes its own script.
 * Per-sheet state lives in static fields that are reset for each sheet, so the helpers run in this
 * order for one sheet at a time. Ordinary sheets hold types in row 2, field names in row 3 and
 * data from row 4 on, and CellDataToObject converts the cell text.
 */
using Framework;
using OfficeOpenXml;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// 使用OfficeOpenXML处理Excel
/// </summary>
public class ExcelProcess
{
    /// <summary>
    /// Selects which combined script file the generated classes go to, through dataTypeToFileName.
    /// </summary>
    public enum DataFileType
    {
        文档,
        本地化文件
    }

    /// <summary>
    /// A sheet whose name matches this in any letter case is read as rows of name, type and value
    /// instead of as a table.
    /// </summary>
    public const string SvalueCode = "SVALUE";
    public static Dictionary<DataFileType, string> dataTypeToFileName = new Dictionary<DataFileType, string>
    {
        {DataFileType.文档, "AllDataStruct" },
        {DataFileType.本地化文件, "LocalizationStruct" },
    };

    private static string tableName;
    private static Dictionary<string, string> paraType = new Dictionary<string, string>();         //在这张表中每个参数及其类型
    private static Dictionary<string, int> paraColumn = new Dictionary<string, int>();                   //在这张表中每个参数在第几列
    private static string className;
    /// <summary>
    /// These hold the used extent of the current sheet, taken from its Dimension; the loops run up
    /// to them inclusive.
    /// </summary>
    private static int columnNum;
    private static int rowNum;
    /// <summary>
    /// 处理传进来的excel文件
    /// </summary>
    public static void ProcessExcel(string path, bool isOnlyCreateScripts, int tableCounts, DataFileType dataFileType)
    {
        // A leftover copy from an earlier run is removed first, because File.Copy throws when the
        // target already exists.
        string templatePath = path + "Temp";
        if (File.Exists(templatePath))
        {
            File.Delete(templatePath);
        }
        // 复制一个文件作为临时打开的表，其实在Open时可能由于打开了副本的原因造成了异常，将打开的副本删掉即可
        // 复制一个文件作为临时打开的表，否则会报错
        File.Copy(path, path + "Temp");
        // Only the copy is read, and the finally below closes and deletes it even when parsing
        // throws.
        FileStream fs = File.Open(templatePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        try
        {
            using (ExcelPackage package = new ExcelPackage(fs))
            {
                AnalyzeExcelData(package.Workbook, isOnlyCreateScripts, tableCounts, dataFileType);
            }
        }
        finally
        {
            fs.Close();
            File.Delete(templatePath);
        }
        Debug.Log("<color=cyan>解析完成 生成数据成功</color>");
    }

    private static void AnalyzeExcelData(ExcelWorkbook result, bool isOnlyCreateScripts, int tableCounts, DataFileType dataFileType)
    {
        string content = "";
        // Zero means use all sheets, so the limit becomes the workbook's sheet count.
        if (tableCounts == 0)
        {
            tableCounts = result.Worksheets.Count;
        }
        // Indexes start at 1 and stay below tableCounts; for example, tableCounts 3 processes
        // sheets 1 and 2.
        for (int i = 1; i < tableCounts; i++)           //工作表从1开始的
        {
            tableName = $"{ result.Worksheets[i]}";         //表的名称：表头列的数量，和每个表头列的详细信息（名字、类型、注释）。需要判断是否要生成表
            //不生成 名称中含有&或( 的表
            if (tableName.Contains('&') || tableName.Contains('('))
            {
                continue;
            }
            columnNum = result.Worksheets[i].Dimension.Columns;
            rowNum = result.Worksheets[i].Dimension.Rows;
            // Fresh dictionaries for each sheet stop one sheet's names from colliding with the
            // next sheet's names in Add.
            paraType = new Dictionary<string, string>();         //在这张表中每个参数及其类型
            paraColumn = new Dictionary<string, int>();                   //在这张表中每个参数在第几列

            if (tableName.ToUpper() != SvalueCode)
            {
                className = tableName;
                ExcelWorksheet worksheet = result.Worksheets[i];
                // content accumulates across sheets and is written once, after the loop.
                content = GetScriptContent(worksheet, content);               //生成表的类
                if (!isOnlyCreateScripts)
                {
                    Debug.Log($"正在处理{result.Worksheets[i]}");
                    WriteToData_List(worksheet);                                                 //将数据写到xml和json中     
                }
            }
            else
            {
                className = tableName;
                DealWithSValue(result.Worksheets[i], isOnlyCreateScripts);
            }
        }
        // The classes of every ordinary sheet land in one file, AllDataStruct or
        // LocalizationStruct, while the SVALUE class is written on its own.
        ScriptCreater.CreateScripts(dataTypeToFileName[dataFileType], content);               //生成总数据类
    }

    private static string GetScriptContent(ExcelWorksheet worksheet, string content)
    {
        Debug.Log("正在生成" + className);
        // A column counts only if rows 1, 2 and 3 all hold text; a field name repeated in row 3
        // makes Add throw.
        for (int j = 1; j <= columnNum; j++)                                       //生成单项数据类
        {
            if (worksheet.Cells[1, j].Text == "")
            {
                continue;
            }
            if (worksheet.Cells[2, j].Text.IsNullOrEmpty())
            {
                continue;
            }
            if (worksheet.Cells[3, j].Text.IsNullOrEmpty())
            {
                continue;
            }
            paraType.Add(worksheet.Cells[3, j].Text, worksheet.Cells[2, j].Text);
            paraColumn.Add(worksheet.Cells[3, j].Text, j);
        }
        // Produces two classes per sheet: one with a field per column, and one named All plus the
        // sheet name that holds a List of the first in AllDatas. For a sheet Item with hp typed
        // int, this gives class Item { public int hp; } and class AllItem { public List<Item>
        // AllDatas }.
        content += ScriptCreater.GetContent(className, ScriptCreater.GetParagraphFromParametes(paraType));
        content += "\n\n";
        string resultcontent = "\tpublic List<" + className + "> AllDatas = new List<" + className + ">();";
        content += ScriptCreater.GetContent(AllStructClassName(tableName), resultcontent) + "\n\n";
        return content;
    }

    private static void DealWithSValue(ExcelWorksheet worksheet,bool isOnlyCreateScripts)
    {
        // Each stays at column 1 unless row 3 holds TYPE, NAME or VALUE, matched in any letter
        // case.
        int columnType = 1;
        int columnName = 1;
        int columnValue = 1;
        for (int j = 1; j <= columnNum; j++)                      //生成单项数据类
        {
            if (worksheet.Cells[1, j].Text == "")          //记住空行，表格判定
            {
                continue;
            }
            string p = worksheet.Cells[3, j].Text;
            if (p.IsNullOrEmpty())
            {
                continue;
            }
            switch (p.ToUpper())
            {
                case "TYPE":
                    columnType = j;
                    break;
                case "NAME":
                    columnName = j;
                    break;
                case "VALUE":
                    columnValue = j;
                    break;
                default:
                    break;
            }
        }
        // Here each row is an entry: every non-blank row from row 4 adds one field, named by its
        // NAME cell and typed by its TYPE cell.
        for (int j = 4; j <= rowNum; j++)
        {
            if (worksheet.Cells[j, 1].Text == "")          //记住空行，表格判定
            {
                continue;
            }
            paraType.Add(worksheet.Cells[j, columnName].Text, worksheet.Cells[j, columnType].Text);         //单行数据类
        }
        Debug.Log("正在生成" + className);
        string content = ScriptCreater.GetContent(className, ScriptCreater.GetParagraphFromParametes(paraType));
        ScriptCreater.CreateScripts(className, content);
        if (isOnlyCreateScripts)
        {
            return;
        }
        // Type.GetType only finds a class that is already compiled and reachable by this name, so
        // the script written just above must exist from an earlier compile.
        object serilizedObject = System.Activator.CreateInstance(System.Type.GetType(className));
        var fields = serilizedObject.GetType().GetFields();
        int row = 4;             //行
        Debug.Log(className + "  " + rowNum);
        // Fields take rows in order, the first field row 4 and the next row 5, so field order must
        // follow the sheet's row order; each value is converted using that row's TYPE cell.
        foreach (var fieldInfo in fields)
        {
            fieldInfo.SetValue(serilizedObject, CellDataToObject(worksheet.Cells[row, columnValue].Text, worksheet.Cells[row, columnType].Text));
            row++;
        }
        // The data goes to Assets/Temp as XML and to Resources/TextAsset as JSON.
        SerilizationTool.XmlSerilize(serilizedObject, tableName + "_data");
        SerilizationTool.JsonSerilization(serilizedObject, tableName, Application.dataPath + "/Resources/TextAsset");
    }

    private static void WriteToData_List(ExcelWorksheet worksheet)
    {
        // Needs the All-prefixed wrapper class from GetScriptContent to exist as a compiled type.
        object theAllDataStruct = System.Activator.CreateInstance(System.Type.GetType(AllStructClassName(tableName)));                     // 首先要生成包含整张表数据类的 类
        List<string> paraNameList = paraType.Keys.ToList();                //存储参数名称的列表

        // A throwaway instance supplies the row type for building a List of that type, whose Add
        // is then called by reflection.
        object theStruct = Assembly.GetExecutingAssembly().CreateInstance(className);
        object dataList = System.Activator.CreateInstance(typeof(List<>).MakeGenericType(theStruct.GetType()));            // 生成一个 list<》 的class 用于存整张表的数据         
        MethodInfo method = dataList.GetType().GetMethod("Add");
        for (int j = 4; j <= rowNum; j++)                                                    // j——行数
        {
            // Spaces are removed first, so a column-1 cell that holds only spaces also marks the
            // row as skipped.
            if (worksheet.Cells[j, 1].Text.Replace(" ", "") == "")                       //记住空行，表格判定
            {
                continue;
            }
            theStruct = Assembly.GetExecutingAssembly().CreateInstance(className);        //通过反射生成单行数据类的object
            FieldInfo[] paraInfo = theStruct.GetType().GetFields();
            int k = 0;                                                                                                                   //看做index   
            // Fields are paired with parameter names by position: the k-th field gets the k-th key
            // of paraType, so the compiled class's field order must match the order in which
            // columns were recorded.
            foreach (var Field in paraInfo)                                                                                                                    //给 theStruct 的每个字段赋值
            {
                string para = paraNameList[k];
                Debug.Log(string.Format("当前表：{0}  当前变量：{1}  当前行：{2}  当前列：{3}  读取的内容：{4}", tableName, para, j, paraColumn[para] + 1, worksheet.Cells[j, paraColumn[para]].Text));
                Field.SetValue(theStruct, CellDataToObject(worksheet.Cells[j, paraColumn[para]].Text, paraType[para]));         
                k++;
            }
            method.Invoke(dataList, new object[] { theStruct });
        }
        // The filled list is stored in AllDatas before the wrapper is written, giving one pair of
        // files per sheet, named after the sheet.
        theAllDataStruct.GetType().GetField("AllDatas").SetValue(theAllDataStruct, dataList);
        SerilizationTool.XmlSerilize(theAllDataStruct, tableName + "_data");
        SerilizationTool.JsonSerilization(theAllDataStruct, tableName, Application.dataPath + "/Resources/TextAsset");
    }
    #region 各类数据转换——CellDataTo……
    private static int CellDataToInt(string cellTxt)
    {
        // Empty text gives 0; any other text must parse as an int, or int.Parse throws.
        if (string.IsNullOrEmpty(cellTxt.ToString()))
        {
            return 0;
        }
        else
        {
            return int.Parse(cellTxt.ToString());
        }
    }
    private static float CellDataToFloat(string cellTxt)
    {
        if (string.IsNullOrEmpty(cellTxt.ToString()))
        {
            return 0;
        }
        else
        {
            return float.Parse(cellTxt.ToString());
        }
    }
    private static BigInt CellDataToBigInteger(string cellTxt)
    {
        if (cellTxt.ToString().IsNullOrEmpty())
        {
            // An empty cell yields null rather than a BigInt instance.
            return null;
        }
        else
        {
            return BigInt.Get(cellTxt.ToString());
        }
    }
    private static object CellDataToObject(string cellTxt, string typeStr)
    {
        // Type names from row 2 or from the TYPE column are matched without regard to case; an
        // unlisted type falls through to the int conversion.
        switch (typeStr.ToUpper())
        {
            case "STRING":
                return cellTxt.ToString();
            case "INT":
                return CellDataToInt(cellTxt);
            case "FLOAT":
                return CellDataToFloat(cellTxt);
            case "INT[]":
                if (string.IsNullOrEmpty(cellTxt.ToString()))
                {
                    return new int[0];
                }
                else
                {
                    // Brackets are dropped, and both ASCII and full-width commas split the items:
                    // "[1，2, 3]" gives {1, 2, 3}, since int.Parse accepts surrounding spaces.
                    string[] strArr = cellTxt.ToString().Replace("[", "").Replace("]", "").Split(',', '，');
                    int[] intArr = new int[strArr.Length];
                    for (int i = 0; i < strArr.Length; i++)
                    {
                        intArr[i] = int.Parse(strArr[i]);
                    }
                    return intArr;
                }
            case "FLOAT[]":
                if (string.IsNullOrEmpty(cellTxt.ToString()))
                {
                    return new float[0];
                }
                else
                {
                    string[] strArr = cellTxt.ToString().Replace("[", "").Replace("]", "").Split(',', '，');
                    float[] floatArr = new float[strArr.Length];
                    for (int i = 0; i < strArr.Length; i++)
                    {
                        floatArr[i] = float.Parse(strArr[i]);
                    }
                    return floatArr;
                }
            case "STRING[]":
                if (string.IsNullOrEmpty(cellTxt.ToString()))
                {
                    return new string[0];
                }
                else
                {
                    string[] strArr = cellTxt.ToString().Replace("[", "").Replace("]", "").Split(',', '，');
                    return strArr;
                }
            case "BIGINT":
                return CellDataToBigInteger(cellTxt);
            case "BOOL":
                // Only the exact text 1 counts as true; true, yes and 0 all give false.
                return cellTxt.ToString().ToUpper() == "1";
            default:
                return CellDataToInt(cellTxt);
        }
    }
    #endregion
    private static string AllStructClassName(string name)
    {
        return "All" + name;
    }
}
