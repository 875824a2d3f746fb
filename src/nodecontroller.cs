/*
 * Holds one node's part data: NC_InitializePartsInfo copies four fields of a partsInfo and stores
 * the base parameter asset, which the two getters return. Other code sets trRoot and isCreate to
 * track the node's container.
 */
using UnityEngine;
using UnityEngine.UI;

public class NodeController : MonoBehaviour
{

	private partsInfo nodeInfo;
	private SO_PartsBaseParam so_partsparam;

	//コンテナのTransform保存用
	public Transform trRoot;

	//コンテナに生成されてるかチェックで使用する
	public bool isCreate = false;

	private void Start()
	{
	}
	// Update is called once per frame
	private void Update()
	{

	}

	public partsInfo getNodePartsInfo()
	{
		return nodeInfo;
	}
	public SO_PartsBaseParam getSOPartsBaseParam()
	{
		return so_partsparam;
	}
	public void NC_InitializePartsInfo(partsInfo info, SO_PartsBaseParam so_parts)
	{
		nodeInfo.idx = info.idx;
		nodeInfo.name = info.name;
		nodeInfo.folderName = info.folderName;
		nodeInfo.rcName = info.rcName;
		so_partsparam = so_parts;
	}



}
