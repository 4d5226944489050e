/*
 * Spawns AI fighters in rounds from object pools, one round at a time in array order. Each round
 * releases spawnNum fighters spaced spawnInterval seconds apart at random points around the
 * spawner. Every fighter gets this spawner's patrol mode, route or battle-area settings and shared
 * death event. A round ends only when CurrentRoundFighterNum, a public property set to spawnNum at
 * round start, reaches zero; IsEnd then reports when every round is done. It also builds asset
 * paths for fighter prefabs from faction, country and model.
 */
using UnityEngine;
using UnityEngine.Events;

public class AIFighterSpawner : MonoBehaviour
{
    /// <summary>
    /// Chooses the faction folder in prefab paths and lets AIFighterSpawnerCounter group spawners
    /// by side.
    /// </summary>
    public enum AIFaction
    {
        Enemy = 0,//敌方
        Ally = 1//我方
    }

    public enum AIFighterCountry
    {
        USA= 0,//美国
        Russia = 1,//俄罗斯
        Europe = 2//欧洲
    }

    public enum AIFighterUSA
    {
        F2,
        F4_E,
        F4_G,
        F5_A,
        F5_E,
        F14_A,
        F14_B,
        F15_A,
        F15_PE,
        F15_E,
        F16_A,
        F16_C,
        F18_C,
        F18_E,
        F18_H,
        F20
    }

    public enum AIFighterRussia
    {
        Mig29,
        Mig33,
        Mig_MFI,
        Su27,
        Su32,
        Su34,
        Su35,
        Su37
    }

    public enum AIFighterEurope
    {
        Mirage2000,
        Mirage2000_C,
        Mirage2000_N,
        MirageIII,
        MirageV,
        Rafale_C,
        Rafale_M,
        Typhoon,
        Jaguar,
        Saab39
    }

    public float spawnPosRandomRadius = 100;

    public float patrolAroundSpawner_MaxDistance = 3000;

    /// <summary>
    /// Holds one model choice per country; only the field matching AIFighterCountry is read when
    /// building a path.
    /// </summary>
    [System.Serializable]
    public class AIFighterTypeInfo
    {
        public AIFighterCountry AIFighterCountry = AIFighterCountry.Russia;
        public AIFighterUSA AIFighterUSA = AIFighterUSA.F18_C;
        public AIFighterRussia AIFighterRussia = AIFighterRussia.Su35;
        public AIFighterEurope AIFighterEurope = AIFighterEurope.Rafale_C;
    }

    /// <summary>
    /// Config for one spawn round plus runtime state: the pool is filled in Start, and the counter
    /// and timer are written back by Update as spawns happen.
    /// </summary>
    [System.Serializable]
    public class SpawnAIFighterRound
    {
        public Pool aiFighterPool { get; set; }

        public AIFighterTypeInfo previousAIFighterTypeInfo;
        public AIFighterTypeInfo aiFighterTypeInfo;

        public AIDifficultyMode aiDifficultyMode;

        public PoolItem aiFighterPrefab;
        public int spawnNum = 3;
        public float spawnInterval = 3.0f;

        public int spawnNumCounter { get; set; }
        public float spawnTimer { get; set; }
    }

    private const string m_AIFighterRoutePath = "Assets/FighterGame/FighterConfigs/AIFighterRoute/AIFighter_Route.prefab";

    //Prefab
    private const string m_Prefab_Base_Path = "Assets/FighterGame/FighterConfigs/AIFighters";

    //Faction
    private const string m_AllyFaction = "Ally";
    private const string m_EnemyFaction = "Enemy";

    //USA
    private const string m_USA = "USA"; 
    private const string m_F2 = "F2.prefab";
    private const string m_F4_E = "F4_E.prefab";
    private const string m_F4_G = "F4_G.prefab";
    private const string m_F5_A = "F5_A.prefab";
    private const string m_F5_E = "F5_E.prefab";
    private const string m_F14_A = "F14_A.prefab";
    private const string m_F14_B = "F14_B.prefab";
    private const string m_F15_A = "F15_A.prefab";
    private const string m_F15_PE = "F15_PE.prefab";
    private const string m_F15_E = "F15_E.prefab";
    private const string m_F16_A = "F16_A.prefab";
    private const string m_F16_C = "F16_C.prefab";
    private const string m_F18_C = "F18_C.prefab";
    private const string m_F18_E = "F18_E.prefab";
    private const string m_F18_H = "F18_H.prefab";
    private const string m_F20 = "F20.prefab";

