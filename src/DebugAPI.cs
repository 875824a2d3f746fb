/*
 * Runs a sample sequence as a coroutine started from Start. It first logs in through APIManager,
 * with a callback that writes the user's name into the serialized Text. It then loads master data,
 * with a callback that fetches doll 1. Each step is wrapped by ModelManager.SetCoroutine and
 * yielded, so the master-data load is issued only after the login step's yield returns.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DebugAPI : MonoBehaviour {
    [SerializeField]
    private Text text;

	void Start () {
        StartCoroutine (Test());
    }

    IEnumerator Test() {
        #region サーバー更新処理

        System.Action<UserDataModel.LoginResponse> callback1 = delegate(UserDataModel.LoginResponse res){
            text.text = ModelManager.UserDataModel.user_param.name;
            //ここで受け取れば他の処理したときに同等のデータが入ってる
            Debug.Log("Test Callback ModelManager.UserDataModel.dt_user.name=" + ModelManager.UserDataModel.user_param.name);
        };
        // ここからサーバー呼び出し
        yield return ModelManager.SetCoroutine (APIManager.Instance.Login ("あいう", callback1));

        #endregion
        #region クライアント処理
        // 例：マスターデータのロード
        System.Action<int> callback3 = delegate(int _i){
            int item_id = 1;
            MasterDataModel.MstDoll tem_data = ModelManager.MasterDataModel.GetDoll(item_id);
            Debug.Log ("DebugAPI　doll_id=" + tem_data.doll_id);
        };
        yield return ModelManager.SetCoroutine (ModelManager.MasterDataModel.Load(callback3, 10));

        #endregion
    }
}
