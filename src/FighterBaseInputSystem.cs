/*
 * Gives input sources a common shape: four axis values read through properties, plus public Action
 * delegates for weapons, targeting, camera and map actions.
 */
using UnityEngine;

public abstract class FighterBaseInputSystem : MonoBehaviour
{
    public System.Action<bool> MachineGunEvent;
    public float SpeedControlInput { get; set; }
    public float YawInput { get; set; }
    public float PitchInput { get; set; }
    public float RollInput { get; set; }
    public System.Action LaunchMissileEvent;
    public System.Action ChangeTargetEvent;
    public System.Action ChangeMissileTypeEvent;
    public System.Action ChangeCameraViewEvent;
    public System.Action ChangeMapEvent;
}
