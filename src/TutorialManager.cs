/*
 * Tracks two sets of tutorial progress as bitmasks: which story (ADV) tutorials have been seen,
 * kept in a static field and a local save file, and which gameplay tutorial steps are done, kept
 * in the user's tutorial_progress value. Call loadAdvTutorialFlg first so the static mask holds
 * saved progress. A scene asks checkAdvTutorial whether an ADV should play. Finishing one goes
 * through savePassAdvTutorial, and startTutorial replays an ADV by jumping to the "adv" scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using AdjustWrapper;

public class TutorialManager {

	/// <summary>
	/// When set, entering PuzzleMenu before SECOND is finished offers the extra "tuto_ingame05"
	/// ADV.
	/// </summary>
	public static bool SecondTutorial = false;

	/// <summary>
	/// Bitmask of ADV tutorials already seen. It starts as NONE until loadAdvTutorialFlg reads the
	/// save file.
	/// </summary>
	private static TutorialADVFlg tutorialAdvFlg = TutorialADVFlg.NONE;
	/// <summary>
	/// Keyed by scene name. The values are shared instances, so setNextSceneName on a returned
	/// entry changes the stored entry itself.
	/// </summary>
	static Dictionary<string, TutorialAdvData> tutorialAdvDic = new Dictionary<string, TutorialAdvData> (){
		{ "RootMenu", new TutorialAdvData(TutorialADVFlg.Prologue	,"tuto_prologue"	,string.Empty) },
		{ "DollList", new TutorialAdvData (TutorialADVFlg.DollList	,"tuto_dollList"	,string.Empty) },
		{ "PuzzleMenu", new TutorialAdvData (TutorialADVFlg.DollPuzzle	,"tuto_dollPuzzle"	,string.Empty) },
		{ "DollPowerupMenu", new TutorialAdvData (TutorialADVFlg.DollPower	,"tuto_dollPower"	,string.Empty) },
		{ "DollTeamEdit", new TutorialAdvData (TutorialADVFlg.DollTeamEdit	,"tuto_dollTeamEdit"	,string.Empty) },
		{ "PartsList" ,new TutorialAdvData (TutorialADVFlg.PartsList	,"tuto_partsList"	,string.Empty) },
		{ "town_map", new TutorialAdvData (TutorialADVFlg.Town, "tuto_town", string.Empty) },
		{ "inGame"	,new TutorialAdvData (TutorialADVFlg.Ingame		,"tuto_ingame"	,string.Empty) },
		{ "DollComposition"	,new TutorialAdvData (TutorialADVFlg.DollComposition	,"tuto_dollBuildup"	,string.Empty) }
	};

	/// <summary>
	/// Returns the ADV to play on entering sceneName, or null when there is none.
	/// </summary>
	public static TutorialAdvData checkAdvTutorial( string sceneName ){

		TutorialAdvData retAdv = null;

		if (sceneName == "PuzzleMenu" && 
			!TutorialManager.checkEndTutorial (TutorialManager.TutorialFlg.SECOND) && 
			TutorialManager.SecondTutorial) {
			retAdv = new TutorialAdvData (TutorialADVFlg.DollPuzzle, "tuto_ingame05", string.Empty);
			retAdv.setNextSceneName (sceneName, false);
		}

		// ユーザーデータのtutorialFlg が true ならチュートリアルはすでに終わっている
		if (ModelManager.UserDataModel.user_param.TutorialFlg == true) {
			Debug.Log("サーバーのデータ的にADVチュートリアル終わってます");
			return retAdv;
		}


		// A matching dictionary entry overwrites the PuzzleMenu second-tutorial data when both
		// apply.
		if(tutorialAdvDic.ContainsKey( sceneName ) && !tutorialAdvDic[sceneName].CheckFlg(tutorialAdvFlg) ){
			retAdv = tutorialAdvDic[sceneName];
			retAdv.setNextSceneName( sceneName, false );
		}

		return retAdv;
	}


	public static bool checkAdvTutorialFin(TutorialADVFlg _flg){
		if (ModelManager.UserDataModel.user_param.TutorialFlg == true) {
			Debug.Log("サーバーのデータ的にADVチュートリアル終わってます ingame");
			return true;
		}

		// Every bit of _flg must already be set, not just one of them.
		if ((tutorialAdvFlg & _flg) == _flg) {
			return true;
		}

		return false;
	}


	/// <summary>
	/// チュートリアルADVのフラグ 追加
	/// </summary>
	public static IEnumerator savePassAdvTutorial( TutorialADVFlg flg, Action callBack ){
		// Once every MAX bit is set, nothing more is saved and callBack runs at once.
		if ((tutorialAdvFlg & TutorialADVFlg.MAX ) == TutorialADVFlg.MAX ) {
			callBack();
			yield break;
		}

		tutorialAdvFlg |= flg;

		TutorialProgress progress = new TutorialProgress ();
		progress.progressFlg = tutorialAdvFlg;
		// The whole mask is saved, not only the new bit.
		APIManager.Instance.SaveData<TutorialProgress>( "tutorialProgressData", ref progress );

		// The update that completes the mask sends the user's current name to the server. callBack
		// runs from that call's result, and the Adjust event is sent after the coroutine finishes.
		if ((tutorialAdvFlg & TutorialADVFlg.MAX ) == TutorialADVFlg.MAX ) {
			UIManager.Instance.setVisibleConnectingScreen(true);
			string name = ModelManager.UserDataModel.user_param.name;
			yield return ModelManager.SetCoroutine(
                APIManager.Instance.setName(name, true, (result) => {
				UIManager.Instance.setVisibleConnectingScreen(false);
				callBack();
			}));
			Adjust.TrackEvent(AdjustEventTypes.AllTutorialsCompleted, 0);
		} else {
			callBack();
		}
	}

	public static void loadAdvTutorialFlg(){
		if (APIManager.Instance.ExistFile ("tutorialProgressData")) {
			TutorialProgress loadData = new TutorialProgress ();
			APIManager.Instance.LoadData<TutorialProgress> ("tutorialProgressData", ref loadData);
			tutorialAdvFlg = loadData.progressFlg;
		} else {
			tutorialAdvFlg = TutorialADVFlg.NONE;
		}
	}

	/// <summary>
	/// チュートリアルフラグ
	/// </summary>
	public enum TutorialFlg{
		/// <summary>
		/// Single bits, so several steps can be stored in one int. For example, progress 129 holds
		/// START and SECOND.
		/// </summary>
		START			=1<<0,
		DOLL_LIST		=1<<1,

		_2_START		=1<<2,

		FIRST			=1<<3,

		PARTS_LIST		=1<<4,

		IN_GAME			=1<<5,

		PARTS_EQUIP		=1<<6,

		SECOND			=1<<7,

		COMPLETE		=1<<8,

		// フッターのStep1〜3（Step4はSECOND）
		GACHA			=START,
		PUZZLE			=PARTS_EQUIP,
		INGAME			=IN_GAME
	}





	public static bool checkEndTutorial(TutorialFlg _flg){
		int progress = ModelManager.UserDataModel.user_param.tutorial_progress;

		// A combined _flg is true only when all of its bits are set in progress.
		return ( _flg & (TutorialFlg)progress ) == _flg ? true : false;
	}

	public static void addEndTutorial(TutorialFlg _flg){
		int progress = ModelManager.UserDataModel.user_param.tutorial_progress;

		// OR keeps earlier steps, and adding the same step twice changes nothing.
		progress |= (int)_flg;

		ModelManager.UserDataModel.user_param.tutorial_progress = progress;
	}


	public static void log(){
		TutorialADVFlg val = TutorialADVFlg.MAX;
		// Leaves only the MAX bits not yet seen, meaning the ADVs still pending.
		val = val & ~tutorialAdvFlg;
		Debug.Log ("tutorial:" + val);
	}

    public static void startTutorial(TutorialADVFlg flg, string returnSceneName = "")
    {
        if (string.IsNullOrEmpty(returnSceneName))
        {
            returnSceneName = SceneChangeManager.LoadedSceneName;
        }

        // If no entry matches flg, this default-constructed data is used as it is.
        TutorialAdvData newData = new TutorialAdvData();
        foreach (TutorialAdvData data in tutorialAdvDic.Values)
        {
            if (data.m_checkFlg == flg)
            {
                newData.clone(data);
                break;
            }
        }
        // The clone, not the shared dictionary entry, receives the return scene.
        newData.setNextSceneName(returnSceneName, true);
        newData.loadingType = SceneChangeManager.LoadingType.Default;
        Adventure.setTutorialData(newData);
        SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("adv", SceneChangeManager.LoadingType.Image, false, true);
    }
}
