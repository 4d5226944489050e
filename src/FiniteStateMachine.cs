using System.Collections.Generic;

/// <summary>
/// State machine ticked by its owner. Each tick checks the any-state transitions in the order they
/// were made, then the current state's own transitions, takes the first that holds, and then runs
/// the current state's OnUpdate. In the end state only its exit condition is checked, and it leads
/// back to the default state.
/// </summary>
public class FiniteStateMachine
{
    private class Transition
    {
        public FSMState from;
        public FSMState to;
        public FSMState[] excludedStates;
        public IFSMTransitionCondition condition;
    }

    private List<FSMState> m_States = new List<FSMState>();
    private List<Transition> m_Transitions = new List<Transition>();
    private List<Transition> m_AnyStateTransitions = new List<Transition>();

    private FSMState m_DefaultState;
    private FSMState m_EndState;
    private IFSMTransitionCondition m_EndStateExitCondition;
    private FSMState m_CurrentState;

    public void AddState(FSMState state)
    {
        if (!m_States.Contains(state))
        {
            m_States.Add(state);
        }
    }

    public void CreateFSMStateToAnotherFSMStateTransition(FSMState from, FSMState to, IFSMTransitionCondition condition)
    {
        m_Transitions.Add(new Transition { from = from, to = to, excludedStates = new FSMState[0], condition = condition });
    }

    public void CreateAnyFSMStateToFSMStateTransition(FSMState to, IFSMTransitionCondition condition)
    {
        CreateAnyFSMStateToFSMStateTransition(to, new FSMState[0], condition);
    }

    /// <summary>
    /// The transition is not taken while the current state is one of excludedStates.
    /// </summary>
    public void CreateAnyFSMStateToFSMStateTransition(FSMState to, FSMState[] excludedStates, IFSMTransitionCondition condition)
    {
        m_AnyStateTransitions.Add(new Transition { from = null, to = to, excludedStates = excludedStates, condition = condition });
    }

    public void SetDefaultState(FSMState state)
    {
        m_DefaultState = state;
    }

    public void SetEndState(FSMState state, IFSMTransitionCondition exitCondition)
    {
        m_EndState = state;
        m_EndStateExitCondition = exitCondition;
    }

    public void OnInitialize()
    {
        m_CurrentState = m_DefaultState;
        m_CurrentState.OnEnter();
    }

    public void OnUpdate()
    {
        if (m_CurrentState == m_EndState)
        {
            if (m_EndStateExitCondition.CheckCondition())
            {
                ChangeState(m_DefaultState);
            }
        }
        else
        {
            Transition transition = FindTransition(m_AnyStateTransitions);
            if (transition == null)
            {
                transition = FindTransition(m_Transitions);
            }
            if (transition != null)
            {
                ChangeState(transition.to);
            }
        }

        m_CurrentState.OnUpdate();
    }

    public void OnRestart()
    {
        ChangeState(m_DefaultState);
    }

    public string OutputCurrentStateName()
    {
        return m_CurrentState.GetType().Name;
    }

    private Transition FindTransition(List<Transition> transitions)
    {
        for (int i = 0; i < transitions.Count; i++)
        {
            Transition transition = transitions[i];
            bool fromHere = transition.from == null ? System.Array.IndexOf(transition.excludedStates, m_CurrentState) < 0 : transition.from == m_CurrentState;
            if (fromHere && transition.to != m_CurrentState && transition.condition.CheckCondition())
            {
                return transition;
            }
        }
        return null;
    }

    private void ChangeState(FSMState state)
    {
        m_CurrentState.OnExit();
        m_CurrentState = state;
        m_CurrentState.OnEnter();
    }
}
