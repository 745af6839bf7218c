// Stand-in for the car-controller asset, which cannot be had here: the vehicle and the follow camera
// with the members that the game's scripts set. No driving physics; the example places the vehicle.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    /// <summary>Whether the player may drive the vehicle.</summary>
    public bool canControl;
}

public class RCC_Camera : MonoBehaviour
{
    /// <summary>The vehicle that the camera follows.</summary>
    public Transform playerCar;
}
