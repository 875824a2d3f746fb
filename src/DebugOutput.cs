/*
 * Builds one log line from the script's GameObject name, its type name and a method name taken
 * from the current stack trace, then passes it to the given log function.
 */
using UnityEngine;
using System;
using System.Diagnostics;

public class DebugOutput
{
    public static void LogOutput(Action<object> LogFunc, MonoBehaviour script, string message)
    {
        string name_gameObject = "GameObject = " + script.gameObject.name;
        string name_script = "Script = " + script.GetType().Name;
        string Name_Func = string.Empty;

        // 呼び出し元関数名を取得
        StackTrace stackTrace = new StackTrace();
        if (stackTrace.FrameCount > 1)
        {
            // FrameCount - 1 indexes the outermost frame of the stack; with one frame or fewer,
            // the function part stays empty.
            Name_Func = "Function = " + stackTrace.GetFrame(stackTrace.FrameCount - 1).GetMethod().Name;
        }
      
        // ログ出力
        LogFunc(name_gameObject + " : " + name_script + " : " + Name_Func + " : " + message);
    }
}
