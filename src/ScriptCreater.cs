/*
 * Builds C# source for serializable data classes and writes it under Assets/Scripts:
 * GetParagraphFromParametes makes the field lines, GetContent wraps them in a class, and
 * CreateScripts saves the file.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.IO;

public static class ScriptCreater
{
    public static void CreateScripts(string fileName, string content)
    {
        string path = Application.dataPath + "/Scripts/" + fileName + ".cs";
        // The prepended usings let generated fields use List, Serializable and Framework types; an
        // existing file is overwritten.
        content = "using System.Collections.Generic;\nusing System;\nusing Framework; \n\n" + content;
        File.WriteAllText(path, content, System.Text.Encoding.UTF8);
    }

    public static string GetParagraphFromParametes(Dictionary<string, string> parameters)
    {
        StringBuilder sb = new StringBuilder();
        if (parameters != null && parameters.Count > 0)
        {
            foreach (var item in parameters)
            {
                // The key is the field name and the value its type, so the pair hp and int becomes
                // a tab, then public int hp;.
                sb.AppendFormat("\tpublic {0} {1};", item.Value, item.Key);
                sb.AppendLine();
            }
        }

        return sb.ToString();
    }

    public static string GetContent(string className, string theContent)
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("[Serializable]");
        sb.AppendFormat("public class {0}", className);
        sb.AppendLine();
        sb.AppendLine("{");
        sb.AppendLine(theContent);
        sb.AppendLine("}");
        return sb.ToString();
    }
}
