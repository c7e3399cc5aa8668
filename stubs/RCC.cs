// Stand-in for the RCC vehicle-physics asset: its settings, camera, car controller and UI brake,
// with the fields the game sets and reads. No vehicle physics.
using UnityEngine;

public class RCC_Settings
{
    public static readonly RCC_Settings Instance = new RCC_Settings();
    public bool useAccelerometerForSteering, useSteeringWheelForSteering;
}

public class RCC_Camera : MonoBehaviour
{
    public enum CameraMode { ORBIT }
    public CameraMode cameraMode;
}

public class RCC_CarControllerV3 : MonoBehaviour
{
    public float brakeTorque;
}

/// <summary>
/// The on-screen brake.
/// </summary>
public class RCC_UIController : MonoBehaviour
{
    public bool pressing;
}
