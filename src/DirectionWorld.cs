/*
 * Plays a skill-use cutscene on a separate stage that runs on unscaled time, so it keeps moving
 * even when Time.timeScale is close to zero. Initialize must run first: it caches the camera and
 * the two animators, then hides the object. Ready clones the caster and target models onto that
 * stage. PlayDirection then runs a coroutine that frames the caster, waits 2 seconds, and moves
 * the camera to the target for the second shot. During that second shot it spawns the effect,
 * calls UsePsychic, shows the damage popup and face, and switches the active player. Afterwards it
 * destroys the clones and deactivates the object. While the object is active, Update drives the
 * camera FOV, steps the particles by hand and slides both team roots forward.
 */
using UnityEngine;
using System.Collections;

public class DirectionWorld : IngameSingletonBase<DirectionWorld>
{
  /// <summary>
  /// Camera rig whose Camera and Animator are cached by Initialize; during the direction it is
  /// reparented from the caster's stage root to the target's.
  /// </summary>
  [SerializeField]
  private GameObject CameraObj = null;

  /// <summary>
  /// Parent of the cloned caster model; Update moves it forward while IsFixing is set.
  /// </summary>
  [SerializeField]
  private Transform PlayerTeamTransform = null;

  [SerializeField]
  private Transform TargetTeamTransform = null;

  [SerializeField]
  private ParticleSystem[] _AttributeParticles = null;

  [SerializeField]
  private ParticleSystem _HealParticle;
  [SerializeField]
  private ParticleSystem _BuffParticle;
  [SerializeField]
  private ParticleSystem _DebuffParticle;
  public ParticleSystem[] AttributeParticles
  {
    get { return this._AttributeParticles; }
  }

  public ParticleSystem HealParticle
  {
    get { return this._HealParticle; }
  }

  public ParticleSystem BuffParticle
  {
    get { return this._BuffParticle; }
  }

  public ParticleSystem DebuffParticle
  {
    get { return this._DebuffParticle; }
  }

  /// <summary>
  /// Clone of the caster model made by SetUpPlayer and destroyed at the end of StartPlayDirection.
  /// </summary>
  private GameObject PlayerObj = null;

  private GameObject TargetObj = null;

  /// <summary>
  /// Face renderer of the target clone, kept by SetUpTarget so the damage face can be set
  /// mid-direction.
  /// </summary>
  private SkinnedMeshRenderer TargetSkinnedMeshRenderer = null;

  [SerializeField]
  private Transform CanvasTransform = null;

  private PlayerPsychic.PsychicParamExtension PsychicParam = null;
  private Camera MyCamera = null;

  private Animator CameraAnimator = null;
  private Animator EffectAnimator = null;

  /// <summary>
  /// IsAnimating gates the FOV and particle stepping in Update, and IsFixing gates the forward
  /// slide.
  /// </summary>
  private bool IsAnimating = false;
  private bool IsFixing = false;

  private Defs.Attribute PlayerAttribute = Defs.Attribute.None;

  /// <summary>
  /// Damage figures already worked out by the caster's Psychic; the single Enemy case reads index 0
  /// and the EnemyTeam case reads the target's MyIndex.
  /// </summary>
  private PlayerPsychic.PrecalcInfo[] PrecalcDamages = null;

  private ActorPlayer SelfPlayer = null;
  private ActorPlayer TargetPlayer = null;

  /// <summary>
  /// When set, timeScale drops to float.Epsilon for the whole direction and is put back to 1 at its
  /// end; everything in the cutscene uses unscaled time, so only the rest of the game stalls.
  /// </summary>
  [SerializeField]
  public bool DebugTweakTimeScale = false;

