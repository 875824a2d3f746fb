using System.Collections.Generic;
using UnityEngine;

namespace DollRelationMap
{
    /// <summary>
    /// 関連単独定義
    /// </summary>
    [System.Serializable]
    public class DollRelationDefine
    {
        /// <summary>
        /// 開始側IDelementのBasicに連結してある場合がある
        /// </summary>
        public int BasicID_A = -2;
        /// <summary>
        /// 終端側IDelementのBasicに連結してある場合がある
        /// </summary>
        public int BasicID_B = -1;
        /// <summary>
        /// ①ページ位置 Bの文面にAのページ位置が記述される
        /// </summary>
        public int PageNum_BinA = 1;
        /// <summary>
        ///  ②ページ位置 関連線の座標
        /// </summary>
        public Vector2 Position_BinA = Vector2.zero;
        /// <summary>
        /// 2ページ先 Aの文面にBのページ位置が記述される
        /// </summary>
        public int PageNum_AinB = 1;
        /// <summary>
        /// つながりかた Aアイコン 線 Bアイコン
        /// </summary>
        public Vector2 Position_AinB = Vector2.zero;

        /// <summary>
        /// Bから見たときの表示文字の1行目
        /// </summary>
        public string LineLabel1PageNum_BinA;
        /// <summary>
        /// Bから見たときの表示文字の2行目
        /// </summary>
        public string LineLabel2PageNum_BinA;
        /// <summary>
        /// Aから見たときの表示文字の1行目
        /// </summary>
        public string LineLabel1PageNum_AinB;
        /// <summary>
        /// Aから見たときの表示文字の2行目
        /// </summary>
        public string LineLabel2PageNum_AinB;
    }

    /// <summary>
    /// 関連図Define
    /// </summary>
    public class RelationMapDefine : ScriptableObject
    {
        // 人物定義
        public List<DollDefine> Dolls;
        // 関連定義
        public List<DollRelationDefine> Relations;

        /// <summary>
        /// 現在の中央キャラ
        /// </summary>
        public int NowDisplayingDollsIndex;

        /// <summary>
        /// BasicIDからドールをリストから取り出す
        /// </summary>
        public DollDefine GetDollDefineByBasicID(int _basicID)
        {
            // Linear search; the first match wins if BasicIDs repeat.
            for (int i = 0; i < Dolls.Count; i++)
            {
                if (Dolls[i].BasicID == _basicID)
                {
                    return Dolls[i];
                }
            }

            // Callers must handle null for an unknown id.
            return null;
        }

        /// <summary>
        /// ドールdefineに紐づいたRelationの取得
        /// </summary>
        /// <returns></returns>
        public List<int> GetDollRelatedRelationID(int _centerDoll)
        {
            // Returns indexes into Relations, in list order; the list is empty if nothing matches.
            List<int> relatedDollIndexs = new List<int>();
            for (int i = 0; i < Relations.Count; i++)
            {
                // A relation counts when either end is the centre, so a relation from a doll to
                // itself is added only once.
                if (Relations[i].BasicID_A == _centerDoll
                    || Relations[i].BasicID_B == _centerDoll)
                {
                    relatedDollIndexs.Add(i);
                }
            }

            return relatedDollIndexs;
        }

        /// <summary>
        /// ドールdefineに紐づいたRelationの定義取得
        /// </summary>
        /// <returns></returns>
        public List<DollRelationDefine> GetDollRelatedRelation(int _centerDoll)
        {
            List<DollRelationDefine> relatedDollIndexs = new List<DollRelationDefine>();
            for (int i = 0; i < Relations.Count; ++i)
            {
                if (Relations[i].BasicID_A == _centerDoll
                    || Relations[i].BasicID_B == _centerDoll)
                {
                    relatedDollIndexs.Add(Relations[i]);
                }
            }

            return relatedDollIndexs;
        }
    }

    /// <summary>
    /// Holds the data for one doll; BasicID is the key used for lookups and for relation ends.
    /// </summary>
    [System.Serializable]
    public class DollDefine
    {
        /// <summary>
        /// bannerIDの代替え。この値が指定なしの0だったときは、centerdollに指定できないようにする。
        /// </summary>
        public int BasicID;
        /// <summary>
        /// 人物名
        /// </summary>
        public string displayName;
        /// <summary>
        /// 立ち絵の座標
        /// </summary>
        public Vector2 MapPosition;
        /// <summary>
        /// 立ち絵
        /// </summary>
        public Sprite FaceSprite;
        /// <summary>
        /// 右下のテキスト
        /// </summary>
        public string profileText;
        /// <summary>
        /// テキストあいたかどうか
        /// </summary>
        public bool NowUnfolded;
    }
}
