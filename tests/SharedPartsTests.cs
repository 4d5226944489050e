/*
 * Tests for shared systems: object pools, self-recycling effects, the guard that stops fast movers
 * passing through colliders, terrain neighbour linking, and how spawners build prefab paths. Each
 * test owns a disposable Battle scene and reads component state after simulated time steps.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 22 to 26: pools, effects, the anti-tunnelling guard, terrain and spawner paths.</summary>
public class PoolTests
{
    /// <summary>
    /// The jet pool is preloaded with 3 and grows to hand out a fourth. Spawned items are active
    /// with no parent. A recycled item goes back under the pool inactive and is the next one handed
    /// out.
    /// </summary>
    [Fact]
    public void PoolsPreloadSpawnRecycleGrowOnDemandAndAreDestroyed()
    {
        using Battle battle = new Battle();
        PoolManager manager = PoolManager.GetInstance();
        Pool jets = manager.GetPool(battle.Scene.AIFighterPrefab);
        Assert.Equal(3, jets.GameObjectQueue.Count);
        GameObject[] spawned = Enumerable.Range(0, 4).Select(i => jets.SpawnGameObjectPoolItem(new Vector3(0f, 3000f, i * 500f), Quaternion.identity)).ToArray();
        foreach (GameObject jet in spawned)
            jet.GetComponent<AIFighterCenterControlSystem>().enabled = false;
        Assert.Empty(jets.GameObjectQueue);
        Assert.Equal(4, spawned.Distinct().Count());
        Assert.All(spawned, s => Assert.True(s.activeSelf && s.transform.parent == null));
        spawned[0].GetComponent<PoolItem>().Recycle();
        Assert.Single(jets.GameObjectQueue);
        Assert.False(spawned[0].activeSelf);
        Assert.Equal(jets.transform, spawned[0].transform.parent);
        Assert.Same(spawned[0], jets.SpawnGameObjectPoolItem(Vector3.zero, Quaternion.identity));

        Assert.False(manager.HasPool(battle.Scene.SpecialMissilePrefab));
        // Auto-creating a pool also records a list entry with initNum 10. Four of those items are
        // in use after 0.1 s.
        manager.GetPool_AutoCreate(battle.Scene.SpecialMissilePrefab);
        battle.Run(0.1f);
        Pool special = manager.GetPool(battle.Scene.SpecialMissilePrefab);
        Assert.Equal(10 - 4, special.GameObjectQueue.Count);
        Assert.Contains(manager.poolItemInfoList, i => i.poolItem == battle.Scene.SpecialMissilePrefab && i.initNum == 10);

        // Destroying a pool also destroys the items it had handed out, after a frame. Destroying
        // all pools leaves no active missiles.
        manager.DestroyPool(battle.Scene.AIFighterPrefab);
        battle.Run(Program.FrameTime);
        Assert.False(manager.HasPool(battle.Scene.AIFighterPrefab));
        Assert.All(spawned, s => Assert.True(s == null));
        manager.DestroyAllPools();
        battle.Run(Program.FrameTime);
        Assert.True(special == null);
        Assert.Empty(Battle.Active<Missile>());
    }
}

public class EffectTests
{
    /// <summary>
    /// An explosion parented to the player is still active at 0.9 s. By 1.1 s it has recycled
    /// itself, going back under the pool and into its queue.
    /// </summary>
    [Fact]
    public void AnEffectRecyclesOnceItsParticlesHaveStopped()
    {
        using Battle battle = new Battle();
        Pool explosions = PoolManager.GetInstance().GetPool_AutoCreate(battle.Scene.ExplosionPrefab);
        GameObject explosion = explosions.SpawnGameObjectPoolItem(Vector3.zero, Quaternion.identity);
        explosion.transform.SetParent(battle.Player.transform);
        battle.Run(0.9f);
        Assert.True(explosion.activeSelf);
        battle.Run(0.2f);
        Assert.False(explosion.activeSelf);
        Assert.Equal(explosions.transform, explosion.transform.parent);
        Assert.Contains(explosion, explosions.GameObjectQueue);
    }
}

public class DontGoThroughThingsTests
{
    /// <summary>
    /// A one-frame drop from 30 to −60 passes the trigger cloud and ends at height 2. A short
    /// 10-unit move is left unchanged.
    /// </summary>
    [Fact]
    public void AFastObjectIsPulledBackInFrontOfASolidHit()
    {
        using Battle battle = new Battle();
        Transform jet = battle.Player.transform;
        battle.Scene.Flight.enabled = false;
        GameObject cloud = new GameObject("Cloud");
        cloud.layer = BattleScene.GroundLayer;
        cloud.transform.position = new Vector3(100f, 10f, 0f);
        cloud.AddComponent<BoxCollider>().isTrigger = true;
        jet.position = new Vector3(100f, 30f, 0f);
        battle.Run(Program.FrameTime);
        jet.position = new Vector3(100f, -60f, 0f);
        battle.Run(Program.FrameTime);
        Assert.Equal(2f, jet.position.y, 3);
        jet.position = new Vector3(100f, 30f, 0f);
        battle.Run(Program.FrameTime);
        jet.position = new Vector3(100f, 20f, 0f);
        battle.Run(Program.FrameTime);
        Assert.Equal(20f, jet.position.y, 3);
    }
}

public class TerrainTests
{
    /// <summary>
    /// The links are not made until the first frame, and then they match the TerrainNeighbors
    /// fields.
    /// </summary>
    [Fact]
    public void TheNeighbouringTerrainsAreLinked()
    {
        using Battle battle = new Battle();
        Terrain ground = battle.Scene.Ground;
        Assert.Null(ground.leftNeighbor);
        battle.Run(Program.FrameTime);
        TerrainNeighbors neighbors = ground.GetComponent<TerrainNeighbors>();
        Assert.Same(neighbors.left, ground.leftNeighbor);
        Assert.Same(neighbors.top, ground.topNeighbor);
        Assert.Same(neighbors.right, ground.rightNeighbor);
        Assert.Same(neighbors.bottom, ground.bottomNeighbor);
    }
}

public class SpawnerPathTests
{
    /// <summary>
    /// A default type gives the Enemy, Russia, Su35 path. The faction, country and type each choose
    /// a path segment, and MirageIII maps to the file name Mirage_III. The route prefab path is the
    /// same whatever the faction.
    /// </summary>
    [Fact]
    public void TheConfigurationPathFollowsFactionCountryAndTypeAndTheRoutePathIsFixed()
    {
        using Battle battle = new Battle();
        AIFighterSpawner spawner = battle.Scene.Spawners[0];
        AIFighterSpawner.AIFighterTypeInfo su35 = new AIFighterSpawner.AIFighterTypeInfo();
        Assert.Equal("Assets/FighterGame/FighterConfigs/AIFighters/Enemy/Russia/Su35.prefab", spawner.GetAIFighterConfigurationRelativePath(su35));
        AIFighterSpawner.AIFighterTypeInfo mirage = new AIFighterSpawner.AIFighterTypeInfo { AIFighterCountry = AIFighterSpawner.AIFighterCountry.Europe, AIFighterEurope = AIFighterSpawner.AIFighterEurope.MirageIII };
        spawner.faction = AIFighterSpawner.AIFaction.Ally;
        Assert.Equal("Assets/FighterGame/FighterConfigs/AIFighters/Ally/Europe/Mirage_III.prefab", spawner.GetAIFighterConfigurationRelativePath(mirage));
        AIFighterSpawner.AIFighterTypeInfo f15 = new AIFighterSpawner.AIFighterTypeInfo { AIFighterCountry = AIFighterSpawner.AIFighterCountry.USA, AIFighterUSA = AIFighterSpawner.AIFighterUSA.F15_PE };
        Assert.EndsWith("Ally/USA/F15_PE.prefab", spawner.GetAIFighterConfigurationRelativePath(f15));
        Assert.Equal("Assets/FighterGame/FighterConfigs/AIFighterRoute/AIFighter_Route.prefab", spawner.GetAIFighterRoutePath());
    }
}
