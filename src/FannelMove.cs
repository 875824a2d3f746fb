/*
 * Moves an object along the stage route and drives its facing and animation posture from that
 * motion. Move picks the Normal or Loop variant from the course type. That variant applies any
 * pending AddPos offset, steers MoveDir toward a look-ahead point on the path, and advances by
 * NowSpeed times deltaTime. It then recomputes Progress and ArrivedPoint from the new position.
 * AccelWork stores a farther look-ahead point in SpeedCtrlPos and sets the turn rate from the
 * heading error. CtrlPosture reads SpeedCtrlPos and MoveCtrlPos, so AccelWork and Move must run
 * before it for it to see current values.
 */
using UnityEngine;
using System.Collections.Generic;

public class FannelMove : FannelComponentBase {

	/// <summary>
	/// Set by UpdateArrivedPointNormal when ArrivedPoint reaches the last route index, and cleared
	/// only by ResetMove. While it is true, AccelWork stops after refreshing SpeedCtrlPos.
	/// </summary>
	public bool IsGoal{get;private set;}

    private const float MaxTurnSpeed = 60f;
    private const float PostureTurnSpeed = 60f;
    private const float AccelForce = 4f;
    private const float BrakingForce = 2f;
    public float NowSpeed{get;private set;}
    private const float AirResistance = 1f;

    /// <summary>
    /// The setter caps values above MaxTurnSpeed (60) but sets no lower bound. CtrlYRotation raises
    /// anything below 10 to 10 when it uses the value.
    /// </summary>
    public float MoveDirTurnSpeed{
        get{
            return this.moveDirTurnSpeed;
        }
        set{
            if(value > MaxTurnSpeed){
                value = MaxTurnSpeed;
            }
            this.moveDirTurnSpeed = value;
        }
    }

    private float moveDirTurnSpeed;
    private Vector3 moveDir;
    public Vector3 MoveDir{
        get{
            return moveDir;
        }
        private set{
            this.moveDir = value;
        }
    }
    private Vector3 moveTargetOffset;
    /// <summary>
    /// Holds the offset from the path centre in the route segment's own frame. The setter clamps x
    /// and y to fixed ranges and forces z to 0, so setting (2, -1, 5) stores (1.38, -0.31, 0).
    /// </summary>
    public Vector3 MoveTargetOffset{
        get{
            return this.moveTargetOffset;
        }
        set{
            this.moveTargetOffset = value;
            moveTargetOffset.x = Mathf.Clamp(moveTargetOffset.x, -1.63f, 1.38f);
            moveTargetOffset.y = Mathf.Clamp(moveTargetOffset.y, -0.31f, 1.20f);
            moveTargetOffset.z = 0;
        }
    }
    /// <summary>
    /// Adds to the current offset through the clamping setter, so repeated pushes in one direction
    /// stop at the bound.
    /// </summary>
    public void SetMove(Vector3 _vec)
    {
        MoveTargetOffset = MoveTargetOffset + _vec;
    }
    // 目標姿勢方向
    public Vector3 PostureTargetDir{get;set;}
    /// <summary>
    /// Written by UpdateAverateVector; expressed in this object's local rotation frame.
    /// </summary>
    public Vector3 AverageVector{get;private set;}
    private Vector2 movePosture = Vector2.zero;
    public Vector2 MovePosture{
        get{
            return movePosture;
        }
    }
    public bool IsMotionCheck{get;set;}

    private Vector3 playerCtrlVector;

    public int ArrivedPoint{get;private set;}

    public float Progress{get;private set;}
    public float LastProgress{get;private set;}

    public int CurrentBlock{get;private set;}

    public Vector3 PlayerCtrlVector{
        get{
            return playerCtrlVector;
        }
        private set{
            this.playerCtrlVector = value;
        }
    }

    /// <summary>
    /// Accumulates input on x and y, clamping each to [-1, 1] after adding; z is left unchanged.
    /// For example, x = 0.8 plus 0.5 gives 1.
    /// </summary>
    public void AddPlayerCtrlVector(float x, float y){
        Vector3 v = PlayerCtrlVector;
        v.x += x;
        v.y += y;
        v.x = Mathf.Clamp(v.x, -1, 1);
        v.y = Mathf.Clamp(v.y, -1, 1);
        PlayerCtrlVector = v;
    }

    bool IsAccel{get;set;}
    bool IsBrake{get;set;}

    Vector3 MoveCtrlPos{get;set;}
    Vector3 SpeedCtrlPos{get;set;}

    RoutePoint[] routeList;

