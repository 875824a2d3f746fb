using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// チュートリアルの矢印（サークル）アニメーション。
/// 有効な間、同じオブジェクトの画像の fillAmount を 0 から 1 へ繰り返し伸ばす（無効にすると止まる）。
/// </summary>
public class StepArrowAnimation : MonoBehaviour
{
	/// <summary>
	/// 一周にかける秒数
	/// </summary>
	[SerializeField]
	private float _cycleTime = 1.0f;

	private Image _image;
	private float _time;

	void Awake()
	{
		_image = GetComponent<Image>();
	}

	void OnEnable()
	{
		// 有効にするたびに空の状態から描き始める
		_time = 0f;
	}

	void Update()
	{
		if (_image == null || _cycleTime <= 0f)
		{
			return;
		}
		_time += Time.deltaTime;
		_image.fillAmount = Mathf.Repeat(_time / _cycleTime, 1f);
	}
}
