// The host's part: the battle scene built in code, wired as a saved scene would wire it. Every
// root is made inactive, filled in, and only then activated, as a scene load does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds a complete battle scene entirely in code (player jet with HUD, enemy fighter prefab,
/// camera, environment, mission and spawners) and exposes the built pieces as public fields for the
/// caller to inspect or drive. Each top-level object starts inactive and is recorded in m_Roots, so
/// every component is added and configured before any of it runs; the constructor activates all
/// roots together at the end. Templates live under a separate Prefabs object that is never
/// activated. The build steps must run in the constructor's order, because later steps read fields
/// the earlier ones set (prefabs, Canvas, Mission, Environment, Player). Wired UnityEvents append
/// time-stamped lines to Events.
/// </summary>
public enum FighterModel { F18, F22, F35 }

/// <summary>
/// Choices read only while the scene is built, so changing them afterwards has no effect on an
/// existing BattleScene.
/// </summary>
public class BattleOptions
{
    /// <summary>
    /// Any value other than F18 or F35 also selects the F22 animation system in BuildPlayer.
    /// </summary>
    public FighterModel fighter = FighterModel.F22;
    public bool mobile;
    public bool animatedLaunch;
}

/// <summary>
/// Owns one built scene; every public field is filled during the constructor and stays null if the
/// build throws partway.
/// </summary>
public class BattleScene
{
    public const string SceneName = "Battle";
    /// <summary>
    /// Layer indices given to the player, enemy prefab, bullets, missiles and terrain; GroundLayer
    /// also feeds the player's collision mask as 1 &lt;&lt; 12 = 4096.
    /// </summary>
    public const int PlayerLayer = 8, EnemyLayer = 9, BulletLayer = 10, MissileLayer = 11, GroundLayer = 12;

    /// <summary>The scene last built, also after MissionManager reloads it.</summary>
    public static BattleScene Current { get; private set; }

    public static BattleScene Load(BattleOptions options)
    {
        // The lambda registered here is the only place Current is assigned, so any later load
        // under this name builds a fresh BattleScene from the same options object.
        SceneManager.RegisterScene(SceneName, () => Current = new BattleScene(options));
        SceneManager.LoadScene(SceneName);
        return Current;
    }

    /// <summary>What the scene's wired events reported, oldest first.</summary>
    public readonly List<string> Events = new List<string>();

    public GameObject Player;
    public FighterCenterControlSystem CenterControl;
    public FighterFlightSystem Flight;
    public FighterCameraSystem CameraSystem;
    public FighterMachineGunSystem MachineGun;
    public FighterMissileSystem MissileSystem;
    public FighterRadarSystem Radar;
    public FighterSateliteSystem Satelite;
    public FighterLifeSystem Life;
    public FighterDetectValidBattleArea BattleArea;
    public FighterAnimationSystem Animation;
    public Animator Animator;
    public FighterHUDSystem Hud;
    public Camera MainCamera;
    public BloodScreenEffect Blood;
    public RectTransform Canvas;
    public MissionManager Mission;
    public EnemyDestroyed EnemyDestroyed;
    public EnvironmentAreaSettings Environment;
    public AIFighterSpawner[] Spawners;
    public Route Route;
    public Terrain Ground;
    public PoolItem BulletPrefab, MissilePrefab, SpecialMissilePrefab, AIFighterPrefab, ExplosionPrefab, UIItemPrefab;
    /// <summary>
    /// Keyed by control name; Button overwrites an entry if a name repeats, and the joysticks use
    /// the keys "stick" and "dynamicstick".
    /// </summary>
    public readonly Dictionary<string, GameObject> Controls = new Dictionary<string, GameObject>();

    /// <summary>
    /// Every object made by Root, plus the canvas, in creation order; the constructor activates
    /// exactly these.
    /// </summary>
    private readonly List<GameObject> m_Roots = new List<GameObject>();
    /// <summary>
    /// Parent of all templates; it is never added to m_Roots, so it and everything under it stays
    /// inactive for the life of the scene.
    /// </summary>
    private Transform m_Prefabs;
    private Transform m_CameraRig;
    private PoolItem m_MuzzleFlash;
    /// <summary>
    /// One sprite shared by every Image made through Img and by the missile HUD sprite items.
    /// </summary>
    private Sprite m_Sprite = new Sprite();

    private BattleScene(BattleOptions options)
    {
        // Created inactive before any prefab is built, so template components are configured
        // without being activated.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        m_Prefabs = prefabs.transform;
        BuildPrefabs();
        GameObject poolManager = Root("PoolManager");
        // Needs AIFighterPrefab, so BuildPrefabs must run first; the pool starts with three AI
        // fighters.
        poolManager.AddComponent<PoolManager>().poolItemInfoList.Add(new PoolManager.PoolItemInfo { poolItem = AIFighterPrefab, initNum = 3 });
        BuildCamera();
        // Created inactive and sized to the screen, then added to m_Roots directly because Ui does
        // not register roots.
        Canvas = Ui("HUDCanvas", null, new Vector2(Screen.width / 2f, Screen.height / 2f), new Vector2(Screen.width, Screen.height), false);
        m_Roots.Add(Canvas.gameObject);
        // Order matters: BuildMission must precede BuildPlayer (the player's death and out-of-area
        // events bind Mission's methods), and BuildEnvironment must also precede it (the satellite
        // system reads the map panels); BuildSpawners needs Player, Environment, Mission and
        // EnemyDestroyed.
        BuildEnvironment();
        BuildMission();
        BuildPlayer(options);
        BuildSpawners();
        // Activates roots in creation order, so the pool manager comes first and the spawners and
        // enemy counter come last.
        foreach (GameObject root in m_Roots)
            root.SetActive(true);
    }

