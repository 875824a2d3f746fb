/*
 * Draws one green line, 0.1 wide, from the inherited maximum left corner pmax2 to the maximum
 * right corner pmax4, forming the chart's horizontal axis.
 */
using UnityEngine;

public class MeshLineController : MeshController
{
    void Start()
    {
        // ゲームオブジェクトを取得
        LineRenderer sld = gameObject.GetComponent<LineRenderer>();
        // 色設定
        sld.SetColors(Color.green, Color.green);
        // 線の幅設定
        sld.SetWidth(0.1f, 0.1f);
        // 頂点の数設定
        sld.SetVertexCount(2);
        // 描画するポイントを設定
        sld.SetPosition(0, pmax2);
        sld.SetPosition(1, pmax4);
    }

    void Update()
    {
      
    }
}
