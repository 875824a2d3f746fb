/*
 * Spawns and times the stat-value particles for a placed part, and plays the up or down particle
 * for the total parameter. SpawnPartsBullets starts one coroutine per stat on the singleton
 * instance. Each coroutine creates a number of PartsBullet objects that grows with the value. It
 * places each one at a jittered cell of a seven-column grid between two corner markers and sends
 * it to a jittered point around a destination marker. Each bullet then animates itself and calls
 * PlayReachedSE when it arrives. All public members are static and read the inspector settings
 * through Instance.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// 装着図形のHP/Speed/Shoot/Wrestle/Defence/Abilityの数値を飛ばす演出を担当する
/// </summary>
public class PartsBulletManager : SingletonMonoBehaviour<PartsBulletManager>
{
    /// <summary>
    /// Selects the bullet color in PartsBullet.SetTypeAndInitialPosition, where PartsLink is also
    /// the fallback for any other value.
    /// </summary>
    public enum BulletType
    {
        HP = 0,
        AB = 1,
        Speed = 2,
        Wrestle = 3,
        Shoot = 4,
        Defence = 5,
        PartsLink = 6,
    }

    [SerializeField]
    private SeNo _ReachedSENo;

    public static SeNo ReachedSENo { get { return Instance._ReachedSENo; } }

    /// <summary>
    /// x is the shortest and y the longest flight time in seconds; each bullet picks a random value
    /// between them.
    /// </summary>
    [SerializeField]
    private Vector2 _BulletFlightTimeMinMax;

    public static Vector2 BulletFlightTimeMinMax { get { return Instance._BulletFlightTimeMinMax; } }

    /// <summary>
    /// Stat value per extra bullet; see the count formula in SpawnPartsBulletsCR.
    /// </summary>
    [SerializeField]
    private float _BulletNumPerValue = 10f;

    public static float BulletNumPerValue { get { return Instance._BulletNumPerValue; } }

    [SerializeField]
    private int _MaxBulletNum = 20;

    public static int MaxBulletNum { get { return Instance._MaxBulletNum; } }

    [SerializeField]
    private GameObject _BulletPrefab;

    public static GameObject BulletPrefab { get { return Instance._BulletPrefab; } }

    [SerializeField]
    private Transform _BulletDestination;

    public static Transform BulletDestination { get { return Instance._BulletDestination; } }

    [SerializeField]
    private Transform _BulletOrigin_TopLeft;

    public static Transform BulletOrigin_TopLeft { get { return Instance._BulletOrigin_TopLeft; } }

    [SerializeField]
    private Transform _BulletOrigin_BottomRight;

    public static Transform BulletOrigin_BottomRight { get { return Instance._BulletOrigin_BottomRight; } }

    /// <summary>
    /// Side length of the square, centered on the grid point, in which each origin is randomly
    /// placed; at 93 the offset is up to 46.5 on each axis.
    /// </summary>
    [SerializeField]
    private float _BulletOriginRandomSquare = 93f;

    public static float BulletOriginRandomSquare { get { return Instance._BulletOriginRandomSquare; } }

    /// <summary>
    /// The same kind of square around BulletDestination, applied to each bullet's destination.
    /// </summary>
    [SerializeField]
    private float _BulletDestRandomSquare;

    public static float BulletDestRandomSquare { get { return Instance._BulletDestRandomSquare; } }

    [SerializeField]
    private ParticleSystem _TotalParameterUpParticle;

    public static  ParticleSystem TotalParameterUpParticle { get { return Instance._TotalParameterUpParticle; } }

    [SerializeField]
    private ParticleSystem _TotalParameterDownParticle;

    public static ParticleSystem TotalParameterDownParticle { get { return Instance._TotalParameterDownParticle; } }

    protected override void initOnAwake()
    {

    }

    /// <summary>
    /// Each bullet is a fresh instance parented to the manager with unit scale and zero position,
    /// left inactive until PartsBullet.Play activates it.
    /// </summary>
    private static PartsBullet AllocBulletPrefab()
    {
		GameObject go = Object.Instantiate(BulletPrefab) as GameObject;
		go.transform.SetParent(Instance.transform);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		go.SetActive(false);

        PartsBullet _pb = go.GetComponent<PartsBullet>();

        return _pb;
    }

    // パラメータが上がるか下がるかで２種類のパーティクルを切り替える
    public static void PlayTotalParameterChangedParticle(bool _isUp)
    {
        if (Instance == null) return;

        // Both systems are stopped first so that only the requested one is left playing.
        TotalParameterUpParticle.Stop();
        TotalParameterDownParticle.Stop();

        if(_isUp)
        {
            TotalParameterUpParticle.Play();
        }
        else
        {
            TotalParameterDownParticle.Play();
        }
    }

    // 原点の算出は大まかに三つの工程に分かれる
    // 1. 赤い四角で初期原点を見つける (_BulletOrigin_TopLeft / _BulletOrigin_BottomRight)
    // 2. パーツごとに、格子状にひかれた具体的なポイントを割り出す
    //     a. 大きなパーツの場合は位置をずらして取る
    //     b. 格子状のポイントを割り出す
    // 3. 原点から、ランダムに拡散させる

    private static Vector3 GetBulletOriginPostition(int _partsPositionID, int _shapeType)
    {
        // 大きな図形の場合、図形の中心の位置から飛ばすとくっ付いて見えて嫌だという
        // リクエストがあったので、大きな図形の場合はそれと隣り合うセルで複数の
        // 粉が舞うようにする
        switch(_shapeType)
        {
            // Shape 2 picks, with even odds, its own cell or the cell one row above (seven IDs
            // back).
            case 2:
            {
                if(Random.value > 0.5f) _partsPositionID -= 7;
                break;
            }

            // Shape 3 picks, with even odds, its own cell or the cell one column to the right.
            case 3:
            {
                if(Random.value > 0.5f) _partsPositionID += 1;
                break;
            }

            case 4: // 大Lシェイプ
            {
                // Shape 4 splits four ways with equal odds: the cell up and to the left (8 back),
                // directly up (7 back), directly left (1 back), or its own cell.
                float _r = Random.value;

                if(_r > 0.75f) _partsPositionID -= 8;
                else if(_r > 0.5f) _partsPositionID -= 7;
                else if(_r > 0.25f) _partsPositionID -= 1;

                break;
            }
        }

        // Cell IDs are row-major with seven columns: ID 16 gives column 2 and row 2, so the origin
        // lies 2/7 of the way from the top-left marker toward the bottom-right one on each axis.
        int _px = _partsPositionID % 7;
        int _py = _partsPositionID / 7;

        Vector2 _origin;

        _origin.x = BulletOrigin_TopLeft.transform.localPosition.x + (BulletOrigin_BottomRight.transform.localPosition.x - BulletOrigin_TopLeft.transform.localPosition.x) * (_px / 7f);
        _origin.y = BulletOrigin_TopLeft.transform.localPosition.y + (BulletOrigin_BottomRight.transform.localPosition.y - BulletOrigin_TopLeft.transform.localPosition.y) * (_py / 7f);

        // Each component lies in -0.5 to 0.5 before scaling, so the jitter is a square centered on
        // the grid point; the Vector2 result becomes a Vector3 with a z of 0.
        Vector2 _randomExtend = new Vector2(Random.value - 0.5f, Random.value - 0.5f);

        _randomExtend *= BulletOriginRandomSquare;

        return _origin + _randomExtend;
        
    }

    public static void SpawnLinkBullet(int _originPosition)
    {
        
    }

	/// <summary>
	/// パーツバーでの表示前に呼ぶ
	/// </summary>
	public static void SpawnPartsBullets(PartsStatusInfo _info){
        // Each of the six stats other than PartsLink gets its own coroutine, so their bullets
        // spawn interleaved rather than one stat after another.
        SpawnPartsBullets(_info.setMBID, _info.shape_type, (float)(_info.so_PartsParam.i_Hp    ), BulletType.HP);
        SpawnPartsBullets(_info.setMBID, _info.shape_type, (float)(_info.so_PartsParam.ability ), BulletType.AB);
        SpawnPartsBullets(_info.setMBID, _info.shape_type, (float)(_info.so_PartsParam.speed   ), BulletType.Speed);
        SpawnPartsBullets(_info.setMBID, _info.shape_type, (float)(_info.so_PartsParam.melee   ), BulletType.Wrestle);
        SpawnPartsBullets(_info.setMBID, _info.shape_type, (float)(_info.so_PartsParam.shot    ), BulletType.Shoot);
        SpawnPartsBullets(_info.setMBID, _info.shape_type, (float)(_info.so_PartsParam.defence ), BulletType.Defence);
    }

    public static void SpawnPartsBullets(int _originPosition, int _shapeType, float _value, BulletType _type)
    {
        PartsBulletManager.Instance.StartCoroutine(SpawnPartsBulletsCR(_originPosition, _shapeType, _value, _type));
    }

    private static IEnumerator SpawnPartsBulletsCR(int _originPosition, int _shapeType, float _value, BulletType _type)
    {
        // Values below 0.01, including zero and negatives, spawn no bullets.
        if(_value < 0.01f) yield break;

        // Worked example with _BulletNumPerValue at 10: a value of 35 gives floor(3.5) + 1 = 4
        // bullets, a value of 0.5 gives 1, and a value of 500 gives 51, which is then capped to
        // MaxBulletNum.
        int _num = Mathf.FloorToInt(_value / BulletNumPerValue) + 1;

        if(_num > MaxBulletNum) _num = MaxBulletNum;

        for (int i = 0; i < _num; i++)
        {
            PartsBullet _bullet = PartsBulletManager.AllocBulletPrefab();

            // _originPositionは、パーツの図形リストのパーツ図形の番号。
            _bullet.SetTypeAndInitialPosition(_type, GetBulletOriginPostition(_originPosition, _shapeType));

            // Each bullet draws its own flight time and its own destination jitter, so the bullets
            // arrive spread out.
            float _time = UnityEngine.Random.Range(BulletFlightTimeMinMax.x, BulletFlightTimeMinMax.y);

            // パーティクルが飛んでいく位置
            Vector3 _dest = BulletDestination.localPosition + new Vector3(Random.value - 0.5f, Random.value - 0.5f, 0f) * BulletDestRandomSquare;

            _bullet.Play(_dest, _time);

            // ひとつずつちょっと遅らせて出していく
            yield return new WaitForSeconds(0.03f);
        }
    }

    public static void PlayReachedSE()
    {
        // Plays the sound chosen in the inspector; PartsBullet calls this once per bullet when its
        // flight ends.
        SoundManager.PlaySE((int)ReachedSENo);
    }
    
}
