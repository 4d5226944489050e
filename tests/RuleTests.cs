/*
 * xUnit tests that pin down the game's rules by driving a small scripted battle: the finite state
 * machine's transition order, AI difficulty switching, pool recycling, weapon rails and guidance,
 * spawner rounds, life limits, input ramping, the mission intro, sensors and aiming, multi-target
 * locking, camera views and routes. Each test builds its own Battle inside a using block, so the
 * scene is torn down when the test ends. Battle.Run advances simulated time and Battle.Do plays
 * scripted key actions. Assertions read component state directly after each step.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on: state machine, difficulty, pools.</summary>
public class StateMachineRuleTests
{
    /// <summary>
    /// Test state that appends "enter", "update" or "exit" plus its Name to a shared log, so one
    /// list shows the exact order of callbacks across all states.
    /// </summary>
    private class Recorder : FSMState
    {
        public readonly string Name;
        public readonly List<string> Log;
        public Recorder(string name, List<string> log) { Name = name; Log = log; }
        public override void OnEnter() { Log.Add("enter " + Name); }
        public override void OnUpdate() { Log.Add("update " + Name); }
        public override void OnExit() { Log.Add("exit " + Name); }
    }

    /// <summary>
    /// Transition condition whose result the test sets by hand through Value.
    /// </summary>
    private class Flag : IFSMTransitionCondition
    {
        public bool Value;
        public bool CheckCondition() { return Value; }
    }

    /// <summary>
    /// Trace: initialize enters patrol. toChase moves patrol to chase and updates chase in the same
    /// tick. The evade any-state transition excludes chase, so toEvade alone changes nothing there.
    /// After a restart, evade wins over patrol's own toChase edge, which shows any-state edges are
    /// checked first. The end state die ignores every edge but exitDie, and leaving it goes to the
    /// default state with just one update that tick.
    /// </summary>
    [Fact]
    public void AnyStateTransitionsComeFirstHonourExclusionsAndTheEndStateOnlyChecksItsExit()
    {
        List<string> log = new List<string>();
        Recorder patrol = new Recorder("patrol", log), chase = new Recorder("chase", log), evade = new Recorder("evade", log), die = new Recorder("die", log);
        Flag toChase = new Flag(), toEvade = new Flag(), toDie = new Flag(), exitDie = new Flag();
        FiniteStateMachine machine = new FiniteStateMachine();
        foreach (FSMState s in new FSMState[] { patrol, chase, evade, die })
            machine.AddState(s);
        machine.CreateFSMStateToAnotherFSMStateTransition(patrol, chase, toChase);
        machine.CreateAnyFSMStateToFSMStateTransition(evade, new FSMState[] { chase, die }, toEvade);
        // This any-state edge has no exclusion list, yet once die is the end state only exitDie is
        // consulted.
        machine.CreateAnyFSMStateToFSMStateTransition(die, toDie);
        machine.SetDefaultState(patrol);
        machine.SetEndState(die, exitDie);
        machine.OnInitialize();
        machine.OnUpdate();
        Assert.Equal(new[] { "enter patrol", "update patrol" }, log);

        toChase.Value = true;
        machine.OnUpdate();
        toEvade.Value = true;
        machine.OnUpdate();
        // Skip(2) drops the first two entries, which were already checked.
        Assert.Equal(new[] { "exit patrol", "enter chase", "update chase", "update chase" }, log.Skip(2));

        log.Clear();
        // Restart exits the current state and enters the default state, even though toChase is
        // still true.
        machine.OnRestart();
        machine.OnUpdate();
        machine.OnUpdate();
        Assert.Equal(new[] { "exit chase", "enter patrol", "exit patrol", "enter evade", "update evade", "update evade" }, log);

        log.Clear();
        toDie.Value = true;
        machine.OnUpdate();
        machine.OnUpdate();
        Assert.Equal(new[] { "exit evade", "enter die", "update die", "update die" }, log);
        // The name reported is the state's type name, not the Recorder's Name field.
        Assert.Equal("Recorder", machine.OutputCurrentStateName());

        log.Clear();
        exitDie.Value = true;
        machine.OnUpdate();
        Assert.Equal(new[] { "exit die", "enter patrol", "update patrol" }, log);
    }
}

public class DifficultyRuleTests
{
    /// <summary>
    /// The jet spawns 150 units ahead with the player's flight system off. After 0.1 s its sensor
    /// reports it will be attacked, yet Medium does not evade.
    /// </summary>
    [Fact]
    public void TheSameModeRestartsTheMachineAndAnotherRebuildsIt()
    {
        using Battle battle = new Battle();
        battle.Scene.Flight.enabled = false;
        AIFighterCenterControlSystem jet = battle.Enemy(new Vector3(0f, 0f, 150f), AIDifficultyMode.Medium);
        battle.Run(0.1f);
        FiniteStateMachine medium = jet.FiniteStateMachine;
        Assert.Equal(AIDifficultyMode.Medium, jet.difficultyMode);
        Assert.True(jet.AIFighterSensorSystem.WillBeAttack);
        Assert.NotEqual("AIFighterEvadeState", jet.currentState);

        // The same mode keeps the same machine instance and only restarts it to patrol. A
        // different mode replaces the machine.
        jet.ResetDifficultyMode(AIDifficultyMode.Medium);
        Assert.Same(medium, jet.FiniteStateMachine);
        Assert.Equal("AIFighterPatrolState", medium.OutputCurrentStateName());
        // Under Hard the same threat leads to the evade state within 0.1 s.
        jet.ResetDifficultyMode(AIDifficultyMode.Hard);
        Assert.NotSame(medium, jet.FiniteStateMachine);
        battle.Run(0.1f);
        Assert.Equal("AIFighterEvadeState", jet.currentState);
        // Recycling leaves the machine in evade; only Reuse restarts it to patrol.
        jet.Recycle();
        Assert.Equal("AIFighterEvadeState", jet.FiniteStateMachine.OutputCurrentStateName());
        jet.Reuse(Vector3.zero, Quaternion.identity);
        Assert.Equal("AIFighterPatrolState", jet.FiniteStateMachine.OutputCurrentStateName());
    }
}

public class PoolRuleTests
{
    /// <summary>
    /// idle is the number of items waiting in the queue before one is spawned. A second Recycle on
    /// the same item must neither grow the queue nor add a duplicate.
    /// </summary>
    [Fact]
    public void RecyclingTwiceQueuesOnceAndMissingOrDuplicatePoolsAreLogged()
    {
        using Battle battle = new Battle();
        Pool explosions = PoolManager.GetInstance().GetPool_AutoCreate(battle.Scene.ExplosionPrefab);
        int idle = explosions.GameObjectQueue.Count;
        PoolItem item = explosions.SpawnGameObjectPoolItem(Vector3.zero, Quaternion.identity).GetComponent<PoolItem>();
        item.Recycle();
        item.Recycle();
        Assert.Equal(idle, explosions.GameObjectQueue.Count);
        Assert.Equal(idle, explosions.GameObjectQueue.Distinct().Count());

        // No pool exists for the UI item prefab, so the lookup returns null and the destroy
        // targets a missing pool.
        Assert.Null(PoolManager.GetInstance().GetPool(battle.Scene.UIItemPrefab));
        PoolManager.GetInstance().DestroyPool(battle.Scene.UIItemPrefab);
        // The object starts inactive so both list entries are set before the component wakes. Both
        // entries name the same prefab, and the first one (initNum 1) decides the pool's size.
        GameObject second = new GameObject("SecondPoolManager");
        second.SetActive(false);
        PoolManager manager = second.AddComponent<PoolManager>();
        manager.poolItemInfoList.Add(new PoolManager.PoolItemInfo { poolItem = battle.Scene.ExplosionPrefab, initNum = 1 });
        manager.poolItemInfoList.Add(new PoolManager.PoolItemInfo { poolItem = battle.Scene.ExplosionPrefab, initNum = 2 });
        second.SetActive(true);
        Assert.Single(manager.GetPool(battle.Scene.ExplosionPrefab).GameObjectQueue);
        // Sets the number of logged errors this test expects; the missing-pool and duplicate-pool
        // calls above are the cases the test name says are logged.
        battle.ExpectedErrors = 5;
    }
}

/// <summary>Weapons: the reload stock rule, the fixed rail order, guidance and layers.</summary>
public class WeaponRuleTests
{
    /// <summary>
    /// Player stock is 3 general and 2 special missiles. After two shots the counter shows 1, and
    /// only rail 0 may reload, so a reload needs more stock than the rails being refilled. The
    /// third tap fires nothing because both rails are empty.
    /// </summary>
    [Fact]
    public void RailsReloadOnlyWhileStockExceedsTheRailsAndFireInAFixedOrder()
    {
        using Battle battle = new Battle();
        FighterMissileSystem missiles = battle.Scene.MissileSystem;
        missiles.generalMissileNum = 3;
        missiles.specialMissileNum = 2;
        battle.Run(0.1f);
        Assert.Equal(2, missiles.specialMissileInfoArray.Count(r => r.MissileGameObject != null));
        battle.Do("tap Space", "tap Space");
        Assert.Equal("1", missiles.generalMissileNumText.text);
        Assert.True(missiles.generalMissileInfoArray[0].CanReload);
        Assert.False(missiles.generalMissileInfoArray[1].CanReload);
        battle.Do("tap Space");
        Assert.Equal("1", missiles.generalMissileNumText.text);
        // After 3.2 s rail 0 has reloaded and rail 1 stays empty. The next shot comes from rail 0,
        // which takes the counter to 0.
        battle.Run(3.2f);
        Assert.NotNull(missiles.generalMissileInfoArray[0].MissileGameObject);
        Assert.Null(missiles.generalMissileInfoArray[1].MissileGameObject);
        battle.Do("tap Space", "tap Space");
        Assert.Equal("0", missiles.generalMissileNumText.text);
        Assert.Null(missiles.generalMissileInfoArray[0].MissileGameObject);

        AIFighterCenterControlSystem jet = battle.Enemy(new Vector3(0f, 500f, 0f), frozen: true);
        // With a stock of one, the AI loads only its first rail.
        jet.AIFighterMissileSystem.missileNum = 1;
        battle.Run(0.1f);
        Assert.True(jet.AIFighterMissileSystem.IfMissileHasBeenLoaded(0));
        Assert.False(jet.AIFighterMissileSystem.IfMissileHasBeenLoaded(1));
    }

    /// <summary>
    /// The target starts 1500 units to the left and 2000 ahead, facing +x with its flight system
    /// on, so it crosses in front. Both missiles start from the player at the same speed.
    /// </summary>
    [Fact]
    public void LeadGuidanceAimsAheadOfACrossingTargetWherePursuitAimsAtIt()
    {
        using Battle battle = new Battle();
        battle.Scene.Flight.enabled = false;
        AIFighterCenterControlSystem target = battle.Enemy(new Vector3(-1500f, 0f, 2000f), frozen: true);
        target.transform.rotation = Quaternion.LookRotation(Vector3.right);
        target.AIFighterFlightSystem.enabled = true;
        battle.Run(0.1f);
        target.AIFighterFlightSystem.FlightSystemInterface(true);
        // Spawns a missile from the prefab's pool, loads it on the player and launches it at 300
        // forward toward the target.
        Missile Fire(PoolItem prefab)
        {
            GameObject missile = PoolManager.GetInstance().GetPool_AutoCreate(prefab).SpawnGameObjectPoolItem(battle.Player.transform.position, Quaternion.identity);
            Missile m = missile.GetComponent<Missile>();
            m.Load(battle.Player, battle.Player.transform);
            m.Launch(Vector3.forward * 300f, target.gameObject);
            return m;
        }
        Missile pursuit = Fire(battle.Scene.MissilePrefab);
        Missile lead = Fire(battle.Scene.SpecialMissilePrefab);
        battle.Run(1.5f);
        // Horizontal angle between the pursuit missile's heading and its line of sight to the
        // target, with height ignored.
        float pursuitLead = Vector3.Angle(Vector3.ProjectOnPlane(pursuit.transform.forward, Vector3.up), Vector3.ProjectOnPlane(target.transform.position - pursuit.transform.position, Vector3.up));
        Assert.True(pursuitLead < 5f, "pursuit points at the target");
        // Since the target moves toward +x, a lead missile must turn further toward +x than a
        // pursuit missile.
        Assert.True(lead.transform.forward.x > pursuit.transform.forward.x + 0.1f, "lead turns further, toward where the target will be");
    }

    /// <summary>
    /// While a missile is loaded, its collision mask leaves out the player's layer and the missile
    /// layer but keeps the enemy layer. After the shot has run for 8.5 s, the player's layer is
    /// back in the mask.
    /// </summary>
    [Fact]
    public void ShootersMaskOutTheirOwnLayerUntilTheShotEnds()
    {
        using Battle battle = new Battle();
        battle.Run(0.1f);
        Missile loaded = battle.Scene.MissileSystem.generalMissileInfoArray[0].MissileGameObject.GetComponent<Missile>();
        Assert.False(loaded.collisionDetectLayer.Contains(BattleScene.PlayerLayer));
        Assert.False(loaded.collisionDetectLayer.Contains(BattleScene.MissileLayer));
        Assert.True(loaded.collisionDetectLayer.Contains(BattleScene.EnemyLayer));
        battle.Do("tap Space");
        battle.Run(8.5f);
        Assert.True(loaded.collisionDetectLayer.Contains(BattleScene.PlayerLayer));
        // Contains tests a layer index against the mask bits: 0b1010 sets bits 1 and 3 but not 2.
        LayerMask mask = 0b1010;
        Assert.True(mask.Contains(1) && mask.Contains(3) && !mask.Contains(2));
    }
}

/// <summary>Rounds, lives, inputs, the intro, sensors and aiming.</summary>
public class SpawnerRuleTests
{
    /// <summary>
    /// Round 0 is made empty and is followed by a round of two jets, 2 s apart. After 0.1 s the
    /// spawner is already on the second round. No jet exists at 1.9 s, the first appears by 2.1 s,
    /// the second by 4.2 s, and there is no third at 6.3 s.
    /// </summary>
    [Fact]
    public void EmptyRoundsAreSkippedAndTheFirstJetWaitsAFullInterval()
    {
        using Battle battle = new Battle();
        AIFighterSpawner spawner = battle.Scene.Spawners[1];
        spawner.spawnAIFighterRoundArray[0].spawnNum = 0;
        spawner.spawnAIFighterRoundArray = new[] { spawner.spawnAIFighterRoundArray[0], new AIFighterSpawner.SpawnAIFighterRound { aiFighterPrefab = battle.Scene.AIFighterPrefab, spawnNum = 2, spawnInterval = 2f } };
        spawner.enabled = true;
        battle.Run(0.1f);
        Assert.Equal(2, spawner.CurrentRoundFighterNum);
        battle.Run(1.8f);
        Assert.Empty(Battle.Active<AIFighterCenterControlSystem>());
        battle.Run(0.2f);
        Assert.Single(Battle.Active<AIFighterCenterControlSystem>());
        battle.Run(2.1f);
        Assert.Equal(2, Battle.Active<AIFighterCenterControlSystem>().Length);
        battle.Run(2.1f);
        Assert.Equal(2, Battle.Active<AIFighterCenterControlSystem>().Length);
        Assert.False(spawner.IsEnd);
        // With no rounds at all the spawner reports it has ended.
        spawner.spawnAIFighterRoundArray = new AIFighterSpawner.SpawnAIFighterRound[0];
        Assert.True(spawner.IsEnd);
    }
}

public class LifeRuleTests
{
    /// <summary>
    /// The player's life stays at 300 after a heal of 50, so 300 is the cap in force here. Damage
    /// while inactive is ignored. Damage past zero stops at 0 and stays there, and after 6 s the
    /// blood effect rests at 0.5.
    /// </summary>
    [Fact]
    public void LifeIsFlooredAtZeroCappedAtMaxAndIgnoredWhileInactive()
    {
        using Battle battle = new Battle();
        battle.Run(0.1f);
        FighterLifeSystem life = battle.Scene.Life;
        life.AddLife(50);
        Assert.Equal(300, life.LifeCurrent);
        life.SetActive(false);
        life.ReduceLife(100);
        Assert.Equal(300, life.LifeCurrent);
        life.SetActive(true);
        life.ReduceLife(1000);
        life.ReduceLife(10);
        Assert.Equal(0, life.LifeCurrent);
        battle.Run(6f);
        Assert.Equal(0, life.LifeCurrent);
        Assert.Equal(0.5f, battle.Scene.Blood.bloodAmount);

        AIFighterCenterControlSystem jet = battle.Enemy(new Vector3(0f, 500f, 0f), frozen: true);
        battle.Run(0.1f);
        // For the AI jet the cap is 100: 100 − 30 + 10 = 80, and 500 damage stops at 0.
        jet.AIFighterLifeSystem.AddLife(5);
        Assert.Equal(100, jet.AIFighterLifeSystem.LifeCurrent);
        jet.AIFighterLifeSystem.ReduceLife(30);
        jet.AIFighterLifeSystem.AddLife(10);
        Assert.Equal(80, jet.AIFighterLifeSystem.LifeCurrent);
        jet.AIFighterLifeSystem.ReduceLife(500);
        Assert.Equal(0, jet.AIFighterLifeSystem.LifeCurrent);
    }
}

public class InputRuleTests
{
    /// <summary>
    /// Holding W gives 0.05 after one frame and 0.35 after a further 0.1 s, a ramp of 3 per second.
    /// Holding S with W cancels out, so the value stays put. While input is inactive the axis keeps
    /// its last value even after the key is released. Once input is active again with no keys held,
    /// the axis is back at 0 after 0.5 s.
    /// </summary>
    [Fact]
    public void KeyAxesRampAtTheSensitivityCancelOutAndFreezeWhenInactive()
    {
        using Battle battle = new Battle();
        FighterHardwareInputSystem keys = battle.Player.GetComponent<FighterHardwareInputSystem>();
        battle.Run(0.1f);
        battle.Do("hold W");
        battle.Run(Program.FrameTime);
        Assert.Equal(0.05f, keys.SpeedControlInput, 4);
        battle.Do("run 0.1");
        Assert.Equal(0.35f, keys.SpeedControlInput, 4);
        battle.Do("hold S", "run 0.5");
        Assert.Equal(0.35f, keys.SpeedControlInput, 4);
        battle.Do("release W", "release S", "hold L", "run 0.1");
        Assert.True(keys.RollInput < 0f, "L rolls negative");
        keys.ActiveHardwareInput(false);
        float roll = keys.RollInput;
        battle.Do("run 0.5");
        Assert.Equal(roll, keys.RollInput);
        battle.Do("release L", "run 0.1");
        keys.ActiveHardwareInput(true);
        battle.Do("run 0.5");
        Assert.Equal(0f, keys.RollInput);

        // The touch panel starts hidden. Its launch button raises LaunchMissileEvent only after
        // the mobile input is activated.
        FighterMobileInputSystem touch = battle.Player.GetComponent<FighterMobileInputSystem>();
        Assert.False(touch.mobileInputPanel.gameObject.activeSelf);
        int launches = 0;
        touch.LaunchMissileEvent += () => launches++;
        touch.launchMissileButton.OnPointerClickEvent.Invoke();
        Assert.Equal(0, launches);
        touch.ActiveMobileInput(true);
        touch.launchMissileButton.OnPointerClickEvent.Invoke();
        Assert.Equal(1, launches);
    }
}

public class MissionRuleTests
{
    /// <summary>
    /// The manager is built while inactive, so its fields are set before it wakes. Once active it
    /// becomes what GetInstance returns, even though the scene has its own manager. With
    /// description on but no sentences, the start event fires on the first frame and not again over
    /// the next 2 s.
    /// </summary>
    [Fact]
    public void WithoutSentencesTheMissionStartsOnTheFirstFrameAndOnlyOnce()
    {
        using Battle battle = new Battle();
        GameObject go = new GameObject("Briefing");
        go.SetActive(false);
        MissionManager mission = go.AddComponent<MissionManager>();
        mission.describeMission = true;
        mission.BG = battle.Scene.Mission.BG;
        mission.typeText = battle.Scene.Mission.typeText;
        int starts = 0;
        mission.missionStartEvent.AddListener(() => starts++);
        go.SetActive(true);
        Assert.Same(mission, MissionManager.GetInstance());
        battle.Run(Program.FrameTime);
        Assert.Equal(1, starts);
        battle.Run(2f);
        Assert.Equal(1, starts);
    }
}

public class SensorAndAimRuleTests
{
    /// <summary>
    /// A frozen jet placed 15 units from the player reports a hit. Its avoid point lies 100 units
    /// away, on the side away from the contact, and GetAvoidHitPos returns that same point. The hit
    /// flag clears within 0.6 s.
    /// </summary>
    [Fact]
    public void AHitIsAvoidedForHalfASecondAndTheAimKeepsOrDropsItsLock()
    {
        using Battle battle = new Battle();
        battle.Scene.Flight.enabled = false;
        AIFighterCenterControlSystem jet = battle.Enemy(new Vector3(0f, 0f, 15f), frozen: true);
        battle.Run(0.1f);
        AIFighterSensorSystem sensor = jet.AIFighterSensorSystem;
        Assert.True(sensor.IsHitSomething);
        Vector3 away = sensor.IsHit_AvoidPos - jet.transform.position;
        Assert.Equal(100f, away.magnitude, 2);
        Assert.True(away.z > 0f, "away from the contact");
        Assert.Equal(sensor.IsHit_AvoidPos, sensor.GetAvoidHitPos());
        battle.Run(0.6f);
        Assert.False(sensor.IsHitSomething);

        // The jet is set 800 ahead of the player, facing back toward it. A second frozen jet
        // tagged Player gives the aim system two candidates, so two switches come back to the
        // first target.
        jet.transform.position = battle.Player.transform.position + new Vector3(0f, 0f, 800f);
        jet.transform.rotation = Quaternion.LookRotation(Vector3.back);
        AIFighterCenterControlSystem other = battle.Enemy(new Vector3(100f, 0f, 500f), frozen: true);
        other.tag = "Player";
        battle.Run(0.1f);
        AIFighterAimSystem aim = jet.AIFighterAimSystem;
        GameObject first = aim.singleTargetStateInfo.target;
        aim.SwitchTarget();
        battle.Run(Program.FrameTime);
        Assert.NotSame(first, aim.singleTargetStateInfo.target);
        aim.SwitchTarget();
        battle.Run(Program.FrameTime);
        Assert.Same(first, aim.singleTargetStateInfo.target);

        // Moved 2000 units behind the jet, the target stays locked but is out of missile range.
        // Once it is deactivated the aim drops it.
        first.transform.position = jet.transform.position + new Vector3(0f, 0f, -2000f);
        battle.Run(Program.FrameTime);
        Assert.Same(first, aim.singleTargetStateInfo.target);
        Assert.False(aim.singleTargetStateInfo.isTargetInMissileAttackRange);
        first.SetActive(false);
        battle.Run(Program.FrameTime);
        Assert.NotSame(first, aim.singleTargetStateInfo.target);
    }
}

public class MultiTargetRuleTests
{
    /// <summary>
    /// With one enemy, Q mode puts that enemy in every slot. After a single slot locks, Space still
    /// fires four missiles, and only one of them has the enemy as its attack target.
    /// </summary>
    [Fact]
    public void OneTargetFillsEverySlotAndUnlockedSlotsFireWithoutTarget()
    {
        using Battle battle = new Battle();
        FighterMissileSystem missiles = battle.Scene.MissileSystem;
        GameObject only = battle.Enemy(new Vector3(600f, 0f, 1500f), frozen: true).gameObject;
        battle.Do("tap Q", "run 0.1");
        Assert.All(missiles.multiTargetStateInfo.targetStateInfoArray, s => Assert.Same(only, s.newTarget));
        battle.RunUntil(() => missiles.multiTargetStateInfo.LockedTargetNum() == 1, 1f, "one slot locked");
        battle.Do("tap Space");
        Missile[] fired = Battle.Active<Missile>().Where(m => m.tag == "Missile").ToArray();
        Assert.Equal(4, fired.Length);
        Assert.Single(fired, m => m.AttackTarget == only);
    }
}

public class CameraAndRouteRuleTests
{
    /// <summary>
    /// With the extra view off, V alternates between the cockpit and chase views. A shake with the
    /// shake effect switched off still ends within 0.4 s.
    /// </summary>
    [Fact]
    public void WithoutTheExtraViewVTogglesTwoViewsAndAShakeOnceEnds()
    {
        using Battle battle = new Battle();
        battle.Scene.CameraSystem.additional = false;
        battle.Run(0.1f);
        battle.Do("tap V", "run 0.05");
        Assert.Equal("cockpit", Program.View(battle.Scene));
        battle.Do("tap V", "run 0.05");
        Assert.Equal("chase", Program.View(battle.Scene));

        battle.Scene.CameraSystem.openShakeEffect = false;
        CameraShakeInstance shake = CameraShakerManager.GetInstance().ShakeOnce(5f, 10f, 0.1f, 0.2f);
        Assert.False(shake.IsEnded);
        battle.Run(0.4f);
        Assert.True(shake.IsEnded);
    }

    /// <summary>
    /// The route's length is 10000, and distances wrap around it: 10500 maps to 500, and −2000 maps
    /// to 8000, where waypoint 3 sits. The direction at 3500 is +x.
    /// </summary>
    [Fact]
    public void PointToPointHoldsTheWaypointUntilReachedAndDistancesWrapTheLoop()
    {
        using Battle battle = new Battle();
        Route route = battle.Scene.Route;
        Assert.Equal(10000f, route.Length, 1);
        Assert.Equal(route.GetRoutePosition(500f), route.GetRoutePosition(10500f));
        Assert.Equal(route.waypoints[3].position, route.GetRoutePosition(-2000f));
        Assert.Equal(Vector3.right, route.GetRouteDirection(3500f));

        // In point-to-point mode the follow target stays on waypoint 0 until the jet comes within
        // 100 units of it, then moves to waypoint 1. It does not advance while the tracker is
        // inactive.
        AIFighterCenterControlSystem jet = battle.Enemy(new Vector3(0f, 500f, 0f), frozen: true);
        RouteProgressTracker tracker = jet.RouteProgressTracker;
        tracker.route = route;
        tracker.progressStyle = RouteProgressTracker.ProgressStyle.PointToPoint;
        tracker.ResetVariables();
        tracker.IsActive = true;
        battle.Run(0.1f);
        Assert.Equal(route.waypoints[0].position, tracker.FollowTarget.transform.position);
        jet.transform.position = route.waypoints[0].position + Vector3.up * 100f;
        battle.Run(0.1f);
        Assert.Equal(route.waypoints[1].position, tracker.FollowTarget.transform.position);
        tracker.IsActive = false;
        jet.transform.position = route.waypoints[1].position;
        battle.Run(0.1f);
        Assert.Equal(route.waypoints[1].position, tracker.FollowTarget.transform.position);
    }
}
