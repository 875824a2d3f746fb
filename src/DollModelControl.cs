/*
 * Lets the player move a doll model on screen. A one-finger drag raises or lowers TargetTrans and
 * turns it around the vertical axis, a two-finger pinch rescales it, and a press shorter than 0.2
 * seconds is passed to DollDetailReference.ClickDollTapEvent. Update does nothing until
 * TargetTrans is assigned, then sends touch input through the Start/Continue/End methods, and
 * DraggingState records which gesture is active. PreviousTouchCount tells the first multi-touch
 * frame from later ones. Height is always clamped to PosYMinMax times the current scale, so
 * SetScale and SetYScroll keep the model within a range that grows with its size.
 */
using UnityEngine;

public class DollModelControl : MonoBehaviour {




    [SerializeField]
    private DollDetail _DollDetailReference;
    public Transform TargetTrans{get;set;}
    public DollDetail DollDetailReference  {
        get
        {
            return _DollDetailReference;
        }
    }
        
    

    
    /// <summary>
    /// Input.touchCount from the previous frame; a value below 2 marks the current multi-touch
    /// frame as the start of a pinch.
    /// </summary>
    private int PreviousTouchCount;

    /// <summary>
    /// StartTap sets Single, StartMultiTap sets Multitouch, and EndTap or EndMultiTap set None;
    /// ContinueTap and ContinueMultiTap act only in their matching state.
    /// </summary>
    public DraggingStates DraggingState{get;set;}
    
    
    private float CurrentScrollValue {
        get;
        set;
    }
    
    
    private float TapStartTime;
    private Vector3 PreviousTapPosition;

    /// <summary>
    /// Fingers are tracked by fingerId rather than by array index, since the order of Input.touches
    /// can change between frames.
    /// </summary>
    private int MultiTapFingerA, MultiTapFingerB;
    private Vector2 PreviousTapPositionA, PreviousTapPositionB;
    
    
    /// <summary>
    /// Bounds on local y, multiplied by the current scale before use: at scale 2 the allowed range
    /// becomes -3 to 0.
    /// </summary>
    [SerializeField]
    private Vector2 _PosYMinMax = new Vector2( -1.5f, 0.0f );
    /// <summary>
    /// Bounds on the uniform local scale, applied in SetScale.
    /// </summary>
    [SerializeField]
    private Vector2 _ScaleMinMax = new Vector2( 0.7f, 5.0f );

	
    
    public Vector2 PosYMinMax
    {
        get
        {
            return _PosYMinMax;
        }
    }
    
    public Vector2 ScaleMinMax
    {
        get
        {
            return _ScaleMinMax;
        }
    }

    
    public enum DraggingStates
    {
        None = 0,
        Single = 1,
        Multitouch = 2,
    }

    

	// Update is called once per frame
	void Update () {
        if( TargetTrans == null )
        {
            return;
        }

        UpdateTouch();
	}
    /// <summary>
    /// Mouse counterpart of UpdateTouch: button 0 drives the same tap methods, and each wheel step
    /// adds 0.2 times its delta to the scale.
    /// </summary>
    void UpdateMouse()
    {
        if( Input.GetMouseButtonDown( 0 ) )
        {
            StartTap( Input.mousePosition );
        }
        else if( Input.GetMouseButton( 0 ) )
        {
            ContinueTap( Input.mousePosition );
        }
        else if( Input.GetMouseButtonUp( 0 ) )
        {
            EndTap();
        }
        
        SetScale( Input.mouseScrollDelta.y * 0.2f );
    }
    void UpdateTouch()
    {
        if( Input.touchCount > 1 )
        {
            if( PreviousTouchCount < 2 )
            {
                // This frame becomes the starting point of the pinch, so no scale change is
                // applied until the next frame.
                StartMultiTap();
            }
            else
            {
                ContinueMultiTap();
            }
        }
        else if( Input.touchCount == 1 )
        {
            var currentTouch = Input.touches[0];
            // When a pinch drops to one finger, that finger has not just begun, so ContinueTap is
            // reached while DraggingState is still Multitouch and ignores it; a drag needs a new
            // finger down.
            if( currentTouch.phase == TouchPhase.Began )
            {
                StartTap( currentTouch.position );
            }
            else
            {
                ContinueTap( currentTouch.position );
            }
        }
        else 
        {
            // This runs once when a single drag ends, so the tap test compares against the last
            // StartTap time. A short press is reported once.
            if( DraggingState == DraggingStates.Single )
            {
                // After a pinch the state is Multitouch or None, so lifting the last finger then
                // gives no tap.
                EndTap();
            }
        }
        
        

        PreviousTouchCount = Input.touchCount;
    }

