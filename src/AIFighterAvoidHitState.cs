/*
 * Collision-avoidance behaviour: on entry it fixes an escape point from the sensor system, then
 * each frame steers toward it with the first argument at -1. The second and third arguments are
 * doubled when the ground is ahead or a hit is already happening. On exit it clears all three
 * hazard flags read by the any-to-avoid-hit test, so that test stays false until the sensors raise
 * a flag again.
 */
using UnityEngine;


public class AIFighterAvoidHitState : AIFighterFSMState
{


    public AIFighterAvoidHitState(AIFighterCenterControlSystem aiFighterCenterControlSystem) : base(aiFighterCenterControlSystem)
    {
    }


    public override void OnEnter()
    {
        m_AIFighterFlightSystem = m_AIFighterCenterControlSystem.AIFighterFlightSystem;
        m_AIFighterSensorSystem = m_AIFighterCenterControlSystem.AIFighterSensorSystem;


        // The escape point is taken once per entry and is not refreshed while the state runs.
        m_AvoidHitUnitPos = m_AIFighterSensorSystem.GetAvoidHitPos();
    }


    public override void OnUpdate()
    {
        if (m_AIFighterSensorSystem.WillHitGround == true || m_AIFighterSensorSystem.IsHitSomething == true)
        {
            m_AIFighterFlightSystem.FlightSystemInterface(-1.0f, 2.0f, 2.0f, 1.0f, m_AvoidHitUnitPos);
        }
        else
        {
            m_AIFighterFlightSystem.FlightSystemInterface(-1.0f, 1.0f, 1.0f, 1.0f, m_AvoidHitUnitPos);
        }



        Debug.DrawLine(m_AIFighterSensorSystem.transform.position, m_AvoidHitUnitPos, Color.blue);
    }



    public override void OnExit()
    {
        m_AIFighterSensorSystem.WillHitUnit = false;
        m_AIFighterSensorSystem.WillHitGround = false;
        m_AIFighterSensorSystem.IsHitSomething = false;


        m_AIFighterSensorSystem = null;
        m_AIFighterFlightSystem = null;




        m_AvoidHitUnitPos = Vector3.zero;
    }


    private AIFighterFlightSystem m_AIFighterFlightSystem;


    // avoid hit
    private AIFighterSensorSystem m_AIFighterSensorSystem;
    private Vector3 m_AvoidHitUnitPos;
}
