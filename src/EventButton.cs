/*
 * Button handler that finds the object named "PuzzleMenu" and calls its setKariOki(true).
 */
using UnityEngine;

public class EventButton : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	public void selectButton()
	{
		GameObject gameObject = GameObject.Find("PuzzleMenu");
		PuzzleMenu component = gameObject.GetComponent<PuzzleMenu>();
		component.setKariOki(true);
	}
}
