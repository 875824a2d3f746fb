/*
 * Holds up to two racing teams in a two-slot array and is the point through which other code
 * builds, queries and drives their players. CreatePlayer creates a team's GameObject the first
 * time a player is added to that slot, instantiates the character prefab under it, registers the
 * player with the team, and wires up its animation, colour, enemy symbol and broom. In each
 * unpaused frame, Update compares the two active members' Move.Progress to assign rank 0 or 1 and
 * to time how long a team has been in first place. Index-taking methods fall back to null, -1, 0
 * or no action for an index outside the slots. SetRun, SetPause and SetActive act only on each
 * team's active member.
 */
using UnityEngine;
using System.Collections.Generic;

//============================================================
//=
//=ActorManager
//=
//============================================================
public class ActorManager : IngameSingletonBase<ActorManager>
{
    /// <summary>
    /// Slots stay null until CreatePlayer first fills them. Slot 0 is the one CheckRetire looks at
    /// and the only one built without an enemy symbol.
    /// </summary>
    private IngameTeam[] teamArray = new IngameTeam[2];

    public ActorManager()
    {

    }

    /// <summary>
    /// Only CreateTeam increments this and nothing here lowers it. GetProgress and CheckRetireEnemy
    /// rely on it rather than on checking slots.
    /// </summary>
    public int TeamCount { get; private set; }
    //----------------------------------------
    //更新
    //----------------------------------------
    void Update()
    {
        //ポーズ確認
        if (PauseManager.IsPause || PauseManager.IsGamePause)
        {
            // While paused, ranks, progress caches and TopRankTimer are all frozen, so paused time
            // never counts toward time in first place.
            return;
        }

        //順位更新
        UpdateRank();
    }

    //----------------------------------------
    //チーム取得
    //----------------------------------------
    public IngameTeam GetTeam(int team)
    {
        if (team < 0 || team >= teamArray.Length)
        {
            return null;
        }

        return teamArray[team];
    }

    //----------------------------------------
    //順位更新
    //----------------------------------------
    private void UpdateRank()
    {
        // There is nothing to rank until slot 0 exists. A team in slot 1 alone is also left
        // untouched.
        if (teamArray[0] == null)
        {
            return;
        }

        if (teamArray[1] == null)
        {
            // A lone team is always first, its lead timer stays at zero, and its cached progress
            // mirrors its active member.
            teamArray[0].TeamRank = 0;
            teamArray[0].TopRankTimer = 0.0f;
            teamArray[0].TeamProgress = teamArray[0].ActiveMember.Move.Progress;
            return;
        }

        float Progress_0 = teamArray[0].ActiveMember.Move.Progress;
        float Progress_1 = teamArray[1].ActiveMember.Move.Progress;

        // Ties go to team 0. With progress 0.4 and 0.4, team 0 gets rank 0, its TopRankTimer grows
        // by the frame time, and team 1's timer resets to 0. The timer therefore measures the
        // current unbroken spell in first place, not a running total.
        if (Progress_0 >= Progress_1)
        {
            teamArray[0].TeamRank = 0;
            teamArray[1].TeamRank = 1;
            teamArray[0].TopRankTimer += Time.deltaTime;
            teamArray[1].TopRankTimer = 0.0f;
        }
        else
        {           
            teamArray[1].TeamRank = 0;
            teamArray[0].TeamRank = 1;
            teamArray[1].TopRankTimer += Time.deltaTime;
            teamArray[0].TopRankTimer = 0.0f;
        }

        //進捗チーム内反映
        teamArray[0].TeamProgress = Progress_0;
        // These cached values are what GetProgress returns, so readers see the state as of the
        // last unpaused frame.
        teamArray[1].TeamProgress = Progress_1;
    }

    //----------------------------------------
    //選手生成
    //----------------------------------------
    //GAMEMAINのみ
    private void CreateTeam(int team)
    {
        //--------------------------------------------------
        //チーム生成
        //--------------------------------------------------
        GameObject obj = new GameObject();
        // The team object is parented to the manager, and its name carries the slot index, e.g.
        // Team_1.
        obj.transform.SetParent(this.transform);
        obj.name = "Team_" + team;

        // Callers must pass an in-range, empty slot, since TeamCount is incremented on every call.
        teamArray[team] = obj.AddComponent<IngameTeam>();
        teamArray[team].TeamIndex = team;
        TeamCount++;
    }

