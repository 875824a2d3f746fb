/*
 * When AnimationEnd is called, forwards to the IngameUIManager that was found in the scene at
 * Awake.
 */
using UnityEngine;

public class IngameInstructionAnimationEnd : MonoBehaviour
{
	private IngameUIManager _IngameUIManager;

	void Awake()
	{
		_IngameUIManager = FindObjectOfType<IngameUIManager>();
	}

	public void AnimationEnd()
	{
		_IngameUIManager.InstructionAnimationEnd();
	}
}
