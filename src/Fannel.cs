/*
 * Component on a character model that exposes its movement, animation, face, renderers, collider
 * and chain bones, and manages its body color. SetUp builds a body material from a shader and a
 * texture found by character and texture id, records the stage base color and attaches a broom.
 * The trigger callbacks switch to the indoor color while the model is inside a LightArea, and back
 * to the base color when it leaves. UpdateColliderPos moves the sphere collider to the spine bone.
 * SetColor with broom set needs Broom, so SetUp must run before the triggers fire.
 */
using UnityEngine;

public class Fannel : MonoBehaviour
{
  /// <summary>
  /// Assigned during SetUp; SetColor dereferences it whenever the broom flag is true.
  /// </summary>
  private BroomController _Broom;

  /// <summary>
  /// The LightArea entered last; leaving any other LightArea does not restore the color.
  /// </summary>
  private GameObject nowLightArea;
  /// <summary>
  /// Cached id of _DynamicRange, set in SetUp and used by SetColor.
  /// </summary>
  private int rangeID;
  private Material bodyMaterial;

  [SerializeField]
  private Transform broomAttachTrans;
  private Transform _SpineTrans;

  // アタッチ用的な
  [SerializeField]
  private FannelMove _move;
  [SerializeField]
  private FannelAnimation _anim;
  [SerializeField]
  private FaceAnimation _faceAnim;
  [SerializeField]
  private SkinnedMeshRenderer _bodyRenderer;
  [SerializeField]
  private SkinnedMeshRenderer _faceRenderer;
  [SerializeField]
  private SphereCollider _bodyCollider;
  [SerializeField]
  private Transform _modelRoot;
  [SerializeField]
  private ChainBone[] _chainBoneRoots;

  /// <summary>
  /// Stays Pegasus unless SetPersonality is called, which SetUp does only when a doll entry is
  /// found.
  /// </summary>
  private Defs.Personality _personality = Defs.Personality.Pegasus;
  /// <summary>
  /// 不具合が怖いので使ってない
  /// BaseColor推奨
  /// </summary>
  private Color CurrentBodyColor {
    get;
    set;
  }

  private float CurrentBodyColorMul {
    get;
    set;
  }

  /// <summary>
  /// Stage base color recorded by SetUp and reapplied when the model leaves its LightArea.
  /// </summary>
  private Color BaseColor {
    get;
    set;
  }

  private float BaseColorMul {
    get;
    set;
  }

  #region プロパティ

  private void SetBaseColor(Color col, float mul)
  {
    BaseColor = col;
    BaseColorMul = mul;
  }

  /// <summary>
  /// ステージの明かりによる変更が自動で行われない
  /// 場所による貫通は自動
  /// </summary>
  public void SetColor(Color col, float mul, bool broom = true)
  {
    if (bodyMaterial != null) {
      bodyMaterial.color = col;
      bodyMaterial.SetFloat(rangeID, mul);

      CurrentBodyColor = col;
      CurrentBodyColorMul = mul;
    }

    if (broom) {
      Broom.SetColor(col, mul);
    }
  }

  public BroomController Broom {
    get { return _Broom; }
    set { _Broom = value; }
  }

  public Material BodyMaterial {
    get {
      return bodyMaterial;
    }
  }

  public Transform BroomAttachTrans {
    get { return this.broomAttachTrans; }
  }

  public Transform SpineTrans {
    get {
      // Looked up lazily under ModelRoot and cached; a miss returns null and is searched again on
      // the next access.
      if (_SpineTrans == null) {
        _SpineTrans = this.ModelRoot.FindChild("Hips/Spine");
      }
      return _SpineTrans;
    }
  }

  public FannelMove Move
  {
    get { return _move; }
  }

  public FannelAnimation Anim
  {
    get { return _anim; }
  }

  public FaceAnimation FaceAnim
  {
    get { return _faceAnim; }
  }

  public SkinnedMeshRenderer BodyRenderer
  {
    get { return _bodyRenderer; }
  }

  public SkinnedMeshRenderer FaceRenderer
  {
    get { return _faceRenderer; }
  }

  public SphereCollider BodyCollider
  {
    get { return _bodyCollider; }
  }

  public Transform ModelRoot
  {
    get { return _modelRoot; }
  }

  public ChainBone[] ChainBoneRoots
  {
    get {
      return _chainBoneRoots;
    }
  }

  public Vector3 ColliderPos
  {
    private set; get;
  }
  #endregion

  // Colliderにいる時のみ
  void OnTriggerEnter(Collider col)
  {
    // The indoor color applies only if the tagged object also has a StageLightArea component.
    if (col.gameObject.tag == "LightArea") {
      var s = col.gameObject.GetComponent<StageLightArea>();
      if (s) {
        SetColor(
            IngameSingletonBase<IngameResourceManager>.Instance.StageCommonData.PlayerColorIndoor,
            IngameSingletonBase<IngameResourceManager>.Instance.StageCommonData.PlayerColorMulIndoor, true
            );
        nowLightArea = col.gameObject;
      }
    }
  }

