/*
 * Drives facial expressions on a skinned face mesh. Each expression in a shared settings asset
 * names the blend shapes to set fully on (100). Every other shape goes to 0, and the expression
 * also gives a cheek alpha stored in the material's _Color. Awake builds lookups from shape names
 * and expression values to indices. Fade starts one coroutine per channel that changes, and Set
 * changes the blend shapes at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FaceAnimation : PlayerComponentBase
{
    SO_FaceAnim faceAnimSetting;
    Mesh mesh;
    Material material;
    SkinnedMeshRenderer faceRenderer;
    Color baseColor;
    int colorNameID;

    Dictionary<string, int> ShapeName2Index;
    Dictionary<IngameDefs.FacialAnim, int> AnimName2Index;
    bool initialize;

    void Awake()
    {
        // Any early return in Awake leaves initialize false, so Fade and Set then do nothing.
        if (IngameSingletonBase<IngameResourceManager>.Instance == null) {
            return;
        }
        faceAnimSetting = IngameSingletonBase<IngameResourceManager>.Instance.CharaCommonResource.FaceAnimSetting;

        // レンダラー取得
        if (Player != null) {
            faceRenderer = Player.FaceRenderer;
        } else if (Fannel != null) {
            faceRenderer = Fannel.FaceRenderer;
        }
        if (faceRenderer == null) {
            return;
        }
        mesh = faceRenderer.sharedMesh;
        // Renderer.material gives this renderer its own material instance, so cheek changes affect
        // only this face.
        material = faceRenderer.material;
        colorNameID = Shader.PropertyToID("_Color");
        baseColor = material.GetColor(colorNameID);

        // 名前→変更用インデックスの辞書を作る
        ShapeName2Index = new Dictionary<string, int>();
        for (int i = 0; i < mesh.blendShapeCount; i++) {
            // Dictionary.Add throws if two blend shapes share a name.
            ShapeName2Index.Add(mesh.GetBlendShapeName(i), i);
        }

        // アニメーション名→ポーズ情報の辞書を作る
        AnimName2Index = new Dictionary<IngameDefs.FacialAnim, int>();
        for (int i = 0; i < faceAnimSetting.animSettings.Length; i++) {
            // Dictionary.Add also throws if two settings use the same expression value.
            AnimName2Index.Add(faceAnimSetting.animSettings[i].anim, i);
        }

        initialize = true;
    }

    // アニメーションにゆっくり変化
    public void Fade(IngameDefs.FacialAnim anim, float time = 0.2f) {
        if (!initialize) {
            return;
        }

        // Running fades are stopped so that two fades never drive the same channel. An interrupted
        // channel restarts from its current weight.
        StopAllCoroutines();

        // 変化しない場合は時間がかかる意味がないので即変化
        if (time <= 0f) {
            Set(anim);
            return;
        }

        // An expression with no entry in the settings throws KeyNotFoundException here.
        SO_FaceAnim.AnimSetting setting = faceAnimSetting.animSettings[AnimName2Index[anim]];

        // ブレンドシェイプ
        float[] start = new float[mesh.blendShapeCount];
        float[] target = new float[mesh.blendShapeCount];
        for (int i = 0; i < start.Length; i++) {
            start[i] = faceRenderer.GetBlendShapeWeight(i);
            target[i] = 0f;
        }
        for (int i = 0; i < setting.shapeName.Length; i ++) {
            target[ShapeName2Index[setting.shapeName[i]]] = 100f;
        }
        for (int i = 0; i < start.Length; i++) {
            // Only channels whose value changes get a coroutine.
            if (start[i] != target[i]) {
                StartCoroutine(FadeRoutine(i, start[i], target[i], time));
            }
        }

        // 頬
        float cheek = material.GetColor(colorNameID).a;
        float cheekTarget = setting.cheekAlpha;
        if (cheek != cheekTarget) {
            // An index of −1 marks the cheek alpha channel instead of a blend shape.
            StartCoroutine(FadeRoutine(-1, cheek, cheekTarget, time));
        }
    }
    IEnumerator FadeRoutine(int index, float start, float target, float time) {
        // This is the rate per second. For example, going from 0 to 100 over 0.2 s gives 500/s,
        // about 8.3 per frame at 60 fps, and reaches 100 on the twelfth frame after clamping.
        float add = (target - start) / time;
        float now = start;

        // ターゲットに到達するまで
        if (add < 0f) {
            while (target < now) {
                // Scaled Time.deltaTime is used, so a fade freezes while timeScale is 0.
                now += add * Time.deltaTime;
                // The value is clamped so it stops exactly on the target and the loop ends.
                if (now < target) {
                    now = target;
                }
                if (index < 0) {    // 頬
                    baseColor.a = now;
                    material.SetColor(colorNameID, baseColor);
                } else {
                    faceRenderer.SetBlendShapeWeight(index, now);
                }
                yield return null;
            }
        } else {
            while (now < target) {
                now += add * Time.deltaTime;
                if (now > target) {
                    now = target;
                }
                if (index < 0) {    // 頬
                    baseColor.a = now;
                    material.SetColor(colorNameID, baseColor);
                } else {
                    faceRenderer.SetBlendShapeWeight(index, now);
                }
                yield return null;
            }
        }
    }

    // アニメーションに指定された表情に変える
    public void Set(IngameDefs.FacialAnim anim) {
        if (!initialize) {
            return;
        }

        int index = AnimName2Index[anim];

        // ポーズ情報取得
        SO_FaceAnim.AnimSetting setting = faceAnimSetting.animSettings[index];

        // ブレンドシェイプ
        float[] target = new float[mesh.blendShapeCount];
        for (int i = 0; i < target.Length; i++) {
            target[i] = 0f;
        }
        // The settings' shape names must all exist on the mesh, or the dictionary lookup throws.
        for (int i = 0; i < setting.shapeName.Length; i++) {
            target[ShapeName2Index[setting.shapeName[i]]] = 100f;
        }
        for (int i = 0; i < target.Length; i++) {
            faceRenderer.SetBlendShapeWeight(i, target[i]);
        }
    }
}
