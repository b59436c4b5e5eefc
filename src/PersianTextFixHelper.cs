using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// UI Text draws left to right: a Persian text is turned around to read right to left
/// (runs of Latin letters and digits keep their order), broken every wordsPerLine words so each line holds its own words.
/// </summary>
public static class PersianTextFixHelper
{
    public static string GetPersian(string text, int wordsPerLine, bool persianDigits)
    {
        if (string.IsNullOrEmpty(text) || !text.Any(IsRightToLeft))
        {
            return text;
        }

        string[] words = text.Split(' ');
        List<string> lines = new List<string>();
        for (int i = 0; i < words.Length; i += wordsPerLine)
        {
            lines.Add(Reverse(string.Join(" ", words.Skip(i).Take(wordsPerLine)), persianDigits));
        }
        return string.Join("\n", lines);
    }

    static string Reverse(string line, bool persianDigits)
    {
        StringBuilder output = new StringBuilder();
        StringBuilder leftToRightRun = new StringBuilder();
        for (int i = line.Length - 1; i >= 0; i--)
        {
            char c = persianDigits && line[i] >= '0' && line[i] <= '9' ? (char)('\u06F0' + line[i] - '0') : line[i];
            if (IsRightToLeft(c) || char.IsWhiteSpace(c))
            {
                output.Append(leftToRightRun).Append(c);
                leftToRightRun.Clear();
            }
            else
            {
                leftToRightRun.Insert(0, c);
            }
        }
        return output.Append(leftToRightRun).ToString();
    }

    static bool IsRightToLeft(char c)
    {
        return (c >= '\u0600' && c <= '\u06FF' || c >= '\uFB50' && c <= '\uFEFC') && !char.IsDigit(c);
    }
}
