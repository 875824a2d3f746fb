/*
 * Base class for player components. The Player and Fannel properties look up the ActorPlayer and
 * Fannel on the same GameObject the first time they are read, then reuse the cached reference.
 * Start and Update are empty virtual hooks for subclasses to override.
 */
using UnityEngine;

public class PlayerComponentBase : MonoBehaviour
{
	ActorPlayer		_player;
	public Fannel   _fannel;

    // --------------------------------------------
    // プロパティ
    // public

    public ActorPlayer Player
    {
        get
        {
            // Unity's overloaded == also treats a destroyed component as null, so the lookup runs
            // again in that case.
            if (_player == null)
            {
                _player = GetComponent<ActorPlayer>();
            }
            return _player;
        }
    }

    public Fannel Fannel
    {
        get
        {
            // A Fannel assigned through the public field in the inspector is kept, and
            // GetComponent runs only while the field is unset.
            if (_fannel == null)
            {
                _fannel = GetComponent<Fannel>();
            }
            return _fannel;
        }
    }

	// --------------------------------------------
	// [MonoBehaviour	組込関数]

	protected virtual void Start ()
	{
	}

	protected virtual void Update ()
	{
	}

    // --------------------------------------------
    // メソッド
    // protected

    protected void DebugLog(int team, object message)
    {
    }
}
