/*
 * Splits text into rows at CR or LF and each row into fields at the separator characters, yielding
 * one string array per non-empty line. The lines are only split when enumeration begins, not when
 * Parser is called. The short overload uses a comma with no sorting.
 */
using System;
using System.Collections.Generic;

public static class CSVReader
{
    [Flags]
    public enum Options
    {
        None = 0,       // なし
        Sort = 1 << 0,  // 罫線に沿ってソートする
    }

    public static char[] DefaultSeparator = { ',' };

    public static IEnumerable<string[]> Parser(string message)
    {
        return Parser(message, DefaultSeparator, Options.None);
    }

    public static IEnumerable<string[]> Parser(string message, char[] separator, Options options)
    {
        char[] separatorLine = new char[] { '\r', '\n' };

        // Removing empty entries keeps CRLF pairs and blank lines from producing empty rows.
        // Example: "a, b\r\n\r\nc" gives ["a", " b"] and ["c"], because Trim only strips each
        // line's ends.
        string[] lines = message.Split(separatorLine, StringSplitOptions.RemoveEmptyEntries);
        if ((options & Options.Sort) == Options.Sort)
        {
            Array.Sort(lines);
        }

        foreach (string line in lines)
        {
            string[] tokens = line.Trim().Split(separator);
            yield return tokens;
        }
    }
}
