/*
 * Holds a stage layout being edited, integer indices selecting parts and gimmick objects, and a
 * folder and file name that start empty.
 */
using UnityEngine;

public class StageEditor : MonoBehaviour 
{
	public StageLayout.StageLayoutData stageData;

	public int stageBase;
	public int partsType;
	public int gimmickType;
	public int partsNo;

	public int courseTargetIndex;	// 編集対象のパーツ
	public int objectTargetIndex;	// 編集対象のギミックオブジェクト

	private string folderPath = string.Empty;
	private string fileName = string.Empty;

	public string FolderPath
	{
		get{ return folderPath; }
		set{ folderPath = value; }
	}
	public string FileName
	{
		get{ return fileName; }
		set{ fileName = value; }
	}
}
