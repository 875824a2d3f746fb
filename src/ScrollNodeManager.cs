/*
 * Creates nodes from a prefab under ScrollView/Content, keeps them in a list and tracks the
 * selected one. Each node gets NodeManager set to this manager, and OnCharaSelect clears the
 * selection of the other nodes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スクロール下にいるNode(孫)達を制御するクラス
/// </summary>
public class ScrollNodeManager : MonoBehaviour {

	[SerializeField]
	private GameObject NodePrefab;

	private List< ScrollNode > _nodeList = new List< ScrollNode >();
	private Transform _nodeParent;
	private ScrollNode _selectedNode;
	public ScrollNode Selectednode{
		get { return _selectedNode; }
		set { _selectedNode = value; }
	}
	/// <summary>
	/// ノードの総数
	/// </summary>
	public int NodeCount { get { return _nodeList.Count; } }

	void Awake()
	{
		//孫をくっつけるオブジェクト検索（と代入）
		//※Viewportが必要か不明なので、Content直下に入れています。
		//※同じ階級にタグで管理とかの方法もある
		string nedeParent = "ScrollView/Content";
		_nodeParent = transform.FindChild( nedeParent );
		// This only logs; a missing parent leaves _nodeParent null, and new nodes are then
		// parented to the scene root.
		if( _nodeParent == null ) Debug.LogError(string.Format("==SKD {0} is Not Found!!" , nedeParent));
	}

	/// <summary>
	/// 孫（Node）を追加するよ。
	/// </summary>
	public ScrollNode AddNode()
	{
		var node = CreateNode();
		// NodeCount is read after CreateNode has added the node, so the first node is named after
		// the prefab plus "1".
		if ( node != null ) node.gameObject.name = NodePrefab.name + NodeCount;
		return node;
	}

	/// <summary>
	/// 孫（Node）を任意の名前で追加するよ。
	/// </summary>
	public ScrollNode AddNode( string customName )
	{
		var node = CreateNode();
		if ( node != null ) node.gameObject.name = customName;
		return node;
	}

	/// <summary>
	/// 孫（Node）を追加する前段階の処理。
	/// </summary>
	/// <returns>The node.</returns>
	private ScrollNode CreateNode()
	{
		var go = GameObject.Instantiate( NodePrefab );
		ScrollNode node = null;
		if ( go != null ) {
			go.transform.SetParent( _nodeParent );
			// Resets the scale after SetParent, which by default keeps world scale and can change
			// localScale under a scaled parent.
			go.transform.localScale = Vector3.one;

			node = go.GetComponent<ScrollNode>();
			node.NodeManager = this;
			_nodeList.Add(node);
		}

		return node;
	}

	#region 子Node（孫達）から呼ばれる処理

	/// <summary>
	/// 孫（Node）が選択されたら、動作中でない他の孫の選択を解除するよ。
	/// </summary>
	/// <param name="selectedNode">Selected node.</param>
	public void OnCharaSelect( ScrollNode selectedNode )
	{
		this.Selectednode = selectedNode;

		foreach ( var node in _nodeList ) {
			// Nodes whose Working is true keep their Selected state.
			if (selectedNode != node && !node.Working) {
				node.Selected = false;
			}
		}
	}
	#endregion

}
