/*
 * Runs a Battle scene in simulated time and checks the enemy side: spawners releasing jets in
 * rounds, the jet state machine from patrol to death, the jets' aiming, sensing, weapons, damage
 * and flight, and the route tracker. Each test builds its own Battle in a using declaration, so
 * the battle is disposed when the test method returns. Time moves only through Run, RunUntil and
 * Do, and results are read back through battle.Scene, Battle.Active and Battle.ActiveCount.
 * RunUntil takes a condition, a limit in seconds and a label naming what was awaited. Some private
 * and public fields are read by reflection, so those tests break if the fields are renamed.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Jobs 13 to 16: AI jets, their spawners, state machine, systems and route.</summary>
public class SpawnerTests
{
    [Fact]
    public void SpawnersReleaseRoundsAndTheCounterReportsTheEndOnce()
    {
        using Battle battle = new Battle(mission: true);
        // around is the first spawner; its jet is the one shot first, to show that a spawner with
        // rounds left is not yet ended.
        AIFighterSpawner around = battle.Scene.Spawners[0];
        // No jets exist at the mission start event; 1.1 s later there must be three, one per
        // spawner.
        battle.RunUntil(() => battle.Scene.Events.Any(e => e.EndsWith("mission start")), 5f, "mission start");
        Assert.Empty(Battle.Active<AIFighterCenterControlSystem>());
        battle.Run(1.1f);
        AIFighterCenterControlSystem[] jets = Battle.Active<AIFighterCenterControlSystem>();
        Assert.Equal(3, jets.Length);
        foreach (AIFighterSpawner spawner in battle.Scene.Spawners)
        {
            // Single throws if two jets share a spawner, so this also proves one jet per spawner.
            // Each jet takes its spawner's patrol mode, a medium or hard difficulty, and a place
            // within 150 units of the spawner.
            AIFighterCenterControlSystem jet = jets.Single(j => j.AIFighterSpawner == spawner);
            Assert.Equal(spawner.patrolMode, jet.patrolMode);
            Assert.Contains(jet.difficultyMode, new[] { AIDifficultyMode.Medium, AIDifficultyMode.Hard });
            Assert.Equal(1, spawner.CurrentRoundFighterNum);
            Assert.True(Vector3.Distance(jet.transform.position, spawner.transform.position) < 150f);
        }
        // The route reaches only the jet patrolling on the route, and the environment settings
        // reach only the jet patrolling in the valid battle area.
        Assert.Equal(battle.Scene.Route, jets.Single(j => j.patrolMode == AIPatrolMode.OnRoute).RouteProgressTracker.route);
        Assert.Equal(battle.Scene.Environment, jets.Single(j => j.patrolMode == AIPatrolMode.InValidBattleArea).environmentAreaSettings);

        // A 100 reduction kills the jet. The kill is reported once, and around still has rounds
        // left, so 1.1 s later it has released one new jet.
        jets.Single(j => j.AIFighterSpawner == around).AIFighterLifeSystem.ReduceLife(100);
        battle.Run(0.1f);
        Assert.Equal(1, battle.Scene.Events.Count(e => e.EndsWith("enemy destroyed")));
        Assert.False(around.IsEnd);
        battle.Run(1.1f);
        Assert.Equal(1, around.CurrentRoundFighterNum);
        // Killing every live jet must end all spawners within 0.5 s. The end of all rounds and
        // mission success must each be reported exactly once, even after 2 more seconds.
        foreach (AIFighterCenterControlSystem jet in Battle.Active<AIFighterCenterControlSystem>())
            jet.AIFighterLifeSystem.ReduceLife(100);
        battle.Run(0.5f);
        Assert.True(battle.Scene.Spawners.All(s => s.IsEnd));
        battle.Run(2f);
        Assert.Equal(1, battle.Scene.Events.Count(e => e.EndsWith("all enemy rounds ended")));
        Assert.Equal(1, battle.Scene.Events.Count(e => e.EndsWith("mission success")));
        Assert.Empty(Battle.Active<AIFighterCenterControlSystem>());
    }
}

public class AIStateMachineTests
{
    [Fact]
    public void AHardJetPatrolsChasesAttacksEvadesAndDies()
    {
        using Battle battle = new Battle();
        // Disabling the player's flight system keeps the player in place, so the enemy's distances
        // stay as placed.
        battle.Scene.Flight.enabled = false;
        // The jet starts 2500 units ahead, turned toward the player at the origin. One frame later
        // it patrols, and after 0.1 s it chases.
        AIFighterCenterControlSystem jet = battle.Enemy(new Vector3(0f, 0f, 2500f), AIDifficultyMode.Hard);
        jet.transform.rotation = Quaternion.LookRotation(Vector3.back);
        battle.Run(Program.FrameTime);
        Assert.Equal("AIFighterPatrolState", jet.currentState);
        battle.Run(0.1f);
        Assert.Equal("AIFighterChaseState", jet.currentState);
        // Each RunUntil fails with its label if the condition is not met in time. The expected
        // order is attack, then an AI missile aimed at the player, then evade.
        battle.RunUntil(() => jet.currentState == "AIFighterAttackState", 10f, "attack");
        battle.RunUntil(() => Battle.Active<Missile>().Any(m => m.AttackTarget == battle.Player), 6f, "an AI missile at the player");
        battle.RunUntil(() => jet.currentState == "AIFighterEvadeState", 20f, "evade");

        // Death must return the jet to the pool inactive, leave the die state as its current state
        // and spawn an explosion.
        jet.AIFighterLifeSystem.ReduceLife(100);
        battle.Run(0.1f);
        Assert.False(jet.gameObject.activeSelf);
        Assert.True(jet.IsInPool);
        Assert.Equal("AIFighterDieState", jet.FiniteStateMachine.OutputCurrentStateName());
        Assert.Contains(Battle.Active<Effect>(), e => e.name == "Explosion");

        // The rest calls OnEnter directly on a frozen jet to reach the patrol state's fallbacks:
        // first no spawner, then the valid-area mode with no environment settings. Neither call
        // may throw.
        AIFighterCenterControlSystem other = battle.Enemy(new Vector3(0f, 0f, 3000f), frozen: true);
        AIFighterPatrolState patrol = new AIFighterPatrolState(other);
        other.AIFighterSpawner = null;
        patrol.OnEnter();
        other.patrolMode = AIPatrolMode.InValidBattleArea;
        other.environmentAreaSettings = null;
        patrol.OnEnter();
        other.environmentAreaSettings = battle.Scene.Environment;
        // With the area moved to x = 60000, the target read from m_TargetPosition must lie within
        // 6000 of that x. So the patrol point comes from the area's current position.
        battle.Scene.Environment.transform.position = new Vector3(60000f, 0f, 0f);
        patrol.OnEnter();
        Vector3 target = (Vector3)typeof(AIFighterPatrolState).GetField("m_TargetPosition", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(patrol);
        Assert.True(Mathf.Abs(target.x - 60000f) <= 6000f, "the edge point lies around the moved area");
    }

    [Fact]
    public void AnyStateAvoidsAHitAndEasyJetsNeverChase()
    {
        using Battle battle = new Battle();
        // The jet starts 200 units behind the still player. A frozen jet dropped 40 units in front
        // of it, at z = -160, must put it in the avoid-hit state within 0.05 s. As an easy jet, it
        // must then neither chase nor attack for 2 s.
        battle.Scene.Flight.enabled = false;
        AIFighterCenterControlSystem jet = battle.Enemy(new Vector3(0f, 0f, -200f), AIDifficultyMode.Easy);
        battle.Run(0.05f);
        battle.Enemy(new Vector3(0f, 0f, -160f), frozen: true);
        battle.Run(0.05f);
        Assert.Equal("AIFighterAvoidHitState", jet.currentState);
        battle.Run(2f);
        Assert.DoesNotContain(jet.currentState, new[] { "AIFighterChaseState", "AIFighterAttackState" });
    }
}

public class AISystemsTests
{
    [Fact]
    public void AISystemsAimSenseFireReloadTakeDamageAndFlyFree()
    {
        using Battle battle = new Battle();
        battle.Scene.Flight.enabled = false;
        // Three frozen jets are placed around the player. One is 800 ahead and turned toward the
        // player. One is at x = 3000 and 1430 below the player's height, to trip the ground
        // warning. One is 150 ahead with the player behind it, to trip the attack warning.
        AIFighterCenterControlSystem jet = battle.Enemy(new Vector3(0f, 0f, 800f), frozen: true);
        jet.transform.rotation = Quaternion.LookRotation(Vector3.back);
        AIFighterCenterControlSystem low = battle.Enemy(new Vector3(3000f, -1430f, 0f), frozen: true);
        AIFighterCenterControlSystem ahead = battle.Enemy(new Vector3(100f, 0f, 150f), frozen: true);
        battle.Run(0.1f);
        Assert.True(ahead.AIFighterSensorSystem.WillBeAttack, "the player sits behind it");
        Assert.False(jet.AIFighterSensorSystem.WillBeAttack);
        AIFighterAimSystem.SingleTargetStateInfo aim = jet.AIFighterAimSystem.singleTargetStateInfo;
        Assert.Equal(battle.Player, aim.target);
        // Only the jet facing the player has it as a target, inside both missile and gun range.
        Assert.True(aim.isTargetInMissileAttackRange && aim.isTargetInFireGunRange);
        Assert.True(low.AIFighterSensorSystem.WillHitGround);
        Assert.False(jet.AIFighterSensorSystem.WillHitGround);

        // One FireGun call puts exactly one bullet in play. A launch from rail 0 empties only that
        // rail.
        jet.AIFighterMachineGunSystem.FireGun(true);
        Assert.Equal(1, Battle.ActiveCount(battle.Scene.BulletPrefab));
        jet.AIFighterMissileSystem.LaunchMissile(0, battle.Player);
        Assert.False(jet.AIFighterMissileSystem.IfMissileHasBeenLoaded(0));
        Assert.True(jet.AIFighterMissileSystem.IfMissileHasBeenLoaded(1));
        // Bullet and missile together must bring the player below 300 life within 6 s, and rail 0
        // must reload within 6.5 s more.
        battle.RunUntil(() => battle.Scene.Life.LifeCurrent < 300, 6f, "the bullet and missile hit the player");
        battle.RunUntil(() => jet.AIFighterMissileSystem.IfMissileHasBeenLoaded(0), 6.5f, "the reload");

        // The DamageSmoke child is hidden at full life and must show after a 60 reduction.
        GameObject smoke = jet.transform.Find("DamageSmoke").gameObject;
        Assert.False(smoke.activeSelf);
        jet.AIFighterLifeSystem.ReduceLife(60);
        battle.Run(0.05f);
        Assert.True(smoke.activeSelf);

        // From a pitched and banked attitude, free flight must level the nose within 1 s, to a
        // forward.y under 0.01 in size.
        jet.AIFighterFlightSystem.enabled = true;
        battle.Run(0.05f);
        jet.transform.rotation = Quaternion.Euler(-30f, 180f, 40f);
        jet.AIFighterFlightSystem.FlightSystemInterface(true);
        battle.Run(1f);
        Assert.True(Mathf.Abs(jet.transform.forward.y) < 0.01f, "free flight levels out");
    }
}

public class RouteTests
{
    [Fact]
    public void TheTrackerMovesItsFollowTargetAlongTheRouteForTheJetToFollow()
    {
        using Battle battle = new Battle();
        Route route = battle.Scene.Route;
        // The jet starts off the route. Setting route mode and the tracker's route before the
        // first frame makes it patrol with an active tracker whose follow target sits 500 along
        // the route.
        AIFighterCenterControlSystem jet = battle.Enemy(new Vector3(-2000f, 100f, 3500f), AIDifficultyMode.Easy);
        jet.patrolMode = AIPatrolMode.OnRoute;
        jet.RouteProgressTracker.route = route;
        battle.Run(0.1f);
        GameObject target = jet.RouteProgressTracker.FollowTarget;
        Assert.Equal("AIFighterPatrolState", jet.currentState);
        Assert.True(jet.RouteProgressTracker.IsActive);
        Assert.True(Vector3.Distance(target.transform.position, route.GetRoutePosition(500f)) < 50f);
        float start = Vector3.Distance(jet.transform.position, route.waypoints[0].position);
        battle.Run(10f);
        // After 10 s the jet must be within 700 of the target, and the target must lie on the line
        // x = -3000 or the line z = 4000.
        Assert.True(Vector3.Distance(jet.transform.position, target.transform.position) < 700f, "the jet keeps to the target");
        Vector3 p = target.transform.position;
        Assert.True(Mathf.Abs(p.x + 3000f) < 1f || Mathf.Abs(p.z - 4000f) < 1f, "the target is on the route");
        // Either the jet is farther from the first waypoint than at the start, or the target has
        // passed z = 1500.
        Assert.True(Vector3.Distance(jet.transform.position, route.waypoints[0].position) > start || p.z > 1500f);
    }
}