    /// <summary>
    /// Needs a non-empty route list from the stage manager. The object starts heading along the
    /// first segment with the posture target equal to it and the turn rate at maximum.
    /// </summary>
    protected void Awake(){
        routeList = IngameStageManager.RoutePointList;
        MoveDir = routeList[0].DirNext;
        PostureTargetDir = MoveDir;
        MoveDirTurnSpeed = MaxTurnSpeed;

        IsMotionCheck = false;
    }

    const int MaxVec = 8;
    const float MaxTrd = 15f;
    const float TrdRate = 400f;

    [SerializeField]
    private Vector3 _addPosVec;
    private Vector3 addPosVec{
        get{
            return _addPosVec;
        }
        set{
            this._addPosVec = value;
        }
    }
    /// <summary>
    /// Ring buffer index for oldVec; wraps back to 0 after MaxVec (8) writes.
    /// </summary>
    int oldVecIndex = 0;
    Vector3[] oldVec = new Vector3[MaxVec];

    /// <summary>
    /// Skips frames shorter than 0.01 seconds so the division by deltaTime stays bounded. Each
    /// sample is addPosVec scaled by the constant over deltaTime. The average always divides the
    /// sum of all 8 slots by 8, including slots still zero, so one sample v alone yields v/8.
    /// addPosVec is cleared by Move, so this must run before Move to see the frame's offset.
    /// </summary>
    void UpdateAverateVector(){
        if(Time.deltaTime < 0.01f){
            return;
        }

        this.oldVec[oldVecIndex++] = (this.addPosVec * 0.016666668f) / Time.deltaTime;
        if(this.oldVecIndex >= MaxVec){
            this.oldVecIndex = 0;
        }
        AverageVector = Vector3.zero;
        for(int i = 0; i < MaxVec; i++){
            this.AverageVector = this.AverageVector + this.oldVec[i];
        }
        this.AverageVector = this.AverageVector / MaxVec;
        this.AverageVector = Quaternion.Inverse(this.transform.localRotation) * this.AverageVector;
    }

    protected override void Update(){
    }

    void LateUpdate(){
        // Runs after the frame's updates, so during the next frame LastProgress holds the value
        // Progress had at the end of this one.
        LastProgress = Progress;
    }

    bool CheckForceMove(){
		if(PreviousFrameIsForceMove){
			EndForceMove();
		}
		return false;
    }

    void UpdateForceMove(){

    }

    readonly static List<Vector3> ForceMoveDestinationFromEnemyList = new List<Vector3>{
        new Vector3(0, 0, 2.5f),
    };

    /// <summary>
    /// EffectRate is truncated to int and used as an index into the destination list; negative or
    /// out-of-range values fall back to entry 0. With the single entry present, every rate maps to
    /// (0, 0, 2.5).
    /// </summary>
    void InitForceMove(StatusAilments.Status _force){
        Debug.Log("ForceMove Start");
        CurrentForceMoveInitSeconds = _force.LeftTimer;
        int effectrate = (int)_force.EffectRate;
        if(effectrate >= 0 && ForceMoveDestinationFromEnemyList.Count > effectrate){
            CurrentForceMoveDestinationFromEnemy = ForceMoveDestinationFromEnemyList[effectrate];
        }else{
            CurrentForceMoveDestinationFromEnemy = ForceMoveDestinationFromEnemyList[0];
        }
    }

    /// <summary>
    /// -1 is the field's initial value, so this returns the timer to its starting state.
    /// </summary>
    void EndForceMove(){
        Debug.Log("ForceMove End");
        CurrentForceMoveInitSeconds = -1f;
    }

	[SerializeField]
	private Vector3 CurrentForceMoveDestinationFromEnemy;
	[SerializeField]
	private float CurrentForceMoveInitSeconds = -1f;
	[SerializeField]
	private Vector3 CurrentForceMoveInitVectorFromEnemy;
	[SerializeField]
    bool PreviousFrameIsForceMove = false;

    /// <summary>
    /// Both path queries pass ArrivedPoint as the segment hint, so they depend on it being current.
    /// </summary>
    public Vector3 CalcPositionFromPath(){
        return IngameStageManager.CalcPositionFromPath(this.transform.position, ArrivedPoint);
    }

    public Vector3 CalcPointOnPath(){
        return IngameStageManager.CalcCrossPointOnPath(this.transform.position, ArrivedPoint);
    }

