namespace GlobalDefine
{
	/// <summary>
	/// 新規入手フラグ（new_flag）
	/// </summary>
	public enum IsNew : int
	{
		No = 0,
		Yes = 1
	}

	/// <summary>
	/// アシスタントフラグ（assistant_flag）
	/// </summary>
	public enum AssistantFlg : int
	{
		NO = 0,
		YES = 1
	}

	/// <summary>
	/// ロックフラグ（lock_flag）
	/// </summary>
	public enum LockFlg : int
	{
		FALSE = 0,
		TRUE = 1
	}
}
