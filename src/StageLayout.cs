/*
 * Describes a stage layout as serializable data loaded from XML. The data is an ordered list of
 * parts with prefab names, attributes, roles and a curve flag, plus objects placed by distance
 * along the route. Load deserializes a text asset into StageLayoutData, and CreateMapData reduces
 * the parts between the first Start and the first Goal to map chips. Placement cells are packed
 * into a bit mask, and two comparers order objects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

public class StageLayout 
{
	public enum MapChipType
	{
		Start = 0,		// スタート
		Straight,		// 直進
		Curve,			// カーブ
		Goal,			// ゴール
		Max,
	}

	[Serializable]
	public class StageLayoutData
	{
		public string stageFolder;	// ステージ格納フォルダ。リソース再読み込み時に利用

		public int courseLength;	// コースの進行距離（ルートはパーツの数によって長さが変化）
		public bool cyclic;			// 周回コースならtrue

		public List<StagePartsData> partsList;		// レイアウトデータ
		public List<StageObjectData> objectList;	// 生成するギミック / オブジェクトのデータ

		public StageLayoutData()
		{
			stageFolder = string.Empty;

			partsList = new List<StagePartsData>();
			objectList = new List<StageObjectData>();
		}

		/// <summary>
		/// パーツリストからマップを作成する
		/// </summary>
		public List<MapChipType> CreateMapData()
		{
			// Only parts from the first Start-role part to the first Goal-role part, inclusive,
			// are listed, wrapped in Start and Goal chips. With Start at index 1 and Goal at index
			// 3, the result is Start, then the chips for parts 1 to 3, then Goal.
			int startIndex;
			int goalIndex;
			StartGoalCheck(out startIndex, out goalIndex);		// 出口・入口を確認

			List<MapChipType> mapData = new List<MapChipType>();
			mapData.Add(MapChipType.Start);
			for(int i = startIndex; i <= goalIndex; i++)
			{
				mapData.Add((partsList[i].isCurve)?MapChipType.Curve:MapChipType.Straight);
			}
			mapData.Add(MapChipType.Goal);

			return mapData;
		}

		/// <summary>
		/// スタート・ゴールの位置を確認する
		/// </summary>
		public void StartGoalCheck(out int startIndex, out int goalIndex)
		{
			bool hasStart = false;
			bool hasGoal = false;
			// Without a Start part the range begins at the first part, and without a Goal part it
			// ends at the last. Later parts with either role are ignored.
			startIndex = 0;
			goalIndex = partsList.Count - 1;

			for(int i = 0; i < partsList.Count; i++)
			{
				StagePartsData parts = partsList[i];

				if(parts.role == Role.Start)
				{
					// スタートの場合
					if(!hasStart)
					{
						startIndex = i;
						hasStart = true;
					}
				}
				else if(parts.role == Role.Goal)
				{
					// ゴールの場合
					if(!hasGoal)
					{
						goalIndex = i;
						hasGoal = true;
					}
				}
			}

			// A Start that comes after the Goal collapses the range to the Goal part alone.
			if(startIndex > goalIndex)
			{
				// 逆ならゴールに合わせる
				startIndex = goalIndex;
			}
		}
	}

	public enum Role
	{
		Route,		// 普通のルート
		Start,		// スタート地点
		Goal,		// ゴール
	}

	[Serializable]
	public class StagePartsData
	{
		public string prefabName;	// プレハブの名前
		public int bombSet;			// 爆風セット
		public Defs.Attribute bombAttribute;	// 爆風セットに設定する属性
		public Defs.Attribute attribute;		// ステージ属性（属性ゲージ増加）
		public Role role;			// ルートの種類（普通のルート、スタート、ゴール）
		public bool isCurve;		// カーブしていればtrue

		public StagePartsData()
		{
			prefabName = string.Empty;
			attribute = Defs.Attribute.None;
			role = Role.Route;
			bombSet = 0;
			bombAttribute = Defs.Attribute.None;
			attribute = Defs.Attribute.None;
			isCurve = false;
		}

		public StagePartsData(
			string _prefab, 
			int _bomb = 0, 
			Defs.Attribute _bombAttribute = Defs.Attribute.None, 
			Defs.Attribute _attribute = Defs.Attribute.None, 
			Role _role = Role.Route, 
			bool _isCurve = false)
		{
			prefabName = _prefab;
			bombSet = _bomb;
			attribute = _attribute;
			bombAttribute = _bombAttribute;
			role = _role;
			isCurve = _isCurve;
		}
	}

	/// <summary>
	/// 配置方法
	/// </summary>
	public enum ObjectDisposeType
	{
		/// <summary>
		/// ルート上に指定の距離ごとに連続して並ぶ（dispose x/y軸でずらす）
		/// </summary>
		Line = 0,	
		/// <summary>
		/// ルートから距離・座標で指定
		/// </summary>
		Pos,
	}

	[Serializable]
	public class StageObjectData
	{
		public IngameDefs.StageObjectKind objectKind;	// オブジェクトの種類
		public float distance;							// スタート地点からの距離
		public ObjectDisposeType disposeType;			// 配置方法
		public int dispose;								// 配置する座標 x+yx3-3+z
		public Vector3 disposePos;						// ルートからの距離で配置するか、座標で配置するかする
		public int cnt;									// 配置する個数
		public float interval;							// 間隔

		public StageObjectData()
		{
			objectKind = IngameDefs.StageObjectKind.Boost1;
            disposeType = ObjectDisposeType.Line;
			distance = 0f;
			dispose = 0;
			cnt = 1;
			interval = 3f;
		}

		public void SetDispose(bool sw, int x, int y)
		{
			// Cells form a 3-by-2 grid, one bit each at x + y * 3, so x=2, y=1 is bit 5 (value
			// 32). Coordinates outside the grid leave the mask unchanged.
			if (x < 0 || x >= 3) return;
			if (y < 0 || y >= 2) return;

			if (sw)
			{
				dispose = dispose | (1 << ((x + y * 3) & 0x1f));
			}
			else
			{
				dispose = dispose & ~(1 << ((x + y * 3) & 0x1f));
			}
		}
		public bool GetDispose(int x, int y)
		{
			// Reads the same bit layout without a range check, so x must be 0 to 2 and y must be 0
			// to 1.
			return !((dispose & (1 << (x + y * 3))) == 0);
		}

		/// <summary>
		/// Orders by distance, then by kind, for use as a sort comparison. Equal distance and kind
		/// give 0.
		/// </summary>
		public static int CompareDistance(StageObjectData lhs, StageObjectData rhs)
		{
			if(lhs.distance < rhs.distance)
			{
				return -1;
			}
			else if(lhs.distance > rhs.distance)
			{
				return 1;
			}
			else if(lhs.objectKind < rhs.objectKind)
			{
				return -1;
			}
			else if(lhs.objectKind > rhs.objectKind)
			{
				return 1;
			}

			return 0;
		}
		/// <summary>
		/// Same keys as CompareDistance in the other order: kind first, then distance.
		/// </summary>
		public static int CompareKind(StageObjectData lhs, StageObjectData rhs)
		{
			if(lhs.objectKind < rhs.objectKind)
			{
				return -1;
			}
			else if(lhs.objectKind > rhs.objectKind)
			{
				return 1;
			}
			else if(lhs.distance < rhs.distance)
			{
				return -1;
			}
			else if(lhs.distance > rhs.distance)
			{
				return 1;
			}
		
			return 0;
		}
	}


	/// <summary>
	/// XMLデータを読み込んでレイアウトデータとして返す
	/// </summary>
	/// <returns>The load.</returns>
	/// <param name="asset">Asset.</param>
	public static StageLayoutData Load(TextAsset asset)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(StageLayoutData));
		XmlReaderSettings settings = new XmlReaderSettings();
		// A null resolver stops the reader from fetching external entities or DTDs while parsing.
		settings.XmlResolver = null;
		using(StringReader sr = new StringReader(asset.text))
		using(XmlReader reader = XmlReader.Create(sr, settings))
		{	//XMLを読み込んでレイアウトデータに格納する
			// XmlSerializer builds objects through the parameterless constructors, so fields
			// missing from the XML keep those defaults.
			StageLayoutData result = (StageLayoutData)serializer.Deserialize(reader);
			return result;
		}
	}
}