  void OnTriggerExit(Collider col)
  {
    if (col.gameObject.tag == "LightArea" && nowLightArea == col.gameObject) {
      SetColor(BaseColor, BaseColorMul, true);
      nowLightArea = null;
    }
  }

  public void UpdateColliderPos()
  {
    // スパインの位置からコライダー位置の算出
    BodyCollider.center = transform.InverseTransformPoint(SpineTrans.position);
    // Example: localPosition (0,0,0), identity rotation, scale (2,2,2) and center (0,1,0) give a
    // ColliderPos of (0,2,0) in the parent's space.
    this.ColliderPos = this.transform.localPosition + this.transform.localRotation * Vector3.Scale(this.transform.localScale, BodyCollider.center);
  }

  public void SetPause(bool sw)
  {
    Anim.SetPause(sw);

    for (var i = 0; i < ChainBoneRoots.Length; i++) {
      ChainBoneRoots[i].SetPause(sw);
    }
  }

  public void ChainBoneDisable(bool sw)
  {
    for (var i = 0; i < ChainBoneRoots.Length; i++) {
      ChainBoneRoots[i].SetDisable(sw);
    }
  }

  //モデル更新
  //UpdateModelChara()から移動
  //全員分を一度に変更するのでなく一人ずつで行けるように変更
  //プレイヤー操作キャラの3キャラをつくるとき用
  public void SetUp(SO_ActionParamShooting _shootingAttack, ActorPlayer _launchPlayer, Fannel fannel)
  {
    var shader = Shader.Find("Custom/Unlit/Texture ColorDRAdd");
    var baseCol = IngameSingletonBase<IngameResourceManager>.Instance.StageCommonData.PlayerColor;
    var baseColMul = IngameSingletonBase<IngameResourceManager>.Instance.StageCommonData.PlayerColorMul;

    string texname = string.Empty;
    // Example: CharID 12 with TexID 3 gives "ch0012_03", and CharID 5 with TexID 1 gives
    // "ch0005_01".
    if (10 <= _shootingAttack.CharID)
      texname = "ch00" + _shootingAttack.CharID + "_0" + _shootingAttack.TexID;
    else
      texname = "ch000" + _shootingAttack.CharID + "_0" + _shootingAttack.TexID;
    var doll = ModelManager.MasterDataModel.GetDollByPrefabName(texname);

    // memo: モデルだけ差し替えているので、リングの色は指定可能だけど、さほどニーズがないと読んでやらない
    if (doll != null) {
      fannel.SetPersonality((Defs.Personality)doll.personality);
    }
    // キャラクターデータ
    PlayerDataHolder pdata = IngameResourceManager.GetCharacter(_shootingAttack.CharID, _shootingAttack.TexID);
    // キャラクター共通データ
    PlayerCommonDataHolder commondata = IngameSingletonBase<IngameResourceManager>.Instance.CharaCommonResource;

    // ここから専用
    bodyMaterial = new Material(shader);
    bodyMaterial.mainTexture = pdata.ModelTexture;

    rangeID = Shader.PropertyToID("_DynamicRange");//名前をint値に変えたものに

    // The broom does not exist yet, so the color is first applied without it.
    SetBaseColor(baseCol, baseColMul);
    SetColor(baseCol, baseColMul, false);

    RuntimeAnimatorController playerAnim = commondata.PlayerAnimation;
    fannel.Anim.Anim.runtimeAnimatorController = playerAnim;


    // Body
    if (fannel.BodyRenderer != null) {
      // Body and face share the single material created above.
      fannel.BodyRenderer.material = bodyMaterial;
    }

    // Face
    if (fannel.FaceRenderer != null) {
      fannel.FaceRenderer.material = bodyMaterial;
    }

    // ほうき
    var broom = IngameResourceManager.GetBroom(_shootingAttack.BroomID);
    // The broom is attached at the attach point with zero offset and unit scale, then initialized
    // with the launching player's team index and the same shader.
    var broomObj = Instantiate(broom) as GameObject;
    broomObj.transform.SetParent(fannel.BroomAttachTrans);
    broomObj.transform.localPosition = Vector3.zero;
    broomObj.transform.localScale = Vector3.one;

    fannel.Broom = broomObj.GetComponent<BroomController>();
    fannel.Broom.Initialize(_launchPlayer.MyTeam.TeamIndex, shader);
    fannel.Broom.SetColor(
        IngameSingletonBase<IngameResourceManager>.Instance.StageCommonData.PlayerColor,
        IngameSingletonBase<IngameResourceManager>.Instance.StageCommonData.PlayerColorMul
        );
    fannel.Broom.SetBurnerEffect(true);

    // Chain bones are enabled last, after the model is set up.
    ChainBoneDisable(false);

  }

  public void SetPersonality(Defs.Personality per)
  {
    _personality = per;
  }

  public Defs.Personality Personality {
    get { return _personality; }
  }
}