  /// <summary>
  /// Must follow Initialize and precede PlayDirection, because StartPlayDirection uses the clones
  /// and the parameters stored here.
  /// </summary>
  public void Ready(ActorPlayer _player, ActorPlayer _target, PlayerPsychic.PsychicParamExtension _psychicParam)
  {
    this.gameObject.SetActive(true);

    SelfPlayer = _player;
    TargetPlayer = _target;

    PrecalcDamages = SelfPlayer.Psychic.PrecalcData;

    PsychicParam = _psychicParam;

    PlayerAttribute = SelfPlayer.Status.Attribute;

    SetUpPlayer(SelfPlayer);
    IngameVoiceManager.PlayVoice(SelfPlayer, this.PsychicParam.voiceType);

    // Only the first effect setting picks the target; for Self or MyTeam both clones are copies of
    // the caster.
    if (PsychicParam.baseParam.EffectSettings[0].Target == IngameDefs.PsychicTarget.Self ||
        PsychicParam.baseParam.EffectSettings[0].Target == IngameDefs.PsychicTarget.MyTeam)
    {
      SetUpTarget(SelfPlayer);
    }
    else
    {
      SetUpTarget(TargetPlayer);
    }

    // Hidden here so that no attribute particle from a previous run is visible while the clones
    // slide in.
    AttributeParticles[0].gameObject.SetActive(false);
    AttributeParticles[1].gameObject.SetActive(false);
    AttributeParticles[2].gameObject.SetActive(false);

    // Starts the forward slide of both team roots in Update.
    IsFixing = true;
  }
  /// <summary>
  /// The returned Coroutine lets a caller yield on it and resume only after the whole direction,
  /// teardown included, has finished.
  /// </summary>
  public Coroutine PlayDirection()
  {
    return StartCoroutine(this.StartPlayDirection());
  }

  /// <summary>
  /// Yielding on this nested coroutine suspends the caller until the full unscaled duration has
  /// passed.
  /// </summary>
  private Coroutine WaitForUnscaledTime(float _time)
  {
    return StartCoroutine(this.WaitForUnscaledTimeCR(_time));
  }


  /// <summary>
  /// Adds each frame's unscaled delta until the sum reaches _time, so the wait may overshoot by up
  /// to one frame; at 60 fps a 2 second wait lasts about 120 frames, and a _time of 0 or less ends
  /// without waiting a frame.
  /// </summary>
  IEnumerator WaitForUnscaledTimeCR(float _time)
  {

    var _waitTime = 0f;
    while (_waitTime < _time)
    {
      _waitTime += Time.unscaledDeltaTime;
      yield return null;
    }
  }

