/*
 * Ties together a racer's sub-components (movement, animation, attack, damage, status, AI, ability
 * and psychic) and owns how the racer looks. It builds one material in SetUp and shares it between
 * the body and face renderers, switching its colour and dynamic-range value between base, indoor
 * and death-flash values. ActorManager.CreatePlayer calls Prepare, which runs SetUp before
 * configuring the sub-components, so the material exists before any colour change. Colour is
 * tracked as two pairs: the base colour restored on leaving a light area, and the current colour a
 * death flash starts from. The class also tracks attached particle effects and holds shield and
 * aura values. It pauses and warps the chain bones and keeps the body collider centred on the
 * spine.
 */
using UnityEngine;
using System.Collections.Generic;

//============================================================
//=
//=ActorPlayer
//=
//============================================================
public class ActorPlayer : MonoBehaviour
{
    [SerializeField]
    private Transform broomAttachTrans;

    /// <summary>
    /// Cached on the first SpineTrans read. The path is searched relative to ModelRoot.
    /// </summary>
    private Transform _SpineTrans;
    public Transform BroomAttachTrans
    {
        get { return broomAttachTrans; }
    }

    public Transform SpineTrans
    {
        get
        {
            // A null result is not cached, so if the path is missing, every later read searches
            // again.
            if (_SpineTrans == null) _SpineTrans = ModelRoot.FindChild("Hips/Spine");
            return _SpineTrans;
        }
    }

    private bool _IsAttackingFlag;
    private bool _isAttackFannelFlag;

    /// <summary>
    /// Both flags are read live from Attacker rather than stored on this actor.
    /// </summary>
    public bool IsAttackingFlag
    {
        get { return Attacker.IsAttacking; }
    }
    public bool IsAttackFannelFlag
    {
        get { return Attacker.IsAttackingFannel; }
    }

    [SerializeField]
    private PlayerMove _move;

    [SerializeField]
    private PlayerAnimation _anim;

    [SerializeField]
    private PlayerAttacker _attacker;

    [SerializeField]
    private PlayerDamager _damager;

    [SerializeField]
    private FaceAnimation _faceAnim;

    [SerializeField]
    private PlayerStatus _status;

    [SerializeField]
    private PlayerAI _ai;

    [SerializeField]
    private PlayerAbility _ability;

    [SerializeField]
    private PlayerPsychic _psychic;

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


    public PlayerMove Move
    {
        get { return _move; }
    }
    public PlayerAnimation Anim
    {
        get { return _anim; }
    }
    public PlayerAttacker Attacker
    {
        get { return _attacker; }
    }
    public PlayerDamager Damager
    {
        get { return _damager; }
    }
    public FaceAnimation FaceAnim
    {
        get { return _faceAnim; }
    }
    public PlayerStatus Status
    {
        get { return _status; }
    }
    public PlayerAI AI
    {
        get { return _ai; }
    }
    public PlayerAbility Ability
    {
        get { return _ability; }
    }

    public PlayerPsychic Psychic
    {
        get { return _psychic; }
    }

