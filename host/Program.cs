using System;
using System.IO;

namespace Host
{
    /// <summary>
    /// The start: does Unity's part (builds the scene's root objects, runs frames) and reads typed commands
    /// from standard input, one a line (see README).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "farm-game");
            bool mapEditor = false;
            string excelFile = null;
            bool scriptsOnly = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data": dataFolder = Path.GetFullPath(args[++i]); break;
                    // The tools beside the game: the map editor's scene, or the Excel tool run once on a workbook.
                    case "--map-editor": mapEditor = true; break;
                    case "--excel": excelFile = Path.GetFullPath(args[++i]); break;
                    case "--scripts-only": scriptsOnly = true; break;
                    default:
                        Console.Error.WriteLine("usage: host [--data DIR] [--map-editor | --excel FILE [--scripts-only]]");
                        return 2;
                }
            }

            if (excelFile != null)
            {
                ExcelTool.Run(dataFolder, excelFile, scriptsOnly);
                return 0;
            }

            var session = mapEditor ? MapEditorScene.Start(dataFolder) : Session.StartGame(dataFolder);
            Console.WriteLine("data folder: " + dataFolder);
            string line;
            while (!session.Quitted && (line = Console.ReadLine()) != null)
            {
                try
                {
                    string output = mapEditor ? MapEditorScene.Execute(session, line) : session.Execute(line);
                    if (!string.IsNullOrEmpty(output))
                    {
                        Console.WriteLine(output);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
            }

            if (!session.Quitted)
            {
                session.Quit();
            }
            return 0;
        }
    }
}