    // ---- building blocks ----

    private GameObject Root(string name, Vector3 position = default(Vector3))
    {
        // A scene root starts inactive so components added to it and its children wait for the
        // final activation.
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
        m_Roots.Add(go);
        return go;
    }

    /// <summary>
    /// Passing false to SetParent keeps the given local position rather than the world position;
    /// children of an inactive root are inactive in the hierarchy even though their own active flag
    /// is true.
    /// </summary>
    private static GameObject Child(Transform parent, string name, Vector3 localPosition = default(Vector3))
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>
    /// A null parent leaves the rect at the top level, which only the canvas uses; the active flag
    /// only sets the object's own state, so a true value still stays hidden under an inactive
    /// ancestor.
    /// </summary>
    private static RectTransform Ui(string name, Transform parent, Vector2 position, Vector2 size, bool active = true)
    {
        RectTransform rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        if (parent != null)
            rect.SetParent(parent, false);
        rect.anchoredPosition = position;
        rect.sizeDelta = size;
        rect.gameObject.SetActive(active);
        return rect;
    }

    /// <summary>A panel stretched over its whole parent.</summary>
    private static RectTransform Stretch(string name, Transform parent, bool active = true)
    {
        // With anchors at 0 and 1 and a zero size delta and position, the rect covers its parent
        // exactly at any parent size.
        RectTransform rect = Ui(name, parent, Vector2.zero, Vector2.zero, active);
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        return rect;
    }

    /// <summary>
    /// Runs the setup immediately after AddComponent, so values are in place before the object is
    /// activated; builders that read fields inside setup lambdas therefore need those fields to be
    /// assigned already.
    /// </summary>
    private static T With<T>(GameObject go, Action<T> setup = null) where T : Component
    {
        T component = go.AddComponent<T>();
        setup?.Invoke(component);
        return component;
    }

    private Image Img(string name, Transform parent, Vector2 position, Vector2 size, bool active = true)
    {
        // Every image gets the shared m_Sprite.
        return With<Image>(Ui(name, parent, position, size, active).gameObject, i => i.sprite = m_Sprite);
    }

    private static Text Txt(string name, Transform parent, Vector2 position, bool active = true)
    {
        // All texts share a fixed 300 by 40 box.
        return With<Text>(Ui(name, parent, position, new Vector2(300f, 40f), active).gameObject);
    }

    private static AudioClip Clip(string name, float length) { return new AudioClip(name, length); }

    /// <summary>
    /// Time is right-aligned in six characters with two decimals, so at 3.5 seconds the entry reads
    /// "[  3.50s] mission start".
    /// </summary>
    private void Log(string message) { Events.Add(string.Format("[{0,6:F2}s] {1}", Time.time, message)); }

    /// <summary>
    /// Listeners are added in argument order; method groups passed in are bound to their instances
    /// when the event is built, not when it fires.
    /// </summary>
    private static UnityEvent Event(params UnityAction[] calls)
    {
        UnityEvent e = new UnityEvent();
        foreach (UnityAction call in calls)
            e.AddListener(call);
        return e;
    }

    // ---- prefabs (children of the inactive Prefabs root) ----

    private GameObject Prefab(string name, int layer = 0)
    {
        // Parented under m_Prefabs, so the template stays inactive and serves only as a source for
        // pools and spawners.
        GameObject go = Child(m_Prefabs, name);
        go.layer = layer;
        return go;
    }

    private static ParticleSystem Particles(Transform parent, float duration, bool loop, float lifetime)
    {
        GameObject go = Child(parent, "Particles");
        ParticleSystem ps = go.AddComponent<ParticleSystem>();
        // MainModule is a struct view onto the particle system, so writing to this local copy
        // changes the system itself.
        ParticleSystem.MainModule main = ps.main;
        main.duration = duration;
        main.loop = loop;
        main.startLifetime = lifetime;
        Material material = new Material();
        material.SetColor("_TintColor", new Color(1f, 0.6f, 0.2f, 0.8f));
        go.AddComponent<ParticleSystemRenderer>().sharedMaterial = material;
        return ps;
    }

    /// <summary>
    /// A one-shot particle burst whose particle lifetime equals its duration, wrapped in an Effect
    /// component that is returned as the pool item.
    /// </summary>
    private PoolItem EffectPrefab(string name, float duration)
    {
        GameObject go = Prefab(name);
        Particles(go.transform, duration, false, duration);
        return go.AddComponent<Effect>();
    }

