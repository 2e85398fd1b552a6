/*
 * Checks game rules against a freshly loaded sample scene, one group of rules per test. xUnit
 * builds a new class instance for each test, so the Play constructor reloads the scene every time
 * and no state carries over between tests. Private fields are read through Field and overridden
 * through Engine.Set before the frames that use them run.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;

/// <summary>The rules and branches the jobs rest on, each group in one test.</summary>
public class RuleTests : Play
{
    [Fact]
    public void Inventory_caps_each_stack_takes_one_axe_and_spends_boards_all_or_nothing()
    {
        Inventory inventory = Get<Inventory>("Player");
        for (int i = 0; i < 10; i++)
        {
            Assert.True(inventory.AddItem(Item.ItemType.Candle));
        }

        // The eleventh candle is refused because ten is the stack cap, and the count stays at 10.
        Assert.False(inventory.AddItem(Item.ItemType.Candle));
        Assert.Equal(10, inventory.CandleCount);
        Assert.True(inventory.AddItem(Item.ItemType.Amulet));
        Assert.True(inventory.AddItem(Item.ItemType.Axe));
        Assert.False(inventory.AddItem(Item.ItemType.Axe));
        Assert.Equal(1, inventory.AxeCount);
        Assert.False(inventory.AddItem((Item.ItemType)99));
        inventory.AddItem(Item.ItemType.Board);
        inventory.AddItem(Item.ItemType.Board);
        // Asking for 3 boards when only 2 are held fails and spends none, while asking for 0
        // succeeds and leaves both.
        Assert.False(inventory.TrySpendBoards(3));
        Assert.True(inventory.TrySpendBoards(0));
        Assert.Equal(2, inventory.BoardCount);
        Assert.True(inventory.TrySpendBoards(2));
        Assert.Equal(0, inventory.BoardCount);
    }

    [Fact]
    public void Tree_refuses_no_damage_and_hits_after_felling_and_falls_once()
    {
        Trees tree = Get<Trees>("Tree");
        Assert.False(tree.TryChop(0));
        Assert.Equal(3, Field<Trees>("Tree", "health"));
        // Health starts at 3, so a hit of 5 fells the tree at -2, and a later hit of 1 is refused.
        Assert.True(tree.TryChop(5));
        Assert.False(tree.TryChop(1));
        Assert.Equal(-2, Field<Trees>("Tree", "health"));
        // After 1.5 s of game time, the tree is gone and exactly one board clone exists.
        Engine.Run(1.5f);
        Assert.Null(Find("Tree"));
        Assert.Single(Object.FindObjectsByType<Item>(FindObjectsInactive.Include, FindObjectsSortMode.None), i => i.name == "Board(Clone)");
    }

    [Fact]
    public void Camera_is_pinned_to_the_centre_of_a_level_narrower_than_its_view()
    {
        // This level is 6 wide, centred on x -1, so the camera's x stays at -1 even after the walk
        // to x 4.
        Engine.Set(Get<CameraFolow>("Main Camera"), "levelMin", new Vector2(-4f, -9f), "levelMax", new Vector2(2f, 9f));
        WalkTo(4f, 3f);
        Assert.Equal(-1f, At("Main Camera").x, 3);
        Assert.InRange(At("Main Camera").y, 2f, 3f);
    }

    [Fact]
    public void A_continue_call_before_night_is_ignored()
    {
        Engine.Run(10f);
        Get<DayNightTransition>("Global Light 2D").ContinueAfterNightTrigger();
        Engine.Run(10f);
        Assert.Equal(0.2f, Get<Light2D>("Global Light 2D").intensity);
    }

    [Fact]
    public void Spawn_padding_wider_than_half_the_area_spawns_at_its_centre()
    {
        // With padding 2, the first enemy is expected at the area's centre, (11, 0, 0).
        Engine.Set(Get<GameManager>("GameManager"), "spawnPadding", 2f);
        RunUntil(() => Object.FindFirstObjectByType<Enemy>() != null, 20f);
        Assert.Equal(new Vector3(11f, 0f, 0f), Object.FindFirstObjectByType<Enemy>().transform.position);
    }
}
