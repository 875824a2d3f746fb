/// <summary>
/// マスタデータの値の定義
/// </summary>
namespace MasterDataTable
{
	/// <summary>
	/// エリアボーナスの種別。４つずつが１つのパーツ種別に対応し、その中の順番が付与レベル（+LV02〜+LV05）になる
	/// </summary>
	public enum nAreaBonus : int
	{
		/// <summary>
		/// The values 1 to 24 fall into groups of four; v gives group (v-1)/4 and level
		/// +LV0(2+(v-1)%4), so Area_cpu_A = 7 is group 1, level +LV04.
		/// </summary>
		Area_choukuukan		= 1,	// 電池
		Area_coolant		= 2,
		Area_tiku			= 3,
		Area_kounetsu		= 4,
		Area_cpu_b			= 5,	// CPU
		Area_cpu_c			= 6,
		Area_cpu_A			= 7,
		Area_cpu_S			= 8,
		Area_mem_b			= 9,	// メモリ
		Area_mem_c			= 10,
		Area_mem_A			= 11,
		Area_mem_S			= 12,
		Area_com_close_b	= 13,	// 格闘MOD
		Area_com_close_c	= 14,
		Area_com_close_A	= 15,
		Area_com_close_S	= 16,
		Area_com_far_b		= 17,	// 射撃MOD
		Area_com_far_c		= 18,
		Area_com_far_A		= 19,
		Area_com_far_S		= 20,
		Area_armer_b		= 21,	// 防御MOD
		Area_armer_c		= 22,
		Area_armer_A		= 23,
		Area_armer_S		= 24,
	}
}