    //----------------------------------------
    //プレイヤー生成
    //----------------------------------------
    //GAMEMAINのみ
    public ActorPlayer CreatePlayer(int team, SO_IngameSetting.PlayerSetting param, Vector3 pos, Vector3 dir)
    {
        //チーム存在確認
        if(team < 0 || team >= teamArray.Length)
        {
            // An out-of-range team creates nothing and returns null.
            return null;
        }

        //--------------------------------------------------
        //チーム生成
        //--------------------------------------------------
        if (teamArray[team] == null)
        {
            // The first player placed in a slot creates that slot's team.
            CreateTeam(team);
        }

        //--------------------------------------------------
        //リソース確認
        //--------------------------------------------------
        PlayerDataHolder characterResource = IngameResourceManager.GetCharacter(param.CharID, param.TexID);
        PlayerCommonDataHolder charaCommonResource = IngameSingletonBase<IngameResourceManager>.Instance.CharaCommonResource;

        //--------------------------------------------------
        //選手生成
        //--------------------------------------------------
        GameObject gameObject = Object.Instantiate(characterResource.ActorObject);
        gameObject.transform.SetParent(teamArray[team].transform);
        // pos is applied as a local position relative to the team object, while the rotation below
        // is set in world space.
        gameObject.transform.localPosition = pos;
        gameObject.transform.localScale = Vector3.one;

        // This turns the prefab's forward axis onto dir. For example, dir = Vector3.right gives a
        // 90° turn about Y.
        Quaternion dirq = Quaternion.FromToRotation(Vector3.forward, dir);

        gameObject.transform.rotation = dirq;

        ActorPlayer newMember = gameObject.GetComponent<ActorPlayer>();
        teamArray[team].AddMember(newMember);
        newMember.MyTeam = teamArray[team];
        // The index is the member's position in the team after AddMember, so the first player gets
        // 0. The same count minus one is passed to Prepare as cnt.
        newMember.MyIndex = teamArray[team].MemberCount - 1;

        newMember.MyCharacterID = param.CharID;
        newMember.MyTextureID   = param.TexID;

        //--------------------------------------------------
        //アニメーション適用
        //--------------------------------------------------
        //敵用シンボル用
        GameObject objSymbol = (team > 0) ? charaCommonResource.EnemySymbol : null;

        //パラメータ
        Shader sdr = Shader.Find("Custom/Unlit/Texture ColorDRAdd");
        newMember.Prepare(team, param, charaCommonResource.PlayerAnimation, sdr, objSymbol, characterResource.ModelTexture, IngameSingletonBase<IngameResourceManager>.Instance.StageCommonData.PlayerColor, IngameSingletonBase<IngameResourceManager>.Instance.StageCommonData.PlayerColorMul, teamArray[team].MemberCount - 1);

        //--------------------------------------------------
        //スティックアタッチ
        //--------------------------------------------------
        GameObject stickObj     = IngameResourceManager.GetBroom(param.BroomID);
        // The broom instance sits on the member's attach point with an identity local transform,
        // so it takes the attach point's pose exactly.
        GameObject instObjStick = Object.Instantiate(stickObj);
        instObjStick.transform.SetParent(newMember.BroomAttachTrans);
        instObjStick.transform.localPosition = Vector3.zero;
        instObjStick.transform.localScale = Vector3.one;
        instObjStick.transform.localRotation = Quaternion.identity;

        newMember.Broom = instObjStick.GetComponent<BroomController>();
        // SetUp inside Prepare coloured the body with broom set to false because Broom was not
        // assigned yet. The broom is coloured here once it exists.
        newMember.Broom.Initialize(team, sdr);
        newMember.Broom.SetColor(IngameSingletonBase<IngameResourceManager>.Instance.StageCommonData.PlayerColor, IngameSingletonBase<IngameResourceManager>.Instance.StageCommonData.PlayerColorMul);

        return newMember;

    }

    //----------------------------------------
    //メンバーリスト取得
    //----------------------------------------
    public List<ActorPlayer> GetMemberList(int team)
    {
        // These accessors hard-code two slots, matching the size of teamArray.
        if (team >= 0 && team < 2)
        {
            if (teamArray[team] != null)
            {
                return teamArray[team].GetMemberList();
            }
        }

        return null;
    }

