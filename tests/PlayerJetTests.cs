/*
 * Flies the player's jet through the Battle harness and checks how its systems answer input. The
 * tests cover keyboard and mouse flight for each model, touch sticks and buttons, the machine
 * gun's heat cycle, and bullets. They also cover missile targeting, launch and flight, camera
 * views and shake, the radar and satellite maps, life and damage, and the battle-area countdown.
 * Scripted battle.Do commands hold, release or tap keys, set the mouse, touch controls or run
 * time, in the order given. Where event strings are compared, Skip(1) drops the first event and
 * Substring(10) drops each entry's first ten characters, so only the wording after them is
 * checked.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1 to 12: the player's jet as FighterCenterControlSystem joins its systems.</summary>
public class PlayerJetTests
{
    [Theory]
    [InlineData(FighterModel.F18)]
    [InlineData(FighterModel.F22)]
    [InlineData(FighterModel.F35)]
    public void KeyboardAndMouseFlyTheJetAndMoveTheWings(FighterModel model)
    {
        using Battle battle = new Battle(model);
        // The theory repeats the same checks for each model. After 1 s of settling, the speed is
        // taken as cruise and the position as the start.
        Transform jet = battle.Player.transform;
        battle.Run(1f);
        float cruise = battle.Scene.Flight.CurrentFlightSpeed;
        Vector3 start = jet.position;
        // leftRudder is read by reflection, so it must stay a public field of the animation
        // component.
        Transform rudder = (Transform)battle.Scene.Animation.GetType().GetField("leftRudder").GetValue(battle.Scene.Animation);

        // Holding W and D for 1 s must raise speed above cruise, carry the jet over 150 units
        // along world forward and yaw it between 5 and 90 degrees. The rudder must leave zero.
        battle.Do("hold W", "hold D", "run 1");
        Assert.True(battle.Scene.Flight.CurrentFlightSpeed > cruise);
        Assert.True(Vector3.Dot(jet.position - start, Vector3.forward) > 150f);
        Assert.True(jet.eulerAngles.y > 5f && jet.eulerAngles.y < 90f, "D turns the nose right");
        Assert.NotEqual(0f, rudder.localEulerAngles.x);

        // The mouse command sets a stick position. (0, 0.5) must raise the nose within 0.5 s, and
        // (0.5, -0.5) must bank right.
        battle.Do("release W", "release D", "mouse 0 0.5", "run 0.5");
        Assert.True(jet.forward.y > 0.1f, "mouse up raises the nose");
        battle.Do("mouse 0.5 -0.5", "run 0.5");
        Assert.True(jet.right.y < -0.1f, "mouse right banks right");
        // Moving 3 right and then 1 left must leave the stick centred, so travel beyond full
        // deflection is dropped at the clamp. After that the right vector may turn less than a
        // degree in 0.3 s.
        battle.Do("mouse 3 0", "run 0.1", "mouse -1 0", "run 0.1");
        Vector3 right = jet.right;
        battle.Do("run 0.3");
        Assert.True(Vector3.Angle(right, jet.right) < 1f, "mouse travel back past full deflection levels the stick");
    }
}

public class TouchFlightTests
{
    [Fact]
    public void OnScreenSticksAndButtonsDriveTheJet()
    {
        using Battle battle = new Battle(mobile: true);
        // The 1 s run lets the jet reach cruise before the stick opens the throttle.
        battle.Run(1f);
        float cruise = battle.Scene.Flight.CurrentFlightSpeed;
        FighterMobileInputSystem touch = battle.Player.GetComponent<FighterMobileInputSystem>();

        // A press at (0, 100) dragged to (100, 0) must give a yaw input of 1 and turn the jet past
        // 10 degrees of heading within a second.
        battle.Do("down stick 0 100", "drag stick 100 0", "run 1");
        Assert.Equal(1f, touch.YawInput, 3);
        Assert.True(battle.Player.transform.eulerAngles.y > 10f, "the stick turns the jet");
        // Dragging the fixed stick back up to (0, 100) must raise speed above cruise. The dynamic
        // stick's (-50, 50) drag must give pitch above 0.4 and roll below -0.4, and the nose must
        // rise.
        battle.Do("drag stick 0 100", "down dynamicstick", "drag dynamicstick -50 50", "run 1");
        Assert.True(battle.Scene.Flight.CurrentFlightSpeed > cruise, "the stick opens the throttle");
        Assert.True(touch.PitchInput > 0.4f && touch.RollInput < -0.4f);
        Assert.True(battle.Player.transform.forward.y > 0.1f, "the dynamic stick raises the nose");

        // Half a second on the gun button must spend bullets, so the count no longer reads 1000.
        battle.Do("down gun", "run 0.5", "up gun");
        Assert.NotEqual("1000", battle.Scene.MachineGun.machineGunHUDInfo.bulletNumText.text);
        // The view button must move to the additional view, and the map button must open the
        // satellite map.
        battle.Do("click view", "click map", "run 0.05");
        Assert.Equal("additional", Program.View(battle.Scene));
        Assert.True(battle.Scene.Satelite.sateliteMapPanel.gameObject.activeSelf);
        // The missile-type button switches aim to multi-target. The missile button then fires the
        // special missiles, leaving 8 shown.
        battle.Do("click missiletype");
        Assert.Equal(FighterMissileSystem.AimMode.MultiTarget, battle.Scene.MissileSystem.CurrentAimMode);
        battle.Do("click missile");
        Assert.Equal("8", battle.Scene.MissileSystem.specialMissileNumText.text);
    }
}

public class MachineGunTests
{
    [Fact]
    public void HeldTriggerFiresPooledBulletsUntilOverheatedThenCools()
    {
        using Battle battle = new Battle();
        FighterMachineGunSystem.MachineGunHUDInfo hud = battle.Scene.MachineGun.machineGunHUDInfo;
        battle.Run(0.5f);
        battle.Do("hold LeftShift", "run 1");
        // 25 shots a second at most; at 60 frames a second every third frame fires.
        Assert.Equal("980", hud.bulletNumText.text);
        // That makes 20 shots in the 60 frames of 1 s, so 1000 - 20 = 980. Bullets stay in play
        // and the heat bar passes 0.2.
        Assert.True(hud.fireGunPanel.gameObject.activeSelf);
        Assert.True(Battle.ActiveCount(battle.Scene.BulletPrefab) > 0);
        Assert.True(hud.heatImage.fillAmount > 0.2f);

        // Overheat is seen as the crosshair taking its overheat colour. While overheated, the
        // count must not move for 2 s, and the heat image keeps its overheat colour.
        battle.RunUntil(() => hud.crossHairImage.color.Equals(hud.crossHairImageOverheatColor), 5f, "overheat");
        string bullets = hud.bulletNumText.text;
        battle.Run(2f);
        Assert.Equal(bullets, hud.bulletNumText.text);
        Assert.Equal(hud.HeatImageOverheatColor, hud.heatImage.color);

        // With the key still held, firing must resume within 8 s and the crosshair return to
        // normal. Releasing the key hides the fire panel.
        battle.RunUntil(() => hud.bulletNumText.text != bullets, 8f, "firing again after cooling");
        Assert.Equal(hud.crossHairImageNormalColor, hud.crossHairImage.color);
        battle.Do("release LeftShift", "run 0.1");
        Assert.False(hud.fireGunPanel.gameObject.activeSelf);
    }
}

public class BulletTests
{
    [Fact]
    public void BulletsDamageWhatTheyHitSpawnTheImpactEffectAndRecycle()
    {
        using Battle battle = new Battle();
        // A frozen enemy sits 250 ahead of the gun. After 0.3 s of fire, an impact effect must
        // exist and the damage must be a multiple of 5. After 3.5 s more, no bullet is left in
        // play.
        AIFighterCenterControlSystem enemy = battle.Enemy(new Vector3(0f, 0f, 250f), frozen: true);
        battle.Run(0.2f);
        battle.Do("hold LeftShift", "run 0.3");
        Assert.Contains(Battle.Active<Effect>(), e => e.name == "Impact");
        battle.Do("release LeftShift", "run 0.3");
        Assert.True(enemy.AIFighterLifeSystem.LifeCurrent < 100);
        Assert.Equal(0, (100 - enemy.AIFighterLifeSystem.LifeCurrent) % 5);
        battle.Run(3.5f);
        Assert.Equal(0, Battle.ActiveCount(battle.Scene.BulletPrefab));
    }
}

public class MissileTests
{
    [Fact]
    public void SpaceLaunchesTheGeneralMissileAtTheLockedTargetAndTheRailReloads()
    {
        using Battle battle = new Battle();
        FighterMissileSystem missiles = battle.Scene.MissileSystem;
        AIFighterCenterControlSystem enemy = battle.Enemy(new Vector3(80f, 20f, 1500f), frozen: true);
        battle.Run(0.02f);
        // Selection comes before lock. The target is chosen within 1 s with the aim cursor on it
        // but not yet locked, and lock follows within 2 s with the lock sound enabled.
        battle.RunUntil(() => missiles.singleTargetStateInfo.target == enemy.gameObject, 1f, "target selected");
        Assert.False(missiles.singleTargetStateInfo.isTargetLocked);
        Assert.True(missiles.m_AimSystemHUDInfo.aimSingleTargetHUDInfo.aimCursor.gameObject.activeSelf, "the cursor moves onto the target");
        battle.RunUntil(() => missiles.singleTargetStateInfo.isTargetLocked, 2f, "lock");
        Assert.True(missiles.targetLockedSound.enabled);

        // Space fires one general missile at the locked enemy, dropping the count from 20 to 19.
        // Rail 0 empties to under 0.05. The hit leaves the enemy at 50, and the rail then refills
        // to 1 with a missile object back on it.
        battle.Do("tap Space");
        Missile launched = Battle.Active<Missile>().Single(m => m.AttackTarget == enemy.gameObject);
        Assert.Equal("19", missiles.generalMissileNumText.text);
        Assert.True(missiles.generalMissileInfoArray[0].stateImage.fillAmount < 0.05f, "the rail empties, then fills as it reloads");
        battle.RunUntil(() => enemy.AIFighterLifeSystem.LifeCurrent == 50, 8f, "the missile hit");
        battle.RunUntil(() => missiles.generalMissileInfoArray[0].stateImage.fillAmount == 1f, 3f, "the rail reloaded");
        Assert.True(missiles.generalMissileInfoArray[0].MissileGameObject != null);
    }

    [Fact]
    public void ETheNextTargetInSightIsSelected()
    {
        using Battle battle = new Battle();
        FighterMissileSystem missiles = battle.Scene.MissileSystem;
        // With two enemies at equal range either may come first. E must move to the other, and a
        // second E back to the first, so selection cycles.
        GameObject a = battle.Enemy(new Vector3(-200f, 0f, 2000f), frozen: true).gameObject;
        GameObject b = battle.Enemy(new Vector3(200f, 0f, 2000f), frozen: true).gameObject;
        battle.Run(0.2f);
        GameObject first = missiles.singleTargetStateInfo.target;
        Assert.True(first == a || first == b);
        battle.Do("tap E");
        Assert.Equal(first == a ? b : a, missiles.singleTargetStateInfo.target);
        battle.Do("tap E");
        Assert.Equal(first, missiles.singleTargetStateInfo.target);
    }

    [Fact]
    public void QLocksTheSlotsOneAfterAnotherAndSpaceFiresAllSpecialMissiles()
    {
        using Battle battle = new Battle();
        FighterMissileSystem missiles = battle.Scene.MissileSystem;
        battle.Enemy(new Vector3(-150f, 0f, 1800f), frozen: true);
        battle.Enemy(new Vector3(150f, 0f, 1800f), frozen: true);
        // Q switches to the special panel and locks slots one at a time: the first within 1 s and
        // all four within 2 s more. With only two enemies, several slots must share a target. The
        // fourth slot's image takes the locked colour.
        battle.Do("tap Q");
        Assert.True(missiles.specialMissileUIPanel.activeSelf && !missiles.generalMissileUIPanel.activeSelf);
        Assert.True(missiles.switchToSpecialMissile.enabled);
        battle.RunUntil(() => missiles.multiTargetStateInfo.LockedTargetNum() == 1, 1f, "the first slot");
        battle.RunUntil(() => missiles.multiTargetStateInfo.LockedTargetNum() == 4, 2f, "all four slots");
        Assert.Equal(missiles.m_AimSystemHUDInfo.aimMultiTargetHUDInfo.missileAimUIItemLockedColor, missiles.m_AimSystemHUDInfo.aimMultiTargetHUDInfo.MissileAimUIImageArray[3].color);

        // Space fires one special missile per locked slot, four with targets, leaving 8 shown. Q
        // then returns to single-target aim.
        battle.Do("tap Space");
        Assert.Equal("8", missiles.specialMissileNumText.text);
        Assert.Equal(4, Battle.Active<Missile>().Count(m => m.AttackTarget != null));
        battle.Do("tap Q");
        Assert.Equal(FighterMissileSystem.AimMode.SingleTarget, missiles.CurrentAimMode);
    }

    [Fact]
    public void WithAnimationEventsTheDoorAndLaunchesRunThroughTheAnimator()
    {
        using Battle battle = new Battle(animatedLaunch: true);
        FighterMissileSystem missiles = battle.Scene.MissileSystem;
        battle.Run(0.1f);
        battle.Do("tap Space");
        Assert.Equal("20", missiles.generalMissileNumText.text);
        Assert.True(battle.Scene.Animation.GetLaunchGeneralMissile_State(0));
        battle.Run(0.3f);
        Assert.Equal("19", missiles.generalMissileNumText.text);

        // Q first opens the special door while aim stays single-target, so Space at once fires
        // nothing. After 0.6 s the door is open and aim is multi-target.
        battle.Do("tap Q");
        Assert.Equal(FighterMissileSystem.AimMode.SingleTarget, missiles.CurrentAimMode);
        battle.Do("tap Space");
        Assert.Equal("19", missiles.generalMissileNumText.text);
        battle.Run(0.6f);
        Assert.True(battle.Scene.Animation.GetSpecialMissileDoor_State());
        Assert.Equal(FighterMissileSystem.AimMode.MultiTarget, missiles.CurrentAimMode);
        battle.Do("tap Space");
        Assert.Equal("8", missiles.specialMissileNumText.text);
        // Q with special missiles shown closes the door, and aim is single-target again after 0.6
        // s.
        battle.Do("tap Q", "run 0.6");
        Assert.False(battle.Scene.Animation.GetSpecialMissileDoor_State());
        Assert.Equal(FighterMissileSystem.AimMode.SingleTarget, missiles.CurrentAimMode);
    }
}

public class MissileFlightTests
{
    [Fact]
    public void MissileDropsIgnitesWithTrailsSteersHitsAndLeavesItsTrailsBehind()
    {
        using Battle battle = new Battle();
        // An enemy 1500 ahead and 300 to the side is locked and fired on. The launched missile is
        // tagged Missile and has no parent.
        AIFighterCenterControlSystem enemy = battle.Enemy(new Vector3(300f, 0f, 1500f), frozen: true);
        battle.Run(0.02f);
        battle.RunUntil(() => battle.Scene.MissileSystem.singleTargetStateInfo.isTargetLocked, 3f, "lock");
        battle.Do("tap Space");
        Missile missile = Battle.Active<Missile>().Single(m => m.AttackTarget == enemy.gameObject);
        Assert.Equal("Missile", missile.tag);
        Assert.Null(missile.transform.parent);
        float altitude = missile.transform.position.y;
        // For 0.1 s it falls with no tail flame. By 0.3 s it has one flame and one trail smoke,
        // and it starts tracking within 0.5 s more.
        battle.Run(0.1f);
        Assert.True(missile.transform.position.y < altitude, "it drops before ignition");
        Assert.Empty(missile.GetComponentsInChildren<TailFlame>());

        battle.Run(0.2f);
        Assert.Single(missile.GetComponentsInChildren<TailFlame>());
        Assert.Single(missile.GetComponentsInChildren<TrailSmoke>());
        battle.RunUntil(() => missile.AttackTargetTracking, 0.5f, "tracking");
        // On the hit the missile goes inactive, the enemy falls from 100 to 50 and an explosion
        // appears. The trail smoke is left unparented; the flame must be gone within 0.1 s and the
        // smoke within 2 s.
        battle.RunUntil(() => !missile.gameObject.activeSelf, 8f, "the hit");
        Assert.Equal(50, enemy.AIFighterLifeSystem.LifeCurrent);
        Assert.Contains(Battle.Active<Effect>(), e => e.name == "Explosion");
        TrailSmoke smoke = Battle.Active<TrailSmoke>().Single();
        Assert.Null(smoke.transform.parent);
        battle.Run(0.1f);
        Assert.Empty(Battle.Active<TailFlame>());
        battle.Run(2f);
        Assert.Empty(Battle.Active<TrailSmoke>());
    }

    [Fact]
    public void AMissileWithoutTargetSelfDestructsOnTimeout()
    {
        using Battle battle = new Battle();
        // Without a lock, Space still fires a missile that has no target. It must be active at 7.5
        // s and gone by 8.1 s, untagged and with an explosion, so its life ends between those
        // times.
        battle.Run(0.1f);
        battle.Do("tap Space");
        Missile missile = Battle.Active<Missile>().Single(m => m.tag == "Missile");
        Assert.Null(missile.AttackTarget);
        battle.Run(7.5f);
        Assert.True(missile.gameObject.activeSelf);
        battle.Run(0.6f);
        Assert.False(missile.gameObject.activeSelf);
        Assert.Equal("Untagged", missile.tag);
        Assert.Contains(Battle.Active<Effect>(), e => e.name == "Explosion");
    }
}

public class CameraTests
{
    [Fact]
    public void VSwitchesViewsTheChaseCameraSlidesAndShakesOnCollision()
    {
        using Battle battle = new Battle();
        FighterCameraSystem cameraSystem = battle.Scene.CameraSystem;
        // V cycles from chase to additional to cockpit and back to chase. The cockpit view shows
        // the cockpit HUD in place of the normal one and turns the rig to the jet's rotation.
        battle.Run(0.5f);
        Assert.Equal("chase", Program.View(battle.Scene));
        Assert.True(battle.Scene.Hud.normalHUDPanel.gameObject.activeSelf);
        battle.Do("tap V", "run 0.05");
        Assert.Equal("additional", Program.View(battle.Scene));
        battle.Do("tap V", "run 0.05");
        Assert.Equal("cockpit", Program.View(battle.Scene));
        Assert.True(battle.Scene.Hud.cockpitHUDPanel.gameObject.activeSelf && !battle.Scene.Hud.normalHUDPanel.gameObject.activeSelf);
        Assert.Equal(battle.Player.transform.rotation.eulerAngles, cameraSystem.cameraRig.eulerAngles);
        battle.Do("tap V", "run 0.05");
        Assert.Equal("chase", Program.View(battle.Scene));

        // A second of throttle must slide the camera parent more than 3 units back from rest, and
        // a second of brake more than 1.5 forward.
        float rest = cameraSystem.camera_Parent.localPosition.z;
        battle.Do("hold W", "run 1");
        Assert.True(cameraSystem.camera_Parent.localPosition.z < rest - 3f, "throttle slides the camera back");
        battle.Do("release W", "hold S", "run 1");
        Assert.True(cameraSystem.camera_Parent.localPosition.z > rest + 1.5f, "the brake slides it forward");
        battle.Do("release S");

        // The largest camera offset over 30 frames measures the shake. At speed alone it must be
        // above 0 and under 0.5. An enemy placed 25 ahead must push it past 1.
        Transform camera = battle.Scene.MainCamera.transform;
        float calm = 0f;
        for (int i = 0; i < 30; i++)
        {
            battle.Run(Program.FrameTime);
            calm = Mathf.Max(calm, camera.localPosition.magnitude);
        }
        Assert.True(calm > 0f && calm < 0.5f, "a light shake with speed");
        battle.Enemy(new Vector3(0f, 0f, 25f), frozen: true);
        float shaken = 0f;
        for (int i = 0; i < 30; i++)
        {
            battle.Run(Program.FrameTime);
            shaken = Mathf.Max(shaken, camera.localPosition.magnitude);
        }
        Assert.True(shaken > 1f, "a hard shake on collision");
    }
}

public class MapTests
{
    [Fact]
    public void RTakesTurnsBetweenRadarAndSatelliteMapAndTheRadarFollowsTheTarget()
    {
        using Battle battle = new Battle();
        FighterRadarSystem radar = battle.Scene.Radar;
        // The radar panel must hold 4 children with only one item flashing. The far item is the
        // highest on the panel, since the far enemy is at z = 5500.
        GameObject near = battle.Enemy(new Vector3(-300f, 0f, 1500f), frozen: true).gameObject;
        GameObject far = battle.Enemy(new Vector3(2000f, 0f, 5500f), frozen: true).gameObject;
        battle.Run(0.2f);
        Assert.True(radar.radarPanel.gameObject.activeSelf);
        Assert.Equal(4, radar.radarPanel.childCount);
        Animator[] items = radar.radarPanel.GetComponentsInChildren<Animator>();
        Assert.Single(items, i => i.GetBool("flash"));
        RectTransform farItem = items.Select(i => (RectTransform)i.transform).OrderBy(i => i.anchoredPosition.y).Last();
        float closeUp = farItem.anchoredPosition.magnitude;

        // Selecting the far enemy with E must zoom the radar out within 3 s. Its item must come
        // within the 150 radius and under 0.8 of its first distance.
        battle.Do("tap E", "run 3");
        Assert.Equal(far, battle.Scene.MissileSystem.singleTargetStateInfo.target);
        Assert.True(farItem.anchoredPosition.magnitude < closeUp * 0.8f, "the radar zooms out to fit the target");
        Assert.True(farItem.anchoredPosition.magnitude <= 150f);

        // R hides the radar and shows the satellite map. There the jet's marker sits at the jet's
        // x and z offset from the area, one UI unit per world unit. R again swaps back.
        battle.Do("tap R", "run 0.1");
        Assert.False(radar.radarPanel.gameObject.activeSelf);
        Assert.True(battle.Scene.Satelite.sateliteMapPanel.gameObject.activeSelf);
        Vector3 offset = battle.Player.transform.position - battle.Scene.Environment.transform.position;
        Assert.Equal(new Vector2(offset.x, offset.z), battle.Scene.Satelite.fighterUIItem.anchoredPosition);
        battle.Do("tap R");
        Assert.True(radar.radarPanel.gameObject.activeSelf);
        Assert.False(battle.Scene.Satelite.sateliteMapPanel.gameObject.activeSelf);
        Assert.NotNull(near);
    }
}

public class PlayerLifeTests
{
    [Fact]
    public void DamageShowsEffectsAndBloodRecoversAndDeathIsRaisedOnce()
    {
        using Battle battle = new Battle();
        FighterLifeSystem life = battle.Scene.Life;
        GameObject smoke = battle.Player.transform.Find("DamageSmoke").gameObject;
        battle.Run(0.1f);
        Assert.False(smoke.activeSelf);
        // A 210 reduction must show the damage smoke and set the blood amount to 0.35. After 5.2
        // s, life must read exactly 110 with the smoke hidden.
        life.ReduceLife(210);
        battle.Run(0.1f);
        Assert.True(smoke.activeSelf);
        Assert.Equal(0.35f, battle.Scene.Blood.bloodAmount, 3);
        battle.Run(5.2f);
        Assert.Equal(110, life.LifeCurrent);
        Assert.False(smoke.activeSelf);

        // Hitting a frozen enemy 25 ahead must bring life to 50 or 51. A further 500 gives 0, and
        // after the first event there must be player destroyed and mission failure, once each.
        // Flight and gun are disabled.
        battle.Enemy(new Vector3(0f, 0f, 25f), frozen: true);
        battle.Run(0.3f);
        Assert.InRange(life.LifeCurrent, 50, 51);
        life.ReduceLife(500);
        battle.Run(0.5f);
        Assert.Equal(0, life.LifeCurrent);
        Assert.Equal(new[] { "player destroyed", "mission failure" }, battle.Scene.Events.Skip(1).Select(e => e.Substring(10)).ToArray());
        Assert.False(battle.Scene.Flight.enabled);
        Assert.False(battle.Scene.MachineGun.enabled);
    }
}

public class BattleAreaTests
{
    [Fact]
    public void OutsideTheAreaTheAlertFlashesTheCountdownRunsAndTimeOutIsRaisedOnce()
    {
        using Battle battle = new Battle();
        FighterDetectValidBattleArea area = battle.Scene.BattleArea;
        battle.Run(0.1f);
        Assert.False(area.alertPanel.gameObject.activeSelf);
        // Moving the player to x = 6500 puts it outside the 12000-wide valid area. The alert and
        // countdown must show with 4 s left.
        battle.Player.transform.position = new Vector3(6500f, 1500f, 0f);
        battle.Run(0.1f);
        Assert.True(area.alertPanel.gameObject.activeSelf && area.countDownPanel.gameObject.activeSelf);
        Assert.Equal("4 s", area.stayTimeCountdownText.text);
        // The alert flashes off by 0.6 s and the countdown hides by 5.1 s. After 7.1 s the only
        // events after the first are the time-out and mission failure.
        battle.Run(0.5f);
        Assert.False(area.alertPanel.gameObject.activeSelf);
        battle.Run(4.5f);
        Assert.False(area.countDownPanel.gameObject.activeSelf);
        battle.Run(2f);
        Assert.Equal(new[] { "time out outside the battle area", "mission failure" }, battle.Scene.Events.Skip(1).Select(e => e.Substring(10)).ToArray());
    }
}
