/*
 * Animates one colored particle that flies in a straight line across the UI from a start point to
 * a destination, then plays an arrival sound and removes itself. The caller first calls
 * SetTypeAndInitialPosition to choose the color and place the trail and the image. It then calls
 * Play to set the destination and duration and to activate the object. Update drives the flight
 * each frame on unscaled time, so it keeps moving while the time scale is zero.
 */
using UnityEngine;
using NORVIRIX;
using UnityEngine.UI;

public class PartsBullet : MonoBehaviour
{
    /// <summary>
    /// One color per BulletType; SetTypeAndInitialPosition copies the matching one into
    /// TargetColor.
    /// </summary>
    [SerializeField]
    private Color _HPColor;
    [SerializeField]
    private Color _ABColor;
    [SerializeField]
    private Color _SpeedColor;
    [SerializeField]
    private Color _WrestleColor;
    [SerializeField]
    private Color _ShootColor;
    [SerializeField]
    private Color _DefenceColor;
    [SerializeField]
    private Color _PartsLinkColor;
    [SerializeField]
    private Transform _TrailParent;
    [SerializeField]
    private Image _Image;
    [SerializeField]
    private Vector2 _DefaultImageSize;

    public Color HPColor { get { return _HPColor; } }
    public Color ABColor { get { return _ABColor; } }
    public Color SpeedColor { get { return _SpeedColor; } }
    public Color WrestleColor { get { return _WrestleColor; } }
    public Color ShootColor { get { return _ShootColor; } }
    public Color DefenceColor { get { return _DefenceColor; } }
    public Color PartsLinkColor { get { return _PartsLinkColor; } }

    public Transform TrailParent { get { return _TrailParent; } }
    public Image Image { get { return _Image; } }
    public Vector2 DefaultImageSize { get { return _DefaultImageSize; } }

    private Vector3 TargetPosition;
    private Vector3 InitialPosition;
    private float Distance;

    private float TargetTime;
    private float ElapsedTime;
    private Color TargetColor;
    private Color AlphaZeroColor;

    /// <summary>
    /// Lets the arrival sound play only on the first frame after the flight time has passed; the
    /// in-flight branch of Update sets it back to false.
    /// </summary>
    private bool ReachSoundPlayed = false;

    /// <summary>
    /// The trail and the image are placed separately because Update moves them separately, and
    /// InitialPosition is kept as the start point for Play and Update; any type without its own
    /// case gets the PartsLink color.
    /// </summary>
    public void SetTypeAndInitialPosition(PartsBulletManager.BulletType _type, Vector3 _pos)
    {
        switch(_type)
        {
            case PartsBulletManager.BulletType.HP:          TargetColor = HPColor;           break;
            case PartsBulletManager.BulletType.AB:          TargetColor = ABColor;           break;
            case PartsBulletManager.BulletType.Speed:       TargetColor = SpeedColor;        break;
            case PartsBulletManager.BulletType.Wrestle:     TargetColor = WrestleColor;      break;
            case PartsBulletManager.BulletType.Shoot:       TargetColor = ShootColor;        break;
            case PartsBulletManager.BulletType.Defence:     TargetColor = DefenceColor;      break;
            case PartsBulletManager.BulletType.PartsLink:
            default: TargetColor = PartsLinkColor; break;
        }

        TrailParent.localPosition = _pos;
        Image.transform.localPosition = _pos;

        InitialPosition = _pos;
    }

    /// <summary>
    /// 時間秒数かけて、目的地に飛んでいく。
    /// </summary>
    public void Play(Vector3 _destination, float _seconds)
    {
        TargetPosition = _destination;

        gameObject.SetActive(true);

        TargetTime = _seconds;

        ElapsedTime = 0f;

        Vector3 abc = TargetPosition - InitialPosition;

        Distance = abc.magnitude;

        // Subtracting PI/2 turns the image so its local up axis points along the flight path: for
        // a destination straight to the right, Atan2 gives 0 and the image is rotated by -90
        // degrees.
        float _rotation = Mathf.Atan2(abc.y, abc.x) - Mathf.PI / 2f;

        Image.transform.localRotation = Quaternion.AngleAxis(_rotation * Mathf.Rad2Deg, Vector3.forward);

        // The image starts fully transparent in the target color, so the fade in Update changes
        // only the alpha.
        AlphaZeroColor = TargetColor;
        AlphaZeroColor.a = 0.0f;

        Image.color = AlphaZeroColor;
    }

    void Update ()
    {
        // After the flight time the bullet stays hidden for three more seconds of unscaled time,
        // then destroys its own GameObject.
        if(ElapsedTime > TargetTime)
        {
            // Destroy 規定時間後にGameObjectは破棄される
            if(ElapsedTime > TargetTime + 3f)
            {
                Destroy(gameObject);
                return;
            }

            if(!ReachSoundPlayed)
            {
                ReachSoundPlayed = true;

                // SE再生
                PartsBulletManager.PlayReachedSE();
            }

            Image.color = Color.clear;

            ElapsedTime += Time.unscaledDeltaTime;

            return;
        }

        // _rate stays between 0 and 1 here because this branch only runs while ElapsedTime is at
        // most TargetTime.
        float _rate = ElapsedTime / TargetTime;

        TrailParent.transform.localPosition = Fade.Lerp(InitialPosition, TargetPosition, _rate, Easing.Linear);

        Image.transform.localPosition = Fade.Lerp(InitialPosition, TargetPosition, _rate, Easing.Linear);

        // 中盤ではアルファ値を１にして、終盤に向けて徐々にアルファを消すことで、飛んでいる様子を演出する
        float _alphaValue = (0.5f-Mathf.Abs(_rate - 0.5f))*5f; 

        // Worked values: at rate 0.1 the raw alpha is (0.5 - 0.4) * 5 = 0.5, at 0.2 it reaches 1,
        // it stays clamped at 1 up to 0.8, and at 0.9 it is back to 0.5, so the bullet fades in
        // over the first fifth of the flight and out over the last fifth.
        if(_alphaValue > 1f) _alphaValue = 1f;
        if(_alphaValue < 0f) _alphaValue = 0f;

        Image.color = Fade.Lerp(AlphaZeroColor, TargetColor, _alphaValue, Easing.Linear);

        ReachSoundPlayed = false;

        ElapsedTime += Time.unscaledDeltaTime;
    }
}
