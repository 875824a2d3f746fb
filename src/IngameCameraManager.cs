/// <summary>
/// Tracks which of three serialized in-game cameras (player, fixed, direction) is live, and exposes
/// each of them plus a UI camera. ChangeCurrentCamera is the only writer of CurrentCameraType and
/// CurrentCamera. It sets both, activates the chosen camera's game object and deactivates the other
/// two, so after a valid call exactly one of the three is active. SetPlayerCameraTarget writes
/// straight to the player camera, whichever camera is current.
/// </summary>
public class IngameCameraManager : IngameSingletonBase<IngameCameraManager>
{
  public enum GameCamera
  {
    Player,
    Fixed,
    Direction
  }

  public GameCamera CurrentCameraType
  {
    get; private set;
  }

  public IngameCameraBase CurrentCamera
  {
    get; private set;
  }

  public IngamePlayerCamera PlayerCamera
  {
    get { return _playerCamera; }
  }

  [UnityEngine.SerializeField]
  private IngamePlayerCamera _playerCamera;

  public IngameFixedCamera FixedCamera
  {
    get { return _fixedCamera; }
  }

  [UnityEngine.SerializeField]
  private IngameFixedCamera _fixedCamera;

  public IngameAnimationCamera DirectionCamera
  {
    get { return _directionCamera; }
  }

  [UnityEngine.SerializeField]
  private IngameAnimationCamera _directionCamera;

  public IngameCameraBase UICamera
  {
    get { return _uiCamera; }
  }

  [UnityEngine.SerializeField]
  private IngameCameraBase _uiCamera;

  public void ChangeCurrentCamera(IngameCameraManager.GameCamera cameraKind)
  {
    switch (cameraKind)
    {
      case GameCamera.Player:
        CurrentCameraType = GameCamera.Player;
        CurrentCamera = PlayerCamera;
        PlayerCamera.gameObject.SetActive(true);
        DirectionCamera.gameObject.SetActive(false);
        FixedCamera.gameObject.SetActive(false);
        // Every branch resets the player camera's shake to None, including the two that switch the
        // player camera off.
        PlayerCamera.SetShake(IngameDefs.CameraShakeType.None);
        break;
      case GameCamera.Fixed:
        CurrentCameraType = GameCamera.Fixed;
        CurrentCamera = FixedCamera;
        PlayerCamera.gameObject.SetActive(false);
        FixedCamera.gameObject.SetActive(true);
        DirectionCamera.gameObject.SetActive(false);
        PlayerCamera.SetShake(IngameDefs.CameraShakeType.None);
        break;
      case GameCamera.Direction:
        CurrentCameraType = GameCamera.Direction;
        CurrentCamera = DirectionCamera;
        PlayerCamera.gameObject.SetActive(false);
        FixedCamera.gameObject.SetActive(false);
        DirectionCamera.gameObject.SetActive(true);
        PlayerCamera.SetShake(IngameDefs.CameraShakeType.None); 
        break;
      // A value outside the three names changes nothing: the type, the reference and the active
      // objects stay as they were.
      default:
        break;
    }
  }

  /// <summary>
  /// 哪个カメラがアクティブであろうと
  /// 常時プレイヤーを入れ替えたいので低レベルに実行
  /// </summary>
  public void SetPlayerCameraTarget(ActorPlayer target)
  {
    PlayerCamera.TargetPlayer = target;
  }
}