    /// <summary>
    /// Effect prefabs are made first because bullets, missiles and the AI fighter read them inside
    /// their setup lambdas; missiles need ExplosionPrefab, and the AI fighter needs BulletPrefab,
    /// m_MuzzleFlash and the AI missile.
    /// </summary>
    private void BuildPrefabs()
    {
        PoolItem impact = EffectPrefab("Impact", 0.3f);
        m_MuzzleFlash = EffectPrefab("MuzzleFlash", 0.1f);
        ExplosionPrefab = EffectPrefab("Explosion", 1f);

        GameObject bullet = Prefab("Bullet", BulletLayer);
        With<Rigidbody>(bullet, r => r.useGravity = false);
        BulletPrefab = With<Bullet>(bullet, b =>
        {
            b.speed = 800f;
            b.hitDamage = 5;
            // ~0 sets every bit of the mask, so the impact effect matches a hit on any layer.
            b.impactEffectInfoArray = new[] { new Bullet.ImpactEffectInfo { effect = impact, hitMatchLayer = ~0 } };
        });

        GameObject flame = Prefab("TailFlame");
        Particles(flame.transform, 1f, true, 0.4f);
        // Tail flame and trail smoke are looping particle templates that all three missile types
        // share.
        PoolItem tailFlame = flame.AddComponent<TailFlame>();
        GameObject smoke = Prefab("TrailSmoke");
        Particles(smoke.transform, 1f, true, 2f);
        PoolItem trailSmoke = smoke.AddComponent<TrailSmoke>();

        MissilePrefab = MissileBuild("GeneralMissile", Missile.GuidanceType.Pursuit, 50, tailFlame, trailSmoke);
        SpecialMissilePrefab = MissileBuild("SpecialMissile", Missile.GuidanceType.Lead, 50, tailFlame, trailSmoke);
        // Same pursuit guidance as the player's general missile but 10 damage instead of 50; it is
        // kept only for the AI fighter's missile system.
        PoolItem aiMissile = MissileBuild("AIMissile", Missile.GuidanceType.Pursuit, 10, tailFlame, trailSmoke);

        // Template for radar and aim markers: a 40 by 40 image with an Animator and two labels 30
        // units above and below.
        GameObject item = Ui("UIItem", m_Prefabs, Vector2.zero, new Vector2(40f, 40f)).gameObject;
        With<Image>(item);
        With<Animator>(item);
        Txt("Type", item.transform, new Vector2(0f, 30f));
        Txt("Name", item.transform, new Vector2(0f, -30f));
        UIItemPrefab = With<PoolItem>(item);

        BuildAIFighterPrefab(aiMissile);
    }

    /// <summary>
    /// Builds a missile template on MissileLayer whose trails both mount on a Tail child two units
    /// behind the body; only guidance and hit damage differ between the three callers.
    /// </summary>
    private PoolItem MissileBuild(string name, Missile.GuidanceType guidance, int damage, PoolItem tailFlame, PoolItem trailSmoke)
    {
        GameObject go = Prefab(name, MissileLayer);
        Transform tail = Child(go.transform, "Tail", new Vector3(0f, 0f, -2f)).transform;
        With<Rigidbody>(go, r => r.useGravity = false);
        return With<Missile>(go, m =>
        {
            m.guidanceType = guidance;
            m.acceleration = 150f;
            m.turnRate = 90f;
            m.dropDelay = 0.2f;
            m.trackDelay = 0.1f;
            m.autoDestroyTime = 8f;
            m.EjectVelocity = new Vector3(0f, -5f, 0f);
            m.hitAttackTargetDamage = damage;
            m.trailEffectInfoArray = new[]
            {
                new Missile.TrailEffectInfo { trail = tailFlame, trailMountPoint = tail },
                new Missile.TrailEffectInfo { trail = trailSmoke, trailMountPoint = tail },
            };
            // Both the hit and the self-destruct play ExplosionPrefab, which must already be built
            // when this setup runs.
            m.hitEffectInfoArray = new[] { new Missile.HitEffectInfo { effect = ExplosionPrefab, hitMatchLayer = ~0 } };
            m.selfDestructEffectInfo = new Missile.SelfDestructEffectInfo { effect = ExplosionPrefab };
            m.playSelfDestructEffect = true;
            m.mixerGroup = new UnityEngine.Audio.AudioMixerGroup();
            m.fireClip = Clip("MissileFire", 1f);
            m.loopClip = Clip("MissileLoop", 2f);
        });
    }

    /// <summary>
    /// Enemy template, tagged "Enemy" so that the player's radar and missile system pick it up,
    /// with its weapons aimed at objects tagged "Player".
    /// </summary>
    private void BuildAIFighterPrefab(PoolItem aiMissile)
    {
        GameObject go = Prefab("AIFighter", EnemyLayer);
        go.tag = "Enemy";
        Transform t = go.transform;
        // Engine flame eight units behind, gun ten units ahead and missile mounts three units to
        // each side, all in the fighter's local space.
        ParticleSystem flame = Particles(Child(t, "Flame", new Vector3(0f, 0f, -8f)).transform, 1f, true, 0.3f);
        GameObject smoke = Child(t, "DamageSmoke");
        Transform gun = Child(t, "Gun", new Vector3(0f, 0f, 10f)).transform;
        Transform left = Child(t, "MountL", new Vector3(-3f, -1f, 0f)).transform;
        Transform right = Child(t, "MountR", new Vector3(3f, -1f, 0f)).transform;
        With<Rigidbody>(go, r => r.useGravity = false);
        With<SphereCollider>(go, c => c.radius = 15f);
        With<AIFighterFlightSystem>(go, f => f.tailFlames = new[] { new AIFighterFlightSystem.TailFlame { tailFlameParticleSystem = flame } });
        With<AIFighterAimSystem>(go, a =>
        {
            a.aimSystemTransform = t;
            a.attackTargetTagArray = new[] { "Player" };
            a.sightViewDistance = 3000f;
            a.attackViewDistance = 1200f;
            // Distances nest from sight (3000) to attack (1200) to preferred range (400).
            a.attackBestDistance = 400f;
        });
        With<AIFighterMachineGunSystem>(go, g =>
        {
            g.openFirePoints = new[] { gun };
            g.bulletPrefab = BulletPrefab;
            g.openFireEffect = m_MuzzleFlash;
            g.openFireAudio = Clip("AIGun", 0.5f);
        });
        With<AIFighterMissileSystem>(go, m =>
        {
            m.missileInfoArray = new[] { new AIFighterMissileSystem.MissileInfo { mountPoint = left }, new AIFighterMissileSystem.MissileInfo { mountPoint = right } };
            m.misslePrefab = aiMissile;
            // Four missiles fed through the two mount points listed above.
            m.missileNum = 4;
        });
        With<AIFighterSensorSystem>(go, s =>
        {
            s.detectStartPoint = t;
            s.hostileTags = new[] { "Player" };
        });
        With<AIFighterLifeSystem>(go, l =>
        {
            // The empty DamageSmoke child is passed as the effect triggered at 50 life.
            l.damageEffectInfos = new[] { new AIFighterLifeSystem.DamageEffectInfo { triggerLife = 50, effect = smoke } };
            l.unitDieEffect = ExplosionPrefab;
        });
        With<RouteProgressTracker>(go);
        // Added last and stored as the pool item that the pool manager and the spawners
        // instantiate.
        AIFighterPrefab = With<AIFighterCenterControlSystem>(go, c => c.showCurrentState = true);
    }

