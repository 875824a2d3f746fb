/*
 * Animates the _AlphaUvScale float of this Image's material between its initial and limit values.
 * When done, it signals SceneChangeManager that the intro (forward) or outro has finished.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class NowLoadingStencilScript : MonoBehaviour
{
    private float _AlphaUvScale;

	private Material ref_mat;
	private float _LimitAlphaUvScale = 10f;

	public float m_anim_seconds = 0.5f;

	private object Locker = new object();

	private void Awake()
	{
		Image image;
		if ((bool)(image = GetComponent<Image>()))
		{
			ref_mat = image.material;
			if ((bool)ref_mat)
			{
				// Both ends of the animation are read once from the material as set up.
				_AlphaUvScale = ref_mat.GetFloat("_AlphaUvScale");
				_LimitAlphaUvScale = ref_mat.GetFloat("_LimitAlphaUvScale");
			}
		}
	}


	public void doStencil(bool forward)
	{
		StartCoroutine(stencil(forward));
	}

	private void doneStencil(bool forward)
	{
		if (forward)
			SingletonMonoBehaviour<SceneChangeManager>.Instance.doneNowLoadingIntroSignal ();
		else
			SingletonMonoBehaviour<SceneChangeManager>.Instance.doneNowLoadingOutroSignal();
	}

	private IEnumerator stencil(bool forward)
	{
		lock (Locker)
		{
			if (!ref_mat)
			{
				DebugOutput.LogOutput(Debug.LogError, this, "You must attach <Image -> Material> to this GameObject.");
				// Without a material the coroutine stops here and sends no done signal.
				yield break;
			}

			float time_counter = 0f;
			// Progress is elapsed time over m_anim_seconds. With 0.5 seconds, forward sits halfway
			// after 0.25, and backward runs from limit to start. A zero duration skips straight to
			// the final value.
			while (time_counter < m_anim_seconds)
			{
				if (forward)
					ref_mat.SetFloat("_AlphaUvScale", Mathf.Lerp(_AlphaUvScale, _LimitAlphaUvScale, time_counter / m_anim_seconds));
				else
					ref_mat.SetFloat("_AlphaUvScale", Mathf.Lerp(_AlphaUvScale, _LimitAlphaUvScale, 1.0f - time_counter / m_anim_seconds));
				time_counter += Time.deltaTime;
				yield return null;
			}

			ref_mat.SetFloat("_AlphaUvScale", ((forward) ? (_LimitAlphaUvScale + 0.1f) : (_AlphaUvScale)));

			yield return null;
			doneStencil(forward);
		}
	}
}
