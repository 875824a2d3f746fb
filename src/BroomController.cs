/*
 * Creates a burner particle effect and a trail particle effect as children of the broom, and gives
 * the broom its own material. Initialize must run first: it builds both effects inactive and sets
 * up the material. SetBurnerEffect and SetTrailEffect then show or hide the effects, and SetColor
 * tints the material.
 */
using UnityEngine;

public class BroomController : MonoBehaviour
{
    [SerializeField] Texture _texture;
    [SerializeField] MeshRenderer _renderer;
    [SerializeField] Vector3 _burnerEffectPos;
    [SerializeField] Transform _frontMuzzle;
    [SerializeField] Transform _backMuzzle;

    public Transform FrontMuzzle { get { return _frontMuzzle; } }
    public Transform BackMuzzle { get { return _backMuzzle; } }

    Material mat;
    int rangeID;

    ParticleEffect broomBurner;
    ParticleEffect broomTrail;

    bool burnerEnable;
    bool trailEnable;

    void Awake()
    {
        // Caches the property ID once so SetColor can set the value without looking up the string
        // on every call.
        rangeID = Shader.PropertyToID("_DynamicRange");
    }

    public void Initialize(int pl, Shader shader)
    {
        // バーナー
        IngameDefs.IngameEffectNo effNo;
        // A pl of 0 picks the first-player burner; any other value picks the second-player one.
        effNo = pl == 0 ? IngameDefs.IngameEffectNo.Ef_Broom1P : IngameDefs.IngameEffectNo.Ef_Broom2P;
        ParticleEffect burner = IngameEffectManager.CreateEffectNoPool(
            effNo, Defs.Attribute.None, transform, _burnerEffectPos, Quaternion.identity);
        // The effect starts hidden so nothing plays until SetBurnerEffect(true) is called.
        burner.gameObject.SetActive(false);
        // SetBurnerEffect finds the child by this name if its cached reference is lost.
        burner.name = "burner";
        broomBurner = burner.GetComponent<ParticleEffect>();
        burnerEnable = false;

        // トレイル
        effNo = IngameDefs.IngameEffectNo.Ef_BroomAttack;
        ParticleEffect trail = IngameEffectManager.CreateEffectNoPool(
            effNo, Defs.Attribute.None, transform, _burnerEffectPos, Quaternion.identity);
        trail.gameObject.SetActive(false);
        trail.name = "trail";
        broomTrail = trail.GetComponent<ParticleEffect>();
        trailEnable = false;

        // マテリアル
        mat = new Material(shader);
        mat.mainTexture = _texture;
        // _DynamicRange starts at 1.0 and is later overwritten by the mul argument of SetColor.
        mat.SetFloat("_DynamicRange", 1.0f);
        _renderer.material = mat;
    }

    /// <summary>
    /// ブルームエフェクトをONにする
    /// </summary>
    public void SetBurnerEffect(bool sw)
    {
        // The flag is stored before the lookup, so a repeated call with the same value returns at
        // once.
        if (burnerEnable == sw) return;
        burnerEnable = sw;

        if (broomBurner == null) {
            broomBurner = transform.FindChild("burner").GetComponent<ParticleEffect>();
        }

        if (broomBurner != null) {
            broomBurner.gameObject.SetActive(sw);
        }
    }

    public void SetBurnerPause(bool sw)
    {
        broomBurner.SetPause(sw);
    }

    /// <summary>
    /// トレイルエフェクトをONにする
    /// </summary>
    public void SetTrailEffect(bool sw)
    {
        if (trailEnable == sw) return;
        trailEnable = sw;

        if (broomTrail == null) {
            broomTrail = transform.FindChild("trail").GetComponent<ParticleEffect>();
        }

        if (broomTrail != null) {
            broomTrail.gameObject.SetActive(sw);
        }
    }

    public void SetColor(Color col, float mul)
    {
        // mat stays null until Initialize runs, so SetColor called earlier does nothing.
        if (mat) {
            mat.color = col;
            mat.SetFloat(rangeID, mul);
        }
    }
}
