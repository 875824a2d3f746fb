/*
 * Simulates a chain of spring bones with a position-based Verlet step. Only a bone marked as the
 * root runs the step in LateUpdate. UpdateSpring then calls itself on each initialized child, so
 * the whole chain advances from root to tip in one pass. Tip positions are kept relative to
 * CharacterRoot, collider spheres push tips out, and each bone turns so that its BoneAxis aims at
 * its tip. Warp and SetPause adjust the stored positions so that teleports and resumed pauses do
 * not make the chain swing.
 */
using UnityEngine;

public class ChainBone : MonoBehaviour {
    [SerializeField]
    Vector3 BoneAxis = new Vector3(0.0f, 0.0f, 0.0f);       //!< 親ボーンからみた自分のボーンの方向を記しておきます。
    [SerializeField]
    float Radius = 0.1f;                                    //!< 当たり判定の大きさです。
    [SerializeField]
    float StiffnessForce = 0.01f;                           //!< 剛性です。
    [SerializeField]
    float DragForce = 0.3f;                                 //!< ブレーキです。

    /// <summary>
    /// In UpdateSpring this is divided by dt² and then multiplied back by dt², so each step adds a
    /// fixed 0.001 of downward displacement, whatever the frame length.
    /// </summary>
    private const float Gravity = 0.001f;
    private const float RandomForceAngle = 10f;             // 乱数力の最大角度
    private const float MoveForceLimit = 0.9f;              // 移動力の制限 m/s
    private const float BackAdjustThreshold = 0.01f;        // 背中側に揺らす条件しきい値

    [SerializeField]
    bool IsRoot = false;
    [SerializeField]
    bool IsAdjustToBack;       //! このボーンの揺れを許可する衝突判定が背中側に来る場合に、背中側に揺らすかどうか
    [SerializeField]
    Transform CharacterRoot;
    [SerializeField]
    Transform ChildBone;
    [SerializeField]
    ChainBone ChildScript;
    [SerializeField]
    float SpringLength;
    [SerializeField]
    ChainCollider[] Colliders;

    private bool Initialized = false;
    private Quaternion LocalRotation;
    private Transform Mytransform;                          //!< キャッシュしておくTransform
    private Vector3 CurrTipPos;                             //!< ルート位置から見たボーン位置の現在位置
    private Vector3 PrevTipPos;                             //!< ルート位置から見たボーン位置の前回位置
    private Vector3 PrevRootPos;                            //!< 前回フレーム時のルート位置

    //! 揺れを止めるかどうか
    public bool IsPause { get; private set; }
    public bool IsDisable { get; private set; }

    //! IsRootの値を取得する
    public bool IsRootBone { get { return IsRoot; } }

    //! UnityのScaledTimeとUnscaledTimeのどちらを使うか
    //! リザルト画面で使用するため、Unscaledを使用するための処理
    public bool UseUnscaledTime { get; set; }

    //! scaledTimeのdeltaTimeとunscaledTimeのdeltaTimeを使い分ける
    public float DeltaTime {
        get {
            // Unscaled time keeps the chain moving while Time.timeScale is 0.
            if (UseUnscaledTime) {
                return Time.unscaledDeltaTime;
            }
            return Time.deltaTime;
        }
    }

