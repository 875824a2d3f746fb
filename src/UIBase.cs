/*
 * Base class for UI components with empty virtual Unity lifecycle hooks for subclasses to
 * override, Show and Hide that toggle the GameObject, and no-op OnOpenUI and OnCloseUI coroutines.
 * It also holds helpers that look up a child Transform or component by path and report success as
 * a bool, and a per-axis vector tolerance check.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIBase : MonoBehaviourBase
{
    /// <summary>
    /// Not serialized by Unity; Awake resets it to false and nothing here sets it true.
    /// </summary>
    [NonSerialized]
    public bool Initialized;

    protected virtual void Awake()
    {
        Initialized = false;
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
    }

    protected virtual void LateUpdate()
    {
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual IEnumerator OnOpenUI()
    {
        yield break;
    }

    public virtual IEnumerator OnCloseUI()
    {
        yield break;
    }

    /// <summary>
    /// Returns false only when the path does not resolve under this transform.
    /// </summary>
    protected virtual bool TryGetChild(string _path, out Transform _trans)
    {
        _trans = transform.FindChild(_path);
        if (_trans == null) return false;
        return true;
    }
    /// <summary>
    /// Also returns false when the child exists but lacks the component; _trans is null in both
    /// failure cases.
    /// </summary>
    protected virtual bool TryGetChildComponent<TYPE>(string _path, out TYPE _trans) where TYPE : Component
    {
        Transform targetChile = transform.FindChild(_path);
        if (targetChile == null)
        {
            _trans = null;
            return false;
        }
        _trans = targetChile.GetComponent<TYPE>();
        if (_trans == null) return false;
        return true;
    }

    /// <summary>
    /// Same lookups rooted at a given transform instead of this one.
    /// </summary>
    protected virtual bool TryGetChild(Transform _targetTrans, string _path, out Transform _trans)
    {
        _trans = _targetTrans.FindChild(_path);
        if (_trans == null) return false;
        return true;
    }
    protected virtual bool TryGetChildComponent<TYPE>(Transform _targetTrans, string _path, out TYPE _trans) where TYPE : Component
    {
        Transform targetChile = _targetTrans.FindChild(_path);
        if (targetChile == null)
        {
            _trans = null;
            return false;
        }
        _trans = targetChile.GetComponent<TYPE>();
        if (_trans == null) return false;
        return true;
    }

    /// <summary>
    /// True only if every axis differs by at most reminder: with reminder 1, (0,0,0) and (1,0.5,0)
    /// match, but (1.5,0,0) does not.
    /// </summary>
    protected virtual bool IsNearlyVector(Vector3 _targetVec, Vector3 _myVec, float reminder = 1.0f)
    {
        bool returnBool = true;

        if (Math.Abs(_targetVec.x - _myVec.x) > reminder)
            returnBool = false;
        if (Math.Abs(_targetVec.y - _myVec.y) > reminder)
            returnBool = false;
        if (Math.Abs(_targetVec.z - _myVec.z) > reminder)
            returnBool = false;

        return returnBool;
    }

    /// <summary>
    /// Empty hook for subclasses, receiving the index of the pressed button.
    /// </summary>
    public virtual void RetryCallBack(int pressButton)
    {
    }
}
