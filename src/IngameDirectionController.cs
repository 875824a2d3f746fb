/*
 * Runs scripted in-game cut scenes (race intro, countdown, goal approach, win, lose and psychic
 * cut-in) as coroutines, one at a time. StartDirection records the kind, the actor and a
 * completion callback in fields, then starts the matching coroutine, which reads those fields.
 * Most sequences switch to the direction camera, parent it to the actor so its animation clip
 * plays relative to that actor, and later hand control back to the player camera. Every sequence
 * except GoalMouthDirection invokes the callback when it finishes, in some cases after waiting for
 * a mouse click.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IngameDirectionController : MonoBehaviour
{
    public enum DirectionKind
    {
        RaceReady,
        RaceStart,
        CountDown,
        GoalMouth,
        Win,
        Lose,
        Psychic
    }

    /// <summary>
    /// Selected kind, kept for the running coroutine; a later StartDirection overwrites it.
    /// </summary>
    private DirectionKind directionKind;

    /// <summary>
    /// Actor the camera follows and whose state is reset or animated; coroutines read it at each
    /// step, so it must be set before they start.
    /// </summary>
    private ActorPlayer targetActor;

    /// <summary>
    /// Completion handler shared by all sequences; it may be null, so each call is guarded.
    /// </summary>
    private Action endCallback;

    /// <summary>
    /// Animator state names played on the direction camera, chosen in WinDirection by personality
    /// or used in LoseDirection.
    /// </summary>
    private readonly string CoolWinCameraName = "CoolWinCameraIn";
    private readonly string CuteWinCameraName = "CuteWinCameraIn";
    private readonly string ExuberantWinCameraName = "ExuberantWinCameraIn";
    private readonly string SexyWinCameraName = "SexyWinCameraIn";
    private readonly string LoseCameraName = "LoseCameraIn";

    public void StartDirection(DirectionKind kind, ActorPlayer actor, Action callback)
    {
        // Cancels any sequence already running on this behaviour, so its callback never fires;
        // this includes the cut-in coroutine PsychicDirection starts through this component.
        StopAllCoroutines();

        directionKind = kind;
        targetActor = actor;
        endCallback = callback;

        // A kind outside the listed cases starts nothing, and the callback is never called.
        switch (directionKind)
        {
            case DirectionKind.RaceReady:
                StartCoroutine(RaceReadyDirection());
                break;

            case DirectionKind.RaceStart:
                StartCoroutine(RaceStartDirection());
                break;

            case DirectionKind.CountDown:
                StartCoroutine(CountDownDirecton());
                break;

            case DirectionKind.GoalMouth:
                StartCoroutine(GoalMouthDirection());
                break;

            case DirectionKind.Win:
                StartCoroutine(WinDirection());
                break;

            case DirectionKind.Lose:
                StartCoroutine(LoseDirection());
                break;

            case DirectionKind.Psychic:
                StartCoroutine(PsychicDirection());
                break;

        }
    }

    /// <summary>
    /// Plays the intro camera clip around the actor, then shows the versus panel when there is more
    /// than one team, and finally calls the callback.
    /// </summary>
    private IEnumerator RaceReadyDirection()
    {
        IngameSingletonBase<IngameUIManager>.Instance.FadeOutAllUI(0.1f);

        IngameSingletonBase<IngameCameraManager>.Instance.ChangeCurrentCamera(IngameCameraManager.GameCamera.Direction);
        IngameAnimationCamera cam = IngameSingletonBase<IngameCameraManager>.Instance.DirectionCamera;
        // Parenting makes the clip's keyed motion relative to the actor rather than the world.
        cam.transform.SetParent(targetActor.transform);

        Animator animator = cam.GetComponent<Animator>();
        animator.Play("RaceReady3");

        while (true)
        {
            // A click skips the whole intro: the callback fires immediately and the versus panel
            // is never shown.
            if (Input.GetMouseButtonDown(0))
            {
                animator.Stop();

                // The camera is re-parented to this controller before the player camera takes
                // over, so it no longer follows the actor.
                cam.transform.SetParent(this.transform);
                IngameSingletonBase<IngameCameraManager>.Instance.ChangeCurrentCamera(IngameCameraManager.GameCamera.Player);

                if (endCallback != null)
                {
                    endCallback();
                }
                yield break;
            }

            var info = animator.GetCurrentAnimatorStateInfo(0);

            // normalizedTime reaching 1.0 means one full pass of the clip; the name check guards
            // against a frame still reporting the previous state.
            if (info.IsName("RaceReady3") && info.normalizedTime >= 1.0f)
            {
                cam.transform.SetParent(this.transform);
                IngameSingletonBase<IngameCameraManager>.Instance.ChangeCurrentCamera(IngameCameraManager.GameCamera.Player);
                break;
            }
            yield return null;
        }

        // With a single team there is no opponent, so the versus panel is skipped.
        if (IngameSingletonBase<ActorManager>.Instance.TeamCount > 1)
        {
            Animator vsAnimator = IngameSingletonBase<IngameUIManager>.Instance.FadeInVersus();

            // Ends on a click or once the fade-out state has played through, whichever comes
            // first.
            while (true)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    break;
                }

                var info = vsAnimator.GetCurrentAnimatorStateInfo(0);

                if (info.IsName("VSDFadeOut") && info.normalizedTime >= 1.0f)
                {
                    break;
                }
                yield return null;
            }
            // The panel object is deactivated in both exit cases.
            vsAnimator.gameObject.SetActive(false);
        }


        if (endCallback != null)
        {
            endCallback();
        }

        yield break;
    }

    /// <summary>
    /// Has no visuals; it only reports completion at once.
    /// </summary>
    private IEnumerator RaceStartDirection()
    {
        if (endCallback != null)
        {
            endCallback();
        }

        yield break;
    }

    /// <summary>
    /// Three one-second steps, each opened by a sound effect, take about three seconds in total
    /// before the callback.
    /// </summary>
    private IEnumerator CountDownDirecton()
    {
        IngameSingletonBase<IngameCameraManager>.Instance.ChangeCurrentCamera(IngameCameraManager.GameCamera.Direction);
        IngameAnimationCamera cam = IngameSingletonBase<IngameCameraManager>.Instance.DirectionCamera;
        cam.transform.SetParent(targetActor.transform);

        Animator animator = cam.GetComponent<Animator>();
        animator.Play("CountDown3");

        // The UI countdown starts on the same frame as the camera clip and the first sound,
        // keeping them in step.
        IngameSingletonBase<IngameUIManager>.Instance.CountDown();

        SoundManager.PlaySE(SeNo.se240);
        yield return new WaitForSeconds(1.0f);

        SoundManager.PlaySE(SeNo.se241);
        yield return new WaitForSeconds(1.0f);

        SoundManager.PlaySE(SeNo.se242);
        // The camera returns to the player view one second before the end, so the last beat is
        // seen from gameplay.
        cam.transform.SetParent(this.transform);
        IngameSingletonBase<IngameCameraManager>.Instance.ChangeCurrentCamera(IngameCameraManager.GameCamera.Player);
        yield return new WaitForSeconds(1.0f);

        SoundManager.PlaySE(SeNo.se243);
        // Restores the UI that RaceReadyDirection faded out.
        IngameSingletonBase<IngameUIManager>.Instance.FadeInAllUI(0.3f);

        if (endCallback != null)
        {
            endCallback();
        }

        yield break;
    }

    private IEnumerator GoalMouthDirection()
    {
        IngameSingletonBase<IngameCameraManager>.Instance.ChangeCurrentCamera(IngameCameraManager.GameCamera.Direction);
        IngameAnimationCamera cam = IngameSingletonBase<IngameCameraManager>.Instance.DirectionCamera;
        Animator animator = cam.GetComponent<Animator>();
        // Disabled so the camera clip does not drive the position and rotation this coroutine sets
        // by hand below.
        animator.enabled = false;

        // GameObject.Find throws NullReferenceException here if no object with this name exists in
        // the scene.
        Transform directionTransform = GameObject.Find("GoalMouthPos01").transform;
        cam.transform.SetParent(directionTransform);
        cam.transform.localPosition = Vector3.zero;

        Debug.LogWarning("Player : " + IngameSingletonBase<ActorManager>.Instance.GetProgress(0) + "  Enemy : " + IngameSingletonBase<ActorManager>.Instance.GetProgress(1));

        // 進捗を考慮して、大きい方(先行している方)を注視対象とする
        int leadingTeam = 0;
        // On equal progress team 0 stays the focus; for example, progress 5 and 7 selects team 1.
        if (IngameSingletonBase<ActorManager>.Instance.GetProgress(0) < IngameSingletonBase<ActorManager>.Instance.GetProgress(1))
        {
            leadingTeam = 1;
        }

        while (true)
        {
            // Re-aimed every frame so the camera tracks the leader as it moves; the leader is
            // chosen once and not re-evaluated.
            cam.transform.LookAt(IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(leadingTeam).transform);

            // A result of zero or more ends the loop; any negative value keeps watching.
            if (IngameSingletonBase<ActorManager>.Instance.CheckGoal() >= 0)
            {
                break;
            }
            yield return null;
        }

        yield break;
    }

    /// <summary>
    /// Stops gameplay and audio, resets the actor's visual and combat state, then plays a victory
    /// motion and camera clip matched to personality and waits for a click.
    /// </summary>
    private IEnumerator WinDirection()
    {
        SoundManager.StopBGM();
        SoundManager.PlaySE(SeNo.se101);
        SoundManager.VoiceStop();

        IngameSingletonBase<IngameUIManager>.Instance.WinDirection();
        IngameSingletonBase<IngameUIManager>.Instance.FadeOutAllUI(0.3f);
        IngameSingletonBase<IngameUIManager>.Instance.SetActiveTimeLimitWarning(false);
        // Actor updates are switched off first, so the resets below are not undone by gameplay.
        IngameSingletonBase<ActorManager>.Instance.SetActive(false);
        var enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1);
        if (enemy != null)
        {
            enemy.Attacker.StopAttackFannel(true, false);
        }

        // The actor may have been hidden or flashing from a defeat, so it is reactivated and made
        // visible before the pose.
        targetActor.gameObject.SetActive(true);
        targetActor.SetRendererEnable(true);
        targetActor.EndDeathFlash();
        targetActor.Attacker.StopAttack();
        targetActor.Attacker.StopAttackFannel(false, false);
        targetActor.Broom.SetBurnerEffect(false);
        targetActor.Status.Ailments.ClearStatus();
        targetActor.Status.Ailments.Update();
        targetActor.FaceAnim.Fade(IngameDefs.FacialAnim.Victory, 0.2f);

        PlayerDataHolder data = IngameResourceManager.GetCharacter(targetActor.MyCharacterID, targetActor.MyTextureID);

        string dollString = data.CutInTexture.ToString();
        // Takes seven characters starting at index 10; a string shorter than 17 characters throws
        // ArgumentOutOfRangeException.
        string dollID = dollString.Substring(10, 7);
        CommonManager.LastAttackCutInTexture = ("ch" + dollID);
        IngameSingletonBase<IngameCameraManager>.Instance.ChangeCurrentCamera(IngameCameraManager.GameCamera.Direction);
        IngameAnimationCamera cam = IngameSingletonBase<IngameCameraManager>.Instance.DirectionCamera;
        cam.transform.SetParent(targetActor.transform);
        Animator animator = cam.GetComponent<Animator>();

        // Re-enabled because GoalMouthDirection leaves the camera animator disabled.
        if (!animator.enabled)
        {
            animator.enabled = true;
        }

        // A personality outside these four plays no victory motion and no camera clip.
        switch (targetActor.Status.Personality)
        {
            case Defs.Personality.Cool:
                targetActor.Anim.SetMotion(IngameDefs.IngameMotion.CoolVictory, 0.1f);
                animator.Play(CoolWinCameraName);
                break;
            case Defs.Personality.Cute:
                targetActor.Anim.SetMotion(IngameDefs.IngameMotion.CuteVictory, 0.1f);
                animator.Play(CuteWinCameraName);
                break;
            case Defs.Personality.Exuberant:
                targetActor.Anim.SetMotion(IngameDefs.IngameMotion.ExuberantVictory, 0.1f);
                animator.Play(ExuberantWinCameraName);
                break;
            case Defs.Personality.Sexy:
                targetActor.Anim.SetMotion(IngameDefs.IngameMotion.SexyVictory, 0.1f);
                animator.Play(SexyWinCameraName);
                break;
        }

        IngameVoiceManager.PlayVoice(targetActor, IngameVoiceManager.IngameVoiceReq.Win);

        // Clicks during these three seconds are ignored, since GetMouseButtonDown is only checked
        // in the loop that follows.
        yield return new WaitForSeconds(1.0f);

        SoundManager.PlaySE(SeNo.se277);

        yield return new WaitForSeconds(2.0f);

        while (true)
        {
            if (Input.GetMouseButtonDown(0))
            {
                break;
            }
            yield return null;
        }

        if (endCallback != null)
        {
            endCallback();
        }

        yield break;
    }

    /// <summary>
    /// Mirrors WinDirection with a single defeat motion and camera clip, and a different flag on
    /// the actor's StopAttackFannel call.
    /// </summary>
    private IEnumerator LoseDirection()
    {
        SoundManager.StopBGM();
        SoundManager.PlaySE(SeNo.se101);
        SoundManager.VoiceStop();

        IngameSingletonBase<IngameUIManager>.Instance.LoseDirection();
        IngameSingletonBase<IngameUIManager>.Instance.FadeOutAllUI(0.3f);
        IngameSingletonBase<IngameUIManager>.Instance.SetActiveTimeLimitWarning(false);
        IngameSingletonBase<ActorManager>.Instance.SetActive(false);
        var enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1);
        if (enemy != null)
        {
            enemy.Attacker.StopAttackFannel(true, false);
        }

        targetActor.gameObject.SetActive(true);
        targetActor.SetRendererEnable(true);
        targetActor.EndDeathFlash();
        targetActor.Attacker.StopAttack();
        targetActor.Attacker.StopAttackFannel(false, true);
        targetActor.Broom.SetBurnerEffect(false);
        targetActor.Status.Ailments.ClearStatus();
        targetActor.Status.Ailments.Update();
        targetActor.Anim.SetMotion(IngameDefs.IngameMotion.Defeat, 0.1f);
        targetActor.FaceAnim.Fade(IngameDefs.FacialAnim.Defeat, 0.2f);

        IngameSingletonBase<IngameCameraManager>.Instance.ChangeCurrentCamera(IngameCameraManager.GameCamera.Direction);
        IngameAnimationCamera cam = IngameSingletonBase<IngameCameraManager>.Instance.DirectionCamera;
        cam.transform.SetParent(targetActor.transform);
        Animator animator = cam.GetComponent<Animator>();

        if (!animator.enabled)
        {
            animator.enabled = true;
        }

        animator.Play(LoseCameraName);
        IngameVoiceManager.PlayVoice(targetActor, IngameVoiceManager.IngameVoiceReq.Lose);

        yield return new WaitForSeconds(1.0f);

        SoundManager.PlaySE(SeNo.se278);

        yield return new WaitForSeconds(2.0f);

        // The callback waits for a click made after the three seconds of timed waits.
        while (true)
        {
            if (Input.GetMouseButtonDown(0))
            {
                break;
            }
            yield return null;
        }

        if (endCallback != null)
        {
            endCallback();
        }

        yield break;
    }

    /// <summary>
    /// Hides the regular UI and blocks touches, prepares the direction world, plays the cut-in,
    /// then the world direction, and restores the UI before calling back.
    /// </summary>
    private IEnumerator PsychicDirection()
    {
        IngameSingletonBase<IngameUIManager>.Instance.SetActiveUIRoot(false);
        IngameSingletonBase<IngameUIManager>.Instance.SetActiveDirectionRoot(true);
        IngameSingletonBase<IngameUIManager>.Instance.SetActiveTouchGuard(true);

        SoundManager.VoiceStop();

        // The same parameter object feeds both the world setup and the cut-in name.
        var param = targetActor.Psychic.PsychicParamExt;

        // The opponent index 1 - TeamIndex assumes teams 0 and 1; team 0 faces team 1 and vice
        // versa.
        IngameSingletonBase<DirectionWorld>.Instance.Ready(
            targetActor,
            IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - targetActor.MyTeam.TeamIndex),
            param);

        // Started through this component, so StopAllCoroutines here also cancels the cut-in.
        yield return StartCoroutine(IngameSingletonBase<IngameUIManager>.Instance.PsychicCutin(targetActor, param.baseParam.PsychicName));

        // The UI root returns before the world direction plays, while the touch guard stays on.
        IngameSingletonBase<IngameUIManager>.Instance.SetActiveUIRoot(true);

        // Yielding the enumerator makes Unity run it as a nested coroutine and resume here when it
        // ends.
        yield return IngameSingletonBase<DirectionWorld>.Instance.PlayDirection();

        IngameSingletonBase<IngameUIManager>.Instance.SetActiveDirectionRoot(false);

        IngameSingletonBase<IngameUIManager>.Instance.InstructionAnimationEnd();

        // Touch input is unblocked only after the direction and the instruction animation have
        // ended.
        IngameSingletonBase<IngameUIManager>.Instance.SetActiveTouchGuard(false);

        if (endCallback != null)
        {
            endCallback();
        }

        yield break;
    }
}
