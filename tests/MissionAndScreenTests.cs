/*
 * Checks the mission flow and the screens through the Battle harness. This covers the intro fade
 * and typed text, pause, resume and reload, and the enemy-destroyed panel. It also covers the
 * environment area's sizing of the world-space canvas and map panels, the meshes the canvas
 * rebuild makes for the custom UI graphics, and the on-screen sticks and buttons. Control input is
 * given to battle.Do as text commands such as "click pause" or "down stick 50 0", which name a
 * control and, for sticks, give coordinates.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 17 to 21: the mission, its screens and the on-screen controls.</summary>
public class MissionTests
{
    [Fact]
    public void IntroFadesTypesStartsTheMissionPausesResumesAndReloads()
    {
        using Battle battle = new Battle(mission: true);
        MissionManager mission = battle.Scene.Mission;
        battle.Run(0.5f);
        // Half a second in, the background fade alpha must lie between 0.4 and 0.6.
        Assert.InRange(mission.BG.color.a, 0.4f, 0.6f);
        // One letter every 0.04 s from the first frame: 12 letters after half a second.
        Assert.Equal("Bandits over", mission.typeText.text);

        // A panel sound is started before pausing so the test can see pause stop it and resume
        // restart it. While paused, a whole second adds no letter, since timeScale is 0.
        battle.Scene.EnemyDestroyed.ShowUI();
        battle.Do("click pause");
        string typed = mission.typeText.text;
        Assert.Equal(0f, Time.timeScale);
        AudioSource sound = mission.GetComponentsInChildren<AudioSource>().Single(s => s.clip == battle.Scene.EnemyDestroyed.soundEffect);
        Assert.False(sound.isPlaying);
        battle.Run(1f);
        Assert.Equal(typed, mission.typeText.text);
        battle.Do("click resume");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(sound.isPlaying);

        // By 1.1 s the background must be hidden and all 24 characters of the line typed (24 ×
        // 0.04 = 0.96 s). After mission start the text is cleared and the spawners enabled.
        battle.Run(0.6f);
        Assert.False(mission.BG.gameObject.activeSelf);
        Assert.Equal("Bandits over the valley.", mission.typeText.text);
        battle.RunUntil(() => battle.Scene.Events.Any(e => e.EndsWith("mission start")), 3f, "mission start");
        Assert.Equal("", mission.typeText.text);
        Assert.True(battle.Scene.Spawners.All(s => s.enabled));
        // MissileSuccess must append mission success as the newest event.
        mission.MissileSuccess();
        Assert.EndsWith("mission success", battle.Scene.Events.Last());

        GameObject oldPlayer = battle.Player;
        // Comparing oldPlayer with null uses Unity's check for a destroyed object. Reload must
        // give a new BattleScene under the same scene name with exactly one player jet.
        battle.Do("click reload");
        Assert.True(oldPlayer == null);
        Assert.NotSame(battle.Scene, BattleScene.Current);
        Assert.Equal(BattleScene.SceneName, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Single(Battle.Active<FighterCenterControlSystem>());
    }
}

public class EnemyDestroyedTests
{
    [Fact]
    public void ThePanelAndSoundShowOnEachDeathAndHideAfterMaxShowTime()
    {
        using Battle battle = new Battle();
        EnemyDestroyed destroyed = battle.Scene.EnemyDestroyed;
        AudioSource sound = destroyed.GetComponentsInChildren<AudioSource>().Single(s => s.clip == destroyed.soundEffect);
        battle.Run(0.1f);
        Assert.False(destroyed.UIPanel.gameObject.activeSelf);
        // The panel shows one frame after ShowUI. A second ShowUI at 2 s restarts the time, so the
        // panel is still up 2 s after it and hidden 3.1 s after it, with the sound stopped. That
        // puts the max show time between 2 and 3.1 s.
        destroyed.ShowUI();
        battle.Run(Program.FrameTime);
        Assert.True(destroyed.UIPanel.gameObject.activeSelf);
        Assert.True(sound.isPlaying);
        battle.Run(2f);
        destroyed.ShowUI();
        battle.Run(2f);
        Assert.True(destroyed.UIPanel.gameObject.activeSelf, "a second death restarts the time");
        battle.Run(1.1f);
        Assert.False(destroyed.UIPanel.gameObject.activeSelf);
        Assert.False(sound.isPlaying);
    }
}

public class EnvironmentAreaTests
{
    [Fact]
    public void TheAreaIsCentredAndTheCanvasAndMapPanelsSizedFromIt()
    {
        using Battle battle = new Battle();
        EnvironmentAreaSettings area = battle.Scene.Environment;
        Assert.Equal(Vector3.zero, area.transform.position);
        // The canvas, root panel and content panel take the whole area of 18000 square, and both
        // battle-area panels take the valid area of 12000 square. The frame thickness 3000 is
        // (18000 - 12000) / 2.
        Vector2 whole = new Vector2(18000f, 18000f), valid = new Vector2(12000f, 12000f);
        Assert.Equal(whole, area.UICanvas_WorldSpace.sizeDelta);
        foreach (EnvironmentAreaSettings.UIPanel_WorldSpace panels in new[] { area.radarMap_UIPanels, area.sateliteMap_UIPanels })
        {
            Assert.Equal(whole, panels.rootPanel.sizeDelta);
            Assert.Equal(whole, panels.contentPanel.sizeDelta);
            Assert.Equal(valid, panels.battleAreaPanel.sizeDelta);
            Assert.Equal(valid, panels.battleAreaOutlinePanel.sizeDelta);
            Assert.Equal(3000f, panels.environmentPanel.GetComponent<UIRectangle>().thickness);
        }
        // With active false, a new width and a call to the setter must leave the battle-area panel
        // at its old size.
        area.active = false;
        area.validBattleAreaWidth = 1f;
        area.SetRadarMapUI_UICanvasWorldSpace();
        Assert.Equal(valid, area.radarMap_UIPanels.battleAreaPanel.sizeDelta);
    }
}

public class UIMeshTests
{
    [Fact]
    public void TheCanvasRebuildFillsTheMeshesOfCircleRectangleViewAndGrid()
    {
        using Battle battle = new Battle();
        battle.Run(0.1f);
        // The ring is 360 quads: 1440 vertices and 720 triangles, two per quad. Vertex 0 sits at
        // radius 150 and vertex 3 at 148, so the band is 2 units wide.
        UICircle ring = battle.Scene.Radar.radarPanel.GetComponentInChildren<UICircle>();
        Assert.Equal(1440, ring.vertices.Count);
        Assert.Equal(720 * 3, ring.triangles.Count);
        Assert.Equal(150f, ring.vertices[0].position.magnitude, 3);
        Assert.Equal(148f, ring.vertices[3].position.magnitude, 3);
        UIView view = battle.Scene.Radar.radarPanel.GetComponentInChildren<UIView>();
        // The view is two quads, 8 vertices and 12 indices.
        Assert.Equal(8, view.vertices.Count);
        Assert.Equal(12, view.triangles.Count);
        // The frame is four quads. Its outer corner is at -9000, half of 18000, and its inner
        // corner is 3000 further in at -6000. With thickness 1000 the inner corner moves to -8000
        // after one frame's rebuild.
        UIRectangle frame = battle.Scene.Environment.radarMap_UIPanels.environmentPanel.GetComponent<UIRectangle>();
        Assert.Equal(16, frame.vertices.Count);
        Assert.Equal(new Vector3(-9000f, -9000f, 0f), frame.vertices[0].position);
        Assert.Equal(new Vector3(-6000f, -6000f, 0f), frame.vertices[3].position);
        UIGrid grid = battle.Scene.Environment.radarMap_UIPanels.battleAreaPanel.GetComponent<UIGrid>();
        // Every grid piece is a quad, so the vertex count is a multiple of 4. Fewer columns must
        // give fewer quads on the next rebuild.
        int quads = grid.vertices.Count / 4;
        Assert.True(quads >= 64 && grid.vertices.Count % 4 == 0);

        frame.thickness = 1000f;
        grid.columns = 4;
        battle.Run(Program.FrameTime);
        Assert.Equal(new Vector3(-8000f, -8000f, 0f), frame.vertices[3].position);
        Assert.True(grid.vertices.Count / 4 < quads, "fewer columns, fewer quads");
    }
}

public class OnScreenControlTests
{
    [Fact]
    public void SticksReportClampedVectorsMoveKnobsAndButtonsPressAndClick()
    {
        using Battle battle = new Battle(mobile: true);
        battle.Run(0.1f);
        VirtualJoyStick stick = battle.Scene.Controls["stick"].GetComponent<VirtualJoyStick>();
        // A press 50 right of centre gives (0.5, 0), so full deflection is 100 units. A drag to
        // (300, 300) clamps the vector to length 1 and the knob to 100 along the diagonal: 100 /
        // √2 ≈ 70.71 per axis.
        battle.Do("down stick 50 0");
        Assert.Equal(new Vector2(0.5f, 0f), stick.GetInputVector());
        battle.Do("drag stick 300 300");
        Assert.Equal(1f, stick.GetInputVector().magnitude, 4);
        Vector2 knob = stick.joystickImage.rectTransform.anchoredPosition;
        Assert.Equal(70.71f, knob.x, 2);
        Assert.Equal(70.71f, knob.y, 2);
        Assert.Equal(1f, stick.GetComponent<CanvasGroup>().alpha);
        // Release zeroes the input at once, while the knob takes up to 0.2 s to return to centre.
        battle.Do("up stick");
        Assert.Equal(Vector2.zero, stick.GetInputVector());
        battle.Run(0.2f);
        Assert.Equal(Vector2.zero, stick.joystickImage.rectTransform.anchoredPosition);

        DynamicVirtualStick floating = battle.Scene.Controls["dynamicstick"].GetComponent<DynamicVirtualStick>();
        // The dynamic stick moves its background to the press point, so the first input is zero.
        battle.Do("down dynamicstick 100 -50");
        Assert.Equal(new Vector2(100f, -50f), floating.backgroundImage.rectTransform.anchoredPosition);
        Assert.Equal(Vector2.zero, floating.GetInputVector());
        battle.Do("drag dynamicstick 100 0");
        Assert.Equal(new Vector2(0f, 0.5f), floating.GetInputVector());
        // A press at (470, -600) must put the background at (380, -440), so the background stays
        // within limits.
        battle.Do("up dynamicstick", "down dynamicstick 470 -600");
        Assert.Equal(new Vector2(380f, -440f), floating.backgroundImage.rectTransform.anchoredPosition);
        battle.Do("up dynamicstick");

        VirtualButton gun = battle.Scene.Controls["gun"].GetComponent<VirtualButton>();
        int clicks = 0;
        gun.OnPointerClickEvent.AddListener(() => clicks++);
        // While held, the gun's background shrinks from 120 to 84 (0.7 of its size) and its group
        // fades. Release restores 120. A press and release counts no click; only the click command
        // does.
        battle.Do("down gun", "run 0.1");
        Assert.True(gun.IsPressed);
        Assert.Equal(new Vector2(84f, 84f), gun.BGImage.rectTransform.sizeDelta);
        Assert.True(gun.GetComponent<CanvasGroup>().alpha < 1f);
        battle.Do("up gun", "run 0.1");
        Assert.Equal(new Vector2(120f, 120f), gun.BGImage.rectTransform.sizeDelta);
        Assert.Equal(0, clicks);
        battle.Do("click gun");
        Assert.Equal(1, clicks);
    }
}
