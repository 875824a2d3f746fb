using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// タップ入力の制御（連打防止・一時的な入力停止）
/// </summary>
public static class EventSystemUtil
{
    /// <summary>
    /// 最後に受け付けたタップの時刻（Time.realtimeSinceStartup）
    /// </summary>
    private static float _lastTapTime = float.MinValue;

    /// <summary>
    /// 入力停止が明ける時刻。停止が重なったときは遅い方まで止める
    /// </summary>
    private static float _disableEndTime;

    /// <summary>
    /// 止めているイベントシステム
    /// </summary>
    private static EventSystem _disabledEventSystem;

    /// <summary>
    /// タップを受け付けてよいか。前回受け付けたタップから interval 秒経っていなければ false（連打防止）
    /// 受け付けたときはその時刻を記録する
    /// </summary>
    /// <param name="interval">次のタップを受け付けるまでの秒数</param>
    public static bool CheckTapAvailable(float interval = 0.5f)
    {
        float now = Time.realtimeSinceStartup;
        // A clock that went back (a restarted player) counts as a long pause.
        if (now >= _lastTapTime && now - _lastTapTime < interval)
        {
            return false;
        }
        _lastTapTime = now;
        return true;
    }

    /// <summary>
    /// イベントシステムを seconds 秒止める（シーン切り替え時などの誤タップ防止）
    /// </summary>
    /// <param name="seconds">止める秒数</param>
    public static void DisableEventSystemForAWhile(float seconds = 0.5f)
    {
        float endTime = Time.realtimeSinceStartup + seconds;
        // Already stopped: it stays stopped until the later of the two ends.
        if (_disabledEventSystem != null)
        {
            _disableEndTime = Mathf.Max(_disableEndTime, endTime);
            return;
        }
        EventSystem eventSystem = EventSystem.current;
        if (eventSystem == null)
        {
            return;
        }
        _disableEndTime = endTime;
        _disabledEventSystem = eventSystem;
        eventSystem.enabled = false;
        // A disabled behaviour still runs its coroutines, so the event system turns itself back on.
        eventSystem.StartCoroutine(enableEventSystem(eventSystem));
    }

    private static IEnumerator enableEventSystem(EventSystem eventSystem)
    {
        while (Time.realtimeSinceStartup < _disableEndTime)
        {
            yield return null;
        }
        _disabledEventSystem = null;
        eventSystem.enabled = true;
    }
}
