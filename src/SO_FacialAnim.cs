/*
 * Describes a facial expression in three channels: eyes, pupils and lips. Each channel has a
 * method chosen to play and an array of per-method settings, each giving a shape-key weight of 0
 * to 100 and a rate of 0 to 1. The Range attributes limit those values only in the inspector, so
 * code can still assign anything. The WEIGHT_ and RATE_ constants hold the same bounds as the
 * Range attributes. Each enum defines NONE as a second name for None, so both spellings mean 0.
 */
using System;
using UnityEngine;

public class SO_FacialAnim: ScriptableObject {
	
	// 定数/列挙
	// ------------
	private const float WEIGHT_MIN = 0f;
	private const float WEIGHT_MAX = 100f;
	private const float RATE_MIN = 0f;
	private const float RATE_MAX = 1f;

	// 目パク用メソッド
	public enum EyeShapeMethod: int
	{
		None,                   // なし
		NONE = None,
		EyeLaugh,               // 笑い目
        EyeAnger,               // 怒り目
        EyeCry,                 // 泣き目
        EyeShy,                 // 困り目
        EyeSurprise,            // 驚き目
        EyeBlink,               // パチクリ
	}
	// 瞳孔用メソッド
	public enum PupilShapeMethod: int
	{
		None,					// なし
		NONE = None,
		PupilUp,				// 上見る
		PupilUnder,				// 下見る
		PupilLeft,				// 左見る
		PupilRight,				// 右見る
	};
	// 口用メソッド
	public enum LipShapeMethod : int
	{
		/// <summary>
		/// After None, each lip expression comes in four variants in a fixed order (plain, Loop,
		/// LoopSlow, LoopFast), so an expression's value is 1 + 4 × its index + the variant. For
		/// example, LipCry is 9 = 1 + 4 × 2 and LipCryLoopFast is 12. Saved assets hold these
		/// integers, so inserting a member shifts every later one.
		/// </summary>
		None = 0,		        //  0、なし
		NONE = None,
		LipSurprise,		    //  1、口びっくり
		LipSurpriseLoop,		//  2、口びっくり・ループAnime用
		LipSurpriseLoopSlow,	//  3、口びっくり・ループ遅め
		LipSurpriseLoopFast,	//  4、口びっくり・ループ速め
		LipAnger,               //  5、口怒り
		LipAngerLoop,			//  6、口怒り・ループAnime用
		LipAngerLoopSlow,		//  7、口怒り・ループ遅め
		LipAngerLoopFast,		//  8、口怒り・ループ速め
		LipCry,					//  9、口泣き
		LipCryLoop,				// 10、口泣き・ループAnime用
		LipCryLoopSlow,			// 11、口泣き・ループ遅め
		LipCryLoopFast,			// 12、口泣き・ループ速め
		LipLaugh,				// 13、口笑い
		LipLaughLoop,			// 14、口笑い・ループAnime用
		LipLaughLoopSlow,		// 15、口笑い・ループ遅め
		LipLaughLoopFast,		// 16、口笑い・ループ速め
		LipShy,					// 17、口困り
		LipShyLoop,				// 18、口困り・ループAnime用
		LipShyLoopSlow,			// 19、口困り・ループ遅め
		LipShyLoopFast,			// 20、口困り・ループ速め
		LipSmile,				// 21、口微笑み
		LipSmileLoop,			// 22、口微笑み・ループAnime用
		LipSmileLoopSlow,		// 23、口微笑み・ループ遅め
		LipSmileLoopFast,		// 24、口微笑み・ループ速め
		LipNormal,				// 25、口通常
		LipNormalLoop,			// 26、口通常・ループAnime用
		LipNormalLoopSlow,		// 27、口通常・ループ遅め
		LipNormalLoopFast		// 28、口通常・ループ速め
	};

	// データ保持クラス
	// ----------------
	[Serializable]
	public class EyeShapeSetting
	{
		[SerializeField]
		public EyeShapeMethod eyeMethod;		// メソッド番号
        [Range(0.0f, 100.0f)]
        [SerializeField]
        public float weight;                    // シェイプキーのウェイト値
        [Range(0.0f, 1.0f)]
        [SerializeField]
        public float rate;				        // 効力
	}
	
	[Serializable]
	public class PupilShapeSetting
	{
		[SerializeField]
		public PupilShapeMethod pupilMethod;	// メソッド番号
        [Range(0.0f, 100.0f)]
        [SerializeField]
        public float weight;                    // シェイプキーのウェイト値
        [Range(0.0f, 1.0f)]
        [SerializeField]
		public float rate;				        // 効力
	}
	
	[Serializable]
	public class LipShapeSetting
	{
		[SerializeField]
        public LipShapeMethod shapeMethod;	    // メソッド番号
        [Range(0.0f, 100.0f)]
        [SerializeField]
        public float weight;                    // シェイプキーのウェイト値
        [Range(0.0f, 1.0f)]
        [SerializeField]
		public float rate;				        // 効力
	}

    // メンバ変数
    // ---------
    /// 目パク
    [SerializeField]
    public EyeShapeMethod playEyeMethod;
    /// <summary>
    /// Nothing links playEyeMethod to an entry here. Matching it to an entry's eyeMethod is up to
    /// the reader, and the array may hold several entries for the same method; the pupil and lip
    /// channels work the same way.
    /// </summary>
    public EyeShapeSetting[] eyeMethodSetting;

    /// 瞳孔
    [SerializeField]
    public PupilShapeMethod playPupilMethod;
	public PupilShapeSetting[] pupilMethodSetting;

    /// 口
    [SerializeField]
    public LipShapeMethod playLipMethod;
	public LipShapeSetting[] lipMethodSetting;
}
