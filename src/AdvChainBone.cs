/*
 * Simulates a chain of spring bones by Verlet integration of each bone's tip position, stored as
 * an offset from CharacterRoot. Only a bone marked IsRoot acts in LateUpdate. On its first frame
 * it initialises itself and, through ChildBone's AdvChainBone, every descendant. On later frames
 * it refreshes the colliders and calls UpdateSpring, which processes this bone and then recurses
 * into the child, so each link sees its parent's already updated rotation. Each step rotates the
 * tips with the root's turn, integrates forces, keeps the link length, pushes the tip out of
 * ChainCollider spheres and aims the bone at its tip. Scale follows the root's lossy X scale and
 * is passed to the colliders and down the chain.
 */
using System;
using UnityEngine;

public class AdvChainBone : MonoBehaviour
{
    [SerializeField]
    private bool _isRoot;

    public bool IsRoot
    {
        get { return _isRoot; }
        private set { _isRoot = value; }
    }

    #region Scaled Properties
    public float ScaledSpringLength
    {
        get { return SpringLength * Scale; }
    }
    public float ScaledRadius
    {
        get { return Radius*Scale; }
    }
    #endregion

    [SerializeField]
    private Transform CharacterRoot;
    [SerializeField]
    private Transform ChildBone;        // 先端オブジェクト
    [SerializeField]
    private AdvChainBone ChildScript;
    [SerializeField]
    private float SpringLength;         // 子オブジェクトまでの距離
    [SerializeField]
    private ChainCollider[] Colliders;  // 衝突判定SphereCollider
    /// <summary>
    /// Parents skip a child in both update passes until this is true.
    /// </summary>
    private bool Initialized;
    private Quaternion LocalRotation;
    private Transform Mytransform;      // 自Transform
    /// <summary>
    /// Tip positions are offsets from CharacterRoot.position, not world positions, so moving the
    /// whole character does not by itself swing the chain.
    /// </summary>
    private Vector3 CurrTipPos;         // 先端オブジェクト現在位置
    private Vector3 PrevTipPos;         // 先端オブジェクト前回位置
    /// <summary>
    /// The root rotation at the last step. UpdateSpring uses the change since then to rotate the
    /// stored tips.
    /// </summary>
    private Quaternion PrevRootRot;     // 初期回転

    /// <summary>
    /// BoneAxis is a local-space direction used both as the stiffness pull and as the axis turned
    /// toward the tip.
    /// </summary>
    [SerializeField]
    private Vector3 BoneAxis = new Vector3(0.0f, 0.0f, 0.0f);        // ボーンの方向
    [SerializeField]
    private float Radius = 0.03f;
    [SerializeField]
    private float StiffnessForce = 0.01f;   // ばねの張り
    [SerializeField]
    private float DragForce = 0.3f;         // 動きの抑制
    private float Scale = 1.0f;
    /// <summary>
    /// Gravity is a fixed downward displacement per step, since it is divided and then multiplied
    /// by dt².
    /// </summary>
    const float Gravity = 0.001f;



    #region Spring Update


    //----------------
    // 振り子をアップデート
    // 親のルートがLateUpdateで動かした結果を使わないといけないので
    // 子スクリプトから呼び出す
    //----------------
    private void UpdateSpring(float deltaTime)
    {

        // 回転をいかに合わせる
        Quaternion match = Quaternion.FromToRotation(PrevRootRot * Vector3.forward, CharacterRoot.forward);
        // match is how far the root's forward turned since the last step. Applying it to both tips
        // carries the chain round with the character's turn.
        PrevTipPos = match * PrevTipPos;
        CurrTipPos = match * CurrTipPos;


        // 回転のリセット
        Mytransform.localRotation = LocalRotation;


        float dt = deltaTime;
        float dt2 = dt * dt;    // dtの二乗

        // 慣性計算
        Vector3 temp = (Mytransform.rotation * (BoneAxis * StiffnessForce)) / dt2;
        // Each term is divided by dt² here and multiplied by dt² in the integration, so every
        // force is a per-step displacement independent of frame time. For example, StiffnessForce
        // 0.01 shifts the tip 0.01 along the rotated BoneAxis each step.
        temp += ((PrevTipPos - CurrTipPos) * DragForce) / dt2;
        temp += Vector3.down * Gravity / dt2;

        // 履歴を更新
        Vector3 old_tip = CurrTipPos;

        // Verlet step where the velocity is Curr − Prev. With DragForce 0.3, the drag term cancels
        // 30%, so the tip keeps 70% of the last step's motion.
        CurrTipPos = (CurrTipPos - PrevTipPos) + CurrTipPos + (temp * dt2);

        Vector3 rootPos = CharacterRoot.position;
        // Converts the tip to world space, re-projects it onto a sphere of ScaledSpringLength
        // around this bone, and converts back. This keeps the link length fixed.
        CurrTipPos = ((CurrTipPos + rootPos) - Mytransform.position).normalized * ScaledSpringLength + Mytransform.position - rootPos;


        // 衝突判定
        CollisionDetection(rootPos);

        // The history takes the tip from before integration, so the next step's velocity comes
        // from this step's motion.
        PrevTipPos = old_tip;
        PrevRootRot = CharacterRoot.rotation;


        // 自身の回転Y成分を先端に向ける
        Vector3 dir = Mytransform.TransformDirection(BoneAxis);
        // Rotates the bone so its BoneAxis points at the simulated tip.
        Quaternion toRotation = Quaternion.FromToRotation(dir, CurrTipPos  + rootPos - Mytransform.position);
        Mytransform.rotation = toRotation * Mytransform.rotation;

        if (ChildScript != null && ChildScript.Initialized)
        {
            // The child runs after this bone's rotation so its position and rotation already
            // reflect this bone's new pose.
            ChildScript.UpdateSpring(deltaTime);
        }
    }

