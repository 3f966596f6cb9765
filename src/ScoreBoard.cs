/*
 * Keeps high scores in a text file with one integer per line under the user's application data
 * folder, appending on each write and reading them all back in file order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace FoxOnTheRun
{
    public static class ScoreBoard
    {
        static string Path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)+"/Roaming/FoxOnTheRun/";
        static string FileName = "Highscores.dat";
        public static void WriteScore(int score)
        {
            // CreateDirectory also creates missing parent folders, and AppendText creates the file
            // if it is absent.
            if (!Directory.Exists(Path)) Directory.CreateDirectory(Path);
            using (var sw = File.AppendText(Path+FileName))
            {
                sw.WriteLine(score);
            }
        }

        public static List<int> GetScores()
        {
            var list = new List<int>();
            if (!File.Exists(Path+FileName)) return list;
            var lines = File.ReadAllLines(Path+FileName);
            foreach (var line in lines)
            {
                // Lines that do not parse are skipped, so a damaged line loses only that score.
                if (int.TryParse(line, out int result))
                {
                    list.Add(result);
                }
            }

            return list;
        }
    }
}