  public IEnumerator StartPlayDirection()
  {
    this.IsAnimating = true;

    if (this.DebugTweakTimeScale)
    {
      Time.timeScale = float.Epsilon;
    }

    // Ready placed the clones at Vector3.back; they are snapped back to their team root's origin
    // here.
    this.PlayerObj.transform.localPosition = Vector3.zero;
    this.TargetObj.transform.localPosition = Vector3.zero;

    // Both clone animators switch to unscaled time so they advance even when DebugTweakTimeScale
    // has nearly frozen timeScale.
    var playerAnimator = this.PlayerObj.GetComponent<Animator>();
    playerAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;

    var targetAnimator = this.TargetObj.GetComponent<Animator>();
    targetAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;

    this.PlayerObj.GetComponentInChildren<BroomController>().SetBurnerEffect(false);
    this.TargetObj.GetComponentInChildren<BroomController>().SetBurnerEffect(false);

    // Parenting the camera to the caster's root makes the camera clip play relative to the caster.
    CameraObj.transform.SetParent(PlayerObj.transform.parent);
    MyCamera.enabled = true;

    // The chain bones are switched to unscaled time and reset at their roots, so the clones start
    // from rest.
    ResetChainBone(PlayerObj);
    ResetChainBone(TargetObj);

    EffectAnimator.Play("EffectDirection");

    // All six particles are hidden first, so that only the one chosen below is active for this
    // run.
    AttributeParticles[0].gameObject.SetActive(false);
    AttributeParticles[1].gameObject.SetActive(false);
    AttributeParticles[2].gameObject.SetActive(false);

    HealParticle.gameObject.SetActive(false);
    BuffParticle.gameObject.SetActive(false);
    DebuffParticle.gameObject.SetActive(false);

    // The camera and the caster play the same clip name for the first shot.
    switch (this.PsychicParam.directionType)
    {
      case IngameDefs.PsychicDirectionType.Attack:
        {
          CameraAnimator.Play("PsychicAttack");
          playerAnimator.Play("PsychicAttack");

          // Only Heat, Pulse and Blow have a particle; any other attribute, None included, shows
          // none.
          switch (this.PlayerAttribute)
          {
            case Defs.Attribute.Heat:
              {
                this.AttributeParticles[0].gameObject.SetActive(true);
                AttributeParticles[0].Play(true);
                break;
              }
            case Defs.Attribute.Pulse:
              {
                this.AttributeParticles[1].gameObject.SetActive(true);
                AttributeParticles[1].Play(true);
                break;
              }
            case Defs.Attribute.Blow:
              {
                this.AttributeParticles[2].gameObject.SetActive(true);
                AttributeParticles[2].Play(true);
                break;
              }
          }

          break;
        }

      case IngameDefs.PsychicDirectionType.Heal:
        {
          CameraAnimator.Play("PsychicHealing");
          playerAnimator.Play("PsychicHealing");
          HealParticle.gameObject.SetActive(true);
          HealParticle.Play(true);
          break;
        }

      case IngameDefs.PsychicDirectionType.Buff:
        {
          CameraAnimator.Play("PsychicBuff");
          playerAnimator.Play("PsychicBuff");
          BuffParticle.gameObject.SetActive(true);
          BuffParticle.Play(true);
          break;
        }

      case IngameDefs.PsychicDirectionType.Debuff:
        {
          CameraAnimator.Play("PsychicDebuff");
          playerAnimator.Play("PsychicDebuff");
          DebuffParticle.gameObject.SetActive(true);
          DebuffParticle.Play(true);
          break;
        }
    }

    SoundManager.PlaySE(SeNo.se245);

    // ここは演出秒数の長さでBgmのタイミング合わせるために2に指定しているので変えたらダメかも
    yield return WaitForUnscaledTime(2f);

    // After the first shot the camera moves to the target's root so the second-shot clips frame
    // the target.
    CameraObj.transform.SetParent(TargetObj.transform.parent);

    yield return WaitForUnscaledTime(0.15f);

    // The target's chain bones are reset again so its swinging parts restart from rest for the
    // second shot.
    ResetChainBone(TargetObj);

    // Second-shot clips reuse the first-shot names with a trailing 2 and play on the target clone
    // instead of the caster.
    switch (this.PsychicParam.directionType)
    {
      case IngameDefs.PsychicDirectionType.Attack:
        {
          CameraAnimator.Play("PsychicAttack2");
          targetAnimator.Play("PsychicAttack2");
          break;
        }

      case IngameDefs.PsychicDirectionType.Heal:
        {
          CameraAnimator.Play("PsychicHealing2");
          targetAnimator.Play("PsychicHealing2");
          break;
        }

      case IngameDefs.PsychicDirectionType.Buff:
        {
          CameraAnimator.Play("PsychicBuff2");
          targetAnimator.Play("PsychicBuff2");
          break;
        }

      case IngameDefs.PsychicDirectionType.Debuff:
        {
          CameraAnimator.Play("PsychicDebuff2");
          targetAnimator.Play("PsychicDebuff2");
          break;
        }
    }

    ParticleEffect effect = null;

    if (this.PsychicParam.directionType == IngameDefs.PsychicDirectionType.Attack)
    {
      // An Attack effect is parented to the target model itself, while the other types use the
      // target's root (see the note above the else branch).
      effect = IngameEffectManager.CreateEffectNoPool(this.PsychicParam.particleNo, this.PsychicParam.atr, TargetObj.transform, Vector3.zero, Quaternion.identity);
    }
    else
    {
      // カメラの範囲から見切れないように少し後ろから飛ばす
      effect = IngameEffectManager.CreateEffectNoPool(this.PsychicParam.particleNo, this.PsychicParam.atr, TargetObj.transform.parent, Vector3.zero, Quaternion.identity);
    }

    // The effect is set to run on unscaled time so it keeps pace with the rest of the direction;
    // it is destroyed during teardown.
    if (effect != null)
    {
      effect.SetParam(false, false);
      effect.WorksUnscaledTime = true;
    }

    //  プレイヤー自身のサイキック使用
    IngameSingletonBase<ActorManager>.Instance.GetPlayer(SelfPlayer.MyTeam.TeamIndex, SelfPlayer.MyIndex).Psychic.UsePsychic();

    // The damage popup and the damage face are shown only when the first setting targets Enemy or
    // EnemyTeam; the popup also needs the DamageHP type, while the face swap does not.
    if (PsychicParam.baseParam.EffectSettings[0].Target == IngameDefs.PsychicTarget.Enemy ||
        PsychicParam.baseParam.EffectSettings[0].Target == IngameDefs.PsychicTarget.EnemyTeam)
    {
      if (this.PsychicParam.baseParam.EffectSettings[0].Type == IngameDefs.PsychicType.DamageHP)
      {
        // Example: for an Enemy target the popup reads PrecalcDamages[0]; for EnemyTeam with a
        // target MyIndex of 2 it reads PrecalcDamages[2].
        var precalcParam = this.PsychicParam.baseParam.EffectSettings[0].Target ==
                               IngameDefs.PsychicTarget.Enemy ?
                            this.PrecalcDamages[0] :
                            this.PrecalcDamages[this.TargetPlayer.MyIndex];

        if (precalcParam != null)
        {
          // The second argument is true whenever the target belongs to a team other than team
          // index 0.
          this.DispDamage(precalcParam.damage,
                          this.TargetPlayer.MyTeam.TeamIndex != 0,
                          precalcParam.weak,
                          precalcParam.resist,
                          precalcParam.critical);

        }
        else
        {
          Debug.LogError("事前計算の情報がnullです。");
        }
      }

      // Sets the InGameNormal blend shape to 0 and InGameDamage to 100, replacing the neutral face
      // set in SetUpTarget.
      if (this.TargetSkinnedMeshRenderer != null)
      {
        //  ダメージ顔に差し替え
        this.TargetSkinnedMeshRenderer.SetBlendShapeWeight(this.TargetSkinnedMeshRenderer.sharedMesh.GetBlendShapeIndex("blendShape1.InGameNormal"), 0f);
        this.TargetSkinnedMeshRenderer.SetBlendShapeWeight(this.TargetSkinnedMeshRenderer.sharedMesh.GetBlendShapeIndex("blendShape1.InGameDamage"), 100f);
      }
    }

    if (this.PsychicParam.seNo != SeNo.None)
    {
      SoundManager.PlaySE(this.PsychicParam.seNo);
    }

    // Attack and Debuff wait 1.25 + 0.75 = 2 seconds, and Heal and Buff wait 2 seconds; a
    // direction type not listed here skips the wait.
    switch (this.PsychicParam.directionType)
    {
      case IngameDefs.PsychicDirectionType.Attack:
      case IngameDefs.PsychicDirectionType.Debuff:
        {
          yield return WaitForUnscaledTime(1.25f);

          yield return WaitForUnscaledTime(0.75f);

          break;
        }
      case IngameDefs.PsychicDirectionType.Heal:
      case IngameDefs.PsychicDirectionType.Buff:
        {
          yield return WaitForUnscaledTime(2f);

          break;
        }
    }

    //  ターゲットに対してのサイキック
    if (PsychicParam.baseParam.EffectSettings[0].Target == IngameDefs.PsychicTarget.Enemy ||
        PsychicParam.baseParam.EffectSettings[0].Target == IngameDefs.PsychicTarget.EnemyTeam)
    {
      // A non-negative result from ChangeActivePlayer is treated as a switch, and the UI selection
      // is then synced to that team's current active player.
      if (this.PsychicParam.baseParam.EffectSettings[0].Type == IngameDefs.PsychicType.DamageHP)
      {
        var indx = IngameSingletonBase<ActorManager>.Instance.ChangeActivePlayer(TargetPlayer.MyTeam.TeamIndex);
        if (indx >= 0)
        {
          var newActivePlayer = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(TargetPlayer.MyTeam.TeamIndex);
          IngameSingletonBase<IngameUIManager>.Instance.SelectActivePlayer(newActivePlayer.MyTeam.TeamIndex, newActivePlayer.MyIndex);
        }
      }
    }

    // カメラが戻る前にアニメーションの位置が戻っちゃうのでぶっきらぼうに上書き
    this.CameraAnimator.Play("None");
    // With the camera off and IsAnimating false, Update stops writing the FOV and stepping
    // particles.
    MyCamera.enabled = false;
    IsAnimating = false;

    // 演出用エフェクトは削除
    if (effect != null)
    {
      IngameEffectManager.DestroyEffect(effect);
    }

    // Both clones are destroyed here, so a new Ready is needed before the next PlayDirection.
    Destroy(PlayerObj);
    Destroy(TargetObj);

    SelfPlayer = null;
    TargetPlayer = null;

    // Deactivating the object also stops Update, and with it the team-root slide.
    this.gameObject.SetActive(false);

    // The timeScale is restored to 1, not to whatever value it held before the direction began.
    if (this.DebugTweakTimeScale)
    {
      Time.timeScale = 1f;
    }

    yield break;
  }

