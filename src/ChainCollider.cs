/*
 * Defines a sphere collider for the chain bones. Its center is a local offset, scaled by Scale and
 * rotated by the transform. ColliderPos changes only when UpdateColliderPos is called, so readers
 * see the value from the last refresh.
 */
using UnityEngine;

using G = UnityEngine.Gizmos;
using C = UnityEngine.Color;

public class ChainCollider : MonoBehaviour {
    //!< 揺れる物体のスケール倍率
    public float Scale {
        get { return _scale; }
        set { _scale = value; }
    }

    //! ワールド位置座標
    public Vector3 ColliderPos { get; private set; }

    //! スケール倍率を適用した半径
    public float ScaledRadius { get { return radius * Scale; } }

    public Vector3 center;      //!< コライダの中心
    public float radius = 0.1f; //!< 当たり判定の半径

    private float _scale = 1.0f;

    //! ワールド位置座標を更新する
    //! 衝突判定の計算をしたい時に呼び出す
    public void UpdateColliderPos()
    {
        Vector3 localVec = center * Scale;
        ColliderPos = transform.rotation * localVec + transform.position;
    }

    void OnDrawGizmos() {
        // The gizmo works out the position live rather than reading the cached ColliderPos.
        Vector3 localVec = center * Scale;
        Vector3 worldVec = transform.rotation * localVec;

        G.color = C.blue;
        G.DrawWireSphere(transform.position + worldVec, ScaledRadius);
    }
}