    //Russia
    private const string m_Russia = "Russia";
    private const string m_Mig29 = "Mig29.prefab";
    private const string m_Mig33 = "Mig33.prefab";
    private const string m_Mig_MFI = "Mig_MFI.prefab";
    private const string m_Su27 = "Su27.prefab";
    private const string m_Su32 = "Su32.prefab";
    private const string m_Su34 = "Su34.prefab";
    private const string m_Su35 = "Su35.prefab";
    private const string m_Su37 = "Su37.prefab";

    //Europe
    private const string m_Europe = "Europe";
    private const string m_Jaguar = "Jaguar.prefab";
    private const string m_Saab39 = "Saab39.prefab";
    private const string m_Mirage2000 = "Mirage2000.prefab";
    private const string m_Mirage2000_C = "Mirage2000_C.prefab";
    private const string m_Mirage2000_N = "Mirage2000_N.prefab";
    private const string m_MirageIII = "Mirage_III.prefab";
    private const string m_MirageV = "Mirage_V.prefab";
    private const string m_Rafale_C = "Rafale_C.prefab";
    private const string m_Rafale_M = "Rafale_M.prefab";
    private const string m_Typhoon = "Typhoon.prefab";

    public AIFaction faction;

    public SpawnAIFighterRound[] spawnAIFighterRoundArray;
    /// <summary>
    /// Index of the active round; it only grows, so each round runs once.
    /// </summary>
    private int m_CurrentRoundIndex = 0;
    /// <summary>
    /// True once the active round's start time and fighter count have been set, so that setup
    /// happens once per round.
    /// </summary>
    private bool m_CurrentRoundLock = false;
    public int CurrentRoundFighterNum { get; set; }

    public AIPatrolMode patrolMode = AIPatrolMode.AroundSpawner;

    [Header("Route system")]
    public Route route;
    public RouteProgressTracker.ProgressStyle progressStyle = RouteProgressTracker.ProgressStyle.SmoothAlongRoute; 

    [Header("EnvironmentAreaSystem")]
    public EnvironmentAreaSettings environmentAreaSettings;

    /// <summary>
    /// Also true at once when spawnAIFighterRoundArray is empty.
    /// </summary>
    public bool IsEnd
    {
        get { return m_CurrentRoundIndex >= spawnAIFighterRoundArray.Length; }
    }

    public UnityEvent AIFighterDeathEvent;

    // Start is called before the first frame update
    void Start()
    {
        // Gets or creates one pool per round prefab; Unity runs Start before the first Update that
        // spawns from these pools.
        for (int i = 0; i < spawnAIFighterRoundArray.Length; i++)
        {
            var spawnAIFighterRound = spawnAIFighterRoundArray[i];
            var prefab = spawnAIFighterRound.aiFighterPrefab;
            spawnAIFighterRound.aiFighterPool = PoolManager.GetInstance().GetPool_AutoCreate(prefab);
        }
    }

