/*
 * Evasive weaving that alternates two phases. A 2-second turning phase aims at a point 10 units
 * ahead and slightly to one side with the first argument at 1. A 1-second straight phase aims dead
 * ahead with the first argument at 0. Each new turning phase flips the side, so the fighter
 * zigzags. The side flag persists across visits and is flipped again on exit.
 */
using UnityEngine;


public class AIFighterEvadeState : AIFighterFSMState
{


    public AIFighterEvadeState(AIFighterCenterControlSystem aiFighterCenterControlSystem) : base(aiFighterCenterControlSystem)
    {
    }


    public override void OnEnter()
    {
        m_AIFighterFlightSystem = m_AIFighterCenterControlSystem.AIFighterFlightSystem;


        m_ChangeDirection = true;
        // Entry always starts in a turning phase of m_ChangeDirectionInterval seconds, toward
        // whichever side m_IsDirectionRight currently holds.
        m_ChangeDirectionCurrentInterval = m_ChangeDirectionInterval;
        m_ChangeDirectionTimer = Time.time;
    }


    public override void OnUpdate()
    {
        // check change direction interval
        if (Time.time - m_ChangeDirectionTimer >= m_ChangeDirectionCurrentInterval)
        {
            // Trace from entry at t=0: the fighter turns to one side until 2 s, flies straight
            // until 3 s, then turns to the other side until 5 s. Only the switch into a turning
            // phase flips the side.
            m_ChangeDirection = !m_ChangeDirection;
            if (m_ChangeDirection == true)
            {
                m_ChangeDirectionCurrentInterval = m_ChangeDirectionInterval;
                m_IsDirectionRight = !m_IsDirectionRight;
            }
            else
            {
                m_ChangeDirectionCurrentInterval = m_NotChangeDirectionInterval;
            }
            m_ChangeDirectionTimer = Time.time;
        }


        Vector3 pos = Vector3.zero;
        if (m_ChangeDirection == true)
        {
            float right = 0.0f;
            if (m_IsDirectionRight == true)
            {
                right = 1.0f;
            }
            else
            {
                right = -1.0f;
            }
            // The point lies 10 units away, along a direction about 5.7° off the nose toward the
            // sideways axis. The sign picks the side.
            pos = m_AIFighterFlightSystem.transform.position + DirectionDistance * (m_AIFighterFlightSystem.transform.forward * DirectionDistance + right * Vector3.Cross(m_AIFighterFlightSystem.transform.forward, Vector3.up)).normalized;
            m_AIFighterFlightSystem.FlightSystemInterface(1.0f, 1.0f, 1.0f, 1.0f, pos);
        }
        else
        {
            // In the straight phase the point lies 10 units along the nose, so no turn is
            // requested.
            pos = m_AIFighterFlightSystem.transform.position + DirectionDistance * m_AIFighterFlightSystem.transform.forward;
            m_AIFighterFlightSystem.FlightSystemInterface(0.0f, 1.0f, 1.0f, 1.0f, pos);
        }
    }


    public override void OnExit()
    {
        m_AIFighterFlightSystem = null;
        m_ChangeDirectionCurrentInterval = 0.0f;
        m_ChangeDirectionTimer = 0.0f;
        m_ChangeDirection = true;
        // Because the side flag survives exit and is flipped here, the next evasion starts toward
        // the opposite side from the one last steered toward.
        m_IsDirectionRight = !m_IsDirectionRight;
    }


    private AIFighterFlightSystem m_AIFighterFlightSystem;
    
    
    /// <summary>
    /// Phase lengths in seconds, for the turning phase and the straight phase respectively.
    /// </summary>
    private float m_ChangeDirectionInterval = 2.0f;
    private float m_NotChangeDirectionInterval = 1.0f;
    private float m_ChangeDirectionCurrentInterval;
    private float m_ChangeDirectionTimer;
    private bool m_ChangeDirection = true;
    private bool m_IsDirectionRight;


    // direction
    private const float DirectionDistance = 10.0f;
}
