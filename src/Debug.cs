/*
 * Declares a global-namespace Debug class in which every method has an empty body. Classes in the
 * global namespace resolve Debug here before the UnityEngine import, so their Debug.Log,
 * LogWarning, LogError and Assert calls do nothing.
 */
using System;
using UnityEngine;
using System.Diagnostics;
using Object = UnityEngine.Object;

public static class Debug
{
	public static void Break ()
	{
	}
	
	public static void Log (object message)
	{
	}
	public static void Log (object message, Object context)
	{
	}
	public static void LogError (object message)
	{
	}
	public static void LogError (object message, Object context)
	{
	}
	public static void LogWarning (object message)
	{
	}
	public static void LogException (Exception exception)
	{
	}

	public static void Assert (bool condition)
	{
	}

	public static void Assert (bool condition, string message)
	{
	}
	
	public static void Assert (bool condition, string message, string detailMessage)
	{
	}
	
}