    //! バネ計算処理
    //! このプログラムはScriptExecutionOrderでLateUpdateより後に呼び出されることを想定しています。
    //! またボーンのTransformを直接変更しているため、Warpなど外部からのTransformの変更がされた場合に
    //! 意図しない結果になる可能性があります。
    void UpdateSpring(Vector3 progressForce) {
        // 先にずっこけが起きない様に、ローカル回転は初期化します
        Mytransform.localRotation = LocalRotation;

        // 揺れが大きい値にならないように減らす
        float time = DeltaTime * DeltaTime;
        // Here the value is dt², so the limit 0.000001 skips any frame shorter than 0.001 s, for
        // example when timeScale is 0. When the step is skipped, the bone keeps its rest pose for
        // that frame.
        if (time < 0.000001f) {    // 時間が0になったら計算止める
            return;
        }
        Vector3 force;
        // The three terms are divided by dt² and later multiplied by it, so they add fixed offsets
        // per step: stiffness pushes along the rotated BoneAxis, and drag removes DragForce of the
        // last velocity.
        force  = Mytransform.rotation * (BoneAxis * StiffnessForce) / time;     // 剛性の計算
        force += (PrevTipPos - CurrTipPos) * DragForce / time;                  // 摩擦力の計算
        force += Vector3.down * Gravity / time;                                 // 重力の計算
        Vector3 temp = CurrTipPos;
        // This is a Verlet step: 2·curr − prev + force·dt². For example, curr (0,−1,0) and prev
        // (0,−0.9,0) with no force give (0,−1.1,0).
        CurrTipPos = (CurrTipPos - PrevTipPos) + CurrTipPos + (force * time);   // 1フレーム前の位置と現在の位置が変わらない様にする

        // 長さを保ったまま進行方向の力を加える
        Vector3 rootPos = CharacterRoot.position;
        // The tip is made relative to this bone and scaled back to SpringLength. For example, a
        // tip 0.3 away with SpringLength 0.2 is pulled in to 0.2. progressForce is added after the
        // scaling, so it can stretch the length for one frame.
        CurrTipPos = (CurrTipPos + rootPos - Mytransform.position).normalized * SpringLength + Mytransform.position - rootPos + progressForce;

        CollisionDetection(rootPos);                                 // 衝突判定チェック

        // temp holds the position from before the step, so the next step's velocity is curr −
        // prev.
        PrevTipPos = temp;
        PrevRootPos = rootPos;

        //  骨の処理
        Vector3 aimVector = Mytransform.TransformDirection(BoneAxis);
        // This is the world rotation that turns the current axis toward the tip. Multiplying it on
        // the left applies it in world space.
        Quaternion aimRotation = Quaternion.FromToRotation(aimVector, CurrTipPos + rootPos - Mytransform.position);
        Mytransform.rotation = aimRotation * Mytransform.rotation;

        // 子にスプリングを適用していく
        if (ChildScript != null && ChildScript.Initialized) {               // 子供が見つかればそこに適用させ始める
            ChildScript.UpdateSpring(progressForce);
        }
    }

    //! 進行方向と逆向きへの乱数力を算出
    //! 現在移動中は正面向きが移動してきた方向とは限らないため、移動ベクトルを使用（進行方向と逆向き）
    //! ランダムがキャラ毎に固定でないとそれっぽくないので、そうなるように時間は入れてない
    Vector3 CalcProgressForce() {
        // 正面方向が、キャラクター移動方向と一致しない時があるので、正面向いてる方向と逆に動かない様にする
        Vector3 dif = PrevRootPos - CharacterRoot.position;

        // 正面方向と移動が逆の時に大きくなりすぎると、髪が上向いて変なので
        // 最大ベクトルは揃えておく
        float r = RandomForceAngle;
        // Each axis is rotated by a uniform random angle within ±10°.
        dif = Quaternion.Euler(
            -r + Random.value * 2 * r,              // -X.X 〜 +X.X の乱数
            -r + Random.value * 2 * r,
            -r + Random.value * 2 * r) * dif;

        // 望む大きさに調整する
        float limit = MoveForceLimit * DeltaTime;
        float mag;
        if ((mag = dif.magnitude) > limit) {
            dif /= mag;
            dif *= limit;
        }

        return dif;
    }