    // ---- camera, environment, ground ----

    private void BuildCamera()
    {
        // The rig's first child must be CameraParent, because the player's camera system takes it
        // through GetChild(0).
        GameObject rig = Root("CameraRig");
        m_CameraRig = rig.transform;
        GameObject parent = Child(rig.transform, "CameraParent", new Vector3(0f, 4f, -20f));
        GameObject camera = Child(parent.transform, "MainCamera");
        // The tag lets Unity's Camera.main find this camera.
        camera.tag = "MainCamera";
        MainCamera = camera.AddComponent<Camera>();
        Blood = camera.AddComponent<BloodScreenEffect>();
        camera.AddComponent<CameraShakerManager>();
    }

    /// <summary>
    /// Builds one world-space map as five sibling panels; in UGUI later siblings draw on top, so
    /// markers in Content draw over the area, grid and outline, and only the radar map gets a grid.
    /// </summary>
    private EnvironmentAreaSettings.UIPanel_WorldSpace MapPanels(string name, Transform canvas, bool grid)
    {
        RectTransform root = Ui(name, canvas, Vector2.zero, Vector2.zero);
        RectTransform environment = Ui("Environment", root, Vector2.zero, Vector2.zero);
        environment.gameObject.AddComponent<UIRectangle>();
        RectTransform battleArea = Ui("BattleArea", root, Vector2.zero, Vector2.zero);
        if (grid)
            battleArea.gameObject.AddComponent<UIGrid>();
        RectTransform outline = Ui("Outline", root, Vector2.zero, Vector2.zero);
        outline.gameObject.AddComponent<UIRectangle>();
        RectTransform content = Ui("Content", root, Vector2.zero, Vector2.zero);
        return new EnvironmentAreaSettings.UIPanel_WorldSpace { rootPanel = root, environmentPanel = environment, battleAreaPanel = battleArea, battleAreaOutlinePanel = outline, contentPanel = content };
    }

    /// <summary>
    /// Battle area is 12000 by 12000 with a 3000-wide invalid border; these values are set before
    /// the setup calls below run.
    /// </summary>
    private void BuildEnvironment()
    {
        GameObject go = Root("Environment", new Vector3(100f, 0f, -50f));
        RectTransform worldCanvas = Ui("WorldCanvas", go.transform, Vector2.zero, Vector2.zero);
        Environment = With<EnvironmentAreaSettings>(go, e =>
        {
            e.validBattleAreaWidth = 12000f;
            e.validBattleAreaLength = 12000f;
            e.invalidBattleAreaThickness = 3000f;
            e.UICanvas_WorldSpace = worldCanvas;
            e.radarMap_UIPanels = MapPanels("RadarMap", worldCanvas, true);
            e.sateliteMap_UIPanels = MapPanels("SateliteMap", worldCanvas, false);
        });
        // What the editor's buttons on the component would do.
        Environment.SetPositionToTheSceneCenter();
        Environment.Set_UICanvas_WorldSpace();
        Environment.SetRadarMapUI_UICanvasWorldSpace();
        Environment.SetSateliteMapUI_UICanvasWorldSpace();
        // The satellite map is hidden at start after its panels are laid out.
        Environment.sateliteMap_UIPanels.rootPanel.gameObject.SetActive(false);

        GameObject ground = Root("Terrain");
        ground.layer = GroundLayer;
        With<BoxCollider>(ground, b =>
        {
            // Centre at -5 with height 10 puts the collider's top face at y = 0 across the battle
            // area's 12000 by 12000 extent.
            b.size = new Vector3(12000f, 10f, 12000f);
            b.center = new Vector3(0f, -5f, 0f);
        });
        Ground = ground.AddComponent<Terrain>();
        Terrain Neighbour(string name, float x, float z) { return Child(ground.transform, name, new Vector3(x, 0f, z)).AddComponent<Terrain>(); }
        // Neighbour tiles sit one tile width (12000) away on each side of the main terrain.
        With<TerrainNeighbors>(ground, n =>
        {
            n.left = Neighbour("TerrainLeft", -12000f, 0f);
            n.top = Neighbour("TerrainTop", 0f, 12000f);
            n.right = Neighbour("TerrainRight", 12000f, 0f);
            n.bottom = Neighbour("TerrainBottom", 0f, -12000f);
        });
    }

    // ---- the player's jet and its HUD ----

