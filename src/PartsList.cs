/*
 * Sets up the parts list scene: Awake titles the header and caches the list view and param panel,
 * and Start wires the sell button, fetches the parts, feeds them to the list view, installs the
 * post-filter action and ends the loading screen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PartsList : MonoBehaviour
{
    private UserDataModel.PartsParam[] _parts;
    private PartsListView _partsListView;

    private Transform _paramView;

    void Awake()
    {
        if (UIManager.Instance != null)
        {
            UIManager.Instance.commonHeader.SetSceneTitle("パーツ一覧");
            UIManager.Instance.commonHeader.SetBackScene("RootMenu");
        }

        _partsListView = transform.FindChild("UI/ListView").GetComponent<PartsListView>();
        _paramView = transform.FindChild("UI/PartsParam");
    }

    IEnumerator Start()
    {
        // The button that opens the parts selling scene works only once the puzzle tutorial is
        // done; before that it is hidden.
        if (TutorialManager.checkEndTutorial(TutorialFlg.PUZZLE))
        {
            _partsListView.transform.FindChild("Menu/ChangeScene").GetComponent<Button>().onClick.AddListener(() =>
            {
                SceneChangeManager.Instance.startChangeScene("PartsSell", SceneChangeManager.LoadingType.Image);
            });
        }
        else
        {
            _partsListView.transform.FindChild("Menu/ChangeScene").gameObject.SetActive(false);
        }


        yield return StartCoroutine(GetPartsData());

        // _parts must be non-null here; with zero parts the list view is neither loaded nor
        // sorted, but the filter action and loading end still run.
        if (_parts.Length > 0)
        {
            _partsListView.Load(_parts);
            // Waits frame by frame for the list view to finish Load before sorting.
            while (!_partsListView.Initialized)
            {
                yield return null;
            }
            _partsListView.CreateSortedDataList(_partsListView.SortType);
            _partsListView.StartRoutine();
        }

        _partsListView.SetAfterFilterAction(() =>
        {
            // After each filter the first visible entry is selected; when the filtered list is
            // empty p is null and the parts panel is updated with null.
            var p = _partsListView.SortedNodeList.FirstOrDefault() as UserDataModel.PartsParam;

            if (p != null)
            {
                //選択時の装置詳細を更新
                _partsListView.OnSelect(0);
            }
            _partsListView.changeDollPartsParam(p);
        });

        SceneChangeManager.Instance.EndNowLoading();

    }

    //  パーツ情報をサーバから取得.
    public IEnumerator GetPartsData()
    {
        // _parts comes from the server response when the model has no cached parts, otherwise from
        // the cached parts_params.
        if (ModelManager.UserDataModel.parts_params == null)
        {
            yield return ModelManager.SetCoroutine(APIManager.Instance.GetPartsList(res =>
            {
                _parts = (UserDataModel.PartsParam[]) DeepCopyUtils.DeepCopy(res.parts);
            }));
        }
        else
        {
            _parts = (UserDataModel.PartsParam[])DeepCopyUtils.DeepCopy(ModelManager.UserDataModel.parts_params);
        }
        yield return null;
    }

}
