/*
 * Builds and runs a finite state machine for one AI fighter. The states and transitions in the
 * machine depend on the chosen difficulty. Awake caches the sibling subsystems that states and
 * conditions reach through this object. Start builds the machine once, and Update advances it
 * every frame. When the object is enabled again later, for example when a pooled instance is
 * reused, the existing machine is restarted rather than rebuilt. ResetDifficultyMode rebuilds the
 * machine only when the new mode differs from the one the current machine was built with.
 */
using UnityEngine;

public class AIFighterCenterControlSystem : PoolItem
{
    public AIPatrolMode patrolMode;
    public float patrolAroundSpawner_MaxDistance = 1000f;

    public EnvironmentAreaSettings environmentAreaSettings;
    public AIFighterSpawner AIFighterSpawner;

    public AIDifficultyMode difficultyMode;
    /// <summary>
    /// Holds the mode the current machine was built with. FSMInitialize sets it, and
    /// ResetDifficultyMode compares against it to choose between a restart and a full rebuild.
    /// </summary>
    private AIDifficultyMode m_Previous_DifficultyMode;

    /// <summary>
    /// When true, Update copies the machine's current state name into the public currentState
    /// string every frame, so the state can be watched in the Inspector.
    /// </summary>
    public bool showCurrentState = false;
    public string currentState;

    /// <summary>
    /// These subsystem properties are public because every state and condition receives this object
    /// in its constructor and reaches the fighter's flight, aim, weapons, sensors, life and route
    /// tracking through it.
    /// </summary>
    public AIFighterFlightSystem AIFighterFlightSystem { get; set; }
    public AIFighterAimSystem AIFighterAimSystem { get; set; }
    public AIFighterMachineGunSystem AIFighterMachineGunSystem { get; set; }
    public AIFighterMissileSystem AIFighterMissileSystem { get; set; }
    public AIFighterSensorSystem AIFighterSensorSystem { get; set; }
    public AIFighterLifeSystem AIFighterLifeSystem { get; set; }
    public RouteProgressTracker RouteProgressTracker { get; set; }
    /// <summary>
    /// Set in FSMInitialize rather than Awake. It is replaced with a new instance whenever the
    /// difficulty changes after initialization.
    /// </summary>
    public FiniteStateMachine FiniteStateMachine { get; set; }

    /// <summary>
    /// Stays false until Start finishes. It separates the first setup, done by Start, from the
    /// later resets triggered by OnEnable.
    /// </summary>
    private bool m_HasBeenInit = false;

    private void Awake()
    {
        // GetComponent returns null for any subsystem missing from the GameObject. These lookups
        // run in Awake, so they are filled before Start builds the states that are handed this
        // object.
        AIFighterFlightSystem = GetComponent<AIFighterFlightSystem>();
        AIFighterAimSystem = GetComponent<AIFighterAimSystem>();
        AIFighterMachineGunSystem = GetComponent<AIFighterMachineGunSystem>();
        AIFighterMissileSystem = GetComponent<AIFighterMissileSystem>();
        AIFighterSensorSystem = GetComponent<AIFighterSensorSystem>();
        AIFighterLifeSystem = GetComponent<AIFighterLifeSystem>();
        RouteProgressTracker = GetComponent<RouteProgressTracker>();
    }


    /// <summary>
    /// On the first activation Unity calls OnEnable before Start. The flag check therefore leaves
    /// that first setup to Start, and only later re-enables restart the machine.
    /// </summary>
    private void OnEnable()
    {
        if (!m_HasBeenInit)
            return;

        ResetSettings();
    }


    void Start()
    {
        ResetSettings();
        m_HasBeenInit = true;
    }


    /// <summary>
    /// The first call builds the machine from difficultyMode. Every later call keeps the same
    /// states and transitions and only asks the machine to restart.
    /// </summary>
    private void ResetSettings()
    {
        if (!m_HasBeenInit)
        {
            FSMInitialize();
        }
        else
        {
            FiniteStateMachine.OnRestart();
        }
    }


    /// <summary>
    /// Update runs only after Start, so FiniteStateMachine is already built when it is used here.
    /// </summary>
    void Update()
    {
        if (showCurrentState)
            currentState = FiniteStateMachine.OutputCurrentStateName();

        FiniteStateMachine.OnUpdate();
    }

    /// <summary>
    /// The new mode is stored first, so if Start has not run yet, the first build picks it up.
    /// After initialization, passing the same mode as the current machine just restarts it, while a
    /// different mode discards it and builds a fresh one. For example, switching from Easy to Hard
    /// creates a new machine that has chase, attack and evade states.
    /// </summary>
    public void ResetDifficultyMode(AIDifficultyMode aiDifficultyMode)
    {
        difficultyMode = aiDifficultyMode;

        if (m_HasBeenInit)
        {
            if (m_Previous_DifficultyMode == aiDifficultyMode)
            {
                FiniteStateMachine.OnRestart();
            }
            else
            {
                FSMInitialize();
            }
        }
    }