    private void BuildPlayer(BattleOptions options)
    {
        // Tag and layer are what the AI aim and sensor systems and the player's own collision mask
        // test against.
        Player = Root("Player", new Vector3(0f, 1500f, -2500f));
        Player.tag = "Player";
        Player.layer = PlayerLayer;
        Transform t = Player.transform;
        RectTransform hud = Stretch("HUD", Canvas);
        RectTransform normalHud = Stretch("NormalHUD", hud);
        // The cockpit HUD starts hidden and the normal HUD shown.
        RectTransform cockpitHud = Stretch("CockpitHUD", hud, false);

        GameObject model = Child(t, "Model");
        // F18 and F35 pick their own systems; every other value falls to F22.
        Type animationType = options.fighter == FighterModel.F18 ? typeof(F18AnimationSystem) : options.fighter == FighterModel.F35 ? typeof(F35AnimationSystem) : typeof(F22AnimationSystem);
        Animation = (FighterAnimationSystem)model.AddComponent(animationType);
        Animation.animationEventLaunchMissile = options.animatedLaunch;
        // Each moving part named in the animation system gets its own child.
        foreach (FieldInfo f in animationType.GetFields())
        {
            // Public Transform fields, including inherited ones, each get a child named after the
            // field; Transform array fields get two children with suffixes 0 and 1, so an array
            // field "Flap" becomes "Flap0" and "Flap1".
            if (f.FieldType == typeof(Transform))
                f.SetValue(Animation, Child(model.transform, f.Name).transform);
            else if (f.FieldType == typeof(Transform[]))
                f.SetValue(Animation, new[] { Child(model.transform, f.Name + "0").transform, Child(model.transform, f.Name + "1").transform });
        }
        // Added after the animation system; BuildMissileSystem binds its launch and door triggers
        // to this Animator.
        Animator = model.AddComponent<Animator>();

        Transform gunPoint = Child(t, "GunPoint", new Vector3(0f, 0f, 12f)).transform;
        Transform sounds = Child(t, "Sounds").transform;
        // Cue sources stay disabled with a half-second clip; only the target-locked cue loops.
        AudioSource Sound(string name, bool loop)
        {
            return With<AudioSource>(Child(sounds, name), s =>
            {
                s.clip = Clip(name, 0.5f);
                s.loop = loop;
                s.enabled = false;
            });
        }
        GameObject damageSmoke = Child(t, "DamageSmoke");

        With<Rigidbody>(Player, r => r.useGravity = false);
        With<SphereCollider>(Player, c => c.radius = 12f);
        // Mobile mode follows the options, but the mobile control panel below is built in either
        // case.
        CenterControl = With<FighterCenterControlSystem>(Player, c => c.OpenMobileInputMode = options.mobile);
        Player.AddComponent<FighterHardwareInputSystem>();
        BuildMobileInput(Player.AddComponent<FighterMobileInputSystem>());
        Flight = Player.AddComponent<FighterFlightSystem>();
        Hud = With<FighterHUDSystem>(Player, h =>
        {
            h.normalHUDPanel = normalHud;
            h.cockpitHUDPanel = cockpitHud;
        });
        CameraSystem = With<FighterCameraSystem>(Player, c =>
        {
            c.cameraRig = m_CameraRig;
            // Relies on CameraParent being the rig's first child, as BuildCamera made it.
            c.camera_Parent = m_CameraRig.GetChild(0);
            c.bodyPoint = Child(t, "BodyPoint").transform;
            c.cockpitPoint = Child(t, "CockpitPoint", new Vector3(0f, 1.5f, 6f)).transform;
            c.additional = true;
            c.additionalPoint = Child(t, "AdditionalPoint", new Vector3(0f, 15f, -40f)).transform;
            c.openShakeEffect = true;
        });
        MachineGun = With<FighterMachineGunSystem>(Player, g =>
        {
            g.openFirePoint = gunPoint;
            g.bulletPrefab = BulletPrefab;
            g.openFireEffect = m_MuzzleFlash;
            g.openFireAudio = Clip("Gun", 0.5f);
            g.heatingSpeed = 6f;
            // The gun panel starts hidden; bulletNumText is parented to the HUD instead, so the
            // ammo count shows while the panel is hidden.
            RectTransform panel = Ui("FireGunPanel", hud, Vector2.zero, new Vector2(200f, 200f), false);
            g.machineGunHUDInfo = new FighterMachineGunSystem.MachineGunHUDInfo
            {
                fireGunPanel = panel,
                crossHairImage = Img("CrossHair", panel, Vector2.zero, new Vector2(60f, 60f)),
                crossHairImageNormalColor = Color.green,
                crossHairImageOverheatColor = Color.red,
                heatImage = Img("HeatBar", panel, new Vector2(0f, -80f), new Vector2(150f, 10f)),
                HeatImageNormalColor = Color.green,
                HeatImageOverheatColor = Color.red,
                overheatWarningText = Txt("OverheatWarning", panel, new Vector2(0f, 80f), false),
                bulletNumText = Txt("BulletNum", hud, new Vector2(700f, -400f)),
            };
            // Set after the info is assigned because the text object only exists once that
            // initialiser has run.
            g.machineGunHUDInfo.overheatWarningText.text = "OVERHEAT";
        });
        // Arguments are evaluated left to right, so the three sound children are created in this
        // order.
        BuildMissileSystem(t, hud, Sound("SwitchToSpecialMissile", false), Sound("SwitchToGeneralMissile", false), Sound("TargetLocked", true));
        RectTransform radarPanel = Ui("Radar", hud, new Vector2(-760f, -340f), new Vector2(300f, 300f));
        With<UICircle>(Ui("RadarRing", radarPanel, Vector2.zero, new Vector2(300f, 300f)).gameObject);
        With<UIView>(Ui("RadarView", radarPanel, Vector2.zero, new Vector2(300f, 300f)).gameObject);
        Radar = With<FighterRadarSystem>(Player, r =>
        {
            r.radarPanel = radarPanel;
            r.radarUIItemPrefab = UIItemPrefab;
            r.targetTagArray = new[] { "Enemy" };
            r.allyTagArray = new[] { "Ally" };
        });
        Satelite = With<FighterSateliteSystem>(Player, s =>
        {
            // Reads the environment's satellite panels, so BuildEnvironment must have run.
            s.sateliteMapPanel = Environment.sateliteMap_UIPanels.rootPanel;
            s.fighterUIItem = Ui("FighterMarker", Environment.sateliteMap_UIPanels.contentPanel, Vector2.zero, new Vector2(300f, 300f));
            s.environmentAreaSettings = Environment;
        });
        Life = With<FighterLifeSystem>(Player, l =>
        {
            l.lifeMax = 300;
            l.lifeMode = FighterLifeSystem.LifeMode.Recover;
            l.recoverDelta = 20;
            // Recover mode restores 20 life every 5 seconds, up to lifeMax 300; the damage smoke
            // is triggered at 100 life.
            l.recoverInterval = 5f;
            l.collideLossPercent = 20;
            l.damageEffectInfos = new[] { new FighterLifeSystem.DamageEffectInfo { triggerLife = 100, effect = damageSmoke } };
            l.unitDieEffect = ExplosionPrefab;
            // Logs, then fails the mission, then disables the player's systems; Mission and
            // CenterControl must already exist because their methods are bound here.
            l.deathEvent = Event(() => Log("player destroyed"), Mission.MissionFailure, CenterControl.DisableAllSystem);
        });
        RectTransform countDown = Ui("CountDown", hud, new Vector2(0f, 300f), new Vector2(300f, 60f), false);
        BattleArea = With<FighterDetectValidBattleArea>(Player, b =>
        {
            b.environmentAreaSettings = Environment;
            b.alertPanel = Ui("BattleAreaAlert", hud, new Vector2(0f, 380f), new Vector2(600f, 60f), false);
            b.countDownPanel = countDown;
            b.stayTimeCountdownText = Txt("CountDownText", countDown, Vector2.zero);
            // Staying outside the valid area until the countdown ends logs and fails the mission
            // the same way as death.
            b.stayTimeOutEvent = Event(() => Log("time out outside the battle area"), Mission.MissionFailure);
        });
        With<DontGoThroughThings>(Player, d =>
        {
            // Only the ground layer is in the mask, so the check ignores enemies, bullets and
            // missiles.
            d.DontGoThroughLayerMask = 1 << GroundLayer;
            d.bounds = new DontGoThroughThings.Bounds { size = new Vector3(16f, 4f, 20f) };
        });
    }