    /// <summary>
    /// Flags are cleared first, so an early return leaves both false. The look-ahead distance is at
    /// least 10 units, otherwise NowSpeed * AccelForce * 0.25; speed 20 gives 20. Dividing by
    /// RouteLength turns it into a progress offset. SpeedCtrlPos is refreshed before the early
    /// return so CtrlPosture still has a point when play stops or the goal is reached.
    /// </summary>
    void AccelWork(){
        IsAccel = false;
        IsBrake = false;

        float moveLength = Mathf.Max(10, NowSpeed * AccelForce * 0.25f);
        float nextProgress = Progress + (moveLength / IngameStageManager.RouteLength);

        int nextRP;
        SpeedCtrlPos = IngameSingletonBase<IngameStageManager>.Instance.PointOnPath(out nextRP, nextProgress, Fannel.Move.ArrivedPoint);

        if(!IngameSingletonBase<inGameController>.Instance.IsGamePlaying || IsGoal){
            return;
        }

        // Rotating the offset by the look-ahead segment's RotNext keeps the lateral offset aligned
        // with that segment.
        var targetPos = SpeedCtrlPos + (routeList[nextRP].RotNext * MoveTargetOffset);
        var targetDir = MoveDir;
        var dirToTarget = targetPos - this.transform.localPosition;
        targetDir.y = 0;
        dirToTarget.y = 0;
        float angle = Vector3.Angle(dirToTarget, targetDir);

        // The turn rate works out to twice the horizontal angle in degrees, capped at 60. For
        // example, 10° gives 20 and 45° gives 90, which is capped to 60.
        float seconds = angle / MaxTurnSpeed;

        IsAccel = true;
        MoveDirTurnSpeed = seconds * MaxTurnSpeed * 2;
        if(MoveDirTurnSpeed >= MaxTurnSpeed){
            MoveDirTurnSpeed = MaxTurnSpeed;
        }
    }

    void SpeedCtrl(){
        AccelWork();
    }

    void UpdateArrivedPointNormal(){
        // Advances at most one route point per call. The IsGoal check runs first so
        // routeList[ArrivedPoint+1] is not read once the last index is reached. CurrentBlock is
        // the point's PartsIndex relative to the stage StartIndex.
        if(!IsGoal && Progress > routeList[ArrivedPoint+1].Progress){
            ArrivedPoint++;
            if(ArrivedPoint >= routeList.Length-1){
                IsGoal = true;
            }else{
                int currentParts = routeList[ArrivedPoint].PartsIndex;
                CurrentBlock = currentParts - IngameSingletonBase<IngameStageManager>.Instance.StartIndex;
            }
        }
    }

    /// <summary>
    /// Works like the normal version, but wraps ArrivedPoint to 0 instead of setting IsGoal. When
    /// the reached point's PartsIndex equals LoopEndIndex, it asks the stage manager for a loop
    /// warp.
    /// </summary>
    void UpdateArrivedPointLoop(){
        if(Progress > routeList[ArrivedPoint+1].Progress){
            ArrivedPoint++;
            if(ArrivedPoint >= routeList.Length-1){
                ArrivedPoint = 0;
            }else{
                int currentParts = routeList[ArrivedPoint].PartsIndex;
                CurrentBlock = currentParts - IngameSingletonBase<IngameStageManager>.Instance.StartIndex;
                if(currentParts == IngameSingletonBase<IngameStageManager>.Instance.LoopEndIndex){
                    IngameSingletonBase<IngameStageManager>.Instance.LoopWarpReq();    
                }
            }
        }
    }

    /// <summary>
    /// Course types other than Normal and Loop move nothing, but the collider position is still
    /// refreshed.
    /// </summary>
    void Move(){
        switch(IngameSingletonBase<inGameController>.Instance.Settings.ruleSettings.CourseType){
            case IngameDefs.CourseType.Normal:MoveNormal();break;
            case IngameDefs.CourseType.Loop:MoveLoop();break;
        }
        Fannel.UpdateColliderPos();
    }

