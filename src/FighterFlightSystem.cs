using System;
using UnityEngine;

/// <summary>
/// Flies the player's jet by setting its transform, like AIFighterFlightSystem. Speeds are in km/h.
/// Pitch and roll inputs act as a stick held where it was left, clamped to [-1, 1]; each input
/// turns the jet at up to its max turn speed in degrees per second.
/// </summary>
public class FighterFlightSystem : MonoBehaviour
{
    public float flightMinSpeed = 150f;
    public float flightCruisingSpeed = 600f;
    public float flightMaxSpeed = 2000f;
    public float pitchMaxSpeed = 60f;
    public float yawMaxSpeed = 30f;
    public float rollMaxSpeed = 90f;
    public float accelerationRate = 0.5f;
    public float decelerationRate = 1f;

    private float m_SpeedControlInput;
    private float m_YawInput;
    private float m_PitchInput;
    private float m_RollInput;
    private float m_CurrentFlightSpeed;

    /// <summary>
    /// Raised every physics step with the throttle (the positive part of the speed input) and the
    /// brake (its negative part, as a positive number).
    /// </summary>
    public event Action<float, float> Throttle_Brake_Event;

    public event Action Collision_Event;

    public float CurrentFlightSpeed { get { return m_CurrentFlightSpeed; } }

    private void Start()
    {
        m_CurrentFlightSpeed = flightCruisingSpeed;
    }

    public void FlightSystemInterface(float speedControlInput, float yawInput, float pitchInput, float rollInput)
    {
        m_SpeedControlInput = speedControlInput;
        m_YawInput = yawInput;
        m_PitchInput = Mathf.Clamp(pitchInput, -1f, 1f);
        m_RollInput = Mathf.Clamp(rollInput, -1f, 1f);
    }

    private void FixedUpdate()
    {
        // Positive input heads for max speed, negative for min speed, none back to cruise.
        if (m_SpeedControlInput > 0)
        {
            m_CurrentFlightSpeed = Mathf.Lerp(m_CurrentFlightSpeed, flightMaxSpeed, Time.deltaTime * accelerationRate);
        }
        else if (m_SpeedControlInput < 0)
        {
            m_CurrentFlightSpeed = Mathf.Lerp(m_CurrentFlightSpeed, flightMinSpeed, Time.deltaTime * decelerationRate);
        }
        else
        {
            m_CurrentFlightSpeed = Mathf.Lerp(m_CurrentFlightSpeed, flightCruisingSpeed, Time.deltaTime * (decelerationRate * 0.75f));
        }

        // Positive pitch raises the nose, positive yaw turns right and positive roll banks right.
        Quaternion turn = Quaternion.Euler(-m_PitchInput * pitchMaxSpeed * Time.deltaTime,
                                           m_YawInput * yawMaxSpeed * Time.deltaTime,
                                           -m_RollInput * rollMaxSpeed * Time.deltaTime);
        transform.rotation = transform.rotation * turn;
        transform.position = transform.position + transform.forward * m_CurrentFlightSpeed * Time.deltaTime * AIFighterFlightSystem.KMPH_To_MPS;

        SafeEvent.Invoke(Throttle_Brake_Event, Mathf.Max(m_SpeedControlInput, 0f), Mathf.Max(-m_SpeedControlInput, 0f));
    }

    private void OnCollisionEnter(Collision collisionInfo)
    {
        SafeEvent.Invoke(Collision_Event);
    }
}