    /// <summary>
    /// Builds the aim HUD, the missile rails and the missile system, then binds the Animator clips
    /// whose events drive launches and the special-missile door.
    /// </summary>
    private void BuildMissileSystem(Transform t, RectTransform hud, AudioSource toSpecial, AudioSource toGeneral, AudioSource locked)
    {
        RectTransform aimPanel = Stretch("AimPanel", hud);
        RectTransform multiPanel = Stretch("AimMultiTarget", aimPanel, false);
        RectTransform generalPanel = Ui("GeneralMissilePanel", hud, new Vector2(700f, -300f), new Vector2(200f, 100f));
        // General and special panels share one spot; only the general one starts visible.
        RectTransform specialPanel = Ui("SpecialMissilePanel", hud, new Vector2(700f, -300f), new Vector2(200f, 100f), false);
        FighterMissileSystem.MissileInfo[] Rails(string name, int count, RectTransform panel)
        {
            // Mount points alternate sides and move outward: x = -3 - i for even i and 3 + i for
            // odd i, so the four special rails sit at -3, 4, -5, 6; the state images step 30 apart
            // from -60, giving -60, -30, 0, 30.
            return Enumerable.Range(0, count).Select(i => new FighterMissileSystem.MissileInfo
            {
                mountPoint = Child(t, name + i, new Vector3(i % 2 == 0 ? -3f - i : 3f + i, -1f, 0f)).transform,
                stateImage = Img(name + "State" + i, panel, new Vector2(-60f + 30f * i, 20f), new Vector2(20f, 40f)),
            }).ToArray();
        }
        FighterMissileSystem.AimSystemHUDInfo.UISpriteItem Sprite(Color color)
        {
            return new FighterMissileSystem.AimSystemHUDInfo.UISpriteItem { sprite = m_Sprite, color = color };
        }
        // Created under the inactive Prefabs root, so it serves as a template for the multi-target
        // aim markers.
        GameObject missileAimUI = Img("MissileAimUI", m_Prefabs, Vector2.zero, new Vector2(20f, 20f)).gameObject;
        MissileSystem = With<FighterMissileSystem>(Player, m =>
        {
            m.aimSystemTransform = t;
            m.sightViewDistance = 6000f;
            m.attackViewDistance = 4000f;
            m.fieldOfView = 90f;
            m.targetTagArray = new[] { "Enemy" };
            m.allyTagArray = new[] { "Ally" };
            m.m_AimSystemHUDInfo = new FighterMissileSystem.AimSystemHUDInfo
            {
                UIPanel = aimPanel,
                UIItemPrefab = UIItemPrefab,
                targetUISpriteItem = Sprite(Color.red),
                targetUILabelColor = Color.red,
                allyUISpriteItem = Sprite(Color.green),
                allyUILabelColor = Color.green,
                aimSingleTargetHUDInfo = new FighterMissileSystem.AimSystemHUDInfo.AimSingleTargetHUDInfo
                {
                    aimSingleTargetPanel = Stretch("AimSingleTarget", aimPanel),
                    aimCursor = Ui("AimCursor", aimPanel, Vector2.zero, Vector2.zero),
                    targetLockedUISpriteItem = Sprite(Color.yellow),
                    aimCursorSpeed = 600f,
                },
                aimMultiTargetHUDInfo = new FighterMissileSystem.AimSystemHUDInfo.AimMultiTargetHUDInfo
                {
                    aimMultiTargetPanel = multiPanel,
                    aimCursor = Ui("MultiAimCursor", aimPanel, Vector2.zero, Vector2.zero),
                    targetLockedUISpriteItem = Sprite(Color.yellow),
                    missileAimUIPanel = Ui("MissileAimPanel", multiPanel, new Vector2(0f, -400f), new Vector2(300f, 40f)),
                    missileAimUI = missileAimUI,
                    missileAimUIItemUnLockedColor = Color.white,
                    missileAimUIItemLockedColor = Color.red,
                    aimCursorSpeed = 800f,
                },
            };
            // Two general rails and four special rails; the general count must match the two
            // launch triggers bound below.
            m.generalMissileInfoArray = Rails("GeneralRail", 2, generalPanel);
            m.specialMissileInfoArray = Rails("SpecialRail", 4, specialPanel);
            m.generalMissileUIPanel = generalPanel.gameObject;
            m.specialMissileUIPanel = specialPanel.gameObject;
            m.generalMissileNumText = Txt("GeneralMissileNum", generalPanel, new Vector2(0f, -30f));
            m.specialMissileNumText = Txt("SpecialMissileNum", specialPanel, new Vector2(0f, -30f));
            m.generalMisslePrefab = MissilePrefab;
            m.specialMisslePrefab = SpecialMissilePrefab;
            m.generalMissileReloadTime = 3f;
            m.specialMissileReloadTime = 3f;
            m.generalMissileNum = 20;
            m.specialMissileNum = 12;
            m.switchToSpecialMissile = toSpecial;
            m.switchToGeneralMissle = toGeneral;
            m.targetLockedSound = locked;
        });
        // The launch and door clips of the jet's Animator, with their events.
        AnimationEvent At(float time, string function, int value) { return new AnimationEvent { time = time, functionName = function, intParameter = value }; }
        // One launch trigger per general rail, and the event's int parameter carries that rail
        // index.
        for (int i = 0; i < 2; i++)
        {
            Animator.BindTrigger("LaunchGeneralMissile" + i, At(0f, "SetLaunchGeneralMissile_State_True_AnimEvent", i),
                At(0.2f, "LaunchGeneralMissile_AnimEvent", i), At(0.4f, "SetLaunchGeneralMissile_State_False_AnimEvent", i));
        }
        // Opening sets the door state and switches to special missiles together at 0.5 s.
        Animator.BindTrigger("OpenSpecialMissileDoor", At(0.5f, "SetSpecialMissileDoor_State_AnimEvent", 1), At(0.5f, "SwitchMissileType_AnimEvent", 1));
        // Closing switches back to general missiles at the start, and the door state is set to 0
        // at 0.5 s.
        Animator.BindTrigger("CloseSpecialMissileDoor", At(0f, "SwitchMissileType_AnimEvent", 0), At(0.5f, "SetSpecialMissileDoor_State_AnimEvent", 0));
    }

