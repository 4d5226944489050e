using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the example's battle scene and drives it with the example's own commands and frame loop.
/// The engine stand-in is global, so tests run one at a time.
/// </summary>
public sealed class Battle : IDisposable
{
    public readonly BattleScene Scene;

    /// <summary>Errors that the test expects the scene to log.</summary>
    public int ExpectedErrors;
    private readonly int m_ErrorsBefore = Debug.errorCount;

    /// <summary>Without mission the intro never ends, so the spawners stay off and only the enemies
    /// a test places fly.</summary>
    public Battle(FighterModel fighter = FighterModel.F22, bool mobile = false, bool mission = false, bool animatedLaunch = false)
    {
        UnityEngine.Random.InitState(7);
        Time.timeScale = 1f;
        Scene = BattleScene.Load(new BattleOptions { fighter = fighter, mobile = mobile, animatedLaunch = animatedLaunch });
        Scene.Mission.describeMission = mission;
    }

    public GameObject Player { get { return Scene.Player; } }

    public void Run(float seconds) { Program.Run(seconds); }

    /// <summary>Runs example commands, one a line.</summary>
    public void Do(params string[] commands)
    {
        foreach (string command in commands)
            Assert.Null(Program.Execute(command.Split(' ')));
    }

    /// <summary>Runs frames until the condition holds; fails after the given seconds.</summary>
    public void RunUntil(Func<bool> condition, float seconds, string what)
    {
        for (float t = 0f; t < seconds; t += Program.FrameTime)
        {
            if (condition())
                return;
            Program.Run(Program.FrameTime);
        }
        Assert.True(condition(), "timed out waiting for " + what);
    }

    /// <summary>Places an AI fighter from its pool at an offset in the player's frame, facing the
    /// player's way, as a jet of the first spawner. A frozen one neither thinks nor flies.</summary>
    public AIFighterCenterControlSystem Enemy(Vector3 offset, AIDifficultyMode mode = AIDifficultyMode.Easy, bool frozen = false)
    {
        Transform player = Player.transform;
        Pool pool = PoolManager.GetInstance().GetPool_AutoCreate(Scene.AIFighterPrefab);
        GameObject enemy = pool.SpawnGameObjectPoolItem(player.TransformPoint(offset), player.rotation);
        AIFighterCenterControlSystem control = enemy.GetComponent<AIFighterCenterControlSystem>();
        control.ResetDifficultyMode(mode);
        control.AIFighterSpawner = Scene.Spawners[0];
        control.patrolMode = AIPatrolMode.AroundSpawner;
        control.enabled = !frozen;
        control.AIFighterFlightSystem.enabled = !frozen;
        return control;
    }

    public static T[] Active<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>(); }

    public static int ActiveCount(PoolItem prefab)
    {
        return Active<PoolItem>().Count(p => p.name == prefab.name && !p.IsInPool);
    }

    public void Dispose()
    {
        foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
            Input.SetKey(key, false);
        Time.timeScale = 1f;
        Assert.Equal(ExpectedErrors, Debug.errorCount - m_ErrorsBefore);
    }
}
