/*
 * Shows a doll's full-body image in its own panel: OpenWholeBodyImage reparents the panel under
 * the given transform and starts LoadImage, which fetches the main texture and then its alpha
 * texture from the doll's gacharesult bundle before showing the image. OnClose runs the caller's
 * finish action once and destroys the panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class DollDetailWholeBody : MonoBehaviour
{
    [SerializeField]
    public Image _Image2D;
    [SerializeField]
    public Transform _Parent;

    private bool _exclusiveFlg;
    [NonSerialized]
    public bool _isInit;
    Action _finishAction;

    private void Awake()
    {
        // Hidden until the textures are applied; if the main texture comes back null it stays
        // hidden.
        _Image2D.gameObject.SetActive(false);
    }

    public void OpenWholeBodyImage(Transform parent, string doll_prefab, Action finish_action = null)
    {
        // _isInit blocks a second open while the main-texture load is running.
        if (_isInit)
        {
            return;
        }

        _finishAction = finish_action;

        //表示位置に移動
        transform.SetParent(parent, false);

        StartCoroutine(LoadImage(doll_prefab));
    }

    
    IEnumerator LoadImage(string doll_prefab)
    {
        Debug.Log("LoadImage Start doll_prefab=" + doll_prefab);
        _isInit = true;

        string assetName = doll_prefab;
        string assetBundleName = "gacharesult/" + assetName;

        Texture2D dollTexture = null;
        Texture2D dollAlphaTexture = null;

        yield return StartCoroutine(LoadAssetBundleManager.Instance.LoadTexture(assetBundleName, assetName, (loaded_texture) =>
        {
            dollTexture = (Texture2D)loaded_texture;

            if (dollTexture != null)
            {
                // The alpha asset is the prefab name plus "_a". Its load is not awaited, so
                // _isInit is cleared once the main texture arrives, possibly before the alpha
                // texture and the image are ready.
                StartCoroutine(LoadAssetBundleManager.Instance.LoadTexture(assetBundleName, assetName + "_a", (loaded_a_texture) =>
                {
                    dollAlphaTexture = (Texture2D)loaded_a_texture;

                    var mat = new Material(_Image2D.material.shader);
                    mat.mainTexture = dollTexture;
                    mat.SetTexture("_SubTex", dollAlphaTexture);
                    _Image2D.material = mat;

                    _Image2D.sprite = Sprite.Create(dollTexture, new Rect(0, 0, dollTexture.width, dollTexture.height), Vector2.zero);
                    _Image2D.gameObject.SetActive(true);

                    Debug.Log("LoadImage Load Complete");
                }, true));
            }
        }, true));
        _isInit = false;
        
        yield return null;

        Debug.Log("LoadImage End _isInit=" + _isInit);
    }

    public void OnClose()
    {
        Debug.Log("OnClose _exclusiveFlg=" + _exclusiveFlg);
        //多重押し対策
        if (_exclusiveFlg)
        {
            // _exclusiveFlg makes repeated close taps run the finish action only once before the
            // deferred Destroy takes effect.
            return;
        }

        if (_finishAction != null)
        {
            _finishAction();
        }

        _exclusiveFlg = true;
        Destroy(gameObject);
    }
}
