/*
 * Collects log messages into an on-screen history and a plain-text history, and mirrors them to
 * the Unity console when logging is enabled. Each Log method passes its text to AddString with a
 * level, then calls the matching Debug method. AddString stores nothing unless LogEnable is true.
 * The display list wraps lines to LogWidth characters after a color tag and keeps the newest
 * LogLine lines. The plain list keeps prefixed messages up to LogOriginalMax for
 * GetCurrentConsole, and WriteAutoPlayLog separately forwards text to a callback while LogOutput
 * is on.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public static class Console
{
    /// <summary>
    /// LogWidth is the wrap width for display lines. LogLine caps the display history and
    /// LogOriginalMax caps the plain-text history, and both drop the oldest entries first.
    /// </summary>
    public const int LogWidth = 56;
    public const int LogLine = 60;
    public const int LogOriginalMax = 100;

    //=========================================================================
    // ログ表示のオンオフ
    //=========================================================================
    private static bool logEnable = false;
    public static bool LogEnable
    {
        get
        {
            return logEnable;
        }
        set
        {
            logEnable = value;
        }
    }


    //=========================================================================
    // ログの種類
    //=========================================================================
    public enum LogLevel
    {
        Normal = 0,
        Warning = 1,
        Error = 2
    }


    //=========================================================================
    // ログ履歴
    //=========================================================================
    private static List<string> logStrings = new List<string>();
    public static List<string> LogStrings
    {
        get
        {
            return logStrings;
        }
        set
        {
            // Replacing the list changes what AddString appends to and what ClearString empties.
            logStrings = value;
        }
    }


    //=========================================================================
    // 請求管理システムへのログ転送オンオフ制御
    //=========================================================================
    private static List<string> logOriginals = new List<string>();
    private static bool         logOutput    = false;
    private static Action<string, UnityEngine.LogType> logOutputCallback = null;

    public static bool LogOutput {
        get {
            return logOutput;
        }
        set {
            logOutput = value;
        }
    }

    /// <summary>
    /// Write-only. WriteAutoPlayLog invokes it only while LogOutput is true, and a null callback
    /// makes that call do nothing.
    /// </summary>
    public static Action<string, UnityEngine.LogType> LogOutputCallback{
        set {
            logOutputCallback = value;
        }
    }


    //=========================================================================
    // ログ表示
    //=========================================================================
    public static void Log(object message,bool useDisplay = true)
    {
        // With useDisplay false, the message skips both histories and can only reach the Unity
        // console.
        if(useDisplay){
            AddString(message.ToString(), LogLevel.Normal);
        }

        if (logEnable == true)
        {
            UnityEngine.Debug.Log(message);
        }
    }

    /// <summary>
    /// Unlike Log, the formatted variants always pass the text to AddString. string.Format throws
    /// on a null format or on a placeholder index beyond args.
    /// </summary>
    public static void LogFormat(string format,params object[] args)
    {
        string str = string.Format(format,args);
        AddString(str.ToString(), LogLevel.Normal);

        if (logEnable == true)
        {
            UnityEngine.Debug.Log(str);
        }
    }

    public static void LogWarning(object message,bool useDisplay = true)
    {
        if(useDisplay){
            AddString(message.ToString(), LogLevel.Warning);
        }

        if (logEnable == true)
        {
            UnityEngine.Debug.LogWarning(message);
        }
    }

    public static void LogWarningFormat(string format,params object[] args)
    {
        string str = string.Format(format,args);
        AddString(str.ToString(), LogLevel.Warning);

        if (logEnable == true)
        {
            // The color markup is added only to the Unity console copy, and the stored history
            // receives the bare text.
            UnityEngine.Debug.LogWarning("<color=#FFD700>" + str + "</color>");
        }
    }

    public static void LogError(object message,bool useDisplay = true)
    {
        if(useDisplay){
            AddString(message.ToString(), LogLevel.Error);
        }

        if (logEnable == true)
        {
            UnityEngine.Debug.LogError(message);
        }
    }

    public static void LogErrorFormat(string format, params object[] args)
    {
        string str = string.Format(format,args);
        AddString(str.ToString(), LogLevel.Error);

        if (logEnable == true)
        {
            UnityEngine.Debug.LogError("<color=#FF0000>" + str + "</color>");
        }
    }


    //=========================================================================
    // 画面表示用の文字列の追加
    //=========================================================================
    public static void AddString(string message, LogLevel level)
    {
        string color = string.Empty;
        string prefix = string.Empty;
        switch(level)
        {
            case LogLevel.Normal:
            default:
            {
                color = "[FFFFFF]";
                prefix = "[N] ";
                break;
            }
            case LogLevel.Warning:
            {
                color = "[FFD700]";
                prefix = "[W] ";
                break;
            }
            case LogLevel.Error:
            {
                color = "[FF0000]";
                prefix = "[E] ";
                break;
            }
        }
        // The color tag becomes part of the first wrapped piece, so it counts toward LogWidth.
        string str = color + message;

        if (logEnable == true)
        {
            string[] lines = str.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                // Every piece of this line is inserted at the index captured here, which is the
                // list's length before the line began.
                int index = logStrings.Count;
                // Example: a 120-character line yields pieces of 56, 56 and 8 characters. An empty
                // line still yields one piece holding only a newline.
                do
                {
                    if (line.Length > LogWidth)
                    {
                        logStrings.Insert(index, line.Substring(0, LogWidth) + "\n");
                        line = line.Remove(0, LogWidth);
                    }
                    else
                    {
                        logStrings.Insert(index, line + "\n");
                        break;
                    }
                }
                while (line.Length > 0);
            }
            // Drops the oldest display lines so that at most LogLine remain. For example, 63 lines
            // removes the first 3.
            int count = logStrings.Count - LogLine;
            if (count > 0)
            {
                logStrings.RemoveRange(0, count);
            }

            // 請求管理システムへ送信用のログ作成。
            logOriginals.Add(prefix + message + "\n");
            // Keeps at most LogOriginalMax plain entries, again discarding the oldest.
            count = logOriginals.Count - LogOriginalMax;
            if (count > 0)
            {
                logOriginals.RemoveRange(0, count);
            }
        }
    }

    /// <summary>
    /// Empties both histories but leaves LogEnable, LogOutput and the callback unchanged.
    /// </summary>
    public static void ClearString()
    {
        logStrings.Clear();
        logOriginals.Clear();
    }

    public static void WriteAutoPlayLog(string log, LogType logType)
    {
        if(logOutput){
            OutputAutoPlayLog(log, logType);
        }
    }

    /// <summary>
    /// Concatenates the plain entries newest first. The cap check repeats the limit that AddString
    /// already enforces.
    /// </summary>
    public static string GetCurrentConsole()
    {
        string retStr = string.Empty;

        for( int cnt = 0; (cnt < logOriginals.Count) && (cnt < LogOriginalMax); cnt++ ){
            retStr += logOriginals[logOriginals.Count-1-cnt];
        }

        return retStr;
    }

    private static void OutputAutoPlayLog(string log, LogType logType)
    {
        if(logOutputCallback != null){
            logOutputCallback(log, logType);
        }
    }
}
