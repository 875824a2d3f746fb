using UnityEngine;

/// <summary>
/// チュートリアルイベントDB
/// </summary>
public class SO_TutorialEventData : ScriptableObject {
	/// <summary>
	/// 送り仕様ステータス
	/// </summary>
	[System.Serializable]
	public class TutorialTriggerSetting {
		/// <summary>
		/// トリガータイプ
		/// </summary>
		public IngameDefs.TutorialStartTrig Trig{ get{ return _trig; } }
		/// <summary>
		/// Which kind of trigger starts this event; TrigTime is measured in seconds from battle
		/// start.
		/// </summary>
		[SerializeField]
		private IngameDefs.TutorialStartTrig _trig;

		/// <summary>
		/// バトル開始から何秒後にトリガーが落ちるか（秒）
		/// </summary>
		public float TrigTime{ get{ return _trigTime; } }
		[SerializeField]
		private float _trigTime;

		/// <summary>
		/// プレイヤー禁止行動フラグ
		/// </summary>
		public IngameDefs.TutorialActionFlag[] PlayerForbidAction{ get{ return _playerForbidAction; } }
		/// <summary>
		/// Arrays of flags, not a bitmask; an empty or null array forbids nothing only if the
		/// caller treats it that way.
		/// </summary>
		[SerializeField]
		private IngameDefs.TutorialActionFlag[]	_playerForbidAction;

		/// <summary>
		/// CPU禁止行動フラグ
		/// </summary>
		public IngameDefs.TutorialActionFlag[] EnemyForbidAction{ get{ return _enemyForbidAction; } }
		[SerializeField]
		private IngameDefs.TutorialActionFlag[]	_enemyForbidAction;
	}

	/// <summary>
	/// 表示メッセージ仕様ステータス
	/// </summary>
	[System.Serializable]
	public class TutorialMessageData {
		/// <summary>
		/// トリガータイプ
		/// </summary>
		public IngameDefs.TutorialProgressTrig Trig{ get{ return _trig; } }
		[SerializeField]
		private IngameDefs.TutorialProgressTrig _trig;

		/// <summary>
		/// メッセージ内容
		/// </summary>
		public string Message{ get{ return _message; } }
		/// <summary>
		/// Multiline only changes the inspector editor; line breaks are stored in the string.
		/// </summary>
		[SerializeField, Multiline]
		private string _message;

		/// <summary>
		/// メッセージ表示イメージ
		/// </summary>
		public IngameDefs.TutorialUISet DispUI{ get{ return _dispUI; } }
		[SerializeField]
		private IngameDefs.TutorialUISet _dispUI;
	}

	/// <summary>
	/// イベントステータス
	/// </summary>
	[System.Serializable]
	public class TutorialEventData {
		/// <summary>
		/// トリガー仕様
		/// </summary>
		public TutorialTriggerSetting	TrigData{ get{ return _trigData; } }
		[SerializeField]
		private TutorialTriggerSetting	_trigData;

		/// <summary>
		/// メッセージ表示データ
		/// </summary>
		public TutorialMessageData[]	MessageData{ get{ return _messageData; } }
		/// <summary>
		/// Messages run in array order, each waiting on its own progress trigger.
		/// </summary>
		[SerializeField]
		private TutorialMessageData[]	_messageData;
	}

	/// <summary>
	/// チュートリアルイベントDB
	/// </summary>
	public TutorialEventData[] EventData{ get{ return _eventData; } }
	/// <summary>
	/// Events are kept in array order; nothing here sorts them by trigger time.
	/// </summary>
	[SerializeField]
	private TutorialEventData[]	_eventData;
}