  /// <summary>
  /// Clones the caster at local (0, 0, -1) under PlayerTeamTransform, whitens its Body, Broom and
  /// Face materials with _DynamicRange 1, and puts the face into its neutral expression.
  /// </summary>
  private void SetUpPlayer(ActorPlayer _player)
  {
    PlayerObj = Instantiate(_player.ModelRoot.gameObject) as GameObject;
    PlayerObj.transform.SetParent(PlayerTeamTransform);
    PlayerObj.transform.localPosition = Vector3.back;
    PlayerObj.transform.localRotation = Quaternion.identity;

    var ModelRoot = PlayerObj.FindDeep("Body");

    // 身体の設定
    if (ModelRoot != null)
    {
      var skinned = ModelRoot.GetComponent<SkinnedMeshRenderer>();

      if (skinned)
      {
        // 面白効果のため白く戻す
        skinned.material.color = Color.white;
        skinned.material.SetFloat("_DynamicRange", 1f);
      }
    }

    ModelRoot = PlayerObj.FindDeep("Broom");

    if (ModelRoot != null)
    {
      var broomMesh = ModelRoot.GetComponentInChildren<MeshRenderer>();
      if (broomMesh != null)
      {
        // 面白効果のため白く戻す
        broomMesh.material.color = Color.white;
        broomMesh.material.SetFloat("_DynamicRange", 1f);
      }
    }
    ModelRoot = PlayerObj.FindDeep("Face");

    if (ModelRoot != null)
    {
      var faceSkinned = ModelRoot.GetComponent<SkinnedMeshRenderer>();

      if (faceSkinned != null)
      {
        faceSkinned.material.color = Color.white;
        faceSkinned.material.SetFloat("_DynamicRange", 1f);

        //  通常表情
        for (var i = 0; i < faceSkinned.sharedMesh.blendShapeCount; i++)
        {
          if (faceSkinned.sharedMesh.GetBlendShapeName(i) == "blendShape1.InGameNormal")
          {
            faceSkinned.SetBlendShapeWeight(i, 100f);
          }
          else
          {
            faceSkinned.SetBlendShapeWeight(i, 0f);
          }
        }
      }
    }
  }

