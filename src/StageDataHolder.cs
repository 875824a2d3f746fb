/*
 * Stores one stage's look as a ScriptableObject asset. It holds the skybox and other materials,
 * player tint colours and multipliers for outdoor and indoor use, fog settings, and prefabs for
 * the entrance, exit, goal, cloud effect and cars. All getters are read-only, so every value comes
 * from the asset as edited in the inspector.
 */
using UnityEngine;

public class StageDataHolder : ScriptableObject
{
	[SerializeField]
	Material _skyboxMaterial;
	public Material SkyboxMaterial
	{
		get { return _skyboxMaterial; }
	}

    [SerializeField]
    Material _colorMaterial;
    public Material ColorMaterial
    {
        get { return _colorMaterial; }
    }

    [SerializeField]
    Material _additiveMaterial;
    public Material AdditiveMaterial
    {
        get { return _additiveMaterial; }
    }

    [SerializeField]
    Material _cloudMaterial;
    public Material CloudMaterial
    {
        get { return _cloudMaterial; }
    }

    /// <summary>
    /// Default white tint with multiplier 1; a separate colour and multiplier pair is kept for
    /// indoor use.
    /// </summary>
    [SerializeField]
    Color _playerColor = Color.white;
	public Color PlayerColor
	{
		get { return _playerColor; }
	}

	[SerializeField]
	float _playerColorMul = 1.0f;
	public float PlayerColorMul
	{
		get { return _playerColorMul; }
	}



	[SerializeField]
	Color _playerColorIndoor = Color.white;
	public Color PlayerColorIndoor
	{
		get { return _playerColorIndoor; }
	}

	[SerializeField]
	float _playerColorMulIndoor = 1.0f;
	public float PlayerColorMulIndoor
	{
		get { return _playerColorMulIndoor; }
	}



	[SerializeField]
	Color _fogColor = Color.white;
	public Color FogColor
	{
		get { return _fogColor; }
	}

	[SerializeField]
	FogMode _fogMode = FogMode.Linear;
	public FogMode FogMode
	{
		get { return _fogMode; }
	}

	[SerializeField]
	float _fogStart = 50.0f;
	public float FogStart
	{
		get { return _fogStart; }
	}

	[SerializeField]
	float _fogEnd = 300.0f;
	public float FogEnd
	{
		get { return _fogEnd; }
	}

    /// <summary>
    /// ステージに配置されている雲オブジェクトのエフェクト
    /// </summary>
    [SerializeField]
    GameObject _cloudEffect;
    public GameObject CloudEffect
    {
        get { return _cloudEffect; }
    }

    /// <summary>
    /// スタート地点
    /// </summary>
    [SerializeField]
    GameObject _entranceObject;
    public GameObject EntranceObject
    {
        get { return _entranceObject; }
    }

    /// <summary>
    /// スタート地点(出口)
    /// </summary>
    [SerializeField]
    GameObject _exitObject;
    public GameObject ExitObject
    {
        get { return _exitObject; }
    }

    /// <summary>
    /// ゴール
    /// </summary>
    [SerializeField]
    GameObject _goalObject;
    public GameObject GoalObject
    {
        get { return _goalObject; }
    }

    /// <summary>
    /// 車
    /// </summary>
    [SerializeField]
    GameObject[] _carObjects;
	public GameObject[] CarObjects
	{
		get { return _carObjects; }
	}

	/// <summary>
	/// Applies only the skybox and the fog mode, colour and distances to the global RenderSettings.
	/// This method does not switch fog on or off.
	/// </summary>
	public void SetUp()
	{
		// The skybox is a new Material copied from the asset's material, so runtime changes to the
		// scene skybox do not reach the shared asset.
		Material newSkyBox = new Material(SkyboxMaterial);
		RenderSettings.skybox = newSkyBox;

		RenderSettings.fogMode = FogMode;
		RenderSettings.fogColor = FogColor;
		RenderSettings.fogStartDistance = FogStart;
		RenderSettings.fogEndDistance = FogEnd;
	}
}
