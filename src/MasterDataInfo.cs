//*******************************
//マスタデータのバージョン情報（d_master に保存）
//*******************************
public class MasterDataInfo
{
	/// <summary>
	/// Version number of the saved master data.
	/// </summary>
	public int version;
}
