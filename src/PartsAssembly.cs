/*
 * Works out which parts placed on a board grid seven cells wide link up through their connectors,
 * then pushes the result into the selected doll's data and onto the screen. CheckConnector is the
 * entry point: it turns every connector of every child part into a ConnectCheck holding a from
 * cell index and a to cell index, pairs connectors that point at each other, and spreads group
 * numbers through SetConnectGroup. The groups then fill PartsConnectList and PartsStatusInfoList.
 * GetAddRatefromLinkCount, PartsAssemblyParamRewriting and SetPuzzleDrawText read those lists in
 * that order, so the lists must be rebuilt first. The two CheckParts overloads separately test a
 * part's doll limits against the doll from GlobalGameData.getNowSelectDoll.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
/// <summary>
/// CheckList, PartsConnectList and PartsStatusInfoList are public, and every CheckConnector call
/// clears and refills them, so anything reading them sees only the last board state evaluated.
/// </summary>
public class PartsAssembly :MonoBehaviour {
    /// <summary>
    /// パーツ
    /// </summary>
    public bool CheckParts (PartsStatusInfo info) {
        bool ret = true;
        //データ取得
        SO_DollBoardParams doll = GlobalGameData.getNowSelectDoll();
        // The limits are compared with the master record found by the doll's i_MasterId, not with
        // the board params themselves.
        MasterDataModel.MstDoll mstDoll = ModelManager.MasterDataModel.GetDoll (doll.i_MasterId);

        int basic_num = mstDoll.basic_num;
        int doll_id = mstDoll.doll_id;
        int rarity = mstDoll.rarity;
        int attribute = mstDoll.type;

        PartsStatusInfo infostatus = info;
        if (infostatus.doll_limit != -1 && basic_num != infostatus.doll_limit) {
            ret = false;
        }
        if (infostatus.doll_id_limit != -1 && doll_id != infostatus.doll_id_limit) {
            ret = false;
        }
        if (infostatus.rarity_limit != -1 && rarity < infostatus.rarity_limit) {
            ret = false;
        }
        if (infostatus.attribute_limit != -1 && attribute != infostatus.attribute_limit) {
            ret = false;
        }
        return ret;
    }
    /// <summary>
    /// パーツ
    /// </summary>
    public static bool CheckParts (int doll_limit,int doll_id_limit,int rarity_limit, int attribute_limit) {
        bool ret = true;
        //データ取得
        SO_DollBoardParams doll = GlobalGameData.getNowSelectDoll();
        MasterDataModel.MstDoll mstDoll = ModelManager.MasterDataModel.GetDoll (doll.i_MasterId);

        int basic_num = mstDoll.basic_num;
        int doll_id = mstDoll.doll_id;
        int rarity = mstDoll.rarity;
        int attribute = mstDoll.type;

        if (doll_limit  != -1 && basic_num !=doll_limit ) {
            ret = false;
        }
        if (doll_id_limit != -1 && doll_id != doll_id_limit) {
            ret = false;
        }
        if (rarity_limit != -1 && rarity < rarity_limit) {
            ret = false;
        }
        if (attribute_limit != -1 && attribute != attribute_limit) {
            ret = false;
        }
        return ret;
    }

    /// <summary>
    /// Row width of the board: a cell index is row * 7 + column, so moving one row changes an index
    /// by 7. CheckConnector uses it for connector targets and for the shape shifts.
    /// </summary>
    private readonly int BoardWidht = 7;
    /// <summary>
    /// One entry per connector of each placed part, rebuilt by CheckConnector and sorted by the
    /// part's setMBID; SetConnectGroup and the text methods search it.
    /// </summary>
    public List<ConnectCheck> CheckList;
    /// <summary>
    /// One entry per collected group, holding the parts whose connectors pair up; a part whose
    /// connectors pair with nothing does not appear.
    /// </summary>
    public List<PartsConnect> PartsConnectList;
    /// <summary>
    /// DrawAuraPuzzleDrawText indexes this list with AuraTextTags, so the Inspector list needs
    /// entries 0, 1 and 2 in heat, pulse, blow order.
    /// </summary>
    [HeaderAttribute ("ヒート, パルス, ブロウ")]
    [SerializeField]
    List<ConnectorEffect> AuraConnectorText;

    /// <summary>
    /// Only entry styleTextTag (0) is read, by SetStylePuzzleDrawText.
    /// </summary>
    [HeaderAttribute ("スタイル変更")]
    [SerializeField]
    List<ConnectorEffect> StyleConnectorText;
    /// <summary>
    /// Prefab cloned once per label by DrawPuzzleDrawText; it must carry a PuzzleDrawText
    /// component.
    /// </summary>
    [SerializeField]
    GameObject PuzzleDrawTextObj;
    /// <summary>
    /// Holds only the most recent clone.
    /// </summary>
    GameObject _PuzzleDrawTextObj;

    /// <summary>
    /// ConnectGroup value that means no group is assigned yet; group numbers handed out count up
    /// from 0.
    /// </summary>
    readonly int DefaultConnectGroup = 9999;
    /// <summary>
    /// addition_id that marks a style-change part: SetPuzzleDrawText skips such parts and
    /// SetStylePuzzleDrawText draws only them.
    /// </summary>
    readonly int styleAdditionId = 90000001;
    readonly int styleTextTag = 0;
    /// <summary>
    /// One entry per collected group, holding its PartsStatusInfo components with each cell index
    /// listed once; this list drives group numbering and the link rate.
    /// </summary>
    public List<PartsStatusInfoData> PartsStatusInfoList;

    [HideInInspector]
    public int iLinkCountMax;

    /// <summary>
    /// Finds the PuzzleMenu object by name. CheckConnector uses it to play the connect effect, so
    /// Start must have run before CheckConnector.
    /// </summary>
    void Start () {    
        _PuzzleMenu = GameObject.Find("PuzzleMenu").GetComponent<PuzzleMenu> ();
    }
    void Update () {
    }

    /// <summary>
    /// Part the player is handling, set through SetCurrentParts; CheckConnector plays the connect
    /// effect only across this part's group, and only while this part is connected.
    /// </summary>
    PartsStatusInfo CurrentParts;
    PuzzleMenu _PuzzleMenu;
    public void SetCurrentParts(PartsStatusInfo info)
    {
        CurrentParts = info;
    }
    /// <summary>
    /// コネクター
    /// </summary>
    public bool CheckConnector (GameObject _folder_comp) {

        bool ret = false;
        if (CheckList == null) {
            CheckList = new List<ConnectCheck> ();
        }
        if (PartsConnectList == null) {
            PartsConnectList = new List<PartsConnect> ();
        }
        if (PartsStatusInfoList == null) {
            PartsStatusInfoList = new List<PartsStatusInfoData> ();
        }

        // The same list objects are emptied, so every call starts from an empty state.
        CheckList.Clear();
        PartsConnectList.Clear();
        PartsStatusInfoList.Clear();
        //コネクト判定
        int child_count = _folder_comp.transform.childCount;
        for (int iCnt = 0; iCnt < child_count; iCnt++) {

            Transform comp = _folder_comp.transform.GetChild(iCnt);
            PartsStatusInfo setparts = comp.gameObject.GetComponent<PartsStatusInfo>();
            // Every part starts unconnected with a link rate of 1; the group pass and
            // GetAddRatefromLinkCount set these again.
            setparts.isConnect = false;
            setparts.linkRate = 1;
            
            int iListCnt = setparts.connectList.list.Count;

            int new_Placement = 0;
            int vert = 0;

            //コネクト情報のリスト
            for (int j = 0; j < iListCnt; j++) {

                // setMBID is the part's cell index on the board; from and to below are cell
                // indices on the same grid.
                int from = setparts.setMBID;
                var conInfo = setparts.connectList.list[j];
                int add = 0;
                // Shifts from for parts larger than one cell. Shape 2 lowers it by 7 when the
                // connector's y is negative, and shape 3 raises it by 1 when x is positive. Shape
                // 4 does both after first moving the base one cell left, which also moves to.
                // Example, shape 3 at 24 with connector x 2, y 0: to is 26 and the stored from is
                // 25. Example, shape 2 at 24 with x 0, y -2: to is 10 and from is 17.
                switch (setparts.shape_type) 
                {
                case 1:
                default :
                    new_Placement = 0;
                    vert = 0;
                    break;
                case 2:
                    new_Placement = 0;
                    vert = -1;
                    if (vert != 0) {
                        add += (0 > conInfo.y) ? vert * BoardWidht : 0;
                    }
                    break;
                case 3:
                    new_Placement = 1;
                    vert = 0;
                    if (new_Placement != 0) {
                        add += (0 < conInfo.x) ? new_Placement : 0;
                    }
                    break;
                case 4:
                    from--;
                    new_Placement = 1;
                    vert = -1;
                    add += (0 < conInfo.x) ? new_Placement : 0;
                    add += (0 > conInfo.y) ? vert * BoardWidht : 0;
                    break;
                }

                // to is computed from the unshifted from, so only the stored from receives add.
                int to = from + conInfo.x + conInfo.y * BoardWidht;

                ConnectCheck AddCheck = new ConnectCheck ();
                // Every entry starts ungrouped (9999) and unpaired; the pairing pass below fills
                // in both.
                AddCheck.ConnectGroup = DefaultConnectGroup;
                AddCheck.partsId = setparts.so_PartsParam.i_masterID;
                AddCheck.from = from + add;
                AddCheck.to = to;
                AddCheck.Check = false;
                AddCheck.ConnectCount = iListCnt;
                AddCheck.Info = setparts;
                AddCheck.ConInfo = conInfo;
                CheckList.Add (AddCheck);

                // Connector objects are children of ConnectGameObj named by their offset, for
                // example "2_0" for x 2, y 0. Their ON effect is switched off here and switched
                // back on only when the connector pairs.
                string objName 
                = AddCheck.ConInfo.x.ToString() + "_" + AddCheck.ConInfo.y.ToString();
                Transform connectObj 
                = AddCheck.Info.ConnectGameObj.transform.Find(objName);

                if (connectObj != null)
                {
                    Transform childObj = connectObj.Find("pa2_connector_ON_effect");
                    if (childObj != null) {
                        childObj.gameObject.SetActive(false);
                    }
                }

            }
        }

        // Orders entries by their part's cell index, so group numbers are handed out starting from
        // the lowest-indexed part.
        CheckList.Sort(delegate (ConnectCheck a, ConnectCheck b) {
            return a.Info.setMBID - b.Info.setMBID;
        });

        // Next free group number; it goes up each time a new group is opened.
        int iParentCount = 0;
        //コネクト判定
        foreach (var aList in CheckList) {
            var wkConnect = aList;
            
            // Candidates are connectors that start on the cell this one points at.
            var rConnect = CheckList.FindAll(f =>
             f.from == wkConnect.to);

            // Only ungrouped entries open or join a group here; an entry already given a group by
            // SetConnectGroup is skipped entirely.
            if ( rConnect.Count != 0 && wkConnect.ConnectGroup == DefaultConnectGroup) {

                foreach (var nextCheck in rConnect) {
                    var subConnect = nextCheck;

                    var xConnect = CheckList.Find(f => f.from == subConnect.to);

                    // A pair needs each connector to point at the other's start cell. Example: an
                    // entry from 25 to 26 pairs with one from 26 to 25, but not with one from 26
                    // to 33.
                    if (xConnect != null && subConnect.to == wkConnect.from && wkConnect.to == subConnect.from) {
                        wkConnect.Check = true;
                        wkConnect.Info.isConnect = true;

                        string objName 
                        = wkConnect.ConInfo.x.ToString() + "_" + wkConnect.ConInfo.y.ToString();
                        Transform connectObj 
                        = wkConnect.Info.ConnectGameObj.transform.Find(objName);

                        if (connectObj != null)
                        {
                            Transform childObj = connectObj.Find("pa2_connector_ON_effect");
                            if (childObj != null) {
                                childObj.gameObject.SetActive(true);
                            }
                        }

                        subConnect.Check = true;
                        subConnect.Info.isConnect = true;

                        objName 
                        = subConnect.ConInfo.x.ToString() + "_" + subConnect.ConInfo.y.ToString();
                        connectObj 
                        = subConnect.Info.ConnectGameObj.transform.Find(objName);

                        if (connectObj != null)
                        {
                            Transform childObj = connectObj.Find("pa2_connector_ON_effect");
                            if (childObj != null) {
                                childObj.gameObject.SetActive(true);
                            }
                        }


                        //グループ設定を引き継ぐ

                        if (subConnect.ConnectGroup != DefaultConnectGroup) {
                            // A partner that already has a group passes its number on. Otherwise a
                            // new group is opened, and SetConnectGroup spreads it over this part's
                            // other connectors and whatever they pair with.
                            wkConnect.ConnectGroup = subConnect.ConnectGroup;
                        } else {
                            int gno = iParentCount++;
                            wkConnect.ConnectGroup = gno;

                            SetConnectGroup(wkConnect);
                        }
                    }


                }
            } else if (wkConnect.ConnectGroup == DefaultConnectGroup) {
                // A connector with no candidate still opens a group, which SetConnectGroup spreads
                // over the rest of its part.
                int gno = iParentCount++;
                wkConnect.ConnectGroup = gno;

                SetConnectGroup(wkConnect);
            }

        }

        //--------------------------------------------------------------
        //接続している情報の取得
        //--------------------------------------------------------------

        List<int> GroupCheck = new List<int> ();
        // Shared by all groups, so a part already collected under one group is not added again
        // under another.
        List<int> MBIdCheck = new List<int>();
        // Number of the group holding CurrentParts after numbering, or -1 if CurrentParts is not
        // in a group of two or more parts.
        int currentGroupNo = -1;
        foreach (var connect in CheckList)
        {
            var objConnect = connect;

            List<PartsStatusInfo> PartsList = new List<PartsStatusInfo>();
            int setGroupNo = -1;
            List<PartsInfo> subInfoList = new List<PartsInfo>();

            // All connectors sharing this entry's group. A group is visited once per member but
            // collected only on its first visit.
            var groupConnect = CheckList.FindAll(f =>
                f.ConnectGroup == objConnect.ConnectGroup);


            bool bCheck = false;

            foreach (var g in groupConnect) 
            {
                // Every entry in groupConnect has the same group number, so once the group is
                // collected this breaks on the first element and bCheck stays false.
                if (GroupCheck.Contains(g.ConnectGroup)) {
                    break;
                }
                    
                if (g.Check) {                    
                    bCheck = true;
                }
            }

            // Only groups with at least one paired connector are collected; a group whose
            // connectors pair with nothing is dropped.
            if (bCheck) {
                foreach (var g in groupConnect) {
                    var Group = g;

                    PartsInfo Parts = new PartsInfo ();
                    Parts.partsId = Group.partsId;
                    Parts.addition_id = Group.Info.addition_id;
                    Parts.typeId = Group.Info.typeID;
                    Parts.rarity = Group.Info.rarity;
                    Parts.PartsStInfo = Group.Info;
                    Parts.Check = Group.Check;

                    setGroupNo = Group.ConnectGroup;

                    // Unpaired connectors of a collected part are left out of both lists.
                    if (Group.Check) 
                    {
                        // A setMBID already held in MBIdCheck means this part was already
                        // collected. This stops a part with several connectors from being listed
                        // twice.
                        if (MBIdCheck.Contains(Group.Info.setMBID)) {
                            continue;
                        }
                        MBIdCheck.Add(Group.Info.setMBID);

                        //コネクト列
                        subInfoList.Add (Parts);

                        PartsList.Add(Group.Info);
                    }

                }
            }

            // Each group is collected once, because any later member of it finds the group's
            // number already in GroupCheck.
            if (subInfoList.Count != 0) {

                PartsConnect ParentsConnect = new PartsConnect ();
                ParentsConnect.partsInfoList = subInfoList;
                PartsConnectList.Add (ParentsConnect);

                if (!GroupCheck.Contains(setGroupNo))
                {

                    PartsStatusInfoData AppendInfo = new PartsStatusInfoData();
                    AppendInfo.Info = PartsList;
                    PartsStatusInfoList.Add(AppendInfo);
                    GroupCheck.Add(setGroupNo);
                }
            }
            
            // Numbering is redone after each CheckList entry, so what remains is the last pass
            // over the final lists. GroupNo counts every list entry, so for the lists [A,B], [C],
            // [D,E] the groups become 0, -1 and 2. Each part of a group with two or more parts
            // also gets its index within the group.
            int GroupNo = 0;
            int PartsGroupNo = 0;
            currentGroupNo = -1;
            foreach (var datalist in PartsStatusInfoList) 
            {
                   
                PartsGroupNo = 0;
                if (datalist.Info.Count > 1) {

                    foreach (var parts in datalist.Info) {
                        parts.SetGroupNo(GroupNo,PartsGroupNo);

                        if (parts == CurrentParts)
                        {
                            currentGroupNo = GroupNo;
                        }
                        PartsGroupNo++;
                    }

                }
                else {
                    foreach (var parts in datalist.Info) {
                        parts.SetGroupNo (-1,PartsGroupNo);
                        parts.CheckConnectingEffect();
                    }

                }
                GroupNo++;
            }

            
        }

        for (int iCnt = 0; iCnt < child_count; iCnt++) 
        {
            Transform comp = _folder_comp.transform.GetChild(iCnt);
            PartsStatusInfo setparts = comp.gameObject.GetComponent<PartsStatusInfo>();

            setparts.CheckConnectingEffect();

            int currentGroup = setparts.GetGroupNo();

            if (currentGroupNo == currentGroup)            
            {
                // The effect plays on every part whose group number equals the current part's, and
                // only when the current part is itself connected.
                if( CurrentParts != null && CurrentParts.isConnect )
                {
                    _PuzzleMenu._PartsConnectEffect.ShowEffect( comp );                
                }
            }

            setparts.ShowConnectingEffect();                    
        }
        // The order matters: the link rate reads PartsStatusInfoList, while the doll update and
        // the labels read PartsConnectList, and all three need the grouping finished above.
        GetAddRatefromLinkCount();

        PartsAssemblyParamRewriting();

        SetPuzzleDrawText();
        return ret;
    }
    /// <summary>
    /// プレイヤーパラメーター再定義
    /// </summary>
    private void PartsAssemblyParamRewriting() {
        //データ取得
        GlobalGameData.getNowSelectDoll().melee_type_01_child = null;
        GlobalGameData.getNowSelectDoll().melee_type_02_child = null;
        GlobalGameData.getNowSelectDoll().melee_type_03_child = null;
        GlobalGameData.getNowSelectDoll().shot_type_01_child = null;
        GlobalGameData.getNowSelectDoll().shot_type_02_child = null;
        GlobalGameData.getNowSelectDoll().shot_type_03_child = null;
        GlobalGameData.getNowSelectDoll().defence_type_01_child = null;
        GlobalGameData.getNowSelectDoll().evasion_type_01_child = null;

        bool bCheck = false;
        SO_ConnectParam ConnectParam = null;
        //設定済みコネクト数
        int connectCount = 0;
        

        // Shot lists for slots 0, 1 and 2, with the mod_id that owns each slot; the melee set
        // below works the same way.
        List<int> setShotlist = new List<int> ();
        List<int> setShotChildlist = new List<int> ();
        List<int> setShotChild2list = new List<int> ();
        int shotNo0 = 0;
        int shotNo1 = 0;
        int shotNo2 = 0;


        List<int> setMeleelist = new List<int> ();
        List<int> setMeleeChildlist = new List<int> ();
        List<int> setMeleeChild2list = new List<int> ();
        int meleeNo0 = 0;
        int meleeNo1 = 0;
        int meleeNo2 = 0;
        //防御
        List<int> setDefence = new List<int>();
        //回避
        List<int> setEvasion = new List<int>();

        int cntShot = 0;
        int cntMelee = 0;

        // Cell indices of mod parts already handled. The list is shared across groups, so each mod
        // part is assigned at most once.
        List<int> Checklist = new System.Collections.Generic.List<int> ();
        foreach (var subConnect in PartsConnectList) 
        {
            int parts_id = 0;
            List<int> appendCheck = new List<int> ();
            foreach (var info in subConnect.partsInfoList) 
            {
                int mod_id = info.PartsStInfo.so_PartsParam.mod_id;

                if (!appendCheck.Contains (mod_id)) {
                    appendCheck.Add (mod_id);
                }
            }


            foreach ( var AddInfo in subConnect.partsInfoList) {
                if (AddInfo.addition_id == -1) {
                    continue;
                }
                ConnectParam = CommonManager.getConnectParamList().Get (AddInfo.addition_id);
                if (ConnectParam == null) {
                    continue;
                }

                connectCount++;
                foreach (var parts in ConnectParam.PartsList) {
                    foreach(var check in parts.PartsIdList)
                    if (check >= 1 &&
                        check < 10) 
                    {
                        bCheck = true;
                    }
                }

            }

            foreach (var check in subConnect.partsInfoList) 
            {
                var info = check;
                // Only mod parts pass these checks: addition_id 0 and a non-zero mod_id.
                if (info.addition_id != 0) {
                    continue;
                }

                if (info.PartsStInfo.so_PartsParam.mod_id == 0) {
                    continue;
                }

                if (Checklist.Contains(info.PartsStInfo.setMBID)) {
                    continue;
                }
                Checklist.Add(info.PartsStInfo.setMBID);

                parts_id = info.partsId;
                int modId = info.PartsStInfo.so_PartsParam.mod_id;
                bool shotCheck = false;
                bool meleeCheck = false;
                // Walks the addition parts of the same group.
                foreach (var AddInfo in subConnect.partsInfoList) 
                {
                    if (AddInfo.addition_id == 0) {
                        continue;
                    }

                    if (AddInfo.PartsStInfo.so_PartsParam.mod_id != 0) {
                        continue;
                    }

                    int partsId2 = AddInfo.partsId;

                    ConnectParam = CommonManager.getConnectParamList().Get (AddInfo.addition_id);
                    if (ConnectParam == null) {
                        continue;
                    }
                    MasterDataModel.MstMod rModInfo = ModelManager.MasterDataModel.GetMod (modId);

                    foreach (var parts in ConnectParam.PartsList) {
                        // The first id in a connect-param entry is compared with the mod's
                        // mod_type, so one addition can target a whole kind of mod.
                        int mod_type = parts.PartsIdList [0];
                    
                        // An addition applies only when it comes from a different part id and its
                        // connector is paired (Check).
                        if (mod_type == rModInfo.mod_type && info.partsId != AddInfo.partsId) {

                            int add_id2 = AddInfo.addition_id;
                            bool bChceck = AddInfo.Check;
                            if (!bChceck) {
                                continue;
                            }
                            switch ((Defs.PartsModType)mod_type) {
                            case Defs.PartsModType.Melee:

                                // cntMelee picks the slot: the first melee mod part met uses slot
                                // 0, the next slot 1 and the third slot 2, while later ones match
                                // no case and add nothing. Several additions for one mod part all
                                // land in the same slot, because the counter moves only after the
                                // inner loop.
                                switch (cntMelee)
                                {
                                case 0:
                                    meleeNo0 = info.PartsStInfo.so_PartsParam.mod_id;
                                    setMeleelist.Add(add_id2);
                                    break;
                                case 1:
                                    meleeNo1 = info.PartsStInfo.so_PartsParam.mod_id;
                                    setMeleeChildlist.Add(add_id2);
                                    break;
                                case 2:
                                    meleeNo2 = info.PartsStInfo.so_PartsParam.mod_id;
                                    setMeleeChild2list.Add(add_id2);
                                    break;
                                }

                                meleeCheck = true;

                                break;
                            case Defs.PartsModType.Shot:
                                switch (cntShot)
                                {
                                case 0:
                                    shotNo0 = info.PartsStInfo.so_PartsParam.mod_id;
                                    setShotlist.Add(add_id2);
                                    break;
                                case 1:
                                    shotNo1 = info.PartsStInfo.so_PartsParam.mod_id;
                                    setShotChildlist.Add(add_id2);
                                    break;
                                case 2:
                                    shotNo2 = info.PartsStInfo.so_PartsParam.mod_id;
                                    setShotChild2list.Add(add_id2);
                                    break;
                                }

                                shotCheck = true;
                                break;
                            case Defs.PartsModType.Barrier:
                                    setDefence.Add(add_id2);
                                break;
                            case Defs.PartsModType.Counter:
                                    setEvasion.Add(add_id2);
                                break;
                            }
                        }

                        // Second match path: any id in the entry equal to the mod's own mod_id
                        // also applies, with the slot chosen by the mod's mod_type.
                        foreach (int typeCheck in parts.PartsIdList) {
                            if (typeCheck == rModInfo.mod_id) {
                                
                                if (info.partsId == AddInfo.partsId) {
                                    continue;
                                }

                                mod_type = rModInfo.mod_type;
                                int add_id2 = AddInfo.addition_id;
                                bool bChceck = AddInfo.Check;
                                if (!bChceck) {
                                    continue;
                                }
                                switch ((Defs.PartsModType)mod_type) {
                                case Defs.PartsModType.Melee:
                                    switch (cntMelee)
                                    {
                                    case 0:
                                        meleeNo0 = info.PartsStInfo.so_PartsParam.mod_id;
                                        setMeleelist.Add(add_id2);
                                        break;
                                    case 1:
                                        meleeNo1 = info.PartsStInfo.so_PartsParam.mod_id;
                                        setMeleeChildlist.Add(add_id2);
                                        break;
                                    case 2:
                                        meleeNo2 = info.PartsStInfo.so_PartsParam.mod_id;
                                        setMeleeChild2list.Add(add_id2);
                                        break;
                                    }

                                    meleeCheck = true;
                                    break;
                                case Defs.PartsModType.Shot:
                                    switch (cntShot)
                                    {
                                    case 0:
                                        shotNo0 = info.PartsStInfo.so_PartsParam.mod_id;
                                        setShotlist.Add(add_id2);
                                        break;
                                    case 1:
                                        shotNo1 = info.PartsStInfo.so_PartsParam.mod_id;
                                        setShotChildlist.Add(add_id2);
                                        break;
                                    case 2:
                                        shotNo2 = info.PartsStInfo.so_PartsParam.mod_id;
                                        setShotChild2list.Add(add_id2);
                                        break;
                                    }

                                    shotCheck = true;
                                    break;
                                case Defs.PartsModType.Barrier:
                                    setDefence.Add(add_id2);
                                    break;
                                case Defs.PartsModType.Counter:
                                    setEvasion.Add(add_id2);
                                    break;
                                }
                            }
                        }
                    }
                }
                // The slot counters advance once per mod part that received at least one addition,
                // not once per addition.
                if (shotCheck) {
                    cntShot++;
                }
                if (meleeCheck) {
                    cntMelee++;
                }

            }
        }
        //接近
        if (setMeleelist.Count != 0)
        {
            // Slot 0 goes to melee_type_01_child unless its mod_id equals melee_type_02 or
            // melee_type_03 instead, in which case it goes to that field. Example: with
            // melee_type_01 5, melee_type_02 8 and meleeNo0 8, the list is written to
            // melee_type_02_child; with no match at all it falls back to 01.
            if (GlobalGameData.getNowSelectDoll().melee_type_01 != meleeNo0) 
            {
                if (GlobalGameData.getNowSelectDoll().melee_type_02 == meleeNo0) 
                {
                    GlobalGameData.getNowSelectDoll().melee_type_02_child = setMeleelist.ToArray ();
                }
                else if (GlobalGameData.getNowSelectDoll().melee_type_03 == meleeNo0) 
                {
                    GlobalGameData.getNowSelectDoll().melee_type_03_child = setMeleelist.ToArray ();
                }
                else {
                    GlobalGameData.getNowSelectDoll().melee_type_01_child = setMeleelist.ToArray ();
                }
            }
            else {
                GlobalGameData.getNowSelectDoll().melee_type_01_child = setMeleelist.ToArray ();
            }
        }

        if (setMeleeChildlist.Count != 0) {
            // Slot 1 prefers melee_type_02_child. It moves to 01 or 03 only when that field's mod
            // equals meleeNo1 and its child is still null, so a list already written by an earlier
            // slot is not overwritten.
            if (GlobalGameData.getNowSelectDoll().melee_type_02 != meleeNo1) 
            {
                if (GlobalGameData.getNowSelectDoll().melee_type_01 == meleeNo1 && 
                    GlobalGameData.getNowSelectDoll().melee_type_01_child == null) {

                    GlobalGameData.getNowSelectDoll().melee_type_01_child = setMeleeChildlist.ToArray ();
                } 
                else if (GlobalGameData.getNowSelectDoll().melee_type_03 == meleeNo1 && 
                    GlobalGameData.getNowSelectDoll().melee_type_03_child == null) { 

                    GlobalGameData.getNowSelectDoll().melee_type_03_child = setMeleeChildlist.ToArray (); 
                } 
                else {

                    GlobalGameData.getNowSelectDoll().melee_type_02_child = setMeleeChildlist.ToArray ();                   
                }
            }
            else {
                GlobalGameData.getNowSelectDoll().melee_type_02_child = setMeleeChildlist.ToArray ();
            }
        }

        if (setMeleeChild2list.Count != 0) {
            // Slot 2 follows the same rule, with melee_type_03_child as its default.
            if (GlobalGameData.getNowSelectDoll().melee_type_03 != meleeNo2)
            {
                if (GlobalGameData.getNowSelectDoll().melee_type_01 == meleeNo2 && 
                    GlobalGameData.getNowSelectDoll().melee_type_01_child == null) {

                    GlobalGameData.getNowSelectDoll().melee_type_01_child = setMeleeChild2list.ToArray ();
                } 
                else if (GlobalGameData.getNowSelectDoll().melee_type_02 == meleeNo2 && 
                    GlobalGameData.getNowSelectDoll().melee_type_02_child == null ) {

                    GlobalGameData.getNowSelectDoll().melee_type_02_child = setMeleeChild2list.ToArray ();
                } 
                else {
                    GlobalGameData.getNowSelectDoll().melee_type_03_child = setMeleeChild2list.ToArray ();
                }
            } else {
                GlobalGameData.getNowSelectDoll().melee_type_03_child = setMeleeChild2list.ToArray ();
            }
        }

        //射撃
        if (setShotlist.Count != 0) {
            // Shot slots follow the melee rules. At slot 0 every shot child is still null, so its
            // null checks always pass.
            if (GlobalGameData.getNowSelectDoll().shot_type_01 != shotNo0) {
                if (GlobalGameData.getNowSelectDoll().shot_type_02 == shotNo0 &&
                    GlobalGameData.getNowSelectDoll().shot_type_02_child == null ) {

                    GlobalGameData.getNowSelectDoll().shot_type_02_child = setShotlist.ToArray ();
                } 
                else if (GlobalGameData.getNowSelectDoll().shot_type_03 == shotNo0 &&
                    GlobalGameData.getNowSelectDoll().shot_type_03_child == null ) {

                    GlobalGameData.getNowSelectDoll().shot_type_03_child = setShotlist.ToArray ();
                } 
                else {
                    GlobalGameData.getNowSelectDoll().shot_type_01_child = setShotlist.ToArray ();
                }
            } 
            else {
                GlobalGameData.getNowSelectDoll().shot_type_01_child = setShotlist.ToArray ();
            }
        }

        if (setShotChildlist.Count != 0) {
            if (GlobalGameData.getNowSelectDoll().shot_type_02 != shotNo1)
            {
                if (GlobalGameData.getNowSelectDoll().shot_type_01 == shotNo1 &&
                    GlobalGameData.getNowSelectDoll().shot_type_01_child == null) {

                    GlobalGameData.getNowSelectDoll().shot_type_01_child = setShotChildlist.ToArray ();
                } 
                else if (GlobalGameData.getNowSelectDoll().shot_type_03 == shotNo1 &&
                    GlobalGameData.getNowSelectDoll().shot_type_03_child == null ) {

                    GlobalGameData.getNowSelectDoll().shot_type_03_child = setShotChildlist.ToArray ();
                } 
                else {

                    GlobalGameData.getNowSelectDoll().shot_type_02_child = setShotChildlist.ToArray ();
                }
            } 
            else {
                GlobalGameData.getNowSelectDoll().shot_type_02_child = setShotChildlist.ToArray ();
            }
        }

        if (setShotChild2list.Count != 0) {
            if (GlobalGameData.getNowSelectDoll().shot_type_03 != shotNo2) {
                if (GlobalGameData.getNowSelectDoll().shot_type_01 == shotNo2 &&
                    GlobalGameData.getNowSelectDoll().shot_type_01_child == null ) {

                    GlobalGameData.getNowSelectDoll().shot_type_01_child = setShotChild2list.ToArray ();
                } 
                else if (GlobalGameData.getNowSelectDoll().shot_type_02 == shotNo2 &&
                    GlobalGameData.getNowSelectDoll().shot_type_02_child == null ) {

                    GlobalGameData.getNowSelectDoll().shot_type_02_child = setShotChild2list.ToArray ();
                } 
                else {
                    GlobalGameData.getNowSelectDoll().shot_type_03_child = setShotChild2list.ToArray ();
                }
            } 
            else {
                GlobalGameData.getNowSelectDoll().shot_type_03_child = setShotChild2list.ToArray ();
            }
        }

        //防御
        if (setDefence.Count != 0) {
            // Defence and evasion have one field each, so all their additions go into a single
            // array.
            GlobalGameData.getNowSelectDoll().defence_type_01_child = setDefence.ToArray ();
        }
        //回避
        if (setEvasion.Count != 0) {
            GlobalGameData.getNowSelectDoll().evasion_type_01_child = setEvasion.ToArray ();
        }
    }

    //パーツ合成タらち連結テキスト表示
    private void SetPuzzleDrawText () {
        Vector3 drawPos = Vector3.zero; ;
        Color color = Color.white;
        string drawText = string.Empty;
        // Texts already drawn and positions already used; both are reset per group, so a label can
        // repeat across groups but not within one.
        List<string> drawTextCheck = new List<string>();
        List<Vector3> cBulletTxt = new List<Vector3>();
        foreach (var connect in PartsConnectList) {
            drawPos = Vector3.zero;
            color = Color.white;
            drawText = string.Empty;
            drawTextCheck.Clear();
            cBulletTxt.Clear();

            MasterDataModel.MstPartsAddition partsAddInfoMain = null;

            foreach (var ChildInfo in connect.partsInfoList) 
            {
                if (ChildInfo.addition_id <= 0) {
                    continue;
                }
                if (ChildInfo.addition_id == styleAdditionId) {
                    continue;
                }
                partsAddInfoMain = ModelManager.MasterDataModel.GetPartsAddition (ChildInfo.addition_id);
                if (partsAddInfoMain == null) {
                    continue;
                }

                int CheckCount = 0;
                // Check starts as the id GetModId picks from this addition's connect param: 0 when
                // nothing matches and -1 when the addition has no connect param.
                int Check = GetModId(connect, ChildInfo.partsId,ChildInfo.addition_id);

                MasterDataModel.MstPartsAddition partsAddInfo = null;
                foreach (var childInfo2 in connect.partsInfoList) {
                    if (ChildInfo.PartsStInfo.setMBID == childInfo2.PartsStInfo.setMBID) {
                        continue;
                    }

                    // The boost type comes from the first effect of the first rarity of the first
                    // entry in this addition's own connect param, not in the other part's.
                    SO_ConnectParam ConnectParam = CommonManager.getConnectParamList().Get (ChildInfo.addition_id);
                    if (ConnectParam == null) {
                        continue;
                    }
                    EffectParameter.BoostTypes eType = ConnectParam.PartsList[0].RarityList[0].EffectList[0].BoostType;

                    switch (eType) 
                    {
                    case EffectParameter.BoostTypes.DmageBoost:
                    case EffectParameter.BoostTypes.CoolTimeBoost:
                        partsAddInfo = ModelManager.MasterDataModel.GetPartsAddition (childInfo2.addition_id);
                        if (partsAddInfo == null) {
                            switch(Check)
                            {
                            case 1:
                            case 2:
                                if (Check == childInfo2.PartsStInfo.so_PartsParam.mod_type) {
                                CheckCount++;
                                }
                                break;
                            }
                        }
                        break;
                    case EffectParameter.BoostTypes.Rewrite:
                        if (childInfo2.PartsStInfo.so_PartsParam.mod_id > 0) {
                            Check = GetModId(connect, ChildInfo.partsId,ChildInfo.addition_id,true);
                            if (childInfo2.PartsStInfo.so_PartsParam.mod_id == Check ) {
                                CheckCount++;
                            }
                        }
                        break;
                    }
                }

                if (CheckCount <= 0) {
                    continue;
                }
                drawText = partsAddInfoMain.connect_text;

                drawPos = ChildInfo.PartsStInfo.transform.localPosition;

                if (drawTextCheck.Contains (drawText)) {

                } else {

                    // A position already taken in this group moves the label down 16 units for
                    // each earlier label at that position.
                    if (cBulletTxt.Contains(drawPos)) {
                        drawPos.y -= 16 * cBulletTxt.FindAll(item => item == drawPos).Count;
                    }

                    // y grows by the ImageRare rect height minus 56, so the label follows the size
                    // of the part's image; an image 80 high adds 24.
                    var imgObject = ChildInfo.PartsStInfo.ConnectGameObj.transform.FindChild("ImageRare");
                    RectTransform imgRectTransform 
                    = imgObject.GetComponent<RectTransform>();
                    Rect area = imgRectTransform.rect;
                    drawPos.y += area.height - 56;

                    DrawPuzzleDrawText (drawText, drawPos, color);
                    drawTextCheck.Add (drawText);
                    cBulletTxt.Add(drawPos);
                }
            }
        }


        //オーラテキスト判定
        SetAuraPuzzleDrawText ();
        //スタイル変更テキスト判定
        SetStylePuzzleDrawText ();
    }

    /// <summary>
    /// [Connect]connectListの取得(from)
    /// </summary>
    private int GetModId (PartsConnect _connect, int _partsId, int _additionId, bool _getID = false) {

        int ret = 0;
        List<int> checkMBId = new List<int>();

        SO_ConnectParam connectParam 
        = CommonManager.getConnectParamList().Get (_additionId);
        if (connectParam == null) {
            return -1;
        }
        
        foreach (var parts  in connectParam.PartsList)
        {
            checkMBId.Clear ();
            foreach (var parentInfo in _connect.partsInfoList) {

                if(checkMBId.Contains(parentInfo.PartsStInfo.setMBID)){
                    continue;
                }
                
                int setModId = parentInfo.PartsStInfo.so_PartsParam.mod_id;
                
                if (_getID == false)
                {
                    if (setModId > 0 && 
                        _partsId != parentInfo.partsId) {

                        continue;
                    }

                    checkMBId.Add(parentInfo.PartsStInfo.setMBID);
                    ret = parts.PartsIdList [0];

                }
                else
                {
                    if (setModId <= 0 || 
                        _partsId == parentInfo.partsId) {

                        continue;
                    }                   
                
                    MasterDataModel.MstMod rModInfo = ModelManager.MasterDataModel.GetMod (setModId);
                    int mod_type = parts.PartsIdList[0];
                    if (mod_type != rModInfo.mod_id) {
                        continue;
                    }

                    checkMBId.Add(parentInfo.PartsStInfo.setMBID);
                    ret = rModInfo.mod_id;                                                   
                }

            }
        }

        return ret;
    }

    /// <summary>
    /// The values 0 to 2 index both setPos and AuraConnectorText.
    /// </summary>
    private enum AuraTextTags
    {
        None = -1,
        HeatAura,
        PulseAura,
        BlowAura
    }

    /// <summary>
    /// オーラ連結テキスト表示
    /// </summary>
    private void SetAuraPuzzleDrawText () {

        int iHeatAuraCount = 0;
        int iPulseAuraCount = 0;
        int iBlowAuraCount = 0;
        List<int> checkList = new List<int>();
        List<Vector3> setPos = new List<Vector3>();
        // Three slots, one per AuraTextTags value, so the writes by index below stay in range.
        setPos.Add(Vector3.zero);
        setPos.Add(Vector3.zero);
        setPos.Add(Vector3.zero);
        foreach (var CheckInfo in CheckList) {

            PartsStatusInfo psInfo = CheckInfo.Info;

            if (psInfo.addition_id != 0) {
                continue;
            }

            if (psInfo.so_PartsParam.mod_type != 6) {
                continue;
            }

            if(checkList.Contains(psInfo.so_PartsParam.i_masterID)){
                continue;
            }
            
            Vector3 drawPos = psInfo.transform.localPosition;

            var rObj = psInfo.ConnectGameObj.transform.FindChild("ImageRare");
            RectTransform imgRectTransform = rObj.GetComponent<RectTransform>();
            Rect area = imgRectTransform.rect;
            drawPos.y += area.height - 56;

            switch (psInfo.so_PartsParam.mod_name)
                {
                    case "ヒートオーラ":
                    iHeatAuraCount++;
                    setPos[(int)AuraTextTags.HeatAura] = drawPos;
                    break;
                    case "パルスオーラ":
                    iPulseAuraCount++;
                    setPos[(int)AuraTextTags.PulseAura] = drawPos;
                    break;
                    case "ブロウオーラ":
                    iBlowAuraCount++;
                    setPos[(int)AuraTextTags.BlowAura] = drawPos;
                    break;
                }
            // A part whose mod_name matches no case is still recorded, but it counts toward no
            // label.
            checkList.Add(psInfo.so_PartsParam.i_masterID);
        }
        //0,ヒート　1,パルス　2,ブロウオーラ

        DrawAuraPuzzleDrawText ((int)AuraTextTags.HeatAura , iHeatAuraCount, setPos);
        DrawAuraPuzzleDrawText ((int)AuraTextTags.PulseAura, iPulseAuraCount, setPos);
        DrawAuraPuzzleDrawText ((int)AuraTextTags.BlowAura, iBlowAuraCount, setPos);
    }

    /// <summary>
    /// オーラ連結テキスト表示
    /// </summary>
    /// <param name="_textTag">テキストのタグ</param>
    /// <param name="_cnt">個数</param>
    /// <param name="_posList">ポジション情報</param>
    private void DrawAuraPuzzleDrawText (int _textTag, int _cnt, List<Vector3> _posList) {
        // Example: _cnt 2 draws the tag's text followed by "2" in that tag's colour; _cnt 0 draws
        // nothing.
        if (_cnt > 0) {
            DrawPuzzleDrawText (AuraConnectorText [_textTag]._text + _cnt, _posList [_textTag], AuraConnectorText [_textTag]._color);
        }
    }

    /// <summary>
    /// スタイル変更連結テキスト表示
    /// </summary>
    private void SetStylePuzzleDrawText () {

        List<Vector3> overlapList = new List<Vector3>();
        foreach (var CheckInfo in CheckList) {

            PartsStatusInfo psInfo = CheckInfo.Info;

            if (psInfo.addition_id != styleAdditionId) {
                continue;
            }

            if (overlapList.Contains (psInfo.transform.localPosition)) {
                continue;
            }
            
            Vector3 drawPos = psInfo.transform.localPosition;

            var rObj = psInfo.ConnectGameObj.transform.FindChild("ImageRare");
            RectTransform imgRectTransform = rObj.GetComponent<RectTransform>();
            Rect area = imgRectTransform.rect;
            drawPos.y += area.height - 56;

            overlapList.Add (psInfo.transform.localPosition);
            
            int textTahg = styleTextTag;
            DrawPuzzleDrawText (StyleConnectorText [textTahg]._text, drawPos, StyleConnectorText [textTahg]._color);
        }
    }

    /// <summary>
    /// テキスト描画
    /// </summary>
    /// <param name="_text">テキスト</param>
    /// <param name="_pos">座標</param>
    /// <param name="_color">色</param>
    private void DrawPuzzleDrawText (string _text, Vector3 _pos, Color _color) {

        // Empty text creates no object.
        if (_text == string.Empty) {
            return;
        }

        //調整
        _pos.x = _pos.x* 1.5f - 44;
        _pos.y =_pos.y * 1.5f;
        _PuzzleDrawTextObj = Instantiate (PuzzleDrawTextObj);
        // Passing false makes the clone take this transform's space instead of keeping its world
        // position.
        _PuzzleDrawTextObj.transform.SetParent (this.transform, false);
        _PuzzleDrawTextObj.GetComponent<PuzzleDrawText> ().SetDrawText (_text, _pos, _color);
    }
    
    /// <summary>
    /// [Connect]コネクトグループのセッティング
    /// </summary>
    /// <param name="Connect"></param>
    private void SetConnectGroup(ConnectCheck Connect) {
        int gno = Connect.ConnectGroup;

        var sameConnect = CheckList.FindAll(f =>
            f.Info.setMBID == Connect.Info.setMBID);

        foreach(var s in sameConnect)
        {
            var parts = s;

            // Connectors that already have a group keep it.
            if (parts.ConnectGroup == DefaultConnectGroup) {
                parts.ConnectGroup = gno;
            }
            //sConnect（子のコネクト）の生成
            var childConnect = CheckList.FindAll(f =>
                f.from == parts.to);

            if (childConnect.Count != 0) 
            {
                foreach ( var chi in childConnect)
                {
                    if (chi.from == parts.to && 
                        chi.to == parts.from && 
                        chi.ConnectGroup == DefaultConnectGroup) 
                    {
                        chi.ConnectGroup = gno;
                        chi.Check = true;
                        chi.Info.isConnect = true;

                        string objName 
                        = chi.ConInfo.x.ToString() + "_" + chi.ConInfo.y.ToString();
                        Transform connectObj 
                        = chi.Info.ConnectGameObj.transform.Find(objName);

                        if (connectObj != null)
                        {
                            Transform childObj = connectObj.Find("pa2_connector_ON_effect");
                            if (childObj != null) {
                                childObj.gameObject.SetActive(true);
                            }
                        }

                        parts.ConnectGroup = gno;
                        parts.Check = true;
                        parts.Info.isConnect = true;

                        objName 
                        = parts.ConInfo.x.ToString() + "_" + parts.ConInfo.y.ToString();
                        connectObj 
                        = parts.Info.ConnectGameObj.transform.Find(objName);

                        if (connectObj != null)
                        {
                            Transform childObj = connectObj.Find("pa2_connector_ON_effect");
                            if (childObj != null) {
                                childObj.gameObject.SetActive(true);
                            }
                        }

                        SetConnectGroup (chi);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Finds the largest group by distinct cell indices. If that group has two or more parts, it
    /// looks up the combo rate as rate_value / base_value and sets that linkRate on every part of
    /// every group. It then calls SpawnLinkBullet once per cell index of the largest group.
    /// Example: groups of 3 and 2 parts with rate_value 120 and base_value 100 give iLinkCountMax 3
    /// and linkRate 1.2 on all five parts. With no group of two or more parts, iLinkCountMax ends
    /// as 0.
    /// </summary>
    private void GetAddRatefromLinkCount()
    {
        iLinkCountMax = 1;
        PartsStatusInfoData infoData = new PartsStatusInfoData();
        List<int> checkinfo = null;
        foreach (var child in PartsStatusInfoList) {
            int count = 0;
            List<int> countcheck = new List<int> ();
            foreach (var info in child.Info) {
                if (!countcheck.Contains (info.setMBID)) {
                    count++;
                    info.linkRate = 1;
                    countcheck.Add (info.setMBID);
                }
            }  
            
            // The strict comparison keeps the first group of a given size on ties, and that group
            // decides where link bullets spawn.
            if (iLinkCountMax < count && countcheck.Count > 1) {
                iLinkCountMax = count;
                infoData = child;
                checkinfo = countcheck;
            }
        }

        if (iLinkCountMax != 1) {
            MasterDataModel.MstPartsComboRate fRate 
            = ModelManager.MasterDataModel.GetPartsComboRate (iLinkCountMax);

            // Float division, so 120 over 100 gives 1.2 rather than 1.
            float rate = (float)fRate.rate_value / (float)fRate.base_value;
        
            foreach (var child in PartsStatusInfoList) {
                foreach (var info in child.Info) {
                    info.linkRate = rate;
                }
            }  

            if(checkinfo != null)
            {
                foreach (var infoID in checkinfo)
                {
                    // infoID here is a cell index (setMBID), not a part id.
                    PartsBulletManager.SpawnLinkBullet(infoID);
                }

            }
        } else {
            iLinkCountMax = 0;
        }
    }
    /// <summary>
    /// Effect用構造体
    /// </summary>
    [System.Serializable]
    private class ConnectorEffect {
        public string _text;
        public Color _color;
    }
    /// <summary>
    /// Copy of a part's ids taken while a group is collected, plus whether the connector it came
    /// from is paired.
    /// </summary>
    public class PartsInfo {
        public bool Check;
        public int partsId;
        public int typeId;
        public int addition_id;
        public int rarity;
        public PartsStatusInfo PartsStInfo;
    }

    /// <summary>
    /// One connector of one placed part: from and to are cell indices, Check marks a mutual
    /// pairing, and ConnectGroup stays 9999 until a group is assigned. ConnectCount is the number
    /// of connectors on its part.
    /// </summary>
    public class ConnectCheck {
        public int partsId;
        public int from;
        public int to;
        public bool Check;
        public int ConnectGroup;
        public int ConnectCount;
        public PartsStatusInfo Info;
        public ConnectorInfo ConInfo;

    }
    /// <summary>
    /// Parts of one collected group, in CheckList order.
    /// </summary>
    public class PartsConnect {
        public List<PartsInfo> partsInfoList;
    }
    /// <summary>
    /// PartsStatusInfo components of one collected group.
    /// </summary>
    public class PartsStatusInfoData {
        public List<PartsStatusInfo> Info;
    }
}