    //----------------------------------------
    //アクティブプレイヤー取得
    //----------------------------------------
    public ActorPlayer GetActivePlayer(int team)
    {
        if (team >= 0 && team < 2)
        {
            if (teamArray[team] != null)
            {
                return teamArray[team].ActiveMember;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns -1 when the slot is out of range or empty.
    /// </summary>
    public int GetActivePlayerIndex(int team)
    {
        if (team >= 0 && team < 2)
        {
            if (teamArray[team] != null)
            {
                return teamArray[team].ActiveMemberIndex;
            }
        }

        return -1;
    }

    //----------------------------------------
    //プレイヤー取得
    //----------------------------------------
    public ActorPlayer GetPlayer(int team, int index)
    {
        if (team >= 0 && team < 2)
        {
            if (teamArray[team] != null)
            {
                // The member index itself is checked, if at all, by the team's GetMember.
                return teamArray[team].GetMember(index);
            }
        }

        return null;
    }

    //----------------------------------------
    //リタイア確認
    //----------------------------------------
    public bool CheckRetire()
    {
        //チームの選手全員のリタイア確認
        if (teamArray[0] != null && teamArray[0].CheckDeadAll())
        {
            // Only slot 0 is checked. The result is true once CheckDeadAll reports every member
            // down, and false while slot 0 is empty.
            return true;
        }

        return false;
    }
    //------------------------
    //対戦相手リタイアチェック
    //------------------------
    public bool CheckRetireEnemy()
    {
        // With fewer than two teams created there is no opponent, so the opponent is never
        // reported as retired.
        if (this.TeamCount <= 1)
        {
            return false;
        }

        //対戦相手をループ
        for(int i = 1; i < teamArray.Length; i++)
        {
            if(teamArray[i] == null)
            {
                // Empty opponent slots are skipped, so they do not block a true result.
                continue;
            }
            //まだリタイアしていないなら
            if(teamArray[i].CheckDeadAll() == false)
            {
                return false;
            }
        }

        // This is reached only when every existing opponent slot reports all members dead.
        return true;
    }

    //----------------------------------------
    //ゴール確認
    //----------------------------------------
    public int CheckGoal()
    {
        // The scan runs in slot order, so if both active members reach the goal in the same frame,
        // slot 0 is returned. A return of -1 means neither has.
        for (int i = 0; i < teamArray.Length; i++)
        {
            if (teamArray[i] != null && teamArray[i].ActiveMember.Move.IsGoal)
            {
                return i;
            }
        }

        return -1;
    }

    //----------------------------------------
    //アクティブプレイヤー変更
    //----------------------------------------
    public void ChangeActivePlayer(int team, int index)
    {
        if (team >= 0 && team < 2)
        {
            if (teamArray[team] != null)
            {
                teamArray[team].ChangeActiveMember(index, false);
            }
        }
    }

    
    public int ChangeActivePlayer(int team)
    {
        if (team >= 0 && team < 2)
        {
            if (teamArray[team] != null)
            {
                // Passes on the index the team reports, or -1 when the slot is out of range or
                // empty.
                return teamArray[team].ChangeActiveMember(true);
            }
        }

        return -1;
    }
    
    //----------------------------------------
    //レースモード変更
    //----------------------------------------
    public void SetRun(bool sw)
    {
        //一括
        foreach (IngameTeam team in teamArray)
        {
            if (team != null)
            {
                // SetRun(false) does nothing. Only starting is handled, and benched members are
                // not started.
                if (sw == true)
                {
                    team.ActiveMember.Anim.SetStart();
                    team.ActiveMember.Broom.SetBurnerEffect(true);
                    team.ActiveMember.Ability.CheckStart();
                    // EnemySymbol is null for team 0's players, so this branch only runs for
                    // opponents.
                    if (team.ActiveMember.EnemySymbol)
                    {
                        team.ActiveMember.EnemySymbol.gameObject.SetActive(true);
                    }

                    //ファンネルスタート
                    team.ActiveMember.Attacker.fannelAnimStart();
                }
            }
        }
    }

    //----------------------------------------
    //ポーズ
    //----------------------------------------
    public void SetPause(bool sw)
    {
        //一括
        foreach (IngameTeam team in teamArray)
        {
            if (team != null)
            {
                // Only active members are paused. Members on the bench are untouched.
                team.ActiveMember.SetPause(sw);
            }
        }
    }

    //----------------------------------------
    //SetActive
    //----------------------------------------
    public void SetActive(bool sw)
    {
        //一括
        foreach (IngameTeam team in teamArray)
        {
            if (team != null)
            {
                // Shows or hides only the active members' GameObjects.
                team.ActiveMember.gameObject.SetActive(sw);
            }
        }
    }

    //----------------------------------------
    //進捗取得
    //----------------------------------------
    public float GetProgress(int team)
    {
        // The bound is TeamCount, not the array length. With one team created, index 1 returns
        // 0.0. The value is the one cached by UpdateRank, so it stays frozen while paused.
        if (team < 0 || team >= TeamCount)
        {
            return 0.0f;
        }

        return teamArray[team].TeamProgress;
    }
}
