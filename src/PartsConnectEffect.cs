/*
 * Spawns a short-lived connection effect on a part when that part's PartsStatusInfo reports it as
 * connected. The effect prefab and its offset are chosen from the part's shape type.
 */
using UnityEngine;
using NORVIRIX;
using UnityEngine.UI;

public class PartsConnectEffect : MonoBehaviour 
{
    [SerializeField]
    private GameObject _PartsConnectEffectS;

    [SerializeField]
    private GameObject _PartsConnectEffectMV;

    [SerializeField]
    private GameObject _PartsConnectEffectMH;

    [SerializeField]
    private GameObject _PartsConnectEffectL;

    [SerializeField]
    private GameObject _NewEffect;

	private PartsStatusInfo _PartsStatusInfo;

    private Vector3 effect_target = new Vector3(-230, 280, 0);
    private float move_time = 1.2f;
    private float fade_time = 0.2f;
    [SerializeField]
    private Transform OverLayTransform;
    private float rand_range_min = -100.0f;
    private float rand_range_max = 100.0f;

    /// <summary>
    /// Reads PartsStatusInfo from the given transform; parts that are not connected, and shape
    /// types other than 1 to 4, create nothing. The offsets move the effect away from the part's
    /// own origin for the taller, wider and L shapes.
    /// </summary>
    public void ShowEffect(Transform tr){
        _PartsStatusInfo = tr.gameObject.GetComponent<PartsStatusInfo>();
        if (_PartsStatusInfo.isConnect)
        {
            switch (_PartsStatusInfo.shape_type)
            {
                case 1:
                    CreateEffect(tr, new Vector3(0, 0, 0), _PartsConnectEffectS);
                    break;
                case 2:
                    CreateEffect(tr, new Vector3(0, 30, 0), _PartsConnectEffectMV);
                    break;
                case 3:
                    CreateEffect(tr, new Vector3(30, 0, 0), _PartsConnectEffectMH);
                    break;
                case 4:
                    CreateEffect(tr, new Vector3(-30, 50, 0), _PartsConnectEffectL);
                    break;
            }
        }
    }

    /// <summary>
    /// The instance is parented to the part, then given a fixed scale and a local position, made
    /// active, and scheduled for destruction three seconds later.
    /// </summary>
    public void CreateEffect(Transform tr, Vector3 pos, GameObject effect)
    {
        GameObject go = Instantiate(effect) as GameObject;
        go.transform.SetParent(tr, true);
        go.transform.localScale = new Vector3(0.62f, 0.62f, 0.62f);
        go.transform.localPosition = pos;
        go.SetActive(true);
        Destroy(go, 3.0f);
    }
}
