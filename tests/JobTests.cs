/*
 * Xunit facts that play the game through Engine calls. Each one sets axes, presses keys, clicks or
 * points at UI objects, and advances time, then asserts on what is shown, on component values, on
 * private fields read by Field and on how often a message was logged. Most tests act on the scene
 * present when they begin; the menu test loads Scenes.Menu itself, and the H2 test registers and
 * loads its own variant of the sample scene. Where an expected number is derived, the comments
 * below trace it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job of JOBS.md, played through the scenes as the start builds them.</summary>
public class JobTests : Play
{
    [Fact]
    public void Menu_hides_and_toggles_settings_starts_and_quits()
    {
        // Loading the menu first lets the test check that the settings panel starts hidden. Two
        // clicks on Settings show it and hide it again. Quit only sets a flag, so play goes on,
        // and Start must switch to Scenes.Sample with the player shown.
        Engine.LoadScene(Scenes.Menu);
        Assert.False(Shown("SettingsPanel"));
        Engine.Click(Find("Settings"));
        Assert.True(Shown("SettingsPanel"));
        Engine.Click(Find("Settings"));
        Assert.False(Shown("SettingsPanel"));
        Engine.Click(Find("Quit"));
        Assert.True(Engine.QuitRequested);
        Engine.Click(Find("Start"));
        Assert.Equal(Scenes.Sample, Engine.SceneName);
        Assert.True(Shown("Player"));
    }

    [Fact]
    public void Walking_accelerates_keeps_diagonals_at_speed_faces_and_animates()
    {
        Rigidbody2D body = Get<Rigidbody2D>("Player");
        // Axis (1, 0) for 0.04 s giving 0.4 is a rate of 10 units per second per second, so the
        // top speed of 5 is reached after 0.5 s; the further 0.5 s checks that it stays capped
        // there.
        Engine.Axes(1f, 0f);
        Engine.Run(0.04f);
        Assert.Equal(0.4f, body.linearVelocity.x, 3);
        Engine.Run(0.5f);
        Assert.Equal(5f, body.linearVelocity.x, 3);
        Assert.True(Get<Animator>("Player/Body").GetBool("Walk"));
        // Input (-1, 1) has a length of about 1.41, yet the speed must stay 5, so a diagonal is
        // held to top speed; moving left must also set flipX.
        Engine.Axes(-1f, 1f);
        Engine.Run(1f);
        Assert.Equal(5f, body.linearVelocity.magnitude, 3);
        Assert.True(Get<SpriteRenderer>("Player/Body").flipX);
        // Turning straight up for 0.04 s must cost some speed (to between 4 and 4.99) without
        // stopping the body. With no input, the body must come fully to rest within 0.5 s, stop
        // the walk animation and keep facing left.
        Engine.Axes(0f, 1f);
        Engine.Run(0.04f);
        Assert.InRange(body.linearVelocity.magnitude, 4f, 4.99f);
        Engine.Axes(0f, 0f);
        Engine.Run(0.5f);
        Assert.Equal(Vector2.zero, body.linearVelocity);
        Assert.False(Get<Animator>("Player/Body").GetBool("Walk"));
        Assert.True(Get<SpriteRenderer>("Player/Body").flipX);
    }

    [Fact]
    public void Camera_follows_within_the_level_zooms_at_home_and_centres_on_the_wardrobe()
    {
        Camera camera = Get<Camera>("Main Camera");
        // At (11, 0) the camera x is 16 − 5·16/9 ≈ 7.11. With orthographic size 5 on a 16:9 view,
        // the half width is about 8.89, so the view's right edge stays at x = 16 instead of
        // following the player further.
        WalkTo(11f, 0f);
        Assert.Equal(16f - 5f * 16f / 9f, At("Main Camera").x, 2);
        WalkTo(-10f, -1f);
        Engine.Run(1f);
        // Standing at home for 1 s zooms to size 3.5. E at the wardrobe zooms to 2.6 and centres
        // on (-10, -1), and after the second E, walking out to (-1, -1) returns the size to 5.
        Assert.Equal(3.5f, camera.orthographicSize, 2);
        Engine.Press(KeyCode.E);
        Engine.Run(1f);
        Assert.Equal(2.6f, camera.orthographicSize, 2);
        Assert.Equal(-10f, At("Main Camera").x, 2);
        Assert.Equal(-1f, At("Main Camera").y, 2);
        Engine.Press(KeyCode.E);
        WalkTo(-1f, -1f);
        Engine.Run(1f);
        Assert.Equal(5f, camera.orthographicSize, 2);
    }

    [Fact]
    public void Day_night_fades_holds_night_then_morning_and_day()
    {
        // Run times add up from the start: 4 s is mid-fade, 8.1 s is about 0.65, and 16.1 s is
        // full night at 0.2 with blue 0.9. At 25.6 s it is still night, at 34.1 s it is about
        // 0.75, and at 42.1 s it is back to about 1.
        Light2D light = Get<Light2D>("Global Light 2D");
        Assert.Equal(1f, light.intensity);
        Engine.Run(4f);
        Assert.InRange(light.intensity, 0.66f, 0.99f);
        Engine.Run(4.1f);
        Assert.Equal(0.65, light.intensity, 0.01);
        Engine.Run(8f);
        Assert.Equal(0.2f, light.intensity);
        Assert.Equal(0.9f, light.color.b);
        Engine.Run(9.5f);
        Assert.Equal(0.2f, light.intensity);
        Engine.Run(8.5f);
        Assert.Equal(0.75, light.intensity, 0.01);
        Engine.Run(8f);
        Assert.Equal(1, light.intensity, 0.01);
    }

    [Fact]
    public void Nights_come_once_a_cycle_with_one_enemy_each()
    {
        // The set keys on the Enemy reference, so an enemy seen both in the loop and afterwards
        // counts once; the final count of 2 means one enemy per night over two cycles.
        HashSet<Enemy> spawned = new HashSet<Enemy>();
        for (int cycle = 1; cycle <= 2; cycle++)
        {
            RunUntil(() => (bool)Field<GameManager>("GameManager", "IsNight"), 50f);
            Enemy enemy = Object.FindFirstObjectByType<Enemy>();
            spawned.Add(enemy);
            Assert.InRange(enemy.transform.position.x, 10f, 12f);
            RunUntil(() => !(bool)Field<GameManager>("GameManager", "IsNight"), 11f);
            // One more frame is needed because destruction takes effect at the end of a frame; the
            // destroyed enemy then compares equal to null.
            Engine.Frame();
            Assert.True(enemy == null);
            Assert.Equal(cycle + 1, Field<GameManager>("GameManager", "Day"));
            Engine.Run(1f);
            Assert.InRange(Get<Light2D>("Global Light 2D").intensity, 0.21f, 0.74f);
            // Frames are stepped until the light is back at night level, gathering every Enemy,
            // inactive ones included, so any enemy spawned outside a night would push the count
            // above 2.
            while (Get<Light2D>("Global Light 2D").intensity > 0.2f)
            {
                spawned.UnionWith(Object.FindObjectsByType<Enemy>(FindObjectsInactive.Include, FindObjectsSortMode.None));
                Engine.Frame();
            }
        }

        Assert.Equal(2, spawned.Count);
    }

    [Fact]
    public void Defending_the_home_hides_the_enemy_shows_h2_and_attacks_the_window_until_left()
    {
        // BuildSample is private, so it is called by reflection. Turning H2 on afterwards checks
        // that the game itself hides H2 within 0.5 s.
        Engine.RegisterScene("H2Shown", () =>
        {
            typeof(Scenes).GetMethod("BuildSample", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            Find("H2").SetActive(true);
        });
        Engine.LoadScene("H2Shown");
        Engine.Run(0.5f);
        Assert.False(Shown("H2"));
        WalkTo(-8f, 0f);
        RunUntil(() => (bool)Field<GameManager>("GameManager", "IsNight"), 20f);
        // With the player at home at night, the enemy exists but is inactive: none is found
        // without inactive objects, and exactly one with them.
        Assert.Empty(Object.FindObjectsByType<Enemy>(FindObjectsInactive.Exclude, FindObjectsSortMode.None));
        Assert.Single(Object.FindObjectsByType<Enemy>(FindObjectsInactive.Include, FindObjectsSortMode.None));
        Assert.Equal(1, Logged("Player is defending the home!"));
        // H2 fades in: it is partly transparent 0.1 s after nightfall and fully opaque by 0.4 s.
        Engine.Run(0.1f);
        Assert.True(Shown("H2"));
        Assert.InRange(Get<SpriteRenderer>("H2").color.a, 0.01f, 0.99f);
        Engine.Run(0.3f);
        Assert.Equal(1f, Get<SpriteRenderer>("H2").color.a);
        RunUntil(() => Logged("Window hit!") > 0, 1.5f);
        // Leaving home hides H2, and the hit count taken right after must not grow over the next 3
        // s.
        WalkTo(-3f, 0f);
        int hits = Logged("Window hit!");
        Assert.False(Shown("H2"));
        Engine.Run(3f);
        Assert.Equal(hits, Logged("Window hit!"));
    }

    [Fact]
    public void Enemy_walks_at_the_player_faces_it_waits_in_range_then_destroys_it()
    {
        RunUntil(() => Object.FindFirstObjectByType<Enemy>() != null, 20f);
        Rigidbody2D enemy = Object.FindFirstObjectByType<Enemy>().GetComponent<Rigidbody2D>();
        // After 1 s the enemy moves at speed 3 towards negative x, and its right axis, turned by
        // its rotation, points along -x, so it faces the way it walks.
        Engine.Run(1f);
        Assert.Equal(3f, enemy.linearVelocity.magnitude, 3);
        Assert.True(enemy.linearVelocity.x < 0f);
        Vector3 ahead = enemy.transform.rotation * Vector3.right;
        Assert.Equal(-1f, ahead.x, 1);
        // Zero velocity means the enemy has stopped in range. The player is still shown at that
        // moment and is destroyed within the next 2 s, with the message logged once.
        RunUntil(() => enemy.linearVelocity.magnitude == 0f, 5f);
        Assert.True(Shown("Player"));
        RunUntil(() => Find("Player") == null, 2f);
        Assert.Equal(1, Logged("Enemy has reached the player!"));
    }

    [Fact]
    public void Pick_ups_go_into_the_inventory_and_a_full_stack_stays_in_the_world()
    {
        Inventory inventory = Get<Inventory>("Player");
        Assert.False(Shown("Axe/Hint"));
        // The hint appears only near the axe at (2, 0). After E, one frame lets the destroyed axe
        // go, so Find returns null.
        WalkTo(2f, 0f);
        Assert.True(Shown("Axe/Hint"));
        Engine.Press(KeyCode.E);
        Engine.Frame();
        Assert.Equal(1, inventory.AxeCount);
        Assert.Null(Find("Axe"));
        // With maxItemsPerType forced to 1, the board at (4, 0) fills the stack. The board at (6,
        // 0) therefore stays where it is, and one refusal message is logged.
        Engine.Set(inventory, "maxItemsPerType", 1);
        WalkTo(4f, 0f);
        Engine.Press(KeyCode.E);
        WalkTo(6f, 0f);
        Engine.Press(KeyCode.E);
        Engine.Frame();
        Assert.Equal(1, inventory.BoardCount);
        Assert.Equal(new Vector3(6f, 0f, 0f), At("Board"));
        Assert.Equal(1, Logged("Cannot pick up Board: max stack reached."));
    }

    [Fact]
    public void Axe_shows_once_picked_up_and_chops_the_tree_in_reach_with_a_cooldown()
    {
        Animator swing = Get<Animator>("Player/HeldAxe");
        // E at the tree at (4, -3) without the axe leaves health at 3. E at (2, 0) with the axe
        // held, away from the tree, does not start a swing.
        WalkTo(4f, -3f);
        Engine.Press(KeyCode.E);
        Assert.Equal(3, Field<Trees>("Tree", "health"));
        Assert.False(Shown("Player/HeldAxe"));
        WalkTo(2f, 0f);
        Engine.Press(KeyCode.E);
        Assert.True(Shown("Player/HeldAxe"));
        Engine.Press(KeyCode.E);
        Assert.False(swing.GetBool("AxeSwing"));
        WalkTo(4f, -3f);
        Engine.Press(KeyCode.E);
        Assert.True(swing.GetBool("AxeSwing"));
        Assert.Equal(2, Field<Trees>("Tree", "health"));
        // A press 0.2 s after the hit is ignored and one 0.4 s after it lands, so the chop
        // cooldown lies between 0.2 and 0.4 s.
        Engine.Run(0.2f);
        Engine.Press(KeyCode.E);
        Assert.Equal(2, Field<Trees>("Tree", "health"));
        Engine.Run(0.2f);
        Engine.Press(KeyCode.E);
        Assert.Equal(1, Field<Trees>("Tree", "health"));
    }

    [Fact]
    public void Tree_draws_in_front_hints_with_an_axe_and_drops_a_stump_and_boards_when_felled()
    {
        // The tree's sprite is drawn in front (order 1) when the player is at (4, -3) and behind
        // (order 0) at (2, 0); its hint shows only once the axe is held.
        WalkTo(4f, -3f);
        Assert.Equal(1, Get<SpriteRenderer>("Tree/TreeSprite").sortingOrder);
        Assert.False(Shown("Tree/Hint"));
        WalkTo(2f, 0f);
        Assert.Equal(0, Get<SpriteRenderer>("Tree/TreeSprite").sortingOrder);
        Engine.Press(KeyCode.E);
        WalkTo(4f, -3f);
        Assert.True(Shown("Tree/Hint"));
        // Three hits 0.4 s apart fell the tree. Counting from the last hit, there is no stump at
        // 0.4 s. By 0.9 s a stump is present with a board within 0.5 of it. By 1.2 s the tree has
        // turned so its right axis points down, and by 1.3 s it is gone.
        for (int hit = 0; hit < 3; hit++)
        {
            Engine.Press(KeyCode.E);
            Engine.Run(0.4f);
        }

        Assert.False(Shown("Tree/Hint"));
        Assert.Null(Find("Stump(Clone)"));
        Engine.Run(0.5f);
        Assert.True(Shown("Stump(Clone)"));
        Assert.InRange(((Vector2)(At("Board(Clone)") - At("Stump(Clone)"))).magnitude, 0f, 0.5f);
        Engine.Run(0.3f);
        Assert.Equal(-1f, (Find("Tree").transform.rotation * Vector3.right).y, 3);
        Engine.Run(0.1f);
        Assert.Null(Find("Tree"));
        // The dropped board can be picked up from (4, -3), which leaves one board in the
        // inventory.
        Engine.Press(KeyCode.E);
        Assert.Equal(1, Get<Inventory>("Player").BoardCount);
    }

    [Fact]
    public void Bush_draws_in_front_while_the_player_is_in_it()
    {
        // The bush is drawn in front when the player is at (-2, -3) and behind at (-2, -1).
        WalkTo(-2f, -3f);
        Assert.Equal(1, Get<SpriteRenderer>("Bush/BushSprite").sortingOrder);
        WalkTo(-2f, -1f);
        Assert.Equal(0, Get<SpriteRenderer>("Bush/BushSprite").sortingOrder);
    }

    [Fact]
    public void Home_dims_its_light_and_draws_the_player_in_front_until_left()
    {
        // Inside the home at (-8, 0), the home light dims to 0.2 and the body and held axe both
        // get order 6. Outside at (-3, 0), the light is 0.9 and the axe is drawn one order above
        // the body.
        WalkTo(-8f, 0f);
        Assert.Equal(0.2f, Get<Light2D>("Home/HomeLight").intensity, 3);
        Assert.Equal(6, Get<SpriteRenderer>("Player/Body").sortingOrder);
        Assert.Equal(6, Get<SpriteRenderer>("Player/HeldAxe").sortingOrder);
        WalkTo(-3f, 0f);
        Assert.Equal(0.9f, Get<Light2D>("Home/HomeLight").intensity, 3);
        Assert.Equal(2, Get<SpriteRenderer>("Player/Body").sortingOrder);
        Assert.Equal(3, Get<SpriteRenderer>("Player/HeldAxe").sortingOrder);
    }

    [Fact]
    public void Door_opens_by_side_closes_when_left_and_ends_the_game_while_defending()
    {
        // At (-4.3, 0), E opens the door towards the inside. Walking away to (-3, 0) closes it
        // again and hides the hint.
        WalkTo(-4.3f, 0f);
        Assert.True(Shown("Door/Hint"));
        Engine.Press(KeyCode.E);
        Assert.True(Shown("Door/DoorOpenInside"));
        Assert.False(Shown("Door/DoorClosed"));
        WalkTo(-3f, 0f);
        Assert.True(Shown("Door/DoorClosed"));
        Assert.False(Shown("Door/DoorOpenInside") || Shown("Door/Hint"));
        WalkTo(-5.5f, 0f);
        RunUntil(() => (bool)Field<GameManager>("GameManager", "IsNight"), 20f);
        Engine.Frame();
        // At night, from inside the home, E opens the door fully and logs GameOver once.
        Engine.Press(KeyCode.E);
        Assert.True(Shown("Door/DoorOpen"));
        Assert.Equal(1, Logged("GameOver"));
        // Copies of the home and door at (8, 6) and (11, 6) must work on their own: entering the
        // copied home logs a second defence, and its door ends the game again.
        Object.Instantiate(Find("Home"), new Vector3(8f, 6f, 0f), Quaternion.identity);
        Object.Instantiate(Find("Door"), new Vector3(11f, 6f, 0f), Quaternion.identity);
        WalkTo(10.5f, 6f);
        Engine.Press(KeyCode.E);
        Assert.Equal(2, Logged("Player is defending the home!"));
        Assert.True(Shown("Door(Clone)/DoorOpen"));
        Assert.Equal(2, Logged("GameOver"));
    }

    [Fact]
    public void Wardrobe_hides_the_player_and_lets_them_out_with_the_hint_as_prompt()
    {
        WalkTo(-10f, -1f);
        Assert.True(Shown("Wardrobe/Hint"));
        // 0.1 s after E the player is hidden, and the hint stays up as the prompt to leave; a
        // second E shows the player again after one frame.
        Engine.Press(KeyCode.E);
        Engine.Run(0.1f);
        Assert.False(Shown("Player"));
        Assert.True(Shown("Wardrobe/Hint"));
        Engine.Press(KeyCode.E);
        Engine.Frame();
        Assert.True(Shown("Player"));
        Assert.True(Shown("Wardrobe/Hint"));
    }

    [Fact]
    public void Window_curtains_wear_then_boards_take_the_hits_and_the_glass_cracks_and_breaks()
    {
        SpriteRenderer glass = Get<SpriteRenderer>("Window/Glass");
        // Two boards are picked up at (4, 0) and (6, 0) before E closes the curtains at (-8, 1).
        // The curtains open again within 30 s with the window's hit points still at 3.
        WalkTo(4f, 0f);
        Engine.Press(KeyCode.E);
        WalkTo(6f, 0f);
        Engine.Press(KeyCode.E);
        WalkTo(-8f, 1f);
        Assert.True(Shown("Window/Hint"));
        Engine.Press(KeyCode.E);
        Assert.True(Shown("Window/CurtainsClosed"));
        Assert.False(Shown("Window/CurtainsOpen"));
        RunUntil(() => !Shown("Window/CurtainsClosed"), 30f);
        Assert.Equal(3, Field<Window>("Window", "windowHitPoints"));
        // With two boards, the barricade is refused, the need of 3 is logged and both boards are
        // kept.
        Engine.Press(KeyCode.E);
        Assert.Equal(1, Logged("Not enough boards to barricade. Need: 3"));
        Assert.Equal(2, Get<Inventory>("Player").BoardCount);
        WalkTo(-10f, 1f);
        Engine.Press(KeyCode.E);
        WalkTo(-8f, 1f);
        // Boarding raises windowHitPoints by 5, for example from 3 to 8. The five "Boards hit!"
        // messages then remove the boards and leave the count at that raised value.
        int glassLeft = (int)Field<Window>("Window", "windowHitPoints") + 5;
        Engine.Press(KeyCode.E);
        Assert.True(Shown("Window/Boards"));
        Assert.Equal(0, Get<Inventory>("Player").BoardCount);
        Assert.Equal(glassLeft, Field<Window>("Window", "windowHitPoints"));
        RunUntil(() => !Shown("Window/Boards"), 60f);
        Assert.Equal(5, Logged("Boards hit!"));
        Assert.Equal(glassLeft, Field<Window>("Window", "windowHitPoints"));
        // Once the boards are gone, the glass shows as cracked at 2 hit points and as broken at 0.
        RunUntil(() => glass.sprite.name != "glass_intact", 60f);
        Assert.Equal(("glass_cracked", 2), (glass.sprite.name, Field<Window>("Window", "windowHitPoints")));
        RunUntil(() => glass.sprite.name == "glass_broken", 60f);
        Assert.Equal(0, Field<Window>("Window", "windowHitPoints"));
        // Three boards are added straight to the inventory; pressing E then must leave a broken
        // window as it is.
        for (int board = 0; board < 3; board++)
        {
            Get<Inventory>("Player").AddItem(Item.ItemType.Board);
        }

        Engine.Press(KeyCode.E);
        Assert.Equal(("glass_broken", 0), (glass.sprite.name, Field<Window>("Window", "windowHitPoints")));
    }

    [Fact]
    public void Skill_tree_shows_tooltips_spends_points_on_locked_skills_and_closes()
    {
        // Pointing at Skill1 shows its tooltip text at once. The tooltip's position of (-90, 0) is
        // checked after a frame, and pointer exit hides it.
        Engine.Pointer(Find("Skill1"), true);
        Assert.True(Shown("Tooltip"));
        Assert.Equal("Swift feet", Get<TMP_Text>("Tooltip/TooltipText").text);
        Engine.Frame();
        Assert.Equal(new Vector2(-90f, 0f), Get<RectTransform>("Tooltip").anchoredPosition);
        Engine.Pointer(Find("Skill1"), false);
        Assert.False(Shown("Tooltip"));
        // The second click on Skill1 spends nothing, leaving 1 point and the skill fully opaque.
        // Skill2 takes the last point, so Skill3 stays locked at alpha 0.45.
        Engine.Click(Find("Skill1"));
        Engine.Click(Find("Skill1"));
        Assert.Equal("1", Get<TMP_Text>("SkillTree/SoulPoints").text);
        Assert.Equal(1f, Get<Image>("Skill1").color.a);
        Engine.Click(Find("Skill2"));
        Engine.Click(Find("Skill3"));
        Assert.Equal("0", Get<TMP_Text>("SkillTree/SoulPoints").text);
        Assert.False(Get<Skill>("Skill3").IsUnlocked);
        Assert.Equal(0.45f, Get<Image>("Skill3").color.a);
        Engine.Click(Find("Close"));
        Assert.False(Shown("SkillTree"));
    }
}