  /// <summary>
  /// Same setup as SetUpPlayer but under TargetTeamTransform; it also keeps the face renderer in a
  /// field for the damage face.
  /// </summary>
  private void SetUpTarget(ActorPlayer _target)
  {
    TargetObj = Instantiate(_target.ModelRoot.gameObject) as GameObject;
    TargetObj.transform.SetParent(TargetTeamTransform);
    TargetObj.transform.localPosition = Vector3.back;
    TargetObj.transform.localRotation = Quaternion.identity;

    var ModelRoot = TargetObj.FindDeep("Body");

    // 身体の設定
    if (ModelRoot != null)
    {
      var skinned = ModelRoot.GetComponent<SkinnedMeshRenderer>();
      if (skinned != null)
      {
        // 面白効果のため白く戻す
        skinned.material.color = Color.white;
        skinned.material.SetFloat("_DynamicRange", 1f);
      }
    }

    ModelRoot = TargetObj.FindDeep("Broom");
    if (ModelRoot != null)
    {
      var broomMesh = ModelRoot.GetComponentInChildren<MeshRenderer>();
      if (broomMesh != null)
      {
        // 面白効果のため白く戻す
        broomMesh.material.color = Color.white;
        broomMesh.material.SetFloat("_DynamicRange", 1f);
      }
    }

    ModelRoot = TargetObj.FindDeep("Face");

    if (ModelRoot != null)
    {
      this.TargetSkinnedMeshRenderer = ModelRoot.GetComponent<SkinnedMeshRenderer>();

      if (this.TargetSkinnedMeshRenderer != null)
      {
        this.TargetSkinnedMeshRenderer.material.color = Color.white;
        this.TargetSkinnedMeshRenderer.material.SetFloat("_DynamicRange", 1f);

        //  通常表情
        for (var i = 0; i < TargetSkinnedMeshRenderer.sharedMesh.blendShapeCount; i++)
        {
          if (TargetSkinnedMeshRenderer.sharedMesh.GetBlendShapeName(i) == "blendShape1.InGameNormal")
          {
            TargetSkinnedMeshRenderer.SetBlendShapeWeight(i, 100f);
          }
          else
          {
            TargetSkinnedMeshRenderer.SetBlendShapeWeight(i, 0f);
          }
        }
      }
    }
  }

