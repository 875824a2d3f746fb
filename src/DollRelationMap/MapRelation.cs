/*
 * Draws one relation line between two map doll icons, plus a caption box for it. SetRelationDefine
 * stores the relation and its two end icons, moves the caption box under an overlay parent and
 * places the line. UpdateRelationPositionAndRotation can be called again whenever the icons move.
 * SetRelationText fills the caption from whichever side matches BasicId and sizes the box, and
 * SetIconVisible shows or hides the line and the box together by page and center character.
 * OnDestroy destroys the box explicitly because it lives outside this object's hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DollRelationMap
{
    /// <summary>
    /// ドールリレーションクラス
    /// </summary>
    public class MapRelation : MonoBehaviour
    {
        /// <summary>
        /// 線オブジェクト親Transform
        /// </summary>
        [SerializeField]
        private Transform _LineParentTrans;
        public Transform LineParentTrans { get { return _LineParentTrans; } }

        /// <summary>
        /// 線オブジェクト1つめ
        /// </summary>
        [SerializeField]
        private Image _Line1;
        public Image Line1 { get { return _Line1; } }

        /// <summary>
        /// ラベル1つめ(Aから見たら)
        /// </summary>
        [SerializeField]
        private Text _Label1AinB;
        public Text Label1AinB { get { return _Label1AinB; } }

        /// <summary>
        /// ラベル2つめ(Aから見たら)
        /// </summary>
        [SerializeField]
        private Text _Label2AinB;
        public Text Label2AinB { get { return _Label2AinB; } }

        /// <summary>
        /// ラベル1つめ(Bから見たら)
        /// </summary>
        [SerializeField]
        private Text _Label1BinA;
        public Text Label1BinA { get { return _Label1BinA; } }

        /// <summary>
        /// ラベル2つめ(Bから見たら)
        /// </summary>
        [SerializeField]
        private Text _Label2BinA;
        public Text Label2BinA { get { return _Label2BinA; } }

        /// <summary>
        /// テキストボックスRectTransform
        /// キャンバス上に移動
        /// </summary>
        [SerializeField]
        private RectTransform _TextBoxRectTransform;
        public RectTransform TextBoxRectTransform { get { return _TextBoxRectTransform; } }

        /// <summary>
        /// ドール関係定義
        /// </summary>
        public DollRelationDefine Define { get; private set; }
        /// <summary>
        /// アイコンの始点側
        /// </summary>
        public EncyclopediaMapDoll Origin { get; private set; }
        /// <summary>
        /// アイコンの終点側
        /// </summary>
        public EncyclopediaMapDoll Destionation { get; private set; }

        /// <summary>
        /// 中心のアイコンのキャラクタID
        /// </summary>
        public int BasicId { get; set; }

        /// <summary>
        /// 自分自身のページ数
        /// </summary>
        public int Page { get; set; }

        /// <summary>
        /// 関連設定
        /// </summary>
        public void SetRelationDefine(DollRelationDefine _define, EncyclopediaMapDoll _origin, EncyclopediaMapDoll _destination, Transform _relationOverlayParent)
        {
            Define = _define;
            Origin = _origin;
            Destionation = _destination;
            // -1 makes SetIconVisible hide this line, so the caller has to assign BasicId and Page
            // afterwards before the line can appear.
            BasicId = -1;

            isVisible = true;

            // テキストボックスをキャンバス上に移動
            TextBoxRectTransform.SetParent(_relationOverlayParent);
            // Reads both icons' local positions, so Origin and Destionation must be assigned
            // first, as the lines above do.
            UpdateRelationPositionAndRotation();
        }

        /// <summary>
        /// 切り離しでテキストボックスのゲームオブジェクトを破棄
        /// </summary>
        private void OnDestroy()
        {
            // SetRelationDefine moved the caption box away from this object, so destroying this
            // line would otherwise leave the box behind.
            Destroy(TextBoxRectTransform.gameObject);
        }

        /// <summary>
        /// 　線の位置回転を更新
        /// </summary>
        public void UpdateRelationPositionAndRotation()
        {
            // 始点と終点から線の位置を計算
            Vector2 position = (Origin.transform.localPosition + Destionation.transform.localPosition) * 0.5f;
            // The line sits at the midpoint of the two icons. Icons at (0,0) and (100,40) put it
            // at (50,20), and converting through Vector2 sets z to 0.
            transform.localPosition = position;

            // 始点と終点から線の向きを計算
            Vector2 axis = Destionation.transform.localPosition - Origin.transform.localPosition;
            // This is the angle in radians from origin to destination. An axis of (0,100) gives
            // π/2, which becomes 90 degrees when the parent rotation is built from it below.
            float rotateZ = Mathf.Atan2(axis.y, axis.x);

            // 2点の距離から線の長さを計算
            float len = axis.magnitude;

            // 親トランスフォームに回転をかける用
            // 内部角度と見た目の角度が引っ張られるため、親トランスフォームに回転をかける
            // 　回転行列を作成
            LineParentTrans.localRotation = Quaternion.AngleAxis((rotateZ * Mathf.Rad2Deg), Vector3.forward);

            // 見た目用
            // 　RectTransformのサイズを、距離にあわせて調節
            Line1.rectTransform.sizeDelta = new Vector2(len, Line1.rectTransform.sizeDelta.y);

            // テキストボックスを線の中央位置
            TextBoxRectTransform.localPosition = transform.localPosition;
        }

        /// <summary>
        /// テキストセット
        /// </summary>
        public void SetRelationText()
        {
            // Each branch below overwrites all three of these values.
            float textWidth_1 = 0;
            float textWidth_2 = 0;
            bool isEmptyLayoutLabel2 = true;

            // When the doll at the line's origin is the center character, the A-side labels are
            // filled; otherwise the B-side pair is filled.
            if (Origin.BasicId == BasicId)
            {
                Label1AinB.gameObject.SetActive(true);
                Label2AinB.gameObject.SetActive(true);

                Label1AinB.text = (Origin.IsHave && Destionation.IsHave) ? Define.LineLabel1PageNum_AinB : "？？？";
                Label2AinB.text = (Origin.IsHave && Destionation.IsHave) ? Define.LineLabel2PageNum_AinB : string.Empty;

                isEmptyLayoutLabel2 = string.IsNullOrEmpty(Label2AinB.text);

                if (isEmptyLayoutLabel2)
                {
                    // With no second line, label 1 moves down to y = -9 to sit in the shorter box.
                    // With two lines it stays near the top at -1.
                    Label1AinB.transform.localPosition = new Vector3(0, -9, 0);
                }
                else
                {
                    Label1AinB.transform.localPosition = new Vector3(0, -1, 0);
                }
                textWidth_1 = Label1AinB.text.Length * 20;
                textWidth_2 = Label2AinB.text.Length * 15;
            }
            else
            {
                Label1BinA.gameObject.SetActive(true);
                Label2BinA.gameObject.SetActive(true);

                Label1BinA.text = (Origin.IsHave && Destionation.IsHave) ? Define.LineLabel1PageNum_BinA : "？？？";
                Label2BinA.text = (Origin.IsHave && Destionation.IsHave) ? Define.LineLabel2PageNum_BinA : string.Empty;

                isEmptyLayoutLabel2 = string.IsNullOrEmpty(Label2BinA.text);

                if (isEmptyLayoutLabel2)
                {
                    Label1BinA.transform.localPosition = new Vector3(0, -9, 0);
                }
                else
                {
                    Label1BinA.transform.localPosition = new Vector3(0, -1, 0);
                }

                textWidth_1 = Label1BinA.text.Length * 20;
                textWidth_2 = Label2BinA.text.Length * 15;
            }

            Vector2 sizeData = _TextBoxRectTransform.sizeDelta;
            // 60 is the minimum width, and the larger text estimate replaces it only when it is
            // wider. The 80/90 example gives 90, while a 2-character single line keeps 60.
            sizeData.x = 60;
            float textWidth = (textWidth_1 > textWidth_2) ? textWidth_1 : textWidth_2;

            if (textWidth > sizeData.x)
            {
                sizeData.x = textWidth;
            }
            
            if(isEmptyLayoutLabel2)
            {
                sizeData.y = 24;
            }
            else
            {
                sizeData.y = 40;
            }

            _TextBoxRectTransform.sizeDelta = sizeData;
        } 

        private bool isVisible = false;

        /// <summary>
        /// 図鑑相関線の表示可否
        /// </summary>
        /// <param name="_page">現在のページ</param>
        /// <param name="_basicId">中心となるキャラID</param>
        public void SetIconVisible(int _page, int _basicId)
        {
            isVisible = false;

            // A negative BasicId means no center was assigned after SetRelationDefine. Matching
            // the current center id also hides the line. Both cases hide the caption box too,
            // since it is not a child of this object.
            if (BasicId < 0
                || _basicId == BasicId)
            {
                this.gameObject.SetActive(isVisible);
                TextBoxRectTransform.gameObject.SetActive(isVisible);
                return;
            }

            // Otherwise the line is visible only on its own page. With BasicId 5 and Page 2,
            // SetIconVisible(2, 3) shows it and SetIconVisible(1, 3) hides it.
            if (_page == Page)
            {
                isVisible = true;
            }

            this.gameObject.SetActive(isVisible);
            TextBoxRectTransform.gameObject.SetActive(isVisible);
        }
    }
}