    /// <summary>
    /// The first pass has no integration and sets Prev equal to Curr, so the chain starts with zero
    /// velocity.
    /// </summary>
    private void UpdateSpringFirst()
    {
        // 回転のリセット
        Mytransform.localRotation = LocalRotation;


        // 回転後の先端位置を求める
        Vector3 rootPos = CharacterRoot.position;
        CurrTipPos = ((CurrTipPos + rootPos) - Mytransform.position).normalized * ScaledSpringLength + Mytransform.position - rootPos;

        // 衝突判定
        CollisionDetection(rootPos);

        // 履歴を更新
        PrevTipPos = CurrTipPos;
        PrevRootRot = CharacterRoot.rotation;


        // 自身の回転Y成分を先端に向ける
        Vector3 dir = Mytransform.TransformDirection(BoneAxis);
        Quaternion toRotation = Quaternion.FromToRotation(dir, CurrTipPos+rootPos - Mytransform.position);
        Mytransform.rotation = toRotation * Mytransform.rotation;

        if (ChildScript != null && ChildScript.Initialized)
        {
            ChildScript.UpdateSpringFirst();
        }
    }

    // 衝突判定
    private void CollisionDetection(Vector3 rootPos)
    {
        for (int i = 0; i < Colliders.Length; i++)
        {
            // ColliderPos comes from the UpdateColliderPos calls the root makes before each pass.
            Vector3 center = Colliders[i].ColliderPos;

            // 粗い感じの判定
            if (Vector3.SqrMagnitude((CurrTipPos + rootPos) - center) <= (ScaledRadius + Colliders[i].ScaledRadius) * (ScaledRadius + Colliders[i].ScaledRadius))
            {
                // Inside the combined radius, the tip is pushed to the sphere's surface along the
                // line from the centre. The re-projection to spring length then has the final say
                // on its position.
                Vector3 normal = (CurrTipPos + rootPos) - center;
                normal.Normalize();

                // 衝突している場合は補正位置に移動
                CurrTipPos = center - rootPos + normal * (ScaledRadius + Colliders[i].ScaledRadius);
                CurrTipPos = ((CurrTipPos + rootPos) - Mytransform.position).normalized * ScaledSpringLength + Mytransform.position - rootPos;
            }
        }
    }
    #endregion

    //  Awake
    private void Awake()
    {
        // Caches the transform and its rest local rotation. Each pass resets to this rotation
        // before aiming the bone.
        Mytransform = transform;
        LocalRotation = Mytransform.localRotation;
    }


    //  状態を初期化
    private void Initialize()
    {
        // Without ChildBone the bone stays uninitialised, so its parent skips it in both update
        // passes.
        if (ChildBone == null)
        {
            return;
        }

        // The lossy X scale stands in for uniform scale and is copied to every collider.
        Scale = transform.lossyScale.x;

        for (int i = 0; i < Colliders.Length; i++)
        {
            Colliders[i].Scale = Scale;
        }

        // 現在位置初期化
        CurrTipPos = ChildBone.position - CharacterRoot.position;
        PrevTipPos = CurrTipPos;

        // 子スクリプト取得
        ChildScript = ChildBone.GetComponent<AdvChainBone>();
        PrevRootRot = CharacterRoot.rotation;
        Initialized = true;


        // Recursion initialises the whole chain from the root downward.
        if (ChildScript != null)
        {
            ChildScript.Initialize();
        }
    }


    private void LateUpdate()
    {
        // ルート以外はUpdateから制御されるのでスキップ
        if (IsRoot && !Initialized)
        {
            // The first root frame runs initialisation plus the velocity-free first pass instead
            // of a normal step.
            Initialize();

            for (int i = 0; i < Colliders.Length; i++)
            {
                Colliders[i].UpdateColliderPos();
            }
            UpdateSpringFirst();
        }

        if (IsRoot && Initialized)
        {
            // A change of the root's lossy scale is applied before the step, e.g. 1 to 2 doubles
            // every stored tip offset.
            if (Scale != transform.lossyScale.x)
            {
                float newScale = transform.lossyScale.x;
                UpdateScale(newScale);
                for (int i = 0; i < Colliders.Length; i++)
                {
                    Colliders[i].Scale = newScale;
                }
            }

            for (int i = 0; i < Colliders.Length; i++)
            {
                Colliders[i].UpdateColliderPos();
            }
            if (Time.deltaTime > 0) // 描画をしないとDeltaTimeがとれずに、ゲーム開始時に加速する
            {
                UpdateSpring(Time.deltaTime);
            }
        }
    }

    private void UpdateScale(float newScale)
    {
        // Example: Scale going from 1 to 0.5 gives a ratio of 0.5, halving both tip offsets so the
        // tips keep their place relative to the resized chain.
        float ratio = newScale / Scale;
        CurrTipPos *= ratio;
        PrevTipPos *= ratio;
        Scale = newScale;

        if (ChildScript != null)
        {
            ChildScript.UpdateScale(newScale);
        }
    }
}