    // ---- on-screen controls ----

    private VirtualButton Button(string name, RectTransform parent, Vector2 position)
    {
        // Every button is a 120 by 120 control with a CanvasGroup for alpha fading and is
        // registered in Controls under its name.
        GameObject go = Ui(name, parent, position, new Vector2(120f, 120f)).gameObject;
        go.AddComponent<CanvasGroup>();
        Image background = Img("Background", go.transform, Vector2.zero, new Vector2(120f, 120f));
        Controls[name] = go;
        return With<VirtualButton>(go, b =>
        {
            b.BGImage = background;
            b.useAnimation = true;
            b.buttonFadeAlpha = true;
            // Pressed buttons fade to 0.6 alpha.
            b.pressedAlpha = 0.6f;
        });
    }

    /// <summary>
    /// Builds the full-screen mobile panel with a fixed stick on the left, a dynamic stick area and
    /// six action buttons, and hands them to the input system.
    /// </summary>
    private void BuildMobileInput(FighterMobileInputSystem input)
    {
        RectTransform panel = Stretch("MobileControls", Canvas);
        GameObject stick = Ui("Stick", panel, new Vector2(-700f, -300f), new Vector2(200f, 200f)).gameObject;
        stick.AddComponent<CanvasGroup>();
        Image stickBackground = Img("Background", stick.transform, Vector2.zero, new Vector2(200f, 200f));
        Image stickKnob = Img("Knob", stickBackground.transform, Vector2.zero, new Vector2(80f, 80f));
        Controls["stick"] = stick;
        // Centred 480 right of the canvas centre and 960 wide, so on a 1920-wide canvas it covers
        // the right half of the screen.
        GameObject area = Ui("DynamicStick", panel, new Vector2(480f, 0f), new Vector2(960f, 1080f)).gameObject;
        area.AddComponent<CanvasGroup>();
        // The area's own Image is the touch surface given to the dynamic stick as its screen
        // image.
        Image areaImage = With<Image>(area);
        Image areaBackground = Img("Background", area.transform, Vector2.zero, new Vector2(200f, 200f));
        Image areaKnob = Img("Knob", areaBackground.transform, Vector2.zero, new Vector2(80f, 80f));
        Controls["dynamicstick"] = area;

        input.mobileInputPanel = panel;
        input.speedYawJoyStick = With<VirtualJoyStick>(stick, s =>
        {
            s.backgroundImage = stickBackground;
            s.joystickImage = stickKnob;
        });
        input.pitchRollStick = With<DynamicVirtualStick>(area, s =>
        {
            s.screenImage = areaImage;
            s.backgroundImage = areaBackground;
            s.joystickImage = areaKnob;
        });
        input.machineGunButton = Button("gun", panel, new Vector2(800f, -150f));
        input.launchMissileButton = Button("missile", panel, new Vector2(800f, -300f));
        input.changeTargetButton = Button("target", panel, new Vector2(650f, -300f));
        input.changeMissileTypeButton = Button("missiletype", panel, new Vector2(650f, -150f));
        input.changeCameraViewButton = Button("view", panel, new Vector2(800f, 400f));
        input.changeMapButton = Button("map", panel, new Vector2(650f, 400f));
    }