    /// <summary>
    /// Any mode other than Easy or Medium falls through to the hard build. The Create method
    /// registers all states and transitions before OnInitialize is called on the finished machine.
    /// </summary>
    private void FSMInitialize()
    {
        FiniteStateMachine = new FiniteStateMachine();

        if (difficultyMode == AIDifficultyMode.Easy)
        {
            CreateEasyMode();
        }
        else if (difficultyMode == AIDifficultyMode.Medium)
        {
            CreateMediumMode();
        }
        else
        {
            CreateHardMode();
        }

        FiniteStateMachine.OnInitialize();

        m_Previous_DifficultyMode = difficultyMode;
    }

    /// <summary>
    /// Easy fighters only patrol, break off to avoid hits, and die. With no chase or attack states,
    /// they never engage a target.
    /// </summary>
    private void CreateEasyMode()
    {
        AIFighterPatrolState AIFighterPatrolState = new AIFighterPatrolState(this);
        AIFighterAvoidHitState AIFighterAvoidHitState = new AIFighterAvoidHitState(this);
        AIFighterDieState AIFighterDieState = new AIFighterDieState(this);

        FiniteStateMachine.AddState(AIFighterPatrolState);
        FiniteStateMachine.AddState(AIFighterAvoidHitState);
        FiniteStateMachine.AddState(AIFighterDieState);

        // When its condition holds, avoid-hit returns to patrol, not to whichever state came
        // before it.
        FiniteStateMachine.CreateFSMStateToAnotherFSMStateTransition(AIFighterAvoidHitState,
                                                                    AIFighterPatrolState,
                                                                    new AIFighterAvoidHitUnitToPatrolCondition(this));

        // This any-state rule into avoid-hit passes the die state in its array argument. The rule
        // into die passes no array.
        FiniteStateMachine.CreateAnyFSMStateToFSMStateTransition(AIFighterAvoidHitState,
                                                                new FSMState[] { AIFighterDieState },
                                                                new AIFighterAnyToAvoidHitCondition(this));

        FiniteStateMachine.CreateAnyFSMStateToFSMStateTransition(AIFighterDieState,
                                                                 new AIFighterAnyToDieCondition(this));

        // Patrol is the starting state. Die is marked as the end state and has its own exit
        // condition.
        FiniteStateMachine.SetDefaultState(AIFighterPatrolState);
        FiniteStateMachine.SetEndState(AIFighterDieState, new AIFighterDieToExitCondition(this));
    }

    /// <summary>
    /// Medium adds chase and attack states, linked to patrol and to each other in both directions,
    /// plus a direct patrol-to-attack transition. Avoid-hit and die are wired the same way as in
    /// easy mode.
    /// </summary>
    private void CreateMediumMode()
    {
        AIFighterPatrolState AIFighterPatrolState = new AIFighterPatrolState(this);
        AIFighterChaseState AIFighterChaseState = new AIFighterChaseState(this);
        AIFighterAttackState AIFighterAttackState = new AIFighterAttackState(this);
        AIFighterAvoidHitState AIFighterAvoidHitState = new AIFighterAvoidHitState(this);
        AIFighterDieState AIFighterDieState = new AIFighterDieState(this);

        FiniteStateMachine.AddState(AIFighterPatrolState);
        FiniteStateMachine.AddState(AIFighterChaseState);
        FiniteStateMachine.AddState(AIFighterAttackState);
        FiniteStateMachine.AddState(AIFighterAvoidHitState);
        FiniteStateMachine.AddState(AIFighterDieState);

        FiniteStateMachine.CreateFSMStateToAnotherFSMStateTransition(AIFighterPatrolState,
                                                                     AIFighterChaseState,
                                                                     new AIFighterPatrolToChaseCondition(this));
        FiniteStateMachine.CreateFSMStateToAnotherFSMStateTransition(AIFighterPatrolState,
                                                                     AIFighterAttackState,
                                                                    new AIFighterPatrolToAttackCondition(this));

        FiniteStateMachine.CreateFSMStateToAnotherFSMStateTransition(AIFighterChaseState,
                                                                    AIFighterAttackState,
                                                                    new AIFighterChaseToAttackCondition(this));

        FiniteStateMachine.CreateFSMStateToAnotherFSMStateTransition(AIFighterChaseState,
                                                                    AIFighterPatrolState,
                                                                    new AIFighterChaseToPatrolCondition(this));

        FiniteStateMachine.CreateFSMStateToAnotherFSMStateTransition(AIFighterAttackState,
                                                                    AIFighterChaseState,
                                                                    new AIFighterAttackToChaseCondition(this));

        FiniteStateMachine.CreateFSMStateToAnotherFSMStateTransition(AIFighterAttackState,
                                                                    AIFighterPatrolState,
                                                                    new AIFighterAttackToPatrolCondition(this));

        FiniteStateMachine.CreateFSMStateToAnotherFSMStateTransition(AIFighterAvoidHitState,
                                                                    AIFighterPatrolState,
                                                                    new AIFighterAvoidHitUnitToPatrolCondition(this));

        FiniteStateMachine.CreateAnyFSMStateToFSMStateTransition(AIFighterAvoidHitState,
                                                                new FSMState[] { AIFighterDieState },
                                                                new AIFighterAnyToAvoidHitCondition(this));

        FiniteStateMachine.CreateAnyFSMStateToFSMStateTransition(AIFighterDieState,
                                                                 new AIFighterAnyToDieCondition(this));

        FiniteStateMachine.SetDefaultState(AIFighterPatrolState);
        FiniteStateMachine.SetEndState(AIFighterDieState, new AIFighterDieToExitCondition(this));
    }