    /// <summary>
    /// MoveCtrlPos lies at least 0.01 units ahead along the path. The pending AddPos offset is
    /// applied and cleared before steering, so each offset is used exactly once. The steering
    /// target lies forwardLen ahead (at least 5, else NowSpeed * 0.25), shifted by
    /// MoveTargetOffset.
    /// </summary>
    void MoveNormal(){
        float frame = Mathf.Max(0.01f, NowSpeed * Time.deltaTime);

        float p = Progress;
        p += frame / IngameStageManager.RouteLength;
        MoveCtrlPos = IngameSingletonBase<IngameStageManager>.Instance.PointOnPath(p, Fannel.Move.ArrivedPoint);

        float len = NowSpeed * Time.deltaTime;

        var pos = this.transform.localPosition;
        pos = pos + addPosVec;
        this.transform.localPosition = pos;
        addPosVec = Vector3.zero;

        pos = this.transform.localPosition;

        float forwardLen = Mathf.Max(5, NowSpeed * 0.25f);
        float forwardProgress = Progress + (forwardLen / IngameStageManager.RouteLength);

        if(ArrivedPoint < routeList.Length-1)
        {
            int forwardRP;
            Vector3 nextPos = IngameSingletonBase<IngameStageManager>.Instance.PointOnPath(out forwardRP, forwardProgress, ArrivedPoint);
            var offDir = routeList[forwardRP].RotNext * MoveTargetOffset;
            nextPos += offDir;
            var forwardDir = (nextPos - pos).normalized;
            // Heading is built as yaw times pitch and turned at most 120 degrees per second; at
            // deltaTime 0.02 that is 2.4 degrees per call.
            var rot1 = MathUtil.LookRotationOnYAxis(moveDir)* MathUtil.LookRotationOnXAxis(moveDir);
            var rot2 = MathUtil.LookRotationOnYAxis(forwardDir) * MathUtil.LookRotationOnXAxis(forwardDir);
            var rot = Quaternion.RotateTowards(rot1, rot2, Time.deltaTime * 120);
            moveDir = rot * Vector3.forward;
            pos += moveDir * len;
        }
        else
        {
            // Past the last segment there is no look-ahead point, so the heading snaps to that
            // point's DirNext.
            moveDir = routeList[ArrivedPoint].DirNext;
            pos += moveDir * len;
        }

        this.transform.localPosition = pos;

        // Progress is recomputed from the actual position rather than accumulated, then the
        // arrival check uses it.
        this.Progress = IngameSingletonBase<IngameStageManager>.Instance.GetProgress(this.transform.localPosition, ArrivedPoint);
        UpdateArrivedPointNormal();
    }

    /// <summary>
    /// Same steps as MoveNormal; only the arrival update differs, wrapping the route and possibly
    /// requesting a warp.
    /// </summary>
    void MoveLoop(){
        float frame = Mathf.Max(0.01f, NowSpeed * Time.deltaTime);

        float p = Progress;
        p += frame / IngameStageManager.RouteLength;
        MoveCtrlPos = IngameSingletonBase<IngameStageManager>.Instance.PointOnPath(p, Fannel.Move.ArrivedPoint);

        float len = NowSpeed * Time.deltaTime;

        var pos = this.transform.localPosition;
        pos = pos + addPosVec;
        this.transform.localPosition = pos;
        addPosVec = Vector3.zero;

        pos = this.transform.localPosition;

        float forwardLen = Mathf.Max(5, NowSpeed * 0.25f);
        float forwardProgress = Progress + (forwardLen / IngameStageManager.RouteLength);

        if(ArrivedPoint < routeList.Length-1)
        {
            int forwardRP;
            Vector3 nextPos = IngameSingletonBase<IngameStageManager>.Instance.PointOnPath(out forwardRP, forwardProgress, ArrivedPoint);
            var offDir = routeList[forwardRP].RotNext * MoveTargetOffset;
            nextPos += offDir;
            var forwardDir = (nextPos - pos).normalized;
            var rot1 = MathUtil.LookRotationOnYAxis(moveDir)* MathUtil.LookRotationOnXAxis(moveDir);
            var rot2 = MathUtil.LookRotationOnYAxis(forwardDir) * MathUtil.LookRotationOnXAxis(forwardDir);
            var rot = Quaternion.RotateTowards(rot1, rot2, Time.deltaTime * 120);
            moveDir = rot * Vector3.forward;
            pos += moveDir * len;
        }
        else
        {
            moveDir = routeList[ArrivedPoint].DirNext;
            pos += moveDir * len;
        }

        this.transform.localPosition = pos;

        this.Progress = IngameSingletonBase<IngameStageManager>.Instance.GetProgress(this.transform.localPosition, ArrivedPoint);
        UpdateArrivedPointLoop();
    }

    /// <summary>
    /// Turns only around the vertical axis toward the flattened PostureTargetDir. It returns when
    /// that direction is nearly zero, because LookRotation needs a non-zero vector.
    /// </summary>
    void CtrlYRotation(){
        Quaternion rot = Quaternion.identity;
        Vector3 dir = Vector3.zero;
        dir = PostureTargetDir;
        dir.y = 0;
        if(dir.sqrMagnitude <= 0.0001f){
            return;
        }
        dir.Normalize();
        rot = Quaternion.LookRotation(dir);

        float da = MoveDirTurnSpeed;
        if(da < 10){
            da = 10;
        }
        this.transform.localRotation = Quaternion.RotateTowards(this.transform.localRotation, rot, da * Time.deltaTime);
    }