    // ---- mission, spawners ----

    private void BuildMission()
    {
        // EnemyDestroyed and MissionManager share one root; both need Canvas, so BuildCamera's
        // canvas step must come earlier.
        GameObject go = Root("MissionManager");
        RectTransform destroyedPanel = Ui("EnemyDestroyed", Canvas, new Vector2(0f, 200f), new Vector2(400f, 60f));
        EnemyDestroyed = With<EnemyDestroyed>(go, e =>
        {
            e.UIPanel = destroyedPanel;
            e.soundEffect = Clip("EnemyDestroyed", 1f);
        });
        Mission = With<MissionManager>(go, m =>
        {
            m.describeMission = true;
            // Full-screen black backdrop for the briefing that starts hidden.
            m.BG = Img("MissionBG", Canvas, Vector2.zero, new Vector2(Screen.width, Screen.height), false);
            m.BG.color = Color.black;
            m.typeText = Txt("MissionText", Canvas, new Vector2(0f, 100f));
            m.sentenceArray = new[] { "Bandits over the valley.", "Clear the sky." };
            m.lettersPerSecond = 0.04f;
            m.sentenceInterval = 0.5f;
            m.finalSentenceWait = 1f;
            m.typeAudio = Clip("Type", 0.2f);
            m.missionBeforeStartEvent = Event(() => Log("mission briefing"));
            // Spawners is read only when the event fires, after BuildSpawners has assigned it; the
            // spawners start disabled, so enemies appear only once the mission starts.
            m.missionStartEvent = Event(() => Log("mission start"), () => { foreach (AIFighterSpawner s in Spawners) s.enabled = true; });
            m.missionSuccessEvent = Event(() => Log("mission success"));
            m.missionFailureEvent = Event(() => Log("mission failure"));
        });
        // Pause, resume and reload sit directly on the canvas outside the mobile panel, so they
        // exist in both input modes.
        VirtualButton pause = Button("pause", Canvas, new Vector2(-800f, 450f));
        pause.OnPointerClickEvent.AddListener(Mission.PauseGame);
        Button("resume", Canvas, new Vector2(-650f, 450f)).OnPointerClickEvent.AddListener(Mission.UnPauseGame);
        Button("reload", Canvas, new Vector2(-500f, 450f)).OnPointerClickEvent.AddListener(Mission.ReloadCurrentScene);
    }

    /// <summary>
    /// Builds a four-point patrol route, three disabled spawners that each use a different patrol
    /// mode, and a counter that reports when every enemy round has ended.
    /// </summary>
    private void BuildSpawners()
    {
        GameObject routeObject = Root("Route");
        // A rectangle at height 1600 visited A, B, C, D, 3000 by 2000 in size.
        Route = With<Route>(routeObject, r => r.waypoints = new[]
        {
            Child(routeObject.transform, "A", new Vector3(-3000f, 1600f, 1000f)).transform,
            Child(routeObject.transform, "B", new Vector3(-3000f, 1600f, 4000f)).transform,
            Child(routeObject.transform, "C", new Vector3(-1000f, 1600f, 4000f)).transform,
            Child(routeObject.transform, "D", new Vector3(-1000f, 1600f, 1000f)).transform,
        });
        // One event instance shared by every spawner, so any enemy death logs and shows the
        // destroyed banner.
        UnityEvent death = Event(() => Log("enemy destroyed"), EnemyDestroyed.ShowUI);
        AIFighterSpawner Spawner(string name, Vector3 position, AIPatrolMode mode, int rounds)
        {
            GameObject go = Root(name, position);
            // Each spawner faces the player's start; for SpawnerAround at (0, 1500, 1500) the
            // direction is (0, 0, -4000), so it faces negative z.
            go.transform.rotation = Quaternion.LookRotation(Player.transform.position - position);
            return With<AIFighterSpawner>(go, s =>
            {
                s.enabled = false;
                s.faction = AIFighterSpawner.AIFaction.Enemy;
                s.patrolMode = mode;
                s.patrolAroundSpawner_MaxDistance = 1500f;
                s.route = Route;
                s.environmentAreaSettings = Environment;
                s.AIFighterDeathEvent = death;
                // Each round spawns one fighter after a one-second interval; with 2, 1 and 1
                // rounds the three spawners give four single-fighter rounds in all.
                s.spawnAIFighterRoundArray = Enumerable.Range(0, rounds).Select(i => new AIFighterSpawner.SpawnAIFighterRound
                {
                    aiFighterPrefab = AIFighterPrefab,
                    spawnNum = 1,
                    spawnInterval = 1f,
                }).ToArray();
            });
        }
        Spawners = new[]
        {
            Spawner("SpawnerAround", new Vector3(0f, 1500f, 1500f), AIPatrolMode.AroundSpawner, 2),
            Spawner("SpawnerArea", new Vector3(1500f, 1500f, 2000f), AIPatrolMode.InValidBattleArea, 1),
            Spawner("SpawnerRoute", new Vector3(-1500f, 1500f, 2000f), AIPatrolMode.OnRoute, 1),
        };
        // Counts the enemy-faction spawners' rounds and, once all have ended, logs and calls the
        // mission's MissileSuccess.
        With<AIFighterSpawnerCounter>(Root("EnemyCounter"), c =>
        {
            c.faction = AIFighterSpawner.AIFaction.Enemy;
            c.allSpawnerRoundIsEndEvent = Event(() => Log("all enemy rounds ended"), Mission.MissileSuccess);
        });
    }
}
