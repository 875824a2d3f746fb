/*
 * Each frame, for every team's active player whose GameObject is active, runs its AI update and
 * then its attacker update, then performs the stage's loop warp if one has been requested.
 */
using UnityEngine;

/// <summary>
/// キャラクターの動き
/// </summary>
public class ActorLateUpdater : MonoBehaviour
{
    void Update()
    {
        for (int i = 0; i < IngameSingletonBase<ActorManager>.Instance.TeamCount; i++)
        {
            ActorPlayer _actorPlayer = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(i);
            if (_actorPlayer.gameObject.activeSelf)
            {
                _actorPlayer.AI.OnUpdate();
                _actorPlayer.Attacker.OnUpdate();
            }
        }
        if (IngameSingletonBase<IngameStageManager>.Instance.LoopWarpReqFlag)
        {
            IngameSingletonBase<IngameStageManager>.Instance.LoopWarp();
        }
    
    }
}