    private void Update()
    {
        if(m_CurrentRoundIndex < spawnAIFighterRoundArray.Length)
        {
            var spawnAIFighterRound = spawnAIFighterRoundArray[m_CurrentRoundIndex];
            // Difficulty is rolled every frame with even odds between Medium and Hard, so each
            // fighter gets whatever was rolled on its spawn frame.
            if(UnityEngine.Random.value > 0.5f)
            {
                spawnAIFighterRound.aiDifficultyMode = AIDifficultyMode.Medium;
            }
            else
            {
                spawnAIFighterRound.aiDifficultyMode = AIDifficultyMode.Hard;
            }
            var aiDifficultyMode = spawnAIFighterRound.aiDifficultyMode;
            var prefab = spawnAIFighterRound.aiFighterPrefab;
            var pool = spawnAIFighterRound.aiFighterPool;
            var spawnNum = spawnAIFighterRound.spawnNum;
            var spawnNumCounter = spawnAIFighterRound.spawnNumCounter;
            var spawnInterval = spawnAIFighterRound.spawnInterval;
            var spawnTimer = spawnAIFighterRound.spawnTimer;
            // Round setup: the timer starts now, so the first fighter appears only after one full
            // interval, not immediately.
            if (!m_CurrentRoundLock)
            {
                spawnTimer = Time.time;
                spawnAIFighterRound.spawnTimer = spawnTimer;

                CurrentRoundFighterNum = spawnNum;

                m_CurrentRoundLock = true;
            }
            // Example with spawnNum 3 and spawnInterval 3 starting at t=10: fighters spawn on the
            // first frames past 13, 16 and 19, then the counter equals spawnNum and spawning
            // stops.
            if(spawnNum - spawnNumCounter > 0 && Time.time - spawnTimer > spawnInterval)
            {
                spawnTimer = Time.time;
                var pos = RandomPos(spawnPosRandomRadius);
                var spawnedAIFighter = pool.SpawnGameObjectPoolItem(pos, transform.rotation);
                spawnedAIFighter.name = prefab.name;
                var aiFighterCenterControlSystem = spawnedAIFighter.GetComponent<AIFighterCenterControlSystem>();
                aiFighterCenterControlSystem.ResetDifficultyMode(aiDifficultyMode);
                aiFighterCenterControlSystem.AIFighterSpawner = this;
                aiFighterCenterControlSystem.patrolMode = patrolMode;
                // All three branches assign the same tracker and control fields, so a fighter's
                // route and area setup depends only on patrolMode.
                if (patrolMode == AIPatrolMode.OnRoute)
                {
                    var routeProgressTracker = spawnedAIFighter.GetComponent<RouteProgressTracker>();
                    routeProgressTracker.route = route;
                    routeProgressTracker.progressStyle = progressStyle;
                    routeProgressTracker.IsActive = true;
                    aiFighterCenterControlSystem.environmentAreaSettings = null;
                    aiFighterCenterControlSystem.patrolAroundSpawner_MaxDistance = patrolAroundSpawner_MaxDistance;
                }
                else if(patrolMode == AIPatrolMode.InValidBattleArea)
                {
                    var routeProgressTracker = spawnedAIFighter.GetComponent<RouteProgressTracker>();
                    routeProgressTracker.route = null;
                    routeProgressTracker.progressStyle = progressStyle;
                    routeProgressTracker.IsActive = false;
                    aiFighterCenterControlSystem.environmentAreaSettings = environmentAreaSettings;
                    aiFighterCenterControlSystem.patrolAroundSpawner_MaxDistance = patrolAroundSpawner_MaxDistance;
                }
                else
                {
                    var routeProgressTracker = spawnedAIFighter.GetComponent<RouteProgressTracker>();
                    routeProgressTracker.route = null;
                    routeProgressTracker.progressStyle = progressStyle;
                    routeProgressTracker.IsActive = false;
                    aiFighterCenterControlSystem.environmentAreaSettings = null;
                    aiFighterCenterControlSystem.patrolAroundSpawner_MaxDistance = patrolAroundSpawner_MaxDistance;
                }
                var aiFighterLifeSystem = spawnedAIFighter.GetComponent<AIFighterLifeSystem>();
                // Every fighter from this spawner shares the same UnityEvent instance, so
                // listeners added to the spawner's event hear every death.
                aiFighterLifeSystem.deathEvent = AIFighterDeathEvent;
                
                spawnNumCounter++;
                // The counter and timer were copied into locals, so they must be written back or
                // the next frame would repeat this spawn.
                spawnAIFighterRound.spawnNumCounter = spawnNumCounter;
                spawnAIFighterRound.spawnTimer = spawnTimer;
            }
            // With spawnNum 0 the count is zero at setup and the round ends in the same frame.
            if(CurrentRoundFighterNum == 0)
            {
                m_CurrentRoundLock = false;
                m_CurrentRoundIndex++;
            }
        }
    }

    public string GetAIFighterRoutePath()
    {
        return m_AIFighterRoutePath;
    }

