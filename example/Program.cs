// The host's part: loads the battle scene, runs its frames and feeds it keys, mouse travel and
// touches read from a command file or standard input, printing what a player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Program
{
    /// <summary>
    /// Fixed frame step of one sixtieth of a second; every command that advances play does so in
    /// whole frames of this length, and Run turns seconds into a count of these frames.
    /// </summary>
    public const float FrameTime = 1f / 60f;

    /// <summary>
    /// Printed by Main whenever an argument is not understood, after which the program exits with
    /// code 2 without loading the scene.
    /// </summary>
    private const string Usage = @"usage: Example [--fighter F18|F22|F35] [--mobile] [--animated-launch] [--seed N] [commands-file]
commands, one a line ('#' starts a comment):
  hold KEY | release KEY | tap KEY      a key by its KeyCode name (W, S, A, D, LeftShift, Space, E, Q, V, R)
  mouse DX DY                           mouse travel during the next frame
  down|drag|up|click CONTROL [DX DY]    a pointer event on an on-screen control, DX DY pixels from its centre
                                        (stick, dynamicstick, gun, missile, target, missiletype, view, map,
                                         pause, resume, reload)
  run SECONDS                           run frames at 60 a second
  status                                print the full status";

    /// <summary>
    /// Parses the arguments, seeds the random generator, loads the battle scene and then runs one
    /// command per input line until the input ends, returning 0. After each command it prints the
    /// events the frames raised, then either the error or a status.
    /// </summary>
    public static int Main(string[] args)
    {
        BattleOptions options = new BattleOptions();
        int seed = 1;
        string file = null;
        // Each flag consumes its value only if the value parses, so "--seed x" or "--fighter F99"
        // falls through to the usage branch. A bare argument is taken as the command file only
        // when it is the last one; a bare argument anywhere else also ends in usage.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--fighter" && i + 1 < args.Length && Enum.TryParse(args[i + 1], true, out FighterModel fighter))
            {
                options.fighter = fighter;
                i++;
            }
            else if (args[i] == "--mobile")
                options.mobile = true;
            else if (args[i] == "--animated-launch")
                options.animatedLaunch = true;
            else if (args[i] == "--seed" && i + 1 < args.Length && int.TryParse(args[i + 1], out seed))
                i++;
            else if (!args[i].StartsWith("--") && i == args.Length - 1)
                file = args[i];
            else
            {
                Console.WriteLine(Usage);
                return 2;
            }
        }

        // Seeded before the scene loads, so any random draws made while setting up the scene
        // repeat for the same seed.
        UnityEngine.Random.InitState(seed);
        BattleScene.Load(options);
        Console.WriteLine("Battle scene loaded: {0}, {1} input, seed {2}", options.fighter, options.mobile ? "touch" : "keyboard", seed);
        // With no file the commands come from standard input, and the loop ends when that input is
        // closed.
        TextReader reader = file != null ? new StreamReader(file) : Console.In;
        // These two track how many of the current scene's events have already been printed, so
        // that each event is printed once even though the callback sees the whole list after every
        // frame.
        BattleScene printedScene = BattleScene.Current;
        int printedEvents = 0;
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            // Drops everything after the first '#', so "run 2 # climb" becomes "run 2" and a line
            // holding only a comment is skipped.
            line = line.Split('#')[0].Trim();
            if (line.Length == 0)
                continue;
            Console.WriteLine("> " + line);
            // Splitting on single spaces with empty entries removed lets commands carry repeated
            // spaces; blank lines never get here, so words always has at least one entry.
            string error = Execute(line.Split(' ', StringSplitOptions.RemoveEmptyEntries), (scene, e) =>
            {
                // A reloaded scene starts its own list of events.
                if (scene != printedScene)
                {
                    printedScene = scene;
                    printedEvents = 0;
                }
                // Prints only the tail not yet shown: with five events in the list and three
                // printed, it prints entries 3 and 4 and leaves the count at 5.
                for (; printedEvents < e.Count; printedEvents++)
                    Console.WriteLine("  event " + e[printedEvents]);
            });
            // A failed command prints only its error. Any other command prints the short status,
            // and the full status appears only when the whole line is exactly "status".
            if (error != null)
                Console.WriteLine("  " + error);
            else
                Console.Write(Status(BattleScene.Current, line == "status"));
        }
        return 0;
    }

    /// <summary>Runs one command; returns an error message, or null. onFrame sees the scene's
    /// event list after every frame.</summary>
    public static string Execute(string[] words, Action<BattleScene, List<string>> onFrame = null)
    {
        // The scene is captured before any frame runs, so control names are always looked up in
        // the scene that was current when the command started.
        BattleScene scene = BattleScene.Current;
        string verb = words[0].ToLowerInvariant();
        // Numbers follow the verb for mouse and run, and follow the verb and its key or control
        // name for every other verb. For example, "drag stick 30 -5" yields [30, -5]. A word that
        // does not parse becomes NaN, which rejects the whole command before it has any effect.
        float[] numbers = words.Skip(verb == "mouse" || verb == "run" ? 1 : 2).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
        if (numbers.Any(float.IsNaN))
            return "not a number in: " + string.Join(" ", words);
        switch (verb)
        {
            case "hold":
            case "release":
            case "tap":
                // Enum.TryParse also accepts plain numbers, so IsDefined is what rejects a number
                // that names no key; None is refused as well.
                if (words.Length != 2 || !Enum.TryParse(words[1], true, out KeyCode key) || !Enum.IsDefined(key) || key == KeyCode.None)
                    return "unknown key: " + string.Join(" ", words.Skip(1));
                // Hold and release only change the key state without running a frame, so they take
                // effect in the next command that runs frames.
                Input.SetKey(key, verb != "release");
                // A tap keeps the key down for one frame and up for one more, so it always
                // advances play by two frames.
                if (verb == "tap")
                {
                    Run(FrameTime, onFrame);
                    Input.SetKey(key, false);
                    Run(FrameTime, onFrame);
                }
                return null;
            case "mouse":
                if (numbers.Length != 2)
                    return "mouse needs DX DY";
                // The travel is handed to the input layer and this command runs exactly one frame
                // for it.
                Input.SetMouseTravel(numbers[0], numbers[1]);
                Run(FrameTime, onFrame);
                return null;
            case "down":
            case "drag":
            case "up":
            case "click":
                // Control names are matched in lower case against the scene's Controls table.
                if (words.Length < 2 || !scene.Controls.TryGetValue(words[1].ToLowerInvariant(), out GameObject control))
                    return "unknown control: " + string.Join(" ", words.Skip(1));
                if (numbers.Length != 0 && numbers.Length != 2)
                    return verb + " needs a control and DX DY";
                Vector3 centre = control.transform.position;
                // The pointer lands at the control's centre plus the optional offset, ignoring z.
                // For example, a centre at (100, 50) with "drag stick 30 0" gives (130, 50).
                Vector2 position = numbers.Length == 2 ? new Vector2(centre.x + numbers[0], centre.y + numbers[1]) : new Vector2(centre.x, centre.y);
                if (verb == "down")
                    PointerInput.Down(control, position);
                else if (verb == "drag")
                    PointerInput.Drag(control, position);
                else if (verb == "up")
                    PointerInput.Up(control, position);
                else
                {
                    // A click is a down, one frame, then up followed by click on the same spot;
                    // with the frame run below it, a click advances play by two frames.
                    PointerInput.Down(control, position);
                    Run(FrameTime, onFrame);
                    PointerInput.Up(control, position);
                    PointerInput.Click(control, position);
                }
                // Every pointer command except click runs exactly one frame after its event.
                Run(FrameTime, onFrame);
                return null;
            case "run":
                // Zero seconds is allowed and still runs one frame, because Run never runs fewer
                // than one.
                if (numbers.Length != 1 || numbers[0] < 0f)
                    return "run needs SECONDS";
                Run(numbers[0], onFrame);
                return null;
            // Status runs no frame; Main prints the full status because the line reads "status".
            case "status":
                return null;
            default:
                return "unknown command: " + words[0];
        }
    }

    /// <summary>Runs frames of FrameTime for the given seconds of play.</summary>
    public static void Run(float seconds, Action<BattleScene, List<string>> onFrame = null)
    {
        // Seconds are rounded to the nearest whole frame count with a floor of one. For example,
        // 0.5 s gives 30 frames and 0.01 s gives 0.6 rounded to 1.
        int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
        for (int i = 0; i < frames; i++)
        {
            Engine.Step(FrameTime);
            // The callback receives whatever scene is current after the step, which lets Main
            // notice a reloaded scene and restart its event count.
            onFrame?.Invoke(BattleScene.Current, BattleScene.Current.Events);
        }
    }

    private static string OnOff(GameObject go) { return go.activeInHierarchy ? "on" : "off"; }

    /// <summary>The camera view, told by the point the camera rig sits on.</summary>
    public static string View(BattleScene scene)
    {
        Vector3 rig = scene.CameraSystem.cameraRig.position;
        if (rig == scene.CameraSystem.cockpitPoint.position)
            return "cockpit";
        return rig == scene.CameraSystem.additionalPoint.position ? "additional" : "chase";
    }

    /// <summary>
    /// Builds the text one line per group: flight and pause state, gun and missiles, map and
    /// alerts, then one line per AI fighter. The spawner and count lines are added only when full
    /// is set.
    /// </summary>
    public static string Status(BattleScene scene, bool full)
    {
        System.Text.StringBuilder s = new System.Text.StringBuilder();
        FighterMachineGunSystem.MachineGunHUDInfo gun = scene.MachineGun.machineGunHUDInfo;
        FighterMissileSystem missiles = scene.MissileSystem;
        s.AppendFormat("  t={0:F2}s jet {1} speed {2:F0} km/h life {3}/{4} view {5}{6}\n", Time.time, scene.Player.transform.position,
            scene.Flight.CurrentFlightSpeed, scene.Life.LifeCurrent, scene.Life.lifeMax, View(scene), Time.timeScale == 0f ? " PAUSED" : "");
        // Overheat is read from the HUD alone: the gun panel must be active and the crosshair must
        // currently show exactly the overheat colour.
        bool overheated = gun.fireGunPanel.gameObject.activeInHierarchy && gun.crossHairImage.color.Equals(gun.crossHairImageOverheatColor);
        // Square brackets around MSL or AAM mark the missile panel that is currently active.
        s.AppendFormat("  gun bullets {0} heat bar {1:F2} crosshair {2}{3} | missiles {4} {5} / {6} {7} aim {8}",
            gun.bulletNumText.text, gun.heatImage.fillAmount, OnOff(gun.fireGunPanel.gameObject),
            overheated ? " OVERHEATED, warning " + OnOff(gun.overheatWarningText.gameObject) : "",
            missiles.generalMissileNumText.text, missiles.generalMissileUIPanel.activeSelf ? "[MSL]" : "MSL",
            missiles.specialMissileNumText.text, missiles.specialMissileUIPanel.activeSelf ? "[AAM]" : "AAM", missiles.CurrentAimMode);
        // With no single-target info the line simply ends. In SingleTarget mode it names the
        // target and whether it is locked; in any other mode it counts the locked slots of the
        // multi-target array.
        if (missiles.singleTargetStateInfo == null)
        {
            s.Append('\n');
        }
        else if (missiles.CurrentAimMode == FighterMissileSystem.AimMode.SingleTarget)
        {
            GameObject target = missiles.singleTargetStateInfo.target;
            s.AppendFormat(" target {0}{1}\n", target != null ? target.name : "none", missiles.singleTargetStateInfo.isTargetLocked ? " LOCKED" : "");
        }
        else
        {
            s.AppendFormat(" locked slots {0}/{1}\n", missiles.multiTargetStateInfo.LockedTargetNum(), missiles.multiTargetStateInfo.targetStateInfoArray.Length);
        }
        // The map shows as radar if the radar panel is active, otherwise satellite if that panel
        // is active, otherwise none. The countdown text is shown only while its panel is active.
        s.AppendFormat("  hud map {0} blood {1:F2} area alert {2} countdown {3} enemy-destroyed panel {4} mission text \"{5}\"\n",
            scene.Radar.radarPanel.gameObject.activeInHierarchy ? "radar" : scene.Satelite.sateliteMapPanel.gameObject.activeInHierarchy ? "satellite" : "none",
            scene.Blood.bloodAmount, OnOff(scene.BattleArea.alertPanel.gameObject),
            scene.BattleArea.countDownPanel.gameObject.activeInHierarchy ? scene.BattleArea.stayTimeCountdownText.text : "off",
            OnOff(scene.EnemyDestroyed.UIPanel.gameObject), scene.Mission.typeText.text);
        // AI fighters are searched for afresh on every call, so ones spawned or destroyed between
        // commands are picked up.
        foreach (AIFighterCenterControlSystem ai in UnityEngine.Object.FindObjectsOfType<AIFighterCenterControlSystem>())
        {
            s.AppendFormat("  ai {0} {1} {2} life {3} at {4}\n", ai.name, ai.difficultyMode, ai.currentState, ai.AIFighterLifeSystem.LifeCurrent, ai.transform.position);
        }
        if (full)
        {
            foreach (AIFighterSpawner spawner in scene.Spawners)
                s.AppendFormat("  spawner {0} {1} fighters left in round {2}{3}\n", spawner.name, spawner.patrolMode, spawner.CurrentRoundFighterNum, spawner.IsEnd ? " (all rounds ended)" : "");
            // Radar items are counted as the radar panel's children minus two. Controls are
            // reported on or off by whether the stick's parent object is active.
            s.AppendFormat("  radar items {0}, HUD target items {1}, controls {2}\n", scene.Radar.radarPanel.childCount - 2,
                missiles.m_AimSystemHUDInfo.UIPanel.childCount, OnOff(scene.Controls["stick"].transform.parent.gameObject));
        }
        return s.ToString();
    }
}