    private float oldTurnMax;
    /// <summary>
    /// The target direction runs from MoveCtrlPos to SpeedCtrlPos, flattened. Player input adds
    /// 0.15 of PlayerCtrlVector, rotated into the current segment's frame.
    /// </summary>
    void CtrlPosture(){
        Vector3 tDir = SpeedCtrlPos - MoveCtrlPos;
        tDir.y = 0;
        tDir.Normalize();
        PostureTargetDir = tDir;

        Vector3 fDir = transform.forward;
        Vector3 tDir2 = PostureTargetDir;
        Vector3 playerCtrlOffset = routeList[ArrivedPoint].RotNext * PlayerCtrlVector * 0.15f;
        tDir2 += playerCtrlOffset;
        fDir.y = tDir2.y = 0;
        fDir.Normalize();
        tDir2.Normalize();
        Vector3 c = Vector3.Cross(fDir, tDir2);
        float a = Vector3.Angle(fDir, tDir2);
        // The signed turn is 0.04 per degree, so 25° gives 1.0. The sign comes from the cross
        // product's y, giving negative for one side.
        float t = a * 0.04f;
        if(c.y < 0){
            t = -t;
        }

        // The turn value eases back toward smaller magnitudes at twice the rate (30) it uses to
        // grow (15). After clamping to [-1, 1], posture x also shrinks faster (15) than it grows
        // (5).
        if(Mathf.Abs(t) < Mathf.Abs(oldTurnMax)){
            t = Mathf.Lerp(oldTurnMax, t, Time.deltaTime * MaxTrd * 2);
        }else{
            t = Mathf.Lerp(oldTurnMax, t, Time.deltaTime * MaxTrd);
        }
        t = Mathf.Min(Mathf.Max(t, -1f), 1f);
        if(Mathf.Abs(t) < Mathf.Abs(movePosture.x)){
            movePosture.x = Mathf.Lerp(movePosture.x, t, Time.deltaTime * MaxTrd);
        }else{
            movePosture.x = Mathf.Lerp(movePosture.x, t, Time.deltaTime * 5);
        }

        Vector3 moveDir = MoveDir;
        moveDir += playerCtrlOffset;
        float incr = AccelForce / 2;
        // Pitch posture ramps 2 units per second while the adjusted heading's y exceeds ±0.1,
        // otherwise eases toward 0. It is then clamped to ±0.4.
        if(moveDir.y > 0.1f){
            movePosture.y += incr * Time.deltaTime;
        }else if(moveDir.y < -0.1f){
            movePosture.y -= incr * Time.deltaTime;
        }else{
            movePosture.y = Mathf.Lerp(movePosture.y, 0, Time.deltaTime * 8);
        }
        this.movePosture.y = Mathf.Min(Mathf.Max(this.movePosture.y, -0.4f), 0.4f);
        this.Fannel.Anim.SetDirection(movePosture);

        // Stored for smoothing on the next call; ResetPosture zeroes it.
        oldTurnMax = t;
    }

    /// <summary>
    /// Offsets accumulate until the next Move applies and clears them.
    /// </summary>
    public void AddPos(Vector3 vec){
        this.addPosVec += vec;
    }

    public void ResetPosture(){
        movePosture = Vector2.zero;
        oldTurnMax = 0;
    }

    /// <summary>
    /// Only the goal flag and route index are reset; Progress, CurrentBlock and position keep their
    /// values.
    /// </summary>
    public void ResetMove(){
        IsGoal = false;
        ArrivedPoint = 0;
    }

    /// <summary>
    /// Expresses the position relative to warpEndPos, rotates it, and re-anchors it at
    /// warpStartPos. Heading and posture target get the same rotation. Progress is then recomputed
    /// against segment 0 before the arrival check runs.
    /// </summary>
    public void Warp(Vector3 warpStartPos, Vector3 warpEndPos, Quaternion rot){
        Vector3 lpos = this.transform.localPosition - warpEndPos;
        lpos = rot * lpos;
        this.transform.localPosition = warpStartPos + lpos;
        this.transform.localRotation = this.transform.localRotation * rot;
        moveDir = rot * moveDir;
        PostureTargetDir = rot * PostureTargetDir;
        ArrivedPoint = 0;

        //ラップとまたぎ二重対策
        this.Progress = IngameSingletonBase<IngameStageManager>.Instance.GetProgress(this.transform.localPosition, 0);
        UpdateArrivedPointLoop();
    }
}