    /// <summary>
    /// Builds base/faction/country/file, e.g. an Enemy spawner asking for Russia and Su35 gets
    /// Assets/FighterGame/FighterConfigs/AIFighters/Enemy/Russia/Su35.prefab.
    /// </summary>
    public string GetAIFighterConfigurationRelativePath(AIFighterTypeInfo aiFighterTypeInfo)
    {
        string aiFighterFaction = string.Empty;
        string aiFighterCountry = string.Empty;
        string aiFighterPrefab = string.Empty;
        // Any faction other than Ally maps to the Enemy folder.
        if (faction == AIFaction.Ally)
        {
            aiFighterFaction = m_AllyFaction;
        }
        else
        {
            aiFighterFaction = m_EnemyFaction;
        }
        
        if(aiFighterTypeInfo.AIFighterCountry == AIFighterCountry.USA)
        {
            aiFighterCountry = m_USA;
            switch (aiFighterTypeInfo.AIFighterUSA)
            {
                case AIFighterUSA.F2:
                    aiFighterPrefab = m_F2;
                    break;
                case AIFighterUSA.F4_E:
                    aiFighterPrefab = m_F4_E;
                    break;
                case AIFighterUSA.F4_G:
                    aiFighterPrefab = m_F4_G;
                    break;
                case AIFighterUSA.F5_A:
                    aiFighterPrefab = m_F5_A;
                    break;
                case AIFighterUSA.F5_E:
                    aiFighterPrefab = m_F5_E;
                    break;
                case AIFighterUSA.F14_A:
                    aiFighterPrefab = m_F14_A;
                    break;
                case AIFighterUSA.F14_B:
                    aiFighterPrefab = m_F14_B;
                    break;
                case AIFighterUSA.F15_A:
                    aiFighterPrefab = m_F15_A;
                    break;
                case AIFighterUSA.F15_E:
                    aiFighterPrefab = m_F15_E;
                    break;
                case AIFighterUSA.F15_PE:
                    aiFighterPrefab = m_F15_PE;
                    break;
                case AIFighterUSA.F16_A:
                    aiFighterPrefab = m_F16_A;
                    break;
                case AIFighterUSA.F16_C:
                    aiFighterPrefab = m_F16_C;
                    break;
                case AIFighterUSA.F18_C:
                    aiFighterPrefab = m_F18_C;
                    break;
                case AIFighterUSA.F18_E:
                    aiFighterPrefab = m_F18_E;
                    break;
                case AIFighterUSA.F18_H:
                    aiFighterPrefab = m_F18_H;
                    break;
                case AIFighterUSA.F20:
                    aiFighterPrefab = m_F20;
                    break;
            }
        }
        else if(aiFighterTypeInfo.AIFighterCountry == AIFighterCountry.Russia)
        {
            aiFighterCountry = m_Russia;
            switch (aiFighterTypeInfo.AIFighterRussia)
            {
                case AIFighterRussia.Mig29:
                    aiFighterPrefab = m_Mig29;
                    break;
                case AIFighterRussia.Mig33:
                    aiFighterPrefab = m_Mig33;
                    break;
                case AIFighterRussia.Mig_MFI:
                    aiFighterPrefab = m_Mig_MFI;
                    break;
                case AIFighterRussia.Su27:
                    aiFighterPrefab = m_Su27;
                    break;
                case AIFighterRussia.Su32:
                    aiFighterPrefab = m_Su32;
                    break;
                case AIFighterRussia.Su34:
                    aiFighterPrefab = m_Su34;
                    break;
                case AIFighterRussia.Su35:
                    aiFighterPrefab = m_Su35;
                    break;
                case AIFighterRussia.Su37:
                    aiFighterPrefab = m_Su37;
                    break;
            }
        }
        else
        {
            aiFighterCountry = m_Europe;
            switch (aiFighterTypeInfo.AIFighterEurope)
            {
                case AIFighterEurope.Jaguar:
                    aiFighterPrefab = m_Jaguar;
                    break;
                case AIFighterEurope.Saab39:
                    aiFighterPrefab = m_Saab39;
                    break;
                case AIFighterEurope.Mirage2000:
                    aiFighterPrefab = m_Mirage2000;
                    break;
                case AIFighterEurope.Mirage2000_C:
                    aiFighterPrefab = m_Mirage2000_C;
                    break;
                case AIFighterEurope.Mirage2000_N:
                    aiFighterPrefab = m_Mirage2000_N;
                    break;
                case AIFighterEurope.MirageIII:
                    aiFighterPrefab = m_MirageIII;
                    break;
                case AIFighterEurope.MirageV:
                    aiFighterPrefab = m_MirageV;
                    break;
                case AIFighterEurope.Rafale_C:
                    aiFighterPrefab = m_Rafale_C;
                    break;
                case AIFighterEurope.Rafale_M:
                    aiFighterPrefab = m_Rafale_M;
                    break;
                case AIFighterEurope.Typhoon:
                    aiFighterPrefab = m_Typhoon;
                    break;
            }
        }

        return string.Format("{0}/{1}/{2}/{3}",m_Prefab_Base_Path, aiFighterFaction, aiFighterCountry, aiFighterPrefab);
    }

    /// <summary>
    /// Picks a random horizontal direction in the spawner's local space and a random distance up to
    /// radius, then transforms that point to world space, so the spawner's rotation and scale shape
    /// the spawn area.
    /// </summary>
    private Vector3 RandomPos(float radius)
    {
        Matrix4x4 localToWorldMatrix = transform.localToWorldMatrix;

        float x = UnityEngine.Random.Range(-1f, 1f);
        float y = 0;
        float z = UnityEngine.Random.Range(-1f, 1f);
        Vector3 position = Vector3.Normalize(new Vector3(x, y, z));

        radius = UnityEngine.Random.Range(0, radius);

        return localToWorldMatrix.MultiplyPoint(position * radius);
    }
}