    void StartTap(Vector3 _pos)
    {
        DraggingState = DraggingStates.Single;
        
        PreviousTapPosition = _pos;
        // Unscaled time keeps the tap test working while Time.timeScale is changed or zero.
        TapStartTime = Time.unscaledTime;
    }
    void ContinueTap( Vector3 _pos )
    {
        if( DraggingState != DraggingStates.Single )
        {
            return;
        }
        
        // Movement since the last frame, so each frame applies only the new part of the drag.
        var offset = _pos - PreviousTapPosition;
        
        // A one-inch drag moves the doll 0.5 units up or down and rotates it 60 degrees; 100 dpi
        // is assumed where the density is unknown and Screen.dpi is 0.
        SetYScroll( offset.y / (Screen.dpi > 0 ? Screen.dpi : 100f) * 0.5f );
        // Dragging one inch to the right gives -60 degrees in SetXRotation.
        SetXRotation( offset.x / (Screen.dpi > 0 ? Screen.dpi : 100f) );
        
        
        
        PreviousTapPosition = _pos;
    }
    void EndTap()
    {
        DraggingState = DraggingStates.None;

        // Only the time since StartTap is checked, not the distance, so a quick drag shorter than
        // 0.2 seconds also counts as a tap.
        if( Time.unscaledTime - TapStartTime < 0.2f 
            && DollDetailReference != null )
        {
            //タップ処理を実行
            DollDetailReference.ClickDollTapEvent();
        }
    }
    
    
    
    void StartMultiTap()
    {
        DraggingState = DraggingStates.Multitouch;
        
        MultiTapFingerA = Input.touches[0].fingerId;
        PreviousTapPositionA = Input.touches[0].position;
        MultiTapFingerB = Input.touches[1].fingerId;
        PreviousTapPositionB = Input.touches[1].position;
    }
    void ContinueMultiTap()
    {
        if( DraggingState != DraggingStates.Multitouch )
        {
            return;
        }
        
        
        
        Touch touchA= new Touch(), touchB = new Touch();
        // If either tracked finger has lifted, the pinch stops and stays stopped until fewer than
        // two touches are seen and then two again.
        if( !TryGetFinger( MultiTapFingerA, ref touchA ) || !TryGetFinger( MultiTapFingerB, ref touchB ) )
        {
            EndMultiTap();
            return;
        }
        
        
        
        var prevDistance = (PreviousTapPositionA - PreviousTapPositionB).magnitude;
        var currentDistance = (touchA.position - touchB.position).magnitude;
        // Change in finger spread in inches, used directly as a scale delta: at 160 dpi, fingers
        // moving 80 pixels further apart add 0.5 to the scale.
        var stretch = (currentDistance - prevDistance) / (Screen.dpi > 0 ? Screen.dpi : 100f);
        
        
        
        SetScale( stretch );
        
        
        
        PreviousTapPositionA = touchA.position;
        PreviousTapPositionB = touchB.position;
    }
    void EndMultiTap()
    {
        DraggingState = DraggingStates.None;
    }
    
    
     
    
    /// <summary>
    /// Copies the touch whose fingerId matches into _touchRet and returns true; _touchRet is left
    /// unchanged when no touch matches.
    /// </summary>
    bool TryGetFinger( int _fingerID, ref Touch _touchRet )
    {
        for( int i = 0; i < Input.touchCount; i++ )
        {
            if( Input.touches[i].fingerId == _fingerID )
            {
                _touchRet = Input.touches[i];
                return true;
            }
        }
        return false;
    }
    
    
    
    
    void SetScale( float _deltaScale )
    {
        float prevScale = TargetTrans.localScale.x;
        // The change is added, not multiplied, so the same pinch changes a small model by a larger
        // share of its size than a large one.
        float newScale = prevScale + _deltaScale;

        if( newScale > ScaleMinMax.y )
        {
            newScale = ScaleMinMax.y;
        }
        if( newScale < ScaleMinMax.x )
        {
            newScale = ScaleMinMax.x;
        }
        TargetTrans.localScale = Vector3.one * newScale;
        
        
        
        var targetPos = TargetTrans.localPosition;
        // Height is multiplied by the same ratio as the scale, so the model keeps its place
        // relative to its size: scale 1 to 2 moves y from -0.6 to -1.2.
        targetPos.y *= newScale / prevScale;
        // The bounds grow with the scale, so after a change in scale the height is clamped again
        // into the new range.
        if( targetPos.y > PosYMinMax.y * newScale )
        {
            targetPos.y = PosYMinMax.y * newScale;
        }
        if( targetPos.y < PosYMinMax.x * newScale )
        {
            targetPos.y = PosYMinMax.x * newScale;
        }
        TargetTrans.localPosition = targetPos;
    }
    void SetYScroll( float _deltaY )
    {
        var targetPos = TargetTrans.localPosition;
        targetPos.y += _deltaY;
        float scale = TargetTrans.localScale.x;
        // Uses the current scale, so the same drag can be stopped at a different height depending
        // on zoom.
        if( targetPos.y > PosYMinMax.y * scale )
        {
            targetPos.y = PosYMinMax.y * scale;
        }
        if( targetPos.y < PosYMinMax.x * scale )
        {
            targetPos.y = PosYMinMax.x * scale;
        }
        TargetTrans.localPosition = targetPos;
    }
    void SetXRotation( float _deltaX )
    {
        var targetRotate = TargetTrans.localRotation;
        // Multiplying on the left applies the turn around the parent's up axis, whatever tilt the
        // model already has.
        targetRotate = Quaternion.AngleAxis( -_deltaX * 60.0f, Vector3.up ) * targetRotate;
        TargetTrans.localRotation = targetRotate;
    }
}