    /// <summary>
    /// Hard repeats the medium graph and adds an evade state. Evade is entered through an any-state
    /// rule and leaves only back to patrol.
    /// </summary>
    private void CreateHardMode()
    {
        AIFighterPatrolState AIFighterPatrolState = new AIFighterPatrolState(this);
        AIFighterChaseState AIFighterChaseState = new AIFighterChaseState(this);
        AIFighterAttackState AIFighterAttackState = new AIFighterAttackState(this);
        AIFighterEvadeState AIFighterEvadeState = new AIFighterEvadeState(this);
        AIFighterAvoidHitState AIFighterAvoidHitState = new AIFighterAvoidHitState(this);
        AIFighterDieState AIFighterDieState = new AIFighterDieState(this);

        FiniteStateMachine.AddState(AIFighterPatrolState);
        FiniteStateMachine.AddState(AIFighterChaseState);
        FiniteStateMachine.AddState(AIFighterAttackState);
        FiniteStateMachine.AddState(AIFighterEvadeState);
        FiniteStateMachine.AddState(AIFighterAvoidHitState);
        FiniteStateMachine.AddState(AIFighterDieState);

        FiniteStateMachine.CreateFSMStateToAnotherFSMStateTransition(AIFighterPatrolState,
                                                                     AIFighterChaseState,
                                                                     new AIFighterPatrolToChaseCondition(this));
        FiniteStateMachine.CreateFSMStateToAnotherFSMStateTransition(AIFighterPatrolState,
                                                                     AIFighterAttackState,
                                                                    new AIFighterPatrolToAttackCondition(this));

        FiniteStateMachine.CreateFSMStateToAnotherFSMStateTransition(AIFighterChaseState,
                                                                    AIFighterAttackState,
                                                                    new AIFighterChaseToAttackCondition(this));

        FiniteStateMachine.CreateFSMStateToAnotherFSMStateTransition(AIFighterChaseState,
                                                                    AIFighterPatrolState,
                                                                    new AIFighterChaseToPatrolCondition(this));

        FiniteStateMachine.CreateFSMStateToAnotherFSMStateTransition(AIFighterAttackState,
                                                                    AIFighterChaseState,
                                                                    new AIFighterAttackToChaseCondition(this));

        FiniteStateMachine.CreateFSMStateToAnotherFSMStateTransition(AIFighterAttackState,
                                                                    AIFighterPatrolState,
                                                                    new AIFighterAttackToPatrolCondition(this));

        FiniteStateMachine.CreateFSMStateToAnotherFSMStateTransition(AIFighterAvoidHitState,
                                                                    AIFighterPatrolState,
                                                                    new AIFighterAvoidHitUnitToPatrolCondition(this));

        FiniteStateMachine.CreateAnyFSMStateToFSMStateTransition(AIFighterAvoidHitState,
                                                                new FSMState[] { AIFighterDieState },
                                                                new AIFighterAnyToAvoidHitCondition(this));

        FiniteStateMachine.CreateFSMStateToAnotherFSMStateTransition(AIFighterEvadeState,
                                                                    AIFighterPatrolState,
                                                                    new AIFighterEvadeToPatrolCondition(this));

        // This any-state rule passes both avoid-hit and die in its array, whereas the avoid-hit
        // rule passes only die.
        FiniteStateMachine.CreateAnyFSMStateToFSMStateTransition(AIFighterEvadeState,
                                                                new FSMState[] { AIFighterAvoidHitState, AIFighterDieState },
                                                                new AIFighterAnyToEvadeCondition(this));

        FiniteStateMachine.CreateAnyFSMStateToFSMStateTransition(AIFighterDieState,
                                                                 new AIFighterAnyToDieCondition(this));

        FiniteStateMachine.SetDefaultState(AIFighterPatrolState);
        FiniteStateMachine.SetEndState(AIFighterDieState, new AIFighterDieToExitCondition(this));
    }
}
