/*
 * Click handler that makes this object the puzzle menu's current selection, or does nothing when
 * no "PuzzleMenu" object exists.
 */
using UnityEngine;

public class EventParts : MonoBehaviour
{
	public void OnClickPointer()
	{
		GameObject gameObject = GameObject.Find("PuzzleMenu");
		if (gameObject != null)
		{
			PuzzleMenu component = gameObject.GetComponent<PuzzleMenu>();
			component.setNowSelect(base.gameObject);
		}
	}
}
