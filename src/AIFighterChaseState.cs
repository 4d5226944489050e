/*
 * Chase behaviour: each frame it steers toward a point 10 units behind the current target, in the
 * target's local space, with the first argument at full 1. The aim system must keep a target
 * throughout the state, since that target's transform is read every frame.
 */
using UnityEngine;


public class AIFighterChaseState : AIFighterFSMState
{


    public AIFighterChaseState(AIFighterCenterControlSystem aiFighterCenterControlSystem) : base(aiFighterCenterControlSystem)
    {
    }


    public override void OnEnter()
    {
        m_AIFighterFlightSystem = m_AIFighterCenterControlSystem.AIFighterFlightSystem;
        m_AIFighterAimSystem = m_AIFighterCenterControlSystem.AIFighterAimSystem;
    }


    public override void OnUpdate()
    {
        GameObject target = m_AIFighterAimSystem.singleTargetStateInfo.target;


        Vector3 offsetPos = Vector3.back * 10.0f;
        Vector3 followTargetPointPos = target.transform.TransformPoint(offsetPos);


        m_AIFighterFlightSystem.FlightSystemInterface(1.0f, 1.0f, 1.0f, 0.3f, followTargetPointPos);
    }


    public override void OnExit()
    {
        m_AIFighterFlightSystem = null;
        m_AIFighterAimSystem = null;
    }


    // system
    private AIFighterFlightSystem m_AIFighterFlightSystem;


    private AIFighterAimSystem m_AIFighterAimSystem;
}
