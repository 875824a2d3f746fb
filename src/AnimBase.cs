/*
 * Drives a character's body animation through a child Animator and its face through blend shapes
 * on a child SkinnedMeshRenderer named "Face". Facial timings come from a ScriptableObject loaded
 * from Resources and are indexed by method name into three dictionaries: a per-tick weight step
 * and a repeat rate for each eye, pupil and lip method. Each expression runs as an InvokeRepeating
 * loop that moves a shared weight field between 0 and 100 and writes it through ChangeFace.
 * Starting a new expression cancels the running loops and zeroes the previous shape first, so a
 * new expression replaces the old one. In debug mode, Update watches the asset and restarts a
 * part's loop when its selected method, weight or rate changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AnimBase : MonoBehaviour
{
    protected Animator _animator;
    protected Defs.AnimName _currentAnim;
    /// <summary>
    /// Fallback state used by Stop and by Play(Defs.AnimName.None).
    /// </summary>
    protected Defs.AnimName _defaultAnim = Defs.AnimName.CoolWait;
    [SerializeField] public bool isDebug;
    /// <summary>
    /// Facial timing asset loaded in Awake. If the load fails it stays null, and
    /// LoadSoFacialSetting then leaves the dictionaries empty.
    /// </summary>
    private SO_FacialAnim _so_FacialAnim;
    /// <summary>
    /// Gates every blend-shape write in ChangeFace. It is true only when a child renderer named
    /// "Face" was found.
    /// </summary>
    private bool isFaceExist;
    private SkinnedMeshRenderer _faceRenderer;
    /// <summary>
    /// Idle gap between blinks. BlinkUp overwrites it with a new random value on every cycle.
    /// </summary>
    private float _nextBlinkDelay = 10f;
    private Dictionary<string, SO_FacialAnim.EyeShapeSetting> so_EyeData = new Dictionary<string, SO_FacialAnim.EyeShapeSetting>();
    private Dictionary<string, SO_FacialAnim.PupilShapeSetting> so_PupilData = new Dictionary<string, SO_FacialAnim.PupilShapeSetting>();
    private Dictionary<string, SO_FacialAnim.LipShapeSetting> so_LipData = new Dictionary<string, SO_FacialAnim.LipShapeSetting>();
    /// <summary>
    /// Snapshots of the weight and rate that Update last started a loop with. They are compared
    /// each frame so that editing the asset restarts the loop.
    /// </summary>
    private SO_FacialAnim.EyeShapeSetting prev_so_EyeData = new SO_FacialAnim.EyeShapeSetting();
    private SO_FacialAnim.PupilShapeSetting prev_so_PupilData = new SO_FacialAnim.PupilShapeSetting();
    private SO_FacialAnim.LipShapeSetting prev_so_LipData = new SO_FacialAnim.LipShapeSetting();

    /// <summary>
    /// Last shape each part wrote, so the next call can zero it before showing another shape.
    /// </summary>
    private Defs.EyeShapeName PrevEyeShapName;
    private Defs.PupilShapeName PrevPupilShapName;
    private Defs.LipShapeName PrevLipShapNameC;
    private Defs.LipShapeName PrevLipShapNameO;
    private Defs.IngameShapeName PrevIngameShapName;
    /// <summary>
    /// Eye expression that was showing when a blink began. StopBlink zeroes it along with the blink
    /// shape.
    /// </summary>
    private Defs.EyeShapeName MorePrevEyeShapName;
    /// <summary>
    /// Current blend-shape weights, kept in the 0–100 range by the loops that step them.
    /// </summary>
    private float _eyeWeight = 0f;
    private float _pupilWeight = 0f;
    private float _lipWeight = 0f;
    private float _ingameWeight = 0f;

    /// <summary>
    /// Methods Update is currently running in debug mode. NONE means nothing is running yet.
    /// </summary>
    private SO_FacialAnim.EyeShapeMethod CurrentEyeShapMethod = SO_FacialAnim.EyeShapeMethod.NONE;
    private SO_FacialAnim.PupilShapeMethod CurrentPupilShapMethod = SO_FacialAnim.PupilShapeMethod.NONE;
    private SO_FacialAnim.LipShapeMethod CurrentLipShapMethod = SO_FacialAnim.LipShapeMethod.NONE;

    /// <summary>
    /// Setting and shape that the parameterless PlayEye/BlinkUp/BlinkDown ticks read on each
    /// invocation.
    /// </summary>
    private SO_FacialAnim.EyeShapeSetting CurrentEyeSetting;
    private Defs.EyeShapeName CurrentEyeShape;
    private SO_FacialAnim.PupilShapeSetting CurrentPupilSetting;
    private Defs.PupilShapeName CurrentPupilShape;
    private SO_FacialAnim.LipShapeSetting CurrentLipSetting;
    private Defs.LipShapeName CurrentLipShapeC;
    private Defs.LipShapeName CurrentLipShapeO;

    void Awake()
    {
        // Resources.Load returns null when the asset is missing, and so does the "as" cast on a
        // type mismatch.
        _so_FacialAnim = Resources.Load("SO_Data/SO_FacialAnim") as SO_FacialAnim;

        _animator = transform.GetComponentInChildren<Animator>();

        var faceRenderers = transform.GetComponentsInChildren<SkinnedMeshRenderer>();
        isFaceExist = false;
        // Every child renderer is checked and the loop does not break, so if several are named
        // "Face", the last one found is used.
        foreach (var fr in faceRenderers)
        {
            if (fr.gameObject.name == "Face")
            {
                _faceRenderer = fr;
                isFaceExist = true;
            }
        }
        // Fills the dictionaries before anything indexes them, including the debug Update loop.
        LoadSoFacialSetting();
        if (isFaceExist)
        {
            if (isDebug)
            {
                CurrentEyeShapMethod = _so_FacialAnim.playEyeMethod;
                CurrentPupilShapMethod = _so_FacialAnim.playPupilMethod;
                CurrentLipShapMethod = _so_FacialAnim.playLipMethod;

                // The current methods were just set equal to the asset's methods. Zeroing these
                // snapshots is therefore what makes the first Update see a change when a
                // configured weight or rate is nonzero, and start each part.
                prev_so_EyeData.weight = 0f;
                prev_so_EyeData.rate = 0f;
                prev_so_PupilData.weight = 0f;
                prev_so_PupilData.rate = 0f;
                prev_so_LipData.weight = 0f;
                prev_so_LipData.rate = 0f;

                // Re-reads the asset every half second after one second, so edits to its setting
                // arrays reach the dictionaries while running.
                InvokeRepeating("LoadSoFacialSetting", 1.0f, 0.5f);
            }
            // Neutral mouth: PlayLip with weight 100 puts LipNormalC at 100 and LipNormalO at 0.
            PlayLip(Defs.LipShapeName.LipNormalC, Defs.LipShapeName.LipNormalO, 100f);
        }
    }

    void Update()
    {
        // Debug-only live preview driven by the asset's play*Method fields. Each part is handled
        // independently.
        if (isDebug && isFaceExist)
        {

            if(_so_FacialAnim.playEyeMethod == SO_FacialAnim.EyeShapeMethod.NONE)
            {
                StopBlink();
            }
            else if (_so_FacialAnim.playEyeMethod != SO_FacialAnim.EyeShapeMethod.NONE)
            {
                // The method comparison comes first, so a changed method skips the dictionary
                // lookups. Otherwise the current method must have an entry, or the indexer throws.
                if (_so_FacialAnim.playEyeMethod != CurrentEyeShapMethod || prev_so_EyeData.weight != so_EyeData[CurrentEyeShapMethod.ToString()].weight || prev_so_EyeData.rate != so_EyeData[CurrentEyeShapMethod.ToString()].rate)
                {
                    StopBlink();
                    CurrentEyeShapMethod = _so_FacialAnim.playEyeMethod;
                    // Invoke runs the method whose name equals the enum member's name. For
                    // example, EyeShy runs EyeShy(). The enum names and method names must
                    // therefore stay identical.
                    Invoke(_so_FacialAnim.playEyeMethod.ToString(), 0f);
                    prev_so_EyeData.weight = so_EyeData[CurrentEyeShapMethod.ToString()].weight;
                    prev_so_EyeData.rate = so_EyeData[CurrentEyeShapMethod.ToString()].rate;
                }
            }

            if (_so_FacialAnim.playPupilMethod == SO_FacialAnim.PupilShapeMethod.NONE)
            {
                // NONE re-zeroes the last pupil shape every frame while it stays selected.
                _pupilWeight = 0f;
                ChangeFace(PrevPupilShapName.ToString(), _pupilWeight, true);
            }
            else if (_so_FacialAnim.playPupilMethod != SO_FacialAnim.PupilShapeMethod.NONE)
            {
                if (_so_FacialAnim.playPupilMethod != CurrentPupilShapMethod || prev_so_PupilData.weight != so_PupilData[CurrentPupilShapMethod.ToString()].weight || prev_so_PupilData.rate != so_PupilData[CurrentPupilShapMethod.ToString()].rate)
                {
                    _pupilWeight = 0f;
                    ChangeFace(PrevPupilShapName.ToString(), _pupilWeight, true);
                    CancelInvoke(_so_FacialAnim.playPupilMethod.ToString());
                    CurrentPupilShapMethod = _so_FacialAnim.playPupilMethod;
                    Invoke(_so_FacialAnim.playPupilMethod.ToString(), 0f);
                    prev_so_PupilData.weight = so_PupilData[CurrentPupilShapMethod.ToString()].weight;
                    prev_so_PupilData.rate = so_PupilData[CurrentPupilShapMethod.ToString()].rate;
                }
            }

            if (_so_FacialAnim.playLipMethod == SO_FacialAnim.LipShapeMethod.NONE)
            {
                // With NONE selected, the mouth is forced back to the closed pose of the previous
                // lip pair on every frame.
                StopTalk(true);
            }
            else if (_so_FacialAnim.playLipMethod != SO_FacialAnim.LipShapeMethod.NONE)
            {
                if (_so_FacialAnim.playLipMethod != CurrentLipShapMethod || prev_so_LipData.weight != so_LipData[CurrentLipShapMethod.ToString()].weight || prev_so_LipData.rate != so_LipData[CurrentLipShapMethod.ToString()].rate)
                {
                    StopTalk();
                    CurrentLipShapMethod = _so_FacialAnim.playLipMethod;
                    Invoke(_so_FacialAnim.playLipMethod.ToString(), 0f);
                    prev_so_LipData.weight = so_LipData[CurrentLipShapMethod.ToString()].weight;
                    prev_so_LipData.rate = so_LipData[CurrentLipShapMethod.ToString()].rate;
                }
            }
        }
    }

    public void Play(string anim_state_name)
    {
        // An empty state name is ignored. A crossfade time of 0 switches to the new state
        // immediately.
        if (anim_state_name.Length > 0)
        {
            Debug.Log("==GARNEBEX AnimBase::Play " + anim_state_name);
            _animator.CrossFade(anim_state_name, 0f);
        }
    }

    public void Play(Defs.AnimName anim_state_name)
    {
        string ani_name_str = anim_state_name.ToString();
        if (ani_name_str.Length > 0)
        {
            // None is not an animator state, so it maps to the default state instead.
            if(anim_state_name == Defs.AnimName.None)
            {
                ani_name_str = _defaultAnim.ToString();
            }
            _animator.CrossFade(ani_name_str, 0f);
        }
    }

    public void Stop()
    {
        _animator.CrossFade(_defaultAnim.ToString(), 0f);
    }

    private void LoadSoFacialSetting()
    {
        // A missing asset leaves the dictionaries as they are.
        if (_so_FacialAnim == null)
        {
            return;
        }

        for (int i = 0;i < _so_FacialAnim.eyeMethodSetting.Length; i++)
        {
            // Entries that share a method overwrite one another, so the last entry in the array
            // wins. Keys for entries removed from the asset are never deleted.
            so_EyeData[ _so_FacialAnim.eyeMethodSetting[i].eyeMethod.ToString() ] = _so_FacialAnim.eyeMethodSetting[i];
        }
        for (int i=0; i< _so_FacialAnim.pupilMethodSetting.Length; i++)
        {
            so_PupilData[_so_FacialAnim.pupilMethodSetting[i].pupilMethod.ToString()] = _so_FacialAnim.pupilMethodSetting[i];
        }
        for (int i=0; i< _so_FacialAnim.lipMethodSetting.Length; i++)
        {
            so_LipData[_so_FacialAnim.lipMethodSetting[i].shapeMethod.ToString()] = _so_FacialAnim.lipMethodSetting[i];
        }
    }

    #region 頬
    public void PlayBlush(float weight)
    {
        // Only the alpha of a fixed pink tint changes, so weight is expected in the 0–1 range.
        // Renderer.material gives this renderer its own material instance.
        _faceRenderer.material.SetColor("_Color", new Color(1f, 0.49f, 0.47f, weight));
    }
    public void ResetBlush()
    {
        // Compares the GameObject's name against the exclusion list in ExistBlush.
        if(ExistBlush(this.name)){
            _faceRenderer.material.SetColor("_Color", new Color(1f, 0.49f, 0.47f, 0f));
        }
    }

    /// <summary>
    /// Returns false only for the exact names listed. Any other name returns true, including an
    /// empty string.
    /// </summary>
    public bool ExistBlush(string dollname){
        bool isExist = true;
        if (dollname == "ch0010_00" || dollname == "ch0010_01" 
        || dollname == "ch0010_02" || dollname == "ch0010_03" 
        || dollname == "ch0035_00" || dollname == "ch0035_01" 
        || dollname == "ch0035_02" || dollname == "ch0035_03" 
        || dollname == "ch0047_00" || dollname == "ch0047_01" 
        || dollname == "ch0047_02" || dollname == "ch0047_03" 
        || dollname == "ch0057_03" || dollname == "ch0060_03")
        {
            isExist = false;
        }
        return isExist;
    }

    #endregion

    #region Eye
    public void PlayEye(Defs.EyeShapeName shapeName, float weight)
    {
        // Zeroes the shape shown before, unless it is None or the same shape, so only one eye
        // shape stays up. The blink guard in ChangeFace can drop this zeroing.
        if (PrevEyeShapName != Defs.EyeShapeName.None && PrevEyeShapName != shapeName)
        {
            ChangeFace(PrevEyeShapName.ToString(), 0, true);
        }
        ChangeFace(shapeName.ToString(), weight, true);
        PrevEyeShapName = shapeName;
    }

    public void PlayPupil(Defs.PupilShapeName shapeName, float weight)
    {
        if (PrevPupilShapName != Defs.PupilShapeName.None && PrevPupilShapName != shapeName)
        {
            ChangeFace(PrevPupilShapName.ToString(), 0, true);
        }
        ChangeFace(shapeName.ToString(), weight, true);
        PrevPupilShapName = shapeName;
    }

    /// <summary>
    /// 口を動かす
    /// </summary>
    public void PlayLip(Defs.LipShapeName shapeNameC, Defs.LipShapeName shapeNameO, float weight)
    {
        // A changed C or O shape has its old weight cleared before the new pair is written.
        if (PrevLipShapNameC != shapeNameC) {
            ChangeFace(PrevLipShapNameC.ToString(), 0, true);
            PrevLipShapNameC = shapeNameC;
        }
        if (PrevLipShapNameO != shapeNameO) {
            ChangeFace(PrevLipShapNameO.ToString(), 0, true);
            PrevLipShapNameO = shapeNameO;
        }
        // The two weights always sum to 100. For example, weight 30 gives C 30 and O 70, and
        // weight 100 gives C only.
        ChangeFace(shapeNameC.ToString(), weight, true);
        ChangeFace(shapeNameO.ToString(), 100-weight, true);
    }

    private void ChangeFace(string shapeName, float weight, bool skip_blink=true)
    {
        // While a blink is the current eye shape, requests to zero any other non-lip shape are
        // dropped. Only nonzero writes, lip writes and writes to the blink shape get through.
        if(skip_blink && CurrentEyeShape == Defs.EyeShapeName.EyeBlink && shapeName!=Defs.EyeShapeName.EyeBlink.ToString() && weight==0f && !System.Enum.IsDefined(typeof(Defs.LipShapeName), shapeName)){
            return;
        }
        // Every None enum value renders as the string "None", so this skips None from any of the
        // shape enums.
        if (!isFaceExist || shapeName==Defs.LipShapeName.None.ToString())
        {
            return;
        }

        // Mesh shapes are looked up by prefixed name, e.g. "EyeBlink" becomes
        // "blendShape1.EyeBlink". A name that is missing from the mesh logs a warning and writes
        // nothing.
        int shapeIndex = _faceRenderer.sharedMesh.GetBlendShapeIndex("blendShape1." + shapeName);
        if (shapeIndex<0)
        {
            Debug.LogWarning("==GARNEBEX " + this.name + "::ChangeFace shapeName[" + shapeName + "] is Not Found!!");
            return;
        }
        _faceRenderer.SetBlendShapeWeight(shapeIndex, weight);
    }

    public void EyeLaugh()
    {
        // Each eye method fetches its asset setting by enum name. EyeBlink is also reached by name
        // from DoEyeBlink's delayed Invoke.
        SetEyeAnim(so_EyeData[SO_FacialAnim.EyeShapeMethod.EyeLaugh.ToString()], Defs.EyeShapeName.EyeLaugh);
    }
    public void EyeAnger()
    {
        SetEyeAnim(so_EyeData[SO_FacialAnim.EyeShapeMethod.EyeAnger.ToString()], Defs.EyeShapeName.EyeAnger);
    }
    public void EyeCry()
    {
        SetEyeAnim(so_EyeData[SO_FacialAnim.EyeShapeMethod.EyeCry.ToString()], Defs.EyeShapeName.EyeCry);
    }
    public void EyeShy()
    {
        SetEyeAnim(so_EyeData[SO_FacialAnim.EyeShapeMethod.EyeShy.ToString()], Defs.EyeShapeName.EyeShy);
    }
    public void EyeSurprise()
    {
        SetEyeAnim(so_EyeData[SO_FacialAnim.EyeShapeMethod.EyeSurprise.ToString()], Defs.EyeShapeName.EyeSurprise);
    }
    public void EyeBlink()
    {
        SetEyeAnim(so_EyeData[SO_FacialAnim.EyeShapeMethod.EyeBlink.ToString()], Defs.EyeShapeName.EyeBlink);
    }

    private void SetEyeAnim(SO_FacialAnim.EyeShapeSetting setData, Defs.EyeShapeName shapeName)
    {
        // The current shape is stored before StopEye/StopBlink on purpose. When the new shape is
        // EyeBlink, their zeroing writes to the old expression are dropped by the ChangeFace
        // guard, so the blink plays over the expression. For any other shape, those writes clear
        // it.
        CurrentEyeSetting = setData;
        CurrentEyeShape = shapeName;

        StopEye();
        StopBlink();

        if (shapeName == Defs.EyeShapeName.EyeBlink)
        {
            // A repeated blink must not overwrite the remembered expression with EyeBlink itself.
            if (PrevEyeShapName != Defs.EyeShapeName.EyeBlink)
            {
                MorePrevEyeShapName = PrevEyeShapName;
            }
            // _eyeWeight is 0 here, so the first BlinkUp tick clamps at once and schedules the
            // first closing after a random pause. InvokeRepeating looks methods up by string, so
            // renaming them breaks this silently.
            InvokeRepeating("BlinkUp", 0f, CurrentEyeSetting.rate);
        }
        else
        {
            // Ramps the expression up with one step per tick. For example, a weight of 25 reaches
            // 100 on the fourth tick, which then stops the loop.
            InvokeRepeating("PlayEye", 0f, CurrentEyeSetting.rate);
        }
    }

    public void PlayEye()
    {
        // Adds one step per tick and clamps at 100. With a configured weight of 0 the value never
        // reaches 100 and the loop keeps repeating.
        _eyeWeight += CurrentEyeSetting.weight;
        if (_eyeWeight >= 100)
        {
            _eyeWeight = 100;
        }
        PlayEye(CurrentEyeShape, _eyeWeight);
        // Recorded so that the next expression or StopEye zeroes this shape.
        PrevEyeShapName = CurrentEyeShape;

        if (_eyeWeight >= 100)
        {
            CancelInvoke("PlayEye");
        }
    }

    public void StopEye()
    {
        // Clears the weight and the last eye shape and stops the ramp. It does not stop a blink
        // cycle; StopBlink does that.
        _eyeWeight = 0;
        ChangeFace(PrevEyeShapName.ToString(), 0, true);
        CancelInvoke("PlayEye");
    }

    private void BlinkUp()
    {
        // Lowers the blink shape, i.e. opens the eyes. On reaching 0 it waits Random.Range(1, 8)
        // seconds, then starts BlinkDown at the same rate.
        _eyeWeight -= CurrentEyeSetting.weight;
        if (_eyeWeight <= 0)
        {
            _eyeWeight = 0;
            CancelInvoke("BlinkUp");
            _nextBlinkDelay = Random.Range(1f, 8f);
            InvokeRepeating("BlinkDown", _nextBlinkDelay, CurrentEyeSetting.rate);
        }
        // Writes on every tick, including the clamped final one, so the shape lands exactly on 0.
        PlayEye(CurrentEyeShape, _eyeWeight);
    }

    private void BlinkDown()
    {
        // Raises the blink shape to 100 (eyes closed), then reopens after 0.5 s. The open/close
        // cycle repeats until StopBlink.
        _eyeWeight += CurrentEyeSetting.weight;
        if (_eyeWeight >= 100)
        {
            _eyeWeight = 100;
            CancelInvoke("BlinkDown");
            InvokeRepeating("BlinkUp", 0.5f, CurrentEyeSetting.rate);
        }
        PlayEye(CurrentEyeShape, _eyeWeight);
    }

    public void StopBlink()
    {
        // Both halves are cancelled because either one may be the one currently scheduled.
        CancelInvoke("BlinkDown");
        CancelInvoke("BlinkUp");
        _eyeWeight = 0;
        ChangeFace(PrevEyeShapName.ToString(), 0, true);
        // Also clears the expression that was under the blink. While CurrentEyeShape is still
        // EyeBlink, the ChangeFace guard drops this zeroing for non-blink shapes.
        if (MorePrevEyeShapName != Defs.EyeShapeName.None)
        {
            ChangeFace(MorePrevEyeShapName.ToString(), 0, true);
        }
    }

    #endregion

    #region Pupil

    private void PupilUp()
    {
        // Private, and reached in debug mode through Update's Invoke by name.
        SetPupilAnim(so_PupilData[SO_FacialAnim.PupilShapeMethod.PupilUp.ToString()], Defs.PupilShapeName.PupilUp);
    }
    private void PupilUnder()
    {
        SetPupilAnim(so_PupilData[SO_FacialAnim.PupilShapeMethod.PupilUnder.ToString()], Defs.PupilShapeName.PupilUnder);
    }
    private void PupilLeft()
    {
        SetPupilAnim(so_PupilData[SO_FacialAnim.PupilShapeMethod.PupilLeft.ToString()], Defs.PupilShapeName.PupilLeft);
    }
    private void PupilRight()
    {
        SetPupilAnim(so_PupilData[SO_FacialAnim.PupilShapeMethod.PupilRight.ToString()], Defs.PupilShapeName.PupilRight);
    }

    private void SetPupilAnim(SO_FacialAnim.PupilShapeSetting setData, Defs.PupilShapeName shapeName)
    {
        // Unlike the eye path, the old pupil shape is stopped before the new setting is stored.
        // The guard does not affect pupils unless a blink is the current eye shape.
        StopPupil();
        CurrentPupilSetting = setData;
        CurrentPupilShape = shapeName;
        InvokeRepeating("PlayPupil", 0f, CurrentPupilSetting.rate);
    }

    public void PlayPupil()
    {
        // Same upward ramp as PlayEye. It stops once the weight reaches 100.
        _pupilWeight += CurrentPupilSetting.weight;
        if (_pupilWeight >= 100)
        {
            _pupilWeight = 100;
        }

        PlayPupil(CurrentPupilShape, _pupilWeight);
        PrevPupilShapName = CurrentPupilShape;

        if(_pupilWeight >= 100)
        {
            CancelInvoke("PlayPupil");
        }
    }

    public void StopPupil()
    {
        _pupilWeight = 0;
        // Zeroes the last pupil shape and cancels the ramp.
        ChangeFace(PrevPupilShapName.ToString(), 0, true);
        CancelInvoke("PlayPupil");
    }

    #endregion

    #region Lip

    public void LipSurprise()
    {
        // Methods without "Loop" run once (repeat false). Loop, LoopSlow and LoopFast differ only
        // in which asset entry supplies the weight and rate.
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipSurprise.ToString()], Defs.LipShapeName.LipSurpriseC, Defs.LipShapeName.LipSurpriseO, false);
    }
    public void LipSurpriseLoop()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipSurpriseLoop.ToString()], Defs.LipShapeName.LipSurpriseC, Defs.LipShapeName.LipSurpriseO, true);
    }
    public void LipSurpriseLoopSlow()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipSurpriseLoopSlow.ToString()], Defs.LipShapeName.LipSurpriseC, Defs.LipShapeName.LipSurpriseO, true);
    }
    public void LipSurpriseLoopFast()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipSurpriseLoopFast.ToString()], Defs.LipShapeName.LipSurpriseC, Defs.LipShapeName.LipSurpriseO, true);
    }
    public void LipAnger()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipAnger.ToString()], Defs.LipShapeName.LipAngerC, Defs.LipShapeName.LipAngerO, false);
    }
    public void LipAngerLoop()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipAngerLoop.ToString()], Defs.LipShapeName.LipAngerC, Defs.LipShapeName.LipAngerO, true);
    }
    public void LipAngerLoopSlow()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipAngerLoopSlow.ToString()], Defs.LipShapeName.LipAngerC, Defs.LipShapeName.LipAngerO, true);
    }
    public void LipAngerLoopFast()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipAngerLoopFast.ToString()], Defs.LipShapeName.LipAngerC, Defs.LipShapeName.LipAngerO, true);
    }
    public void LipCry()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipCry.ToString()], Defs.LipShapeName.LipCryC, Defs.LipShapeName.LipCryO, false);
    }
    public void LipCryLoop()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipCryLoop.ToString()], Defs.LipShapeName.LipCryC, Defs.LipShapeName.LipCryO, true);
    }
    public void LipCryLoopSlow()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipCryLoopSlow.ToString()], Defs.LipShapeName.LipCryC, Defs.LipShapeName.LipCryO, true);
    }
    public void LipCryLoopFast()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipCryLoopFast.ToString()], Defs.LipShapeName.LipCryC, Defs.LipShapeName.LipCryO, true);
    }
    public void LipLaugh()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipLaugh.ToString()], Defs.LipShapeName.LipLaughC, Defs.LipShapeName.LipLaughO, false);
    }
    public void LipLaughLoop()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipLaughLoop.ToString()], Defs.LipShapeName.LipLaughC, Defs.LipShapeName.LipLaughO, true);
    }
    public void LipLaughLoopSlow()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipLaughLoopSlow.ToString()], Defs.LipShapeName.LipLaughC, Defs.LipShapeName.LipLaughO, true);
    }
    public void LipLaughLoopFast()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipLaughLoopFast.ToString()], Defs.LipShapeName.LipLaughC, Defs.LipShapeName.LipLaughO, true);
    }
    public void LipShy()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipShy.ToString()], Defs.LipShapeName.LipShyC, Defs.LipShapeName.LipShyO, false);
    }
    public void LipShyLoop()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipShyLoop.ToString()], Defs.LipShapeName.LipShyC, Defs.LipShapeName.LipShyO, true);
    }
    public void LipShyLoopSlow()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipShyLoopSlow.ToString()], Defs.LipShapeName.LipShyC, Defs.LipShapeName.LipShyO, true);
    }
    public void LipShyLoopFast()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipShyLoopFast.ToString()], Defs.LipShapeName.LipShyC, Defs.LipShapeName.LipShyO, true);
    }
    public void LipSmile()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipSmile.ToString()], Defs.LipShapeName.LipSmileC, Defs.LipShapeName.LipSmileO, false);
    }
    public void LipSmileLoop()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipSmileLoop.ToString()], Defs.LipShapeName.LipSmileC, Defs.LipShapeName.LipSmileO, true);
    }
    public void LipSmileLoopSlow()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipSmileLoopSlow.ToString()], Defs.LipShapeName.LipSmileC, Defs.LipShapeName.LipSmileO, true);
    }
    public void LipSmileLoopFast()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipSmileLoopFast.ToString()], Defs.LipShapeName.LipSmileC, Defs.LipShapeName.LipSmileO, true);
    }
    public void LipLoop()
    {
        // The plain talk loops use the LipNormal entries and shapes.
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipNormalLoop.ToString()], Defs.LipShapeName.LipNormalC, Defs.LipShapeName.LipNormalO, true);
    }
    public void LipLoopSlow()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipNormalLoopSlow.ToString()], Defs.LipShapeName.LipNormalC, Defs.LipShapeName.LipNormalO, true);
    }
    public void LipLoopFast()
    {
        SetLipAnim(so_LipData[SO_FacialAnim.LipShapeMethod.LipNormalLoopFast.ToString()], Defs.LipShapeName.LipNormalC, Defs.LipShapeName.LipNormalO, true);
    }


    private void SetLipAnim(SO_FacialAnim.LipShapeSetting setData, Defs.LipShapeName shapeNameC, Defs.LipShapeName shapeNameO, bool repeat)
    {
        CurrentLipSetting = setData;
        CurrentLipShapeC = shapeNameC;
        CurrentLipShapeO = shapeNameO;
        // Both stops run first, so any one-shot or looping mouth animation is cancelled and the
        // previous pair returns to closed (C 100, O 0). The new pair is stored before this, and
        // the stops act on the Prev names.
        StopLip();
        StopTalk(true);

        if (repeat)
        {
            // _lipWeight was just zeroed, so the first LipUp tick clamps and hands over to LipDown
            // immediately. The loop then swings between 0 and 100. For example, a weight of 20
            // takes five ticks each way.
            InvokeRepeating("LipUp", 0f, CurrentLipSetting.rate);
        }
        else
        {
            // One-shot: starts with C at 100 and steps toward O at 100, then stops.
            _lipWeight = 100;
            InvokeRepeating("PlayLip", 0f, CurrentLipSetting.rate);
        }
    }

    private void LipUp()
    {
        // Moves toward O. When it reaches 0, it switches to LipDown with no delay.
        _lipWeight -= CurrentLipSetting.weight;
        if (_lipWeight <= 0)
        {
            _lipWeight = 0;
            CancelInvoke("LipUp");
            InvokeRepeating("LipDown", 0f, CurrentLipSetting.rate);
        }
        PlayLip(CurrentLipShapeC, CurrentLipShapeO, _lipWeight);
    }

    private void LipDown()
    {
        // Moves back toward C, then switches to LipUp again. The two methods keep handing over to
        // each other until StopTalk cancels both.
        _lipWeight += CurrentLipSetting.weight;
        if (_lipWeight >= 100)
        {
            _lipWeight = 100;
            CancelInvoke("LipDown");
            InvokeRepeating("LipUp", 0f, CurrentLipSetting.rate);
        }
        PlayLip(CurrentLipShapeC, CurrentLipShapeO, _lipWeight);
    }


    public void PlayLip()
    {
        // One-shot step. It records the pair as previous so that StopLip and the next call can
        // clear it, and it stops at 0.
        _lipWeight -= CurrentLipSetting.weight;
        if (_lipWeight <= 0)
        {
            _lipWeight = 0;
        }

        PlayLip(CurrentLipShapeC, CurrentLipShapeO, _lipWeight);
        PrevLipShapNameC = CurrentLipShapeC;
        PrevLipShapNameO = CurrentLipShapeO;

        if (_lipWeight <= 0)
        {
            CancelInvoke("PlayLip");
        }
    }

    public void StopLip()
    {
        _lipWeight = 0;
        // Restores the closed pose of the previous pair: C at 100 and O at 0.
        ChangeFace(PrevLipShapNameC.ToString(), 100, true);
        ChangeFace(PrevLipShapNameO.ToString(), 0, true);
        CancelInvoke("PlayLip");
    }

    /// <summary>
    /// お喋り状態終了
    /// </summary>
    public void StopTalk(bool skip_blink=true)
    {
        // Cancels only the looping lip animations. The one-shot PlayLip loop is left to StopLip.
        CancelInvoke("LipDown");
        CancelInvoke("LipUp");
        _lipWeight = 0;
        // The ChangeFace guard already lets lip names through, so skip_blink does not change these
        // two writes.
        ChangeFace(PrevLipShapNameC.ToString(), 100, skip_blink);
        ChangeFace(PrevLipShapNameO.ToString(), 0, skip_blink);
    }

    public void DoEyeBlink()
    {
        // The 0.5 s delay lets an eye expression set just before this call start first; the blink
        // then layers over it.
        Invoke("EyeBlink", 0.5f);
    }

    public void DoBlushOn()
    {
        // iTween tweens a value from 0 to 1 over 0.3 s and calls UpdateHandler by name with each
        // value.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.3f, "onupdate", "UpdateHandler"));
    }
    public void UpdateHandler(float newValue)
    {
        // The tweened value becomes the blush alpha.
        PlayBlush(newValue);
    }
    public void DoBlushOff()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.3f, "onupdate", "UpdateHandler"));
    }

    #endregion

    #region 表情/口組み合わせ
    public void Surprise()
    {
        // Eye is set before lip. Each call cancels only its own part's loops, so the two run
        // together.
        EyeSurprise();
        LipSurprise();
    }
    public void Anger()
    {
        EyeAnger();
        LipAnger();
    }
    public void Cry()
    {
        EyeCry();
        LipCry();
    }
    public void Laugh()
    {
        EyeLaugh();
        LipLaugh();
    }
    public void Shy()
    {
        EyeShy();
        LipShy();
    }
    public void Smile()
    {
        // Smile reuses the laugh eyes with the smile mouth.
        EyeLaugh();
        LipSmile();
    }

    public void SurpriseBlink()
    {
        EyeSurprise();
        LipSurprise();
        DoEyeBlink();
    }
    public void AngerBlink()
    {
        EyeAnger();
        LipAnger();
        DoEyeBlink();
    }
    public void CryBlink()
    {
        EyeCry();
        LipCry();
        DoEyeBlink();
    }
    public void LaughBlink()
    {
        EyeLaugh();
        LipLaugh();
        DoEyeBlink();
    }
    public void ShyBlink()
    {
        EyeShy();
        LipShy();
        DoEyeBlink();
    }
    public void SmileBlink()
    {
        EyeLaugh();
        LipSmile();
        DoEyeBlink();
    }

    public void TalkSurprise()
    {
        EyeSurprise();
        LipSurpriseLoop();
    }
    public void TalkSurpriseSlow()
    {
        EyeSurprise();
        LipSurpriseLoopSlow();
    }
    public void TalkSurpriseFast()
    {
        EyeSurprise();
        LipSurpriseLoopFast();
    }
    public void TalkSurpriseBlink()
    {
        EyeSurprise();
        LipSurpriseLoop();
        DoEyeBlink();
    }
    public void TalkSurpriseSlowBlink()
    {
        EyeSurprise();
        LipSurpriseLoopSlow();
        DoEyeBlink();
    }
    public void TalkSurpriseFastBlink()
    {
        EyeSurprise();
        LipSurpriseLoopFast();
        DoEyeBlink();
    }

    public void TalkAnger()
    {
        EyeAnger();
        LipAngerLoop();
    }
    public void TalkAngerSlow()
    {
        EyeAnger();
        LipAngerLoopSlow();
    }
    public void TalkAngerFast()
    {
        EyeAnger();
        LipAngerLoopFast();
    }
    public void TalkAngerBlink()
    {
        EyeAnger();
        LipAngerLoop();
        DoEyeBlink();
    }
    public void TalkAngerSlowBlink()
    {
        EyeAnger();
        LipAngerLoopSlow();
        DoEyeBlink();
    }
    public void TalkAngerFastBlink()
    {
        EyeAnger();
        LipAngerLoopFast();
        DoEyeBlink();
    }

    public void TalkCry()
    {
        EyeCry();
        LipCryLoop();
    }
    public void TalkCrySlow()
    {
        EyeCry();
        LipCryLoopSlow();
    }
    public void TalkCryFast()
    {
        EyeCry();
        LipCryLoopFast();
    }
    public void TalkCryBlink()
    {
        EyeCry();
        LipCryLoop();
        DoEyeBlink();
    }
    public void TalkCrySlowBlink()
    {
        EyeCry();
        LipCryLoopSlow();
        DoEyeBlink();
    }
    public void TalkCryFastBlink()
    {
        EyeCry();
        LipCryLoopFast();
        DoEyeBlink();
    }

    public void TalkLaugh()
    {
        EyeLaugh();
        LipLaughLoop();
    }
    public void TalkLaughSlow()
    {
        EyeLaugh();
        LipLaughLoopSlow();
    }
    public void TalkLaughFast()
    {
        EyeLaugh();
        LipLaughLoopFast();
    }
    public void TalkLaughBlink()
    {
        EyeLaugh();
        LipLaughLoop();
        DoEyeBlink();
    }
    public void TalkLaughSlowBlink()
    {
        EyeLaugh();
        LipLaughLoopSlow();
        DoEyeBlink();
    }
    public void TalkLaughFastBlink()
    {
        EyeLaugh();
        LipLaughLoopFast();
        DoEyeBlink();
    }

    public void TalkShy()
    {
        EyeShy();
        LipShyLoop();
    }
    public void TalkShySlow()
    {
        EyeShy();
        LipShyLoopSlow();
    }
    public void TalkShyFast()
    {
        EyeShy();
        LipShyLoopFast();
    }
    public void TalkShyBlink()
    {
        EyeShy();
        LipShyLoop();
        DoEyeBlink();
    }
    public void TalkShySlowBlink()
    {
        EyeShy();
        LipShyLoopSlow();
        DoEyeBlink();
    }
    public void TalkShyFastBlink()
    {
        EyeShy();
        LipShyLoopFast();
        DoEyeBlink();
    }

    public void TalkSmile()
    {
        EyeLaugh();
        LipSmileLoop();
    }
    public void TalkSmileSlow()
    {
        EyeLaugh();
        LipSmileLoopSlow();
    }
    public void TalkSmileFast()
    {
        EyeLaugh();
        LipSmileLoopFast();
    }
    public void TalkSmileBlink()
    {
        EyeLaugh();
        LipSmileLoop();
        DoEyeBlink();
    }
    public void TalkSmileSlowBlink()
    {
        EyeLaugh();
        LipSmileLoopSlow();
        DoEyeBlink();
    }
    public void TalkSmileFastBlink()
    {
        EyeLaugh();
        LipSmileLoopFast();
        DoEyeBlink();
    }
    public void Talk()
    {
        // Plain talk clears the eye expression and runs the neutral mouth loop. It does not stop a
        // blink already running.
        StopEye();
        LipLoop();
    }
    public void TalkSlow()
    {
        StopEye();
        LipLoopSlow();
    }
    public void TalkFast()
    {
        StopEye();
        LipLoopFast();
    }
    public void TalkBlink()
    {
        StopEye();
        LipLoop();
        DoEyeBlink();
    }
    public void TalkSlowBlink()
    {
        StopEye();
        LipLoopSlow();
        DoEyeBlink();
    }
    public void TalkFastBlink()
    {
        StopEye();
        LipLoopFast();
        DoEyeBlink();
    }

    public void ResetFace()
    {
        // Stops every loop and clears the blush first, so no scheduled tick rewrites a shape after
        // it has been zeroed.
        StopTalk(true);
        StopBlink();
        StopEye();
        StopLip();
        ResetBlush();
        // Zeroes every eye enum name except the two listed, passing false so the blink guard
        // cannot drop the write. Names absent from the mesh only log a warning.
        foreach (Defs.EyeShapeName eyeShapeName in System.Enum.GetValues(typeof(Defs.EyeShapeName)))
        {
            if(eyeShapeName.ToString() != "EyeAngerC" && eyeShapeName.ToString() != "EyeAngerO")
            {
                ChangeFace(eyeShapeName.ToString(), 0, false);
            }
        }

        // Every lip name except the LipSmile pair is zeroed, and "None" is skipped inside
        // ChangeFace.
        foreach (Defs.LipShapeName lipShapeName in System.Enum.GetValues(typeof(Defs.LipShapeName)))
        {
            if(lipShapeName.ToString() != "LipSmileC" && lipShapeName.ToString() != "LipSmileO")
            {
                ChangeFace(lipShapeName.ToString(), 0, false);
            }
        }
        // Ends on the neutral closed mouth, the same pose Awake sets.
        PlayLip(Defs.LipShapeName.LipNormalC, Defs.LipShapeName.LipNormalO, 100);
    }

    #endregion
}
