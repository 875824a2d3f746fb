/*
 * Lets a character and an animation be picked in the inspector and shows that choice among child
 * objects. Awake indexes every active child AnimBase by its GameObject name, moves those objects
 * directly under this transform, hides them and then shows the selected one. From Start, MyUpdate
 * polls the two selected fields every 0.1 s. It calls ChangeMainChara or ChangeAnim whenever
 * either field differs from the last applied value.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アニメーションの確認スクリプト
/// </summary>
public class EditAnimation : MonoBehaviour {
    /// <summary>
    /// Member names are turned into strings with ToString and looked up as child GameObject names,
    /// so they must match exactly. None is the default value and means nothing is shown yet.
    /// </summary>
    public enum CharaNames
    {
        None,
        ch0000_adv,
        ch0001_adv,
        ch0002_adv,
        ch0003_adv,
        ch0004_adv,
        ch0005_adv,
        ch0006_adv,
        ch0007_adv,
        ch0008_adv,
        ch0009_adv,
        ch0010_adv,
        ch0011_adv,
        ch0012_adv,
        ch0013_adv,
        ch0014_adv,
        ch0015_adv,
        ch0016_adv,
        ch0017_adv,
        ch0018_adv,
        ch0019_adv,
        ch0020_adv,
        ch0021_adv,
        ch0022_adv,
        ch0023_adv,
        ch0024_adv,
        ch0025_adv,
        ch0026_adv,
        ch0027_adv,
        ch0028_adv,
        ch0029_adv,
        ch0030_adv
    }

    [SerializeField]
    public CharaNames SelectPrefabName = CharaNames.ch0000_adv;
    [SerializeField]
    public Defs.AnimName SelectAnimName = Defs.AnimName.CoolWait;

    CharaNames PrevPrefabName;
    /// <summary>
    /// Starting equal to the default selection means no animation is played until the selection
    /// changes.
    /// </summary>
    Defs.AnimName PrevAnimName = Defs.AnimName.CoolWait;

    Dictionary<string, GameObject> _charaObjects = new Dictionary<string, GameObject>(); //!< キャラクターの配列を作る
    Dictionary<string, AnimBase> _charaAnim = new Dictionary<string, AnimBase>(); //!< キャラクターの配列を作る

	AnimBase[] AnimBases;

    void Awake()
    {
		AnimBases = transform.GetComponentsInChildren<AnimBase> ();
		foreach (AnimBase anim in AnimBases) {
			string animName = anim.gameObject.name;
			// Only the first object with a given name is indexed; later duplicates are neither
			// moved nor hidden.
			if (!_charaObjects.ContainsKey (anim.gameObject.name)) {
				_charaAnim [animName] = anim;
				_charaObjects[animName] = anim.gameObject;
				_charaObjects [animName].transform.SetParent (this.transform);
				_charaObjects [animName].SetActive (false);
			}
		}

        ChangeMainChara(SelectPrefabName);
    }

    void Start()
    {
        InvokeRepeating("MyUpdate", 0.5f, 0.1f);
    }
    void MyUpdate()
    {
        if (PrevPrefabName != SelectPrefabName) {
            ChangeMainChara(SelectPrefabName);
        }

        if (PrevAnimName != SelectAnimName) {
            ChangeAnim(SelectAnimName);
        }        
    }
    /// <summary>
    /// キャラのPrefabのコンポーネントを取得する
    /// </summary>
    /// <param name="charaName">Chara name.</param>
    GameObject GetAnimComponent(CharaNames charaName)
    {
        string name = charaName.ToString();
        GameObject anim = null;

        if ( !_charaObjects.ContainsKey(name) ) {
            Debug.LogWarning("==SKD GetAnimComponent " + charaName.ToString() + " is Not Found!!");
        } else {
            anim = _charaObjects[name];
        }
        return anim;
    }

    /// <summary>
    /// 表示キャラを変更
    /// </summary>
    public void ChangeMainChara( CharaNames charaName )
    {
        // An unknown name leaves PrevPrefabName unchanged, so MyUpdate calls this again on every
        // tick while the selection stays unknown.
        if ( !_charaObjects.ContainsKey(charaName.ToString()) ) {
            Debug.LogWarning("==SKD ChangeMainChara " + charaName.ToString() + " is Not Found!!");
            return;
        }

        // PrevPrefabName starts as None, the enum default, so the first call has nothing to hide.
        if ( PrevPrefabName != CharaNames.None ) {
            _charaObjects[PrevPrefabName.ToString()].SetActive(false);
        }
        _charaObjects[charaName.ToString()].SetActive(true);
        PrevPrefabName = charaName;
    }

    /// <summary>
    /// 表示アニメーションを変更
    /// </summary>
    public void ChangeAnim( Defs.AnimName animName )
    {

		// Uses the selected character, not the last shown one. PrevAnimName is updated only when
		// that character is found; otherwise MyUpdate keeps retrying.
		if ( _charaAnim.ContainsKey(SelectPrefabName.ToString()) ) {
			_charaAnim [SelectPrefabName.ToString ()].Stop ();
			_charaAnim[SelectPrefabName.ToString()].Play(animName.ToString());
			PrevAnimName = animName;
		}
    }
}
