/*
 * Base for Fannel components that fetches and caches the Fannel on the same GameObject on first
 * access, with empty overridable Start and Update.
 */
using UnityEngine;

/// <summary>
/// FannelComponentBase. Fannel系（インターフェイスだけど）コンポーネントの親クラス.
/// メンバ共用できるの不便なんで.
/// </summary>
public class FannelComponentBase : MonoBehaviour
{
    private Fannel _fannel = null;

    /// <summary>
    /// Fannel.
    /// </summary>
    public Fannel Fannel
    {
        get
        {
            // Unity's null comparison also re-fetches if the cached component was destroyed.
            if (_fannel == null)
            {
                _fannel = GetComponent<Fannel>();
            }

            return _fannel;
        }
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
    }
}
