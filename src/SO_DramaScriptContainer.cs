/*
 * A ScriptableObject asset that serializes one DramaScript in its Script field.
 */
using UnityEngine;


/// <summary>
/// ドラマにexeでシナリオ情報を渡すためのデータです。
/// </summary>
public class SO_DramaScriptContainer : ScriptableObject
{
	[SerializeField]
	public DramaScript Script;
}
