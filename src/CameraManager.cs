using Cinemachine;
using UnityEngine;

/// <summary>
/// The game camera rig: the virtual camera that frames the players, the target group every player
/// character joins, and the rendering camera.
/// </summary>
public class CameraManager : MonoBehaviour
{
    public static CameraManager Instance;

    public CinemachineVirtualCamera virtualCamera;
    public CinemachineTargetGroup targetGroup;
    public Camera camera;

    void Awake()
    {
        Instance = this;
    }
}
