//*******************************
//一覧（ドール・パーツ）の並べ替え・絞り込み用データ
//*******************************
public interface INodeData
{
	/// <summary>
	/// Every sortable value is exposed as an int, so one integer comparison can order a list by any
	/// field.
	/// </summary>
	int UserId { get; }
	int MasterId { get; }
	string Name { get; }
	int Rarity { get; }
	int Type { get; }
	int Total { get; }
	int Hp { get; }
	int Ability { get; }
	int Melee { get; }
	int Shot { get; }
	int Speed { get; }
	int Defence { get; }
	int Level { get; }
	int Size { get; }
	int NameSortSpecilaSize { get; }
}
