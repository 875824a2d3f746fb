/*
 * Wraps iTween's Hashtable-based calls in typed static methods. Each ValueTo overload without a
 * name forwards to its named twin with a null name. The named version returns for a null target;
 * otherwise it builds the shared argument table through CreateHashtableBase, adds from and to, and
 * calls iTween.ValueTo on the target. Stop and StopByName pick the global or per-object iTween
 * call depending on whether a target is given.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Static access for iTween.
/// </summary>
public class iTweenUtil
{
    #region ValueToExt
    #region float
    public static void ValueToFloat(GameObject target, float from, float to, float time, iTween.EaseType easeType, string onupdateFunc, iTween.LoopType loopType = iTween.LoopType.none, string onCompleteFunc = null, object onCompleteParam = null)
    {
        ValueToFloat(target, null, from, to, time, easeType, onupdateFunc, loopType, onCompleteFunc, onCompleteParam);
    }

    public static void ValueToFloat(GameObject target, string name, float from, float to, float time, iTween.EaseType easeType, string onupdateFunc, iTween.LoopType loopType = iTween.LoopType.none, string onCompleteFunc = null, object onCompleteParam = null)
    {
        // A null target ends the call silently, before any table is built or any tween is started.
        if (target == null)
        {
            return;
        }

        // from and to are not among the keys CreateHashtableBase adds, so Hashtable.Add raises no
        // duplicate-key error here.
        Hashtable args = CreateHashtableBase(name, time, easeType, onupdateFunc, loopType, onCompleteFunc, onCompleteParam);

        args.Add("from", from);
        args.Add("to", to);

        iTween.ValueTo(target, args);
    }
    #endregion

    #region Vector3
    public static void ValueToVector3(GameObject target, Vector3 from, Vector3 to, float time, iTween.EaseType easeType, string onupdateFunc, iTween.LoopType loopType = iTween.LoopType.none, string onCompleteFunc = null, object onCompleteParam = null)
    {
        ValueToVector3(target, null, from, to, time, easeType, onupdateFunc, loopType, onCompleteFunc, onCompleteParam);
    }

    public static void ValueToVector3(GameObject target, string name, Vector3 from, Vector3 to, float time, iTween.EaseType easeType, string onupdateFunc, iTween.LoopType loopType = iTween.LoopType.none, string onCompleteFunc = null, object onCompleteParam = null)
    {
        if (target == null)
        {
            return;
        }

        Hashtable args = CreateHashtableBase(name, time, easeType, onupdateFunc, loopType, onCompleteFunc, onCompleteParam);

        args.Add("from", from);
        args.Add("to", to);

        iTween.ValueTo(target, args);
    }
    #endregion

    #region Vector2
    /// <summary>
    /// Object here resolves to UnityEngine.Object through the using directive, so unlike the float
    /// and Vector3 overloads, only Unity objects can be passed as the completion parameter.
    /// </summary>
    public static void ValueToVector2(GameObject target, Vector2 from, Vector2 to, float time, iTween.EaseType easeType, string onupdateFunc, iTween.LoopType loopType = iTween.LoopType.none, string onCompleteFunc = null, Object onCompleteParam = null)
    {
        ValueToVector2(target, null, from, to, time, easeType, onupdateFunc, loopType, onCompleteFunc, onCompleteParam);
    }

    public static void ValueToVector2(GameObject target, string name, Vector2 from, Vector2 to, float time, iTween.EaseType easeType, string onupdateFunc, iTween.LoopType loopType = iTween.LoopType.none, string onCompleteFunc = null, Object onCompleteParam = null)
    {
        if (target == null)
        {
            return;
        }

        Hashtable args = CreateHashtableBase(name, time, easeType, onupdateFunc, loopType, onCompleteFunc, onCompleteParam);

        args.Add("from", from);
        args.Add("to", to);

        iTween.ValueTo(target, args);
    }
    #endregion
    #endregion

    #region Stop
    /// <summary>
    /// A null or omitted target calls the argument-less iTween.Stop(); any other target goes to
    /// iTween.Stop(target).
    /// </summary>
    public static void Stop(GameObject target = null)
    {
        if (target == null)
        {
            iTween.Stop();
        }
        else
        {
            iTween.Stop(target);
        }
    }
    /// <summary>
    /// With a null target, includeChildren is ignored, since only the overload taking a target
    /// receives it.
    /// </summary>
    public static void StopByName(GameObject target, string name, bool includeChildren = false)
    {
        if (target == null)
        {
            iTween.StopByName(name);
        }
        else
        {
            iTween.StopByName(target, name, includeChildren);
        }
    }
    #endregion

    /// <summary>
    /// time and easetype are always stored; every other key is stored only when its value is given,
    /// so empty strings, null and LoopType.none leave that key out of the table.
    /// </summary>
    static Hashtable CreateHashtableBase(string name, float time, iTween.EaseType easeType, string onupdateFunc, iTween.LoopType loopType, string onCompleteFunc, object onCompleteParam)
    {
        var args = new Hashtable();

        if (!string.IsNullOrEmpty(name))
        {
            args.Add("name", name);
        }
        args.Add("time", time);
        args.Add("easetype", easeType);
        if (!string.IsNullOrEmpty(onupdateFunc))
        {
            args.Add("onupdate", onupdateFunc);
        }
        if (loopType != iTween.LoopType.none)
        {
            args.Add("looptype", loopType);
        }

        if (!string.IsNullOrEmpty(onCompleteFunc))
        {
            args.Add("oncomplete", onCompleteFunc);
        }

        // Checked on its own, so the parameter is stored even when onCompleteFunc is empty.
        if (onCompleteParam != null)
        {
            args.Add("oncompleteparams", onCompleteParam);
        }

        return args;
    }
}
