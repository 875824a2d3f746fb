/*
 * Draws a four-corner radar-chart shape as a two-triangle mesh, with each corner moving along one
 * axis between a minimum and a maximum point. updateMeshParam sets the target corners from four
 * fractions. Start builds the mesh with every corner at its minimum. It then schedules
 * updateMeshChange every 0.1 seconds to copy the targets into the mesh and reapply m_Color, so new
 * values appear within one tick.
 */
using UnityEngine;


public class MeshController : MonoBehaviour
{
	private const float m_xO = 0.0f;
	private const float m_yO =-32.0f;
	
	protected const float pmx = 82.8f;
	protected const float pmy = 70.8f;

    [SerializeField]
    [Tooltip("ルートメニュー")]
    public GameObject m_RootMenu;
    private SO_DollBoardParams m_nowDoll;

    public Vector3 p1 = new Vector3 (-0.0f,-80.0f,0.0f);
    public Vector3 p2 = new Vector3 (-120.0f,0.0f,0.0f);
    public Vector3 p3 = new Vector3 (0.0f,125.0f,0.0f);
    public Vector3 p4 = new Vector3 (120.0f,-50.0f,0.0f);
    public Vector3 p5 = new Vector3 (75.0f,-25.0f,0.0f);
    
    protected Vector3 pmin1=new Vector3 (53.0f,-23.5f,0.0f);
    protected Vector3 pmin2=new Vector3 (52.3f,-23.5f,0.0f);
    protected Vector3 pmin3=new Vector3 (53.0f,-23.5f,0.0f);
    protected Vector3 pmin4=new Vector3 (52.3f,-23.5f,0.0f);
    
    /// <summary>
    /// The maximum corners sit pmy below, pmx left, pmy above and pmx right of the point (53,
    /// -23.5). The minimum corners all share that point, except for the slightly shifted x of pmin2
    /// and pmin4.
    /// </summary>
    protected Vector3 pmax1=new Vector3 (53.0f,-23.5f- pmy,0.0f);
    protected Vector3 pmax2=new Vector3 (53.0f- pmx,-23.5f,0.0f);
    protected Vector3 pmax3=new Vector3 (53.0f,-23.5f+ pmy,0.0f);
    protected Vector3 pmax4=new Vector3 (53.0f+ pmx,-23.5f,0.0f);
    
    public Color m_Color = Color.white;

	void Start ()
	{
        float t = 0.0f;

		p1 = Vector3.Lerp(pmin1, pmax1, t);
		p2 = Vector3.Lerp(pmin2, pmax2, t);
		p3 = Vector3.Lerp(pmin3, pmax3, t);
		p4 = Vector3.Lerp(pmin4, pmax4, t);



		//4つの頂点を表すVector3配列を作成
		Vector3[] vertices = 
        {
        p1,
        p2,
        p3,
        p4,
        }; 
		//テクスチャー座標
		Vector2[] uv = 
        { 
            new Vector2(0,0), 
            new Vector2(1,0), 
            new Vector2(1,1), 
            new Vector2(0,1), 
        };
		//作成する三角形のインデックス番号
		int[] triangles = { 0,1,2, 0,2,3 };
		
		//メッシュ作成
		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.triangles = triangles;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		
		//メッシュ登録
		GetComponent<MeshFilter>().sharedMesh = mesh;
		GetComponent<MeshFilter>().sharedMesh.name = "myMesh";
		
		GetComponent<MeshRenderer>().materials [0].color = m_Color; 
		
		//一回ずつの時間
		float wait = 0.1f; 
		//開始の遅延
		float start = 0.0f; 
		
		//指定時間後、指定の間隔で呼び出し
		InvokeRepeating("updateMeshChange", start, wait );
        int n = Random.Range(0, 2);
	}

	// Update is called once per frame
	void Update()
	{

	}
	
	public void updateMeshChange()
	{
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		Vector3[] v=mesh.vertices;
		v[0]=p1;
		v[1]=p2;
		v[2]=p3;
		v[3]=p4;
		mesh.vertices=v;
		GetComponent<MeshRenderer>().materials [0].color = m_Color; 
	}

	/// <summary>
	/// Each fraction moves one corner from its minimum at 0 to its maximum at 1, and Vector3.Lerp
	/// clamps to that range. An fPow of 0.5 puts p1 at (53, -23.5 - 35.4) = (53, -58.9). The mesh
	/// itself changes at the next scheduled updateMeshChange.
	/// </summary>
	public void updateMeshParam (float fPow, float fSpd, float fTec, float fIQ)
	{
		p1 = Vector3.Lerp(pmin1, pmax1, fPow);
		p2 = Vector3.Lerp(pmin2, pmax2, fSpd);
		p3 = Vector3.Lerp(pmin3, pmax3, fTec);
		p4 = Vector3.Lerp(pmin4, pmax4, fIQ);
	}
}
