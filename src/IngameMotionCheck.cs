/*
 * Runs a motion preview scene. Start loads the course data and stage, then one character, a broom
 * and the effects, waiting on each load and on the effect pool, then builds a button per character
 * and shows the first one. Update moves the preview character forward along the course, starts its
 * run after one second, resets it at the goal and applies the posture and camera sliders. UI
 * handlers either play a single motion or run the victory and defeat sequences, which hold the
 * direction camera until the next mouse click. Character switches run as coroutines that load the
 * new character, replace the old instance and re-equip the broom.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IngameMotionCheck : MonoBehaviour
{
    /// <summary>
    /// Number of character buttons built by SetUp; it is also used as the target frame rate.
    /// </summary>
    private const int CharacterNum = 60;
    [SerializeField] private TextAsset _courseData;
    [SerializeField] private GameObject _charaButtonContent; // Character button list parent object
    [SerializeField] private Slider _postureSliderX; // Posture X-axis
    [SerializeField] private Slider _postureSliderY; // Posture Y-axis
    [SerializeField] private Slider _cameraSliderX; // Camera angle

    private Object[] charaResources;
    private ActorPlayer targetPlayer; // Animation preview target
    /// <summary>
    /// Seconds since the current character was created; Update starts the run once this reaches 1.
    /// </summary>
    private float timer;
    private bool isStarted;
    /// <summary>
    /// Spawn and reset position, also used as the move target offset of each previewed character.
    /// </summary>
    private readonly Vector3 BasePos = new Vector3(0f,1f,0f);

    // Move Vector
    private readonly Vector3 moveVec = new Vector3(0f,0f,30f);

    // Posture Vector 
    private Vector2 posture = Vector2.zero;

    /// <summary>
    /// Stays false until Start finishes, so Update does nothing while resources are still loading.
    /// </summary>
    private bool initialized;

    // Camera Vector
    private float cameraX;

    #region Direction

    /// <summary>
    /// State names played on the direction camera's Animator by WinDirection and LoseDirection.
    /// </summary>
    private readonly string CoolWinCameraName = "CoolWinCameraIn";
    private readonly string CuteWinCameraName = "CuteWinCameraIn";
    private readonly string ExuberantWinCameraName = "ExuberantWinCameraIn";
    private readonly string SexyWinCameraName = "SexyWinCameraIn";
    private readonly string LoseCameraName = "LoseCameraIn";

    #endregion
    
    /// <summary>
    /// Each load is followed by a wait on IngameResourceManager.IsLoading, so the stage is set up
    /// only after the course data is loaded, and characters are spawned only after their resources
    /// and the effect pool are ready.
    /// </summary>
    private IEnumerator Start()
    {
        // Load Courses
        IngameSingletonBase<IngameStageManager>.Instance.LoadData(_courseData);
        while (IngameResourceManager.IsLoading)
        {
            yield return null;
        }
        IngameSingletonBase<IngameStageManager>.Instance.SetUpStage(false);

        IngameResourceManager.LoadCharacter(0,0);
        IngameResourceManager.LoadBroom(0);
        IngameResourceManager.LoadEffect();
        while (IngameResourceManager.IsLoading)
        {
            yield return null;    
        }
        yield return IngameSingletonBase<IngameEffectManager>.Instance.StartPrepareObjectPool();
        
        // Initialization
        SetUp();
        // CharaChange starts a coroutine, so initialized becomes true before the first character
        // exists; the null check in Update covers that gap.
        CharaChange(0);
        
        initialized = true;
    }

    /// <summary>
    /// Initialization
    /// </summary>
    private void SetUp()
    {
        for (int i = 0; i < CharacterNum; i++)
        {
            // Generate Button
            var btn = Instantiate(_charaButtonContent);
            btn.SetActive(true);
            // The costume is fixed to 3, so for i = 7 the name is ch0007_03.
            var name = "ch" + string.Format("{0:D4}_", i) + "0" + 3;  // Currently Only Second Costume
            btn.name = name;
            // Clones are placed beside the template under its parent, and the template stays in
            // the scene as the source for every clone.
            btn.transform.SetParent(_charaButtonContent.transform.parent);
            btn.transform.localScale = Vector3.one;
            btn.transform.GetChild(0).GetComponent<Text>().text = name;  // Currently Only Second Costume
            // Uses a per-iteration copy so each button's listener passes its own index rather than
            // the loop's final value.
            var index = i;
            btn.transform.GetComponent<Button>().onClick.AddListener(
                () =>
                {
                    CharaChange(index);
                });
            
            var rectTransform = btn.transform as RectTransform;
            // Stacks the buttons 64 units apart going down: button 0 sits at 0 and button 3 at
            // -192.
            rectTransform.anchoredPosition3D = new Vector3(0f, -64 * i, 0f); // Remain Button Words on Screen
        }
        
        Application.targetFrameRate = CharacterNum;
    }

    private void Update()
    {
        if (!initialized)
        {
            return;
        }
        if (targetPlayer != null)
        {
            timer += Time.deltaTime;
            // The run starts once per character, one second after it is spawned; timer keeps
            // counting afterwards.
            if (!isStarted && timer >= 1f)
            {
                // Start Running
                targetPlayer.Anim.SetStart();
                isStarted = true;
            }

            // Moves 30 units per second along z, independent of frame rate.
            targetPlayer.Move.AddPos(moveVec * Time.deltaTime);
            // Direction by Slider
            targetPlayer.Anim.SetDirection(posture);

            // Loops the course: on reaching the goal, the movement state is reset and the
            // character is put back at BasePos.
            if (targetPlayer.Move.IsGoal)
            {
                targetPlayer.Move.ResetMove();
                targetPlayer.transform.localPosition = BasePos;
            }
            
            // Set Camera Angle
            IngameSingletonBase<IngameCameraManager>.Instance.PlayerCamera.YRotOffset = cameraX;
        }
    }

    private void CharaChange(int n)
    {
        StartCoroutine(CharaChangeRoutine(n));
    }

    /// <summary>
    /// Waits for the new character's resources before touching the old instance, so the previous
    /// character stays visible during the load.
    /// </summary>
    private IEnumerator CharaChangeRoutine(int n)
    {
        // Currently Only Second Costume
        IngameResourceManager.LoadCharacter(n, 3);
        while (IngameResourceManager.IsLoading)
        {
            yield return null;
        }
        
        // After a victory or defeat sequence, the direction camera may still be parented to the
        // old character. It is moved under the player camera's parent so that destroying the
        // character does not destroy it.
        if (targetPlayer)
        {
            // Avoid Camera Destroy
            IngameSingletonBase<IngameCameraManager>.Instance.DirectionCamera.transform.SetParent(IngameSingletonBase<IngameCameraManager>.Instance.PlayerCamera.transform.parent);
            Destroy(targetPlayer.gameObject);
        }

        var common =  IngameSingletonBase<IngameResourceManager>.Instance.CharaCommonResource;
        // Costume 3 is requested both in LoadCharacter and here, so the data just loaded is what
        // gets instantiated.
        var data = IngameResourceManager.GetCharacter(n,3); // Currently Only Second Costume
        
        // Generate Character
        var instance = Instantiate(data.ActorObject);
        instance.transform.localScale = Vector3.one;
        instance.transform.localPosition = BasePos;
        
        // Sets up animation, shader, texture and color, disables the AI component and flags the
        // move component for motion check.
        targetPlayer = instance.GetComponent<ActorPlayer>();
        var shader = Shader.Find("Custom/Unlit/Texture ColorDRAdd");
        targetPlayer.SetUp(common.PlayerAnimation, shader, data.ModelTexture, Color.white, 1f);
        targetPlayer.AI.enabled = false;
        targetPlayer.Move.MoveTargetOffset = BasePos;
        targetPlayer.Move.IsMotionCheck = true;

        targetPlayer.Ability.Prepare(null, 1000);
        
        // Restarts the one-second delay before the new character starts running.
        timer = 0f;
        isStarted = false;

        // Equip Broom
        GameObject obj = IngameResourceManager.GetBroom(0);
        // The broom is instantiated under the character's attach point with zero local position
        // and unit scale, then initialized with the same shader.
        GameObject newObj = Instantiate(obj);
        newObj.transform.SetParent(targetPlayer.BroomAttachTrans);
        newObj.transform.localPosition = Vector3.zero;
        newObj.transform.localScale = Vector3.one;
        targetPlayer.Broom = newObj.GetComponent<BroomController>();
        targetPlayer.Broom.Initialize(0, shader);
        
        // Set Player Camera
        IngameSingletonBase<IngameCameraManager>.Instance.SetPlayerCameraTarget(targetPlayer);
        // The player camera is retargeted to the new character and switched into motion check
        // mode.
        IngameSingletonBase<IngameCameraManager>.Instance.PlayerCamera.IsMotionCheck = true;
    }
    
    public void OnSliderValueChangePostureX()
    {
        posture.x = _postureSliderX.value;
    }
    
    public void OnSliderValueChangePostureY()
    {
        posture.y = _postureSliderY.value;
    }

    public void OnSliderValueChangeCameraX()
    {
        // Maps the slider to a Y rotation offset in degrees, so a value of 0.5 gives 89.5.
        cameraX = _cameraSliderX.value * 179f;
    }
    
    // The below are methods for playing animations.

    /// <summary>
    /// Run
    /// </summary>
    public void OnClickRun()
    {
        // Each motion button forwards one motion with the same parameters. targetPlayer must
        // already exist, which is true only after the first CharaChangeRoutine completes.
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.Run, 0.1f, 1);
    }

    /// <summary>
    /// Damaged
    /// </summary>
    public void OnClickDamage()
    {
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.Damage, 0.1f, 1);
    }

    /// <summary>
    /// Blown (Starts Flying)
    /// </summary>
    public void OnClickBlow()
    {
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.Blow, 0.1f, 1);
    }

    /// <summary>
    /// Dodging
    /// </summary>
    public void OnClickRolling()
    {
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.Rolling, 0.1f, 1);
    }
    
    /// <summary>
    /// Left Flick Dodging
    /// </summary>
    public void OnClickLeftFlickRolling()
    {
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.LeftRolling, 0.1f, 1);
    }
    
    /// <summary>
    /// Right Flick Dodging
    /// </summary>
    public void OnClickRightFlickRolling()
    {
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.RightRolling, 0.1f, 1);
    }


    /// <summary>
    /// Psychic (During Cast)
    /// </summary>
    public void OnClickPsychic()
    {
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.Psychic, 0.1f, 1);
    }
    
    /// <summary>
    /// Base Spin Attack
    /// </summary>
    public void OnClickSpinAttack()
    {
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.SpinAttack, 0.1f, 1);
    }

    /// <summary>
    /// Front Attack
    /// </summary>
    public void OnClickFrontAttack()
    {
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.FrontAttack, 0.1f, 1);
    }

    /// <summary>
    /// Spirit
    /// </summary>
    public void OnClickSpirit()
    {
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.Spirit, 0.1f, 1);
    }

    /// <summary>
    /// Broom Surfing
    /// </summary>
    public void OnClickBroomSurfing()
    {
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.BroomSurfing, 0.1f, 1);
    }
    
    /// <summary>
    /// Hockey Shoot
    /// </summary>
    public void OnClickHockeyShoot()
    {
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.HockeyShoot, 0.1f, 1);
    }
    
    /// <summary>
    /// Broom Attack (Vs.)
    /// </summary>
    public void OnClickBroomAttack()
    {
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.BroomAttack, 0.1f, 1);
    }

    /// <summary>
    /// Helicopter
    /// </summary>
    public void OnClickHelicopter()
    {
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.Helicopter, 0.1f, 1);
    }
    
    /// <summary>
    /// Dropheel Light
    /// </summary>
    public void OnClickDropheelLight()
    {
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.DropheelLight, 0.1f, 1);
    }
    
    /// <summary>
    /// Dropheel Heavy
    /// </summary>
    public void OnClickDropheelHeavy()
    {
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.DropheelHeavy, 0.1f, 1);
    }
    
    /// <summary>
    /// Hip Attack
    /// </summary>
    public void OnClickHipAttack()
    {
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.HipAttack, 0.1f, 1);
    }
    
    /// <summary>
    /// Twist Attack
    /// </summary>
    public void OnClickTwistAttack()
    {
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.TwistAttack, 0.1f, 1);
    }

    /// <summary>
    /// Tornado
    /// </summary>
    public void OnClickTornado()
    {
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.Tornado, 0.1f, 1);
    }

    /// <summary>
    /// Broom Bomber
    /// </summary>
    public void OnClickBroomBomber()
    {
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.BroomBomber, 0.1f, 1);
    }
    
    /// <summary>
    /// Wind
    /// </summary>
    public void OnClickWind()
    {
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.Wind, 0.1f, 1);
    }
    
    /// <summary>
    /// Launch Laser
    /// </summary>
    public void OnClickLaunchLaser()
    {
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.LaunchLaser, 0.1f, 1);
    }
    
    
    /// <summary>
    /// Spin Launcher
    /// </summary>
    public void OnClickSpinLauncher()
    {
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.SpinLauncher, 0.1f, 1);
    }

    /// <summary>
    /// Cool Victory
    /// </summary>
    public void OnClickCoolVictory()
    {
        // The victory buttons all use WinDirection and differ only in the personality they pass.
        StartCoroutine(WinDirection(Defs.Personality.Cool));
    }
    
    /// <summary>
    /// Cute Victory
    /// </summary>
    public void OnClickCuteVictory()
    {
        StartCoroutine(WinDirection(Defs.Personality.Cute));
    }

    /// <summary>
    /// Exuberant Victory
    /// </summary>
    public void OnClickExuberantVictory()
    {
        StartCoroutine(WinDirection(Defs.Personality.Exuberant));
    }

    /// <summary>
    /// Sexy Victory
    /// </summary>
    public void OnClickSexyVictory()
    {
        StartCoroutine(WinDirection(Defs.Personality.Sexy));
    }

    /// <summary>
    /// Defeat
    /// </summary>
    public void OnClickDeath()
    {
        // Plays only the death motion, without the camera sequence the defeat button uses.
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.Death, 0.1f, 1);
    }
    
    /// <summary>
    /// Down
    /// </summary>
    public void OnClickDefeat()
    {
        StartCoroutine(LoseDirection());
    }

    /// <summary>
    /// Turns off the broom burner, fades in the victory face, switches to the direction camera and
    /// parents it to the character so its animation plays relative to them. It then plays the body
    /// motion and camera state for the given personality.
    /// </summary>
    IEnumerator WinDirection(Defs.Personality _personality)
    {
        // Direction Below
        targetPlayer.Broom.SetBurnerEffect(false);
        targetPlayer.FaceAnim.Fade(IngameDefs.FacialAnim.Victory, 0.2f);
        IngameSingletonBase<IngameCameraManager>.Instance.ChangeCurrentCamera(IngameCameraManager.GameCamera.Direction);
        IngameAnimationCamera cam = IngameSingletonBase<IngameCameraManager>.Instance.DirectionCamera;
        cam.transform.SetParent(targetPlayer.transform);
        Animator animator = cam.GetComponent<Animator>();
        switch (_personality)
        {
            case Defs.Personality.Cool:
                targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.CoolVictory, 0.1f, 1);
                animator.Play(CoolWinCameraName);
                break;
            case Defs.Personality.Cute:
                targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.CuteVictory, 0.1f, 1);
                animator.Play(CuteWinCameraName);
                break;
            case Defs.Personality.Exuberant:
                targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.ExuberantVictory, 0.1f, 1);
                animator.Play(ExuberantWinCameraName);
                break;
            case Defs.Personality.Sexy:
                targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.SexyVictory, 0.1f, 1);
                animator.Play(SexyWinCameraName);
                break;
        }

        // Holds the direction camera until a left mouse press, checked once per frame, then
        // returns to the player camera. A personality outside the four cases plays no motion or
        // camera state but still waits.
        while (true)
        {
            if (Input.GetMouseButtonDown(0))
            {
                break;
            }
            yield return null;
        }
        
        IngameSingletonBase<IngameCameraManager>.Instance.ChangeCurrentCamera(IngameCameraManager.GameCamera.Player);

        yield break;
    }
    
    /// <summary>
    /// Same sequence as WinDirection, using the defeat motion, face and camera state.
    /// </summary>
    IEnumerator LoseDirection()
    {
        // Direction Below
        targetPlayer.Broom.SetBurnerEffect(false);
        targetPlayer.Anim.SetMotion(IngameDefs.IngameMotion.Defeat, 0.1f, 1);
        targetPlayer.FaceAnim.Fade(IngameDefs.FacialAnim.Defeat, 0.2f);
        IngameSingletonBase<IngameCameraManager>.Instance.ChangeCurrentCamera(IngameCameraManager.GameCamera.Direction);
        IngameAnimationCamera cam = IngameSingletonBase<IngameCameraManager>.Instance.DirectionCamera;
        cam.transform.SetParent(targetPlayer.transform);
        Animator animator = cam.GetComponent<Animator>();
        animator.Play(LoseCameraName);
        
        while (true)
        {
            if (Input.GetMouseButtonDown(0))
            {
                break;
            }
            timer += Time.deltaTime;
            yield return null;
        }
        
        IngameSingletonBase<IngameCameraManager>.Instance.ChangeCurrentCamera(IngameCameraManager.GameCamera.Player);

        yield break;
    }
}