  /// <summary>
  /// Every ChainBone under the object moves to unscaled time, but only root bones are reset.
  /// </summary>
  private void ResetChainBone(GameObject _targetObj)
  {
    ChainBone[] chainBoneRoots = _targetObj.GetComponentsInChildren<ChainBone>();
    foreach (var chain in chainBoneRoots)
    {
      chain.UseUnscaledTime = true;
      if (chain.IsRootBone)
        chain.ResetChainBone();
    }
  }

  /// <summary>
  /// Puts a damage popup on the UI canvas near the target, projected through the direction camera.
  /// </summary>
  private void DispDamage(int damage, bool isEnemy, bool isWeak, bool isResist, bool isCritical)
  {
    var pos = this.MyCamera.WorldToScreenPoint(this.TargetObj.transform.position);

    // The popup is offset 150 pixels left and 150 pixels up from the target's projected screen
    // point.
    pos.y += 150f;
    pos.x -= 150f;

    // A negative z means the point is behind the camera, so no popup is made.
    if (pos.z < 0f)
    {
      return;
    }

    var damageObj = Instantiate(IngameSingletonBase<IngameUIManager>.Instance.DamagePopup);
    var canvasRectTransform = this.CanvasTransform as RectTransform;

    // Maps pixels to canvas units around the canvas centre; e.g. on a 1920 pixel wide screen with
    // a 1280 wide canvas, x 1920 becomes (1 - 0.5) * 1280 = 640.
    pos.x = (pos.x / Screen.width - 0.5f) * canvasRectTransform.sizeDelta.x;
    pos.y = (pos.y / Screen.height - 0.5f) * canvasRectTransform.sizeDelta.y;

    damageObj.transform.SetParent(this.CanvasTransform);
    damageObj.transform.localPosition = new Vector3(pos.x, pos.y, 0);
    damageObj.transform.localScale = Vector3.one;
    var damagePopup = damageObj.GetComponent<IngameDamagePopup>();
    damagePopup.SetInfo(isEnemy, damage, isWeak, isResist, isCritical);
  }

  /// <summary>
  /// Must run once before Ready; it leaves the camera disabled and the object inactive until a
  /// direction starts.
  /// </summary>
  public void Initialize()
  {
    this.MyCamera = CameraObj.GetComponent<Camera>();

    this.CameraAnimator = CameraObj.GetComponent<Animator>();
    this.CameraAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
    this.MyCamera.enabled = false;

    this.EffectAnimator = this.GetComponent<Animator>();
    this.EffectAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;

    this.gameObject.SetActive(false);
  }

  void Update()
  {
    if (this.IsAnimating)
    {
      // カメラのFOVを手動で更新する
      this.MyCamera.fieldOfView = this.MyCamera.transform.localScale.z;

      // These particles are stepped by hand with the unscaled delta, without restarting, so they
      // keep playing when timeScale is near zero.
      UpdateParticlesUnscaledTime();
    }

    // ちょっと後ろにいるからキャラを手前に移動
    if (this.IsFixing)
    {
      // Moves 2 units per second of scaled time, about 0.033 per frame at 60 fps; with
      // DebugTweakTimeScale on, the slide almost stops.
      this.PlayerTeamTransform.localPosition += Vector3.forward * Time.deltaTime * 2f;
      this.TargetTeamTransform.localPosition += Vector3.forward * Time.deltaTime * 2f;

    }
  }

  /// <summary>
  /// Only particles whose object is active in the hierarchy are advanced, and each one is advanced
  /// with its children.
  /// </summary>
  private void UpdateParticlesUnscaledTime()
  {
    foreach (var attrParticle in this.AttributeParticles)
    {
      if (attrParticle.gameObject.activeInHierarchy)
      {
        attrParticle.Simulate(Time.unscaledDeltaTime, true, false);
      }
    }

    if (this.HealParticle.gameObject.activeInHierarchy)
    {
      this.HealParticle.Simulate(Time.unscaledDeltaTime, true, false);
    }

    if (this.DebuffParticle.gameObject.activeInHierarchy)
    {
      this.DebuffParticle.Simulate(Time.unscaledDeltaTime, true, false);
    }

    if (this.BuffParticle.gameObject.activeInHierarchy)
    {
      this.BuffParticle.Simulate(Time.unscaledDeltaTime, true, false);
    }
  }
}
