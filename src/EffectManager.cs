/*
 * Holds a scene's effect prefabs as a singleton and spawns copies of them on request. Each Create
 * overload fills in defaults and calls the full Create. The full Create checks the number,
 * instantiates the prefab, parents and places the copy, and sets its layers. For non-looping
 * effects it also schedules destruction after the root particle system's duration. GetPrfab hands
 * out the stored prefab itself rather than a copy.
 */
using UnityEngine;

/// <summary>
/// シーン上に配置され、必要によってエフェクトを生成して返します。
/// </summary>
public class EffectManager : SingletonMonoBehaviour<EffectManager>
{
	public const string EffectDefaultLayer = "Default";


	#region メンバ変数
	/// <summary>
	/// 生成するエフェクトのプレハブ
	/// </summary>
	public GameObject[] effectPrefabs;
	#endregion



	#region クリエイタ関数
	protected override void initOnAwake()
	{
		// 特になし
	}
	#endregion

    #region Monobehaviourイベント
    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start()
    {

    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update()
    {

    }
    #endregion

    #region パブリックメソッド

    /// <summary>
    /// レイヤー設定
    /// </summary>
    /// <param name="_transform">設定するTransform</param>
    /// <param name="_name">設定するレイヤー名</param>
    public static void ChangeLayersRecursively( Transform _transform, string _name )
    {
        // The root gets the layer too, and the recursion reaches grandchildren, so the whole
        // hierarchy under _transform ends on the named layer.
        _transform.gameObject.layer = LayerMask.NameToLayer( _name );
        foreach ( Transform child in _transform )
        {
            child.gameObject.layer = LayerMask.NameToLayer( _name );
            ChangeLayersRecursively( child, _name );
        }
    }




    /// <summary>
    /// 指定された番号に適合するエフェクトを生成して返します。
    /// ループしない場合、生成したエフェクトはパーティクルの再生時間経過後に消滅します。
    /// 登録番号が適合しない場合、ログ出力とnullが返却されます。
    /// </summary>
    /// <param name="no">生成するエフェクトの登録番号</param>
    /// <param name="layer">設定するレイヤー名</param>
    /// <returns>生成したエフェクトのゲームオブジェクトが返却、ただし失敗の場合nullが帰ります</returns>
	public static GameObject Create (EffectNo no, Transform parent, Vector3 pos, Quaternion rot, string layer = EffectDefaultLayer, bool isLoop = false)
	{
		// リミット
		if (no < 0 || no > EffectNo.Max)
		{
			Debug.LogError ("エフェクト番号がおかしい : " + no);
			return null;
		}

		// With no manager in the scene the method returns null without logging.
		if (SingletonMonoBehaviour<EffectManager>.Instance != null)
		{
			// 存在しないものを生成しようとしたらエラーやで
			if (SingletonMonoBehaviour<EffectManager>.Instance.effectPrefabs.Length <= (int)no)
			{
				// Reached when the inspector array is shorter than the enum value needs;
				// effectPrefabs order must follow EffectNo order.
				Debug.LogError ("エフェクトの登録がされてない : " + no);
				return null;
			}

            // この時点で一度動かす(レイヤまで反映されないのが意味不明)
            SingletonMonoBehaviour<EffectManager>.Instance.effectPrefabs[ ( int )no ].transform.localPosition = new Vector3( 0f, 9999f, 0f );




			// The position written just above sits on the shared prefab, and the copy's own local
			// position is overwritten below after parenting.
			GameObject createdInstance = GameObject.Instantiate (SingletonMonoBehaviour<EffectManager>.Instance.effectPrefabs[(int)no]);

			// 生成したエフェクトを返す
			if (createdInstance != null)
			{
				Transform instanceTransform = createdInstance.transform;

				if( parent == null )
				{
					// A null parent puts the effect under the manager's own transform.
					parent = SingletonMonoBehaviour<EffectManager>.Instance.transform;
				}
				instanceTransform.parent = parent;
				instanceTransform.localPosition = pos;
                instanceTransform.localRotation = rot;


                // レイヤーを指定のレイヤーに設定
                if ( string.IsNullOrEmpty( layer ) == false )
                { ChangeLayersRecursively( instanceTransform, layer ); }
				

				// ループしない場合は、再生時間経過後に破棄する
				if (isLoop == false)
				{
					// Only a ParticleSystem on the root is checked; without one, or with isLoop
					// true, nothing is scheduled and the caller owns cleanup. For example, a
					// duration of 1.5 removes the object 1.5 seconds after creation.
					ParticleSystem particle = createdInstance.GetComponent<ParticleSystem>();
					if (particle != null)
					{
						float effectTime = particle.duration;

						GameObject.Destroy (createdInstance, effectTime);
					}
				}
			}



			return createdInstance;
		}

		return null;
	}

	public static GameObject Create (EffectNo no, string layer = EffectDefaultLayer, bool isLoop = false)
	{
		// Position zero and Quaternion.Euler of zero, which is the identity rotation, with the
		// manager as parent.
		return Create (no, null, new Vector3 (0f, 0f, 0f), Quaternion.Euler (Vector3.zero), layer, isLoop);
	}

	public static GameObject Create (EffectNo no, Vector3 pos, string layer = EffectDefaultLayer, bool isLoop = false)
	{
		return Create (no, null, pos, Quaternion.Euler (Vector3.zero), layer, isLoop);
	}

	public static GameObject Create (EffectNo no, Transform parent, string layer = EffectDefaultLayer, bool isLoop = false)
	{
		return Create (no, parent, new Vector3 (0f, 0f, 0f), Quaternion.Euler (Vector3.zero), layer, isLoop);
	}

	public static GameObject Create (EffectNo no, Transform parent, Vector3 pos, string layer = EffectDefaultLayer, bool isLoop = false)
	{
		return Create (no, parent, pos, Quaternion.Euler (Vector3.zero), layer, isLoop);
	}

    /// <summary>
    /// 指定された番号に適合するプレハブを取得します。マネージャで管理しているプレハブそのものが返るため編集注意
    /// </summary>
	public static GameObject GetPrfab(EffectNo no)
	{
		// Unlike Create there is no range or null check, so an out-of-range number throws.
		return SingletonMonoBehaviour<EffectManager>.Instance.effectPrefabs[(int)no];
	}
    #endregion
	public enum EffectNo{
		EF_Hit01,

		/// <summary>
		/// Max is a count sentinel after the real entries, equal to how many effects the enum
		/// lists.
		/// </summary>
		Max
	}
}