    //! つつきを接地している場合に、地面にめり込ませないための処理
    //! HACK: Root決めうちで作ってます。
    void CollisionDetection(Vector3 rootPos)
    {
        // Colliderを更新
        if (IsRoot) {
            // Only the root refreshes collider positions. Children then reuse them in the same
            // pass, because their steps run inside the root's recursion.
            for (int i = 0; i < Colliders.Length; i++) {
                Colliders[i].UpdateColliderPos();
            }
        }

        for (int i = 0; i < Colliders.Length; i++) {
            Vector3 target = Colliders[i].ColliderPos;
            // Squared distance is compared with the squared sum of the radii, so no square root is
            // needed.
            if (Vector3.SqrMagnitude(CurrTipPos + rootPos - target) <=
                (Radius + Colliders[i].radius) * (Radius + Colliders[i].radius)) {
                // 背中側に揺らすためのベクトル計算
                Vector3 colDirFlatR = CurrTipPos + rootPos - target;        // ルートから衝突判定への位置ベクトル
                colDirFlatR.y = 0.0f;
                Vector3 charFrontFlat = transform.forward;                  // このボーンの正面向いてる方向
                charFrontFlat.y = 0.0f;
                bool adjustToBack = false;
                // A positive dot product means the tip lies horizontally in front of the collider,
                // relative to this bone's forward direction.
                if (IsAdjustToBack && Vector3.Dot(colDirFlatR, charFrontFlat) > 0.0f) {
                    adjustToBack = true;
                }

                // 正面方向に当たっていた場合は、背中側に揺らす
                Vector3 dir = CurrTipPos + rootPos - target;
                if (adjustToBack) {
                    float y = dir.y;
                    dir.y = 0.0f;
                    float mag = dir.magnitude;
                    // The horizontal push is replaced by the character's backward direction with
                    // the same horizontal length. The vertical part is kept.
                    dir = CharacterRoot.transform.forward * -mag;
                    dir.y = y;
                }

                // めり込まないために収めるベクトルを正規化
                dir.Normalize();

                // 収める
                CurrTipPos = target - rootPos + dir * (Radius + Colliders[i].radius);

                // 収めた後に紐の繋がってる位置に戻す
                CurrTipPos = (CurrTipPos + rootPos - Mytransform.position).normalized * SpringLength + Mytransform.position - rootPos;
            }
        }
    }

    private void Awake()
    {
        Mytransform = transform;
        // The local rotation captured here is the rest pose that UpdateSpring restores on every
        // step.
        LocalRotation = Mytransform.localRotation;
    }

    System.Collections.IEnumerator Start()
    {
        Initialized = false;

        // intialize other
        if (ChildBone == null) {
            // A bone with no child never sets Initialized, so its parent does not recurse into it.
            yield break;
        }

        //  Wait For Player initialize
        yield return null; yield return null;

        CurrTipPos = ChildBone.position - CharacterRoot.position;
        CollisionDetection(CharacterRoot.position);
        PrevTipPos = CurrTipPos;

        ChildScript = ChildBone.GetComponent<ChainBone>();

        PrevRootPos = CharacterRoot.position;

        //  骨の処理
        Vector3 aimVector = Mytransform.TransformDirection(BoneAxis);
        Quaternion aimRotation = Quaternion.FromToRotation(aimVector, CurrTipPos + CharacterRoot.position - Mytransform.position);
        Mytransform.rotation = aimRotation;

        Initialized = true;
    }

    void LateUpdate() {
        // Rootのみ処理する
        if (IsRoot && Initialized && !IsPause && !IsDisable) {
            UpdateSpring(CalcProgressForce());
        }
    }

    //! ワープした時に、揺れがワープを開始した位置から伸びない様に補正をかける
    //! 回転はゲームデータ的に変わらないが、進行方向が違うため回転したと保護し
    //! その分の補正をかけるようにする
    public void Warp(Vector3 warpStartPos, Vector3 warpEndPos, Quaternion rot) {
        // Rootの現在値を修正
        if (IsRoot)
        {
            // The previous root's offset from the warp end is rotated and re-anchored at the warp
            // start.
            Vector3 rootDif = PrevRootPos - warpEndPos;
            rootDif = rot * rootDif;            // ワープ位置から、ワープ進行方向にねじれるように変更
            PrevRootPos = warpStartPos + rootDif;
        }

        // 子供を修正
        CurrTipPos = rot * CurrTipPos;
        PrevTipPos = rot * PrevTipPos;
        if (ChildScript != null && ChildScript.Initialized) {               // 子供が見つかればそこに適用させ始める
            ChildScript.Warp(warpStartPos, warpEndPos, rot);
        }
    }

    public void SetPause(bool sw) {
        bool wasPause = IsPause;
        IsPause = sw;

        // ポーズから開いたした時に、ポーズした時の内部パラメータのままだと不自然に動くことがある。
        // それを回避するために動き出す前に揺れが止まるよう一度リセットする
        // 経験則なので、これで十分かは状態を確認してみて判断
        if (!sw && wasPause) {
            ResetChainBone();
        }
    }

    public void SetDisable(bool sw) {
        IsDisable = sw;
    }

    // リセットは、正面方向に重力を少し入れていった状態にする
    public void ResetChainBone() {
        // Five steps with CharacterRoot.forward as the progress force settle the chain forward.
        // Each step also recurses into the children.
        for (int i = 0; i < 5; i++)
        {
            UpdateSpring(CharacterRoot.forward);
        }
    }
}