    /// <summary>
    /// Non-null only when Prepare received no enemy symbol prefab, in which case this component is
    /// added to the actor.
    /// </summary>
    public PlayerManualContrller ManualController { get; private set; }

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
        get { return _chainBoneRoots; }
    }

    /// <summary>
    /// Set in Prepare only when a symbol prefab is given. Its GameObject starts inactive.
    /// </summary>
    public IngameEnemySymbol EnemySymbol { get; private set; }

    //変数
    public Vector3 ColliderPos { get; private set; }

    //シールド
    public bool ShieldFlag { get; set; }
    public Defs.Attribute ShieldElement { get; set; }
    public float ShieldHitPoint { get; set; }
    public IngameDefs.ShieldTypes ShieldType { get; set; }
    public float ShieldInvocationCoolTime { get; set; }
    public float ShieldInvocationTime { get; set; }
    public bool ShieldInvocationPreparation { get; set; }
    public bool ShieldAlive { get; set; }
    public bool PlayerHitCheck { get; set; }
    public bool ShieldInvocation { get; set; }
    public float ShieldDeffence { get; set; }

    //オーラ
    public bool AuraFlag { get; set; }
    public int AuraCount { get; set; }

    /// <summary>
    /// Assigned by ActorManager.CreatePlayer right after the member is added to its team.
    /// </summary>
    public IngameTeam MyTeam { get; set; }  //UI用
    public int MyIndex { get; set; }        //UI用

    //登録済みのキャラクター・スティックのID
    public int MyCharacterID { get; set; }
    public int MyTextureID { get; set; }

    //ホウキ
    public BroomController Broom { get; set; }

    //カラー
    #region
    //ベースカラー
    private Color BaseColor { get; set; }
    /// <summary>
    /// The base pair is set once in SetUp. It is what leaving a light area restores, and what
    /// ending a death flash restores when no light area is active.
    /// </summary>
    private float BaseColorMul { get; set; }
    //現在の選手カラー
    private Color CurrentBodyColor { get; set; }
    /// <summary>
    /// The current pair is updated by every SetColor call that reaches the material, including each
    /// death-flash frame. StartDeathFlash reads it as the flash's starting point.
    /// </summary>
    private float CurrentBodyColorMul { get; set; }

    #endregion

    /// <summary>
    /// Created per actor in SetUp. It is null before that, and SetColor and SetColorAdd skip
    /// material work until it exists.
    /// </summary>
    private Material bodyMaterial;
    public Material BodyMaterial
    {
        get { return bodyMaterial; }
    }

    //----------------------------------------
    //エフェクト
    //----------------------------------------
    private List<ParticleEffect> AttachedEffectList { get; set; }
    //の接触が起こった場合に情報が格納される
    public Collision DamageCollision { get; set; }
    //----------------------------------------
    public void AttachEffect(ParticleEffect effect)
    {
        // Null effects are ignored. The same effect can be added twice, because List.Add does not
        // check for duplicates.
        if (effect != null)
        {
            AttachedEffectList.Add(effect);
        }
    }

    public void DetachEffect(ParticleEffect effect)
    {
        if (effect != null)
        {
            // List.Remove takes out only the first matching entry.
            AttachedEffectList.Remove(effect);
        }
    }

    public void DestroyEffect()
    {
        // Each listed effect is detached and then handed to IngameEffectManager for destruction.
        // The list is cleared once, after the loop.
        for(int i = 0; i < AttachedEffectList.Count; i++)
        {
            AttachedEffectList[i].Detach();
            IngameEffectManager.DestroyEffect(AttachedEffectList[i]);
        }

        AttachedEffectList.Clear();
    }
    //----------------------------------------
    //初期化
    //----------------------------------------
    void Awake()
    {
        // Created in Awake so AttachEffect works even before Start. The 10 is only an initial
        // capacity.
        AttachedEffectList = new List<ParticleEffect>(10);
    }

    //----------------------------------------
    //開始
    //----------------------------------------
    void Start()
    {
        //顔デフォルト
        FaceAnim.Set(IngameDefs.FacialAnim.Normal);

        // Places the collider on the spine once at start. Within this class, only Warp repositions
        // it later.
        UpdateColliderPos();
    }

    //----------------------------------------
    //更新
    //----------------------------------------
    void Update()
    {
        //ポーズ確認
        if (PauseManager.IsPause || PauseManager.IsGamePause)
        {
            // The death flash stops advancing while the game is paused.
            return;
        }

        UpdateFlash();
    }

    //----------------------------------------
    //常時更新
    //----------------------------------------
    public void UpdateAlways(bool active)
    {
        // Forwards the active flag to Status, which does the per-frame work.
        Status.UpdateAlways(active);
    }

    //----------------------------------------
    //選手交代
    //----------------------------------------
    public void MemberChange(ActorPlayer old_actor)
    {
        // Copies the outgoing member's local position and rotation. Members built by CreatePlayer
        // share the same team parent, so their local values match.
        transform.localPosition = old_actor.transform.localPosition;
        transform.localRotation = old_actor.transform.localRotation;

        //Move
        Move.MemberChange(old_actor.Move);
        //AI
        AI.MemberChange(old_actor.AI);
        //Status
        Status.MemberChange(old_actor.Status);



        // The chain bones, pause state and symbol are restored before the object is activated, so
        // the incoming member appears ready to run.
        ChainBoneDisable(false);
        SetPause(false);
        if (EnemySymbol)
        {
            EnemySymbol.gameObject.SetActive(true);
        }

        gameObject.SetActive(true);

    }


    //----------------------------------------
    //プレイヤー生成
    //----------------------------------------
    public void Prepare(int team, SO_IngameSetting.PlayerSetting param, RuntimeAnimatorController anim, Shader shader, GameObject enemySymbol, Texture tex, Color col, float mul, int cnt)
    {
        // SetUp must run first so the material exists before anything colours it.
        SetUp(anim, shader, tex, col, mul);

        //敵用シンボル生成
        if (enemySymbol != null)
        {
            // The symbol is placed at the actor's origin and kept hidden until ActorManager.SetRun
            // or MemberChange activates it.
            IngameEnemySymbol symbol = Instantiate(enemySymbol).GetComponent<IngameEnemySymbol>();
            symbol.transform.SetParent(transform);
            symbol.transform.localScale = Vector3.one;
            symbol.transform.localPosition = Vector3.zero;

            //属性
            symbol.SetAttribute(param.Attribute);
            symbol.gameObject.SetActive(false);

            EnemySymbol = symbol;
        }
        else //個人テスト用
        {
            ManualController = gameObject.AddComponent<PlayerManualContrller>();
        }

        //サイキック・属性
        Psychic.Prepare(param.Psychic, param.Attribute);

        //Damager
        Damager.Prepare(param.Cpu, param.Defense);
        //AI
        AI.Prepare(team, param.WrestleAttack, param.ShootingAttack, param.AttackAILv, param.MoveAIType, param.PsychicAIFrequency, param.ChangeAIType, param.ChangeAIFrequency, param.Defense, param.Cpu);

        //ファンネルリソースロード
        IngameDefs.PlayerModSetting[] settings = AI.ShootingParam;

        // Character and broom resources for fannel dolls in the shooting settings are loaded here
        // during Prepare. Settings whose BaseParam is not SO_ActionParamShooting become null
        // through the as cast and are skipped.
        if(settings != null)
        {
            for (int i = 0; i < settings.Length; i++)
            {
                SO_ActionParamShooting data = settings[i].BaseParam as SO_ActionParamShooting;

                if (data != null && data.Fannel && data.FannelDoll)
                {
                    IngameResourceManager.LoadCharacter(data.CharID, data.TexID);
                    IngameResourceManager.LoadBroom(data.BroomID);
                }
            }
        }


        //アビリティ
        Ability.Prepare(param.Ability, param.MaxHP);

        //Status
        Status.SetStatus(param);

        //先行アニメーションズレ
        if (enemySymbol != null && cnt == 0)
        {
            // Only an opponent's first member (cnt 0) gets this offset. Example: 1/150 × (50 + r),
            // with r between -5 and 5, gives about 0.30 to 0.367, centred near 0.333.
            float stand_anim_offset = 1.0f / 150.0f;
            stand_anim_offset *= (50.0f + Random.Range(-5.0f, 5.0f));

            Anim.SetStartWait2(stand_anim_offset);
        }
    }

    //----------------------------------------
    //選手生成
    //----------------------------------------
    public void SetUp(RuntimeAnimatorController anim, Shader shader, Texture tex, Color col, float mul)
    {
        bodyMaterial = new Material(shader);
        bodyMaterial.mainTexture = tex;

        // Caches the _DynamicRange property ID so SetColor can write the multiplier by ID.
        rangeID = Shader.PropertyToID("_DynamicRange");

        SetBaseColor(col, mul);
        // broom is false here because Broom has not been assigned yet when Prepare calls SetUp.
        SetColor(col, mul, false);

        //アニメーション
        Anim.Anim.runtimeAnimatorController = anim;
        if (BodyRenderer != null)
        {
            // Body and face share one material instance, so a single SetColor call recolours both.
            BodyRenderer.material = bodyMaterial;
        }
        if (FaceRenderer != null)
        {
            FaceRenderer.material = bodyMaterial;
        }

    }

    //----------------------------------------
    //ベースカラー設定
    //----------------------------------------
    private void SetBaseColor(Color col, float mul)
    {
        BaseColor = col;
        BaseColorMul = mul;
    }

    //----------------------------------------
    //カラー設定
    //----------------------------------------
    public void SetColor(Color col, float mul, bool broom = true)
    {
        // Before SetUp, neither the material nor the current pair changes, although the broom is
        // still coloured when requested.
        if (bodyMaterial != null)
        {
            bodyMaterial.color = col;
            bodyMaterial.SetFloat(rangeID, mul);

            CurrentBodyColor = col;
            CurrentBodyColorMul = mul;
        }

        if (broom)
        {
            // When broom is true (the default), Broom must already be assigned.
            Broom.SetColor(col, mul);
        }
    }
    //----------------------------------------
    //カラー設定（Add）
    //----------------------------------------
    private void SetColorAdd(Color col)
    {
        if (bodyMaterial != null)
        {
            // EndDeathFlash writes black here to clear what UpdateFlash added.
            bodyMaterial.SetColor("_AddColor", col);
        }
    }

    //----------------------------------------
    //オブジェ反応
    //----------------------------------------
    private int rangeID;

    private GameObject nowLightArea;

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "LightArea")
        {
            StageLightArea a = col.gameObject.GetComponent<StageLightArea>();
            if (a)
            {
                // During a death flash the indoor colour is not applied, but nowLightArea is still
                // recorded, so EndDeathFlash picks the indoor colour afterwards.
                if (isDeathFlash == false)
                {
                    SetColor(IngameSingletonBase<IngameResourceManager>.Instance.StageCommonData.PlayerColorIndoor, IngameSingletonBase<IngameResourceManager>.Instance.StageCommonData.PlayerColorMulIndoor);
                }
                nowLightArea = col.gameObject;
            }
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "LightArea")
        {
            // Only leaving the area entered last restores the base colour. With overlapping areas,
            // leaving an earlier one keeps the indoor colour.
            if (nowLightArea == col.gameObject)
            {
                if (isDeathFlash == false)
                {
                    SetColor(BaseColor, BaseColorMul);
                }
                nowLightArea = null;
            }
        }
    }

    /// <summary>
    /// Called from Start and Warp. It reads SpineTrans, so the spine bone must exist under
    /// ModelRoot.
    /// </summary>
    public void UpdateColliderPos()
    {
        // The collider centre follows the spine bone, in the actor's local space.
        BodyCollider.center = transform.InverseTransformPoint(SpineTrans.position);
        // Collider position expressed in the parent's space, with the centre offset scaled and
        // rotated by the local scale and rotation.
        ColliderPos = transform.localPosition + (transform.localRotation * Vector3.Scale(transform.localScale, BodyCollider.center));
    }

    //----------------------------------------
    public void SetRendererEnable(bool sw)
    {
        if (BodyRenderer)
        {
            BodyRenderer.enabled = sw;
        }
        if (FaceRenderer)
        {
            FaceRenderer.enabled = sw;
        }
        // Broom must be assigned. It is hidden by deactivating its GameObject, while the body and
        // face are hidden by disabling their renderers.
        Broom.gameObject.SetActive(sw);

        if(EnemySymbol)
        {
            EnemySymbol.gameObject.SetActive(sw);
        }
    }

    //----------------------------------------
    private bool isDeathFlash;

    private Color flashStartColor;
    private float flashStartRate;
    private float flashTargetRate;
    private float flashRate;
    private float flashRateAdd;

    /// <summary>
    /// The flash starts from whatever colour and multiplier are showing, whether base or indoor, so
    /// it begins without a jump.
    /// </summary>
    public void StartDeathFlash(float targetRate, float time)
    {
        flashStartColor = CurrentBodyColor;

        flashStartRate = CurrentBodyColorMul;
        flashTargetRate = targetRate;

        // time is the flash length in seconds. A time of 0.5 gives flashRateAdd 2, so flashRate
        // reaches 1 after 0.5 s of unpaused frames. A time of zero or less shows the final state
        // on the next Update.
        if (time > 0)
        {
            flashRate = 0.0f;
            flashRateAdd = 1.0f / time;
        }
        else
        {
            flashRate = 1.0f;
            flashRateAdd = 1.0f;
        }

        isDeathFlash = true;
    }

    private void UpdateFlash()
    {
        if (isDeathFlash)
        {
            // Once clamped at 1, the final look (white, a half-white add colour, and the target
            // multiplier) is reapplied every frame until EndDeathFlash.
            flashRate += flashRateAdd * Time.deltaTime;

            if (flashRate >= 1.0f)
            {
                flashRate = 1.0f;
            }
            // Example: at flashRate 0.5 the colour lies halfway to white, the add colour's RGB is
            // 0.25, and the multiplier lies halfway between start and target.
            Color col = Color.Lerp(flashStartColor, Color.white, flashRate);
            Color addCol = Color.Lerp(Color.black, Color.white * 0.5f, flashRate);
            float mul = Mathf.Lerp(flashStartRate, flashTargetRate, flashRate);

            // The broom is not recoloured during the flash.
            SetColor(col, mul, false);
            SetColorAdd(addCol);
        }
    }

    public void EndDeathFlash()
    {
        // Does nothing if no flash is running.
        if (isDeathFlash)
        {
            // The colour restored depends on whether the actor is still inside a light area.
            if (nowLightArea == null)
            {
                SetColor(BaseColor, BaseColorMul);
            }
            else
            {
                SetColor(IngameSingletonBase<IngameResourceManager>.Instance.StageCommonData.PlayerColorIndoor, IngameSingletonBase<IngameResourceManager>.Instance.StageCommonData.PlayerColorMulIndoor);
            }

            SetColorAdd(Color.black);

            isDeathFlash = false;
        }
    }
    //----------------------------------------
    //ポーズ
    //----------------------------------------
    public void SetPause(bool sw)
    {
        //アニメーション一時停止
        Anim.SetPause(sw);

        //状態異常一時停止
        Status.Ailments.Pause(sw);

        //ポニテ
        for (int i = 0; i < ChainBoneRoots.Length; i++)
        {
            // Each chain bone root is paused together with the animation and ailments.
            ChainBoneRoots[i].SetPause(sw);
        }

        //敵用選択シンボル
        if(EnemySymbol != null)
        {
            EnemySymbol.SetPause(sw);
        }
    }

    public void ChainBoneDisable(bool sw)
    {
        for (int i = 0; i < ChainBoneRoots.Length; i++)
        {
            ChainBoneRoots[i].SetDisable(sw);
        }
    }

    //----------------------------------------
    //ワープ
    //----------------------------------------
    public void Warp(Vector3 warpStartPos,Vector3 warpEndPos,Quaternion rot)
    {
        // The broom burner is paused only for the duration of Move.Warp and resumed immediately
        // afterwards.
        Broom.SetBurnerPause(true);

        Move.Warp(warpStartPos, warpEndPos, rot);

        Broom.SetBurnerPause(false);

        for (int i = 0; i < ChainBoneRoots.Length; i++)
        {
            // The chain bones get the same start, end and rotation after the body has moved.
            ChainBoneRoots[i].Warp(warpStartPos, warpEndPos, rot);
        }

        // Recomputes the collider at the new position.
        UpdateColliderPos();
    }
}
