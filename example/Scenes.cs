/*
 * Builds the two scenes in code. Register hands each builder to Engine, which calls it inside
 * LoadScene before any Awake or OnEnable, so every reference wired here is in place when the
 * scripts start. The builders are made of small helpers: Place positions an object under a parent,
 * Thing adds a box collider, Art adds a renderer with a named blank sprite, and Ui and MakeButton
 * make RectTransform objects. Script fields, private ones too, are filled through Engine.Set as
 * name, value pairs, so each string must match a field name exactly or Set throws
 * MissingFieldException. Engine.Prefab pulls template objects out of the scene so they only serve
 * as originals to copy.
 */
using System;
using System.Collections;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

/// <summary>
/// Builds the menu scene and SampleScene in code, as their scene files would hold them, and
/// registers them with the engine stand-in. Missing art is a blank sprite with a name.
/// </summary>
public static class Scenes
{
    public const string Menu = "Menu";
    public const string Sample = "SampleScene";

    public static void Register()
    {
        // A later registration under the same name replaces the earlier builder.
        Engine.RegisterScene(Menu, BuildMenu);
        Engine.RegisterScene(Sample, BuildSample);
    }

    private static void BuildMenu()
    {
        GameObject canvas = Ui("Canvas", null, 0f, 0f);
        canvas.AddComponent<Canvas>();
        // The Menu script sits on its own root object, outside the canvas; the buttons only reach
        // it through the listeners added below.
        Menu menu = new GameObject("Menu").AddComponent<Menu>();
        Engine.Set(menu, "SettingsPanel", Ui("SettingsPanel", canvas, 0f, 0f));
        // The three buttons stack 60 units apart: Start at y 60, Settings at 0, Quit at -60.
        MakeButton("Start", canvas, 0f, 60f).onClick.AddListener(menu.StartGame);
        MakeButton("Settings", canvas, 0f, 0f).onClick.AddListener(menu.ToggleSettingsPanel);
        MakeButton("Quit", canvas, 0f, -60f).onClick.AddListener(menu.QuitGame);
    }

    private static void BuildSample()
    {
        // The player's 0.8 by 0.8 box is what touches the pickups' and props' boxes.
        GameObject player = Thing("Player", null, 0f, 0f, 0.8f, 0.8f);
        player.tag = "Player";
        CharecterController controller = player.AddComponent<CharecterController>();
        Inventory inventory = player.AddComponent<Inventory>();
        Axe axe = player.AddComponent<Axe>();
        // Body and HeldAxe are children, so their world positions follow the player: HeldAxe sits
        // 0.4 to the right.
        SpriteRenderer body = Art("Body", player, 0f, 0f, "player", 2);
        GameObject heldAxe = Art("HeldAxe", player, 0.4f, 0f, "axe", 3).gameObject;
        // HeldAxe starts inactive, so Look skips it until something activates it.
        heldAxe.SetActive(false);
        // The animator goes on the Body child, not on Player, next to the sprite renderer it
        // animates.
        Engine.Set(controller, "characterAnimator", body.gameObject.AddComponent<Animator>(), "characterSpriteRenderer", body);
        Engine.Set(axe, "playerInventory", inventory, "axeObject", heldAxe, "axeAnimator", heldAxe.AddComponent<Animator>());

        GameObject cameraObject = Place(new GameObject("Main Camera"), null, 0f, 0f);
        Camera camera = cameraObject.AddComponent<Camera>();
        camera.orthographic = true;
        // The level bounds run from -16 to 16 in x and from -9 to 9 in y, centred on the origin.
        Engine.Set(cameraObject.AddComponent<CameraFolow>(), "target", player.transform, "levelMin", new Vector2(-16f, -9f), "levelMax", new Vector2(16f, 9f));

        Light2D globalLight = new GameObject("Global Light 2D").AddComponent<Light2D>();
        globalLight.lightType = Light2D.LightType.Global;
        // Set returns its target, which keeps the DayNightTransition at hand for GameManager
        // below.
        DayNightTransition dayNight = Engine.Set(globalLight.gameObject.AddComponent<DayNightTransition>(), "globalLight", globalLight);

        // Built like a scene object, then turned into a template by the Engine.Prefab call below,
        // which also takes its EnemyBody child out of the scene.
        GameObject enemy = Thing("Enemy", null, 0f, 0f, 0.4f, 0.4f);
        enemy.AddComponent<Enemy>();
        Art("EnemyBody", enemy, 0f, 0f, "enemy", 2);
        GameObject h2 = Art("H2", null, -8f, 2.6f, "h2", 4).gameObject;
        h2.AddComponent<H2>();
        // H2 starts inactive and is reachable only through GameManager's array.
        h2.SetActive(false);
        Engine.Set(new GameObject("GameManager").AddComponent<GameManager>(),
            "dayNightTransition", dayNight, "enemyPrefab", Engine.Prefab(enemy),
            "enemySpawnArea", Thing("EnemySpawnArea", null, 11f, 0f, 3f, 3f).GetComponent<BoxCollider2D>(), "h2Objects", new[] { h2 });

        // Each pickup is named after its type: Board gives an object "Board" with a child
        // "BoardSprite" using sprite "board". Three Boards share one name, so a name lookup finds
        // the first, at (4, 0).
        Pickup(Item.ItemType.Axe, 2f, 0f);
        Pickup(Item.ItemType.Board, 4f, 0f);
        Pickup(Item.ItemType.Board, 6f, 0f);
        Pickup(Item.ItemType.Board, -10f, 1f);
        Pickup(Item.ItemType.Candle, 2f, 2f);
        Pickup(Item.ItemType.Amulet, 4f, 2f);
        BuildTree();
        GameObject bush = Thing("Bush", null, -2f, -3f, 1.5f, 1f);
        Engine.Set(bush.AddComponent<Bush>(), "bushSpriteRenderer", Art("BushSprite", bush, 0f, 0f, "bush", 0));
        // The player's body renderer and the held axe's renderer come in from above so InHome can
        // reach them.
        BuildHome(body, heldAxe.GetComponent<SpriteRenderer>());
        BuildSkillTree();
    }

    private static void BuildTree()
    {
        // Both templates are built and then removed from the scene at once, so the extra Board at
        // (0, 0) never shows up among the scene's objects.
        GameObject stump = Engine.Prefab(Art("Stump", null, 0f, 0f, "stump", 0).gameObject);
        GameObject board = Engine.Prefab(Pickup(Item.ItemType.Board, 0f, 0f));
        GameObject tree = Thing("Tree", null, 4f, -3f, 1f, 1f);
        // The stump spawn point is a child 0.2 below the tree, so it lies at world (4, -3.2).
        Engine.Set(tree.AddComponent<Trees>(), "treeSpriteRenderer", Art("TreeSprite", tree, 0f, 1f, "tree", 0), "interactionHint", Hint(tree),
            "StumpSpawnPoint", Place(new GameObject("StumpSpawnPoint"), tree, 0f, -0.2f).transform, "StumpPrefab", stump, "boardPrefab", board);
    }

    private static void BuildHome(SpriteRenderer playerSprite, SpriteRenderer axeSprite)
    {
        GameObject home = Thing("Home", null, -8f, 0f, 6f, 4f);
        // The light is a child placed at the home's centre, world (-8, 0).
        Light2D homeLight = Place(new GameObject("HomeLight"), home, 0f, 0f).AddComponent<Light2D>();
        Engine.Set(home.AddComponent<InHome>(), "pointLight", homeLight, "playerSpriteRenderer", playerSprite, "axeSpriteRenderer", axeSprite);

        GameObject door = Thing("Door", null, -5f, 0f, 1f, 1.5f);
        // All three door sprites are built active at the same spot with sorting order 1.
        Engine.Set(door.AddComponent<Door>(), "DoorClosed", Art("DoorClosed", door, 0f, 0f, "door_closed", 1).gameObject,
            "DoorOpen", Art("DoorOpen", door, 0f, 0f, "door_open", 1).gameObject,
            "DoorOpenInside", Art("DoorOpenInside", door, 0f, 0f, "door_open_inside", 1).gameObject, "interactionHint", Hint(door));

        GameObject window = Thing("Window", null, -8f, 1.5f, 1.5f, 1f);
        // intactGlassSprite is a new Sprite, a different object from the one on the Glass renderer
        // even though both are named "glass_intact".
        Engine.Set(window.AddComponent<Window>(), "curtainsOpen", Art("CurtainsOpen", window, 0f, 0f, "curtains_open", 2).gameObject,
            "curtainsClosed", Art("CurtainsClosed", window, 0f, 0f, "curtains_closed", 2).gameObject,
            "boardsObject", Art("Boards", window, 0f, 0f, "window_boards", 3).gameObject, "interactionHint", Hint(window),
            "glassSpriteRenderer", Art("Glass", window, 0f, 0f, "glass_intact", 1), "intactGlassSprite", Blank("glass_intact"),
            "crackedGlassSprite", Blank("glass_cracked"), "brokenGlassSprite", Blank("glass_broken"));

        GameObject wardrobe = Thing("Wardrobe", null, -10f, -1f, 1f, 1f);
        Art("WardrobeSprite", wardrobe, 0f, 0f, "wardrobe", 1);
        Engine.Set(wardrobe.AddComponent<Wadrobe>(), "interactionHint", Hint(wardrobe));
    }

    private static void BuildSkillTree()
    {
        // SampleScene gets its own Canvas; nothing is shared with the menu scene's canvas.
        GameObject canvas = Ui("Canvas", null, 0f, 0f);
        canvas.AddComponent<Canvas>();
        GameObject panel = Ui("SkillTree", canvas, 0f, 0f);
        SkillTree skillTree = panel.AddComponent<SkillTree>();
        GameObject tooltip = Ui("Tooltip", canvas, 0f, 0f);
        // soulPoints is given as an int; Set converts a primitive value to the field's type, and
        // the label's starting text "2" matches.
        Engine.Set(skillTree, "soulPoints", 2, "soulPointsLabel", Text("SoulPoints", panel, 0f, 120f, "2"),
            "tooltipPanel", tooltip, "tooltipLabel", Text("TooltipText", tooltip, 0f, 0f, ""), "tooltipFollower", tooltip.AddComponent<FollowCursour>());

        // This relies on skillButtons already holding a list instance: the entries are appended to
        // it, not assigned.
        IList entries = (IList)Engine.Get(skillTree, "skillButtons");
        // SkillEntry is a private nested type, so it is found by reflection and created with the
        // non-public constructor allowed.
        Type entryType = typeof(SkillTree).GetNestedType("SkillEntry", BindingFlags.NonPublic);
        string[] tooltips = { "Swift feet", "Strong arms", "Brave heart" };
        for (int i = 0; i < tooltips.Length; i++)
        {
            // Three buttons 150 apart: x is -150, 0 and 150 for i = 0, 1, 2.
            Button button = MakeButton("Skill" + (i + 1), panel, -150f + 150f * i, 0f);
            Skill skill = Engine.Set(button.gameObject.AddComponent<Skill>(), "button", button);
            entries.Add(Engine.Set(Activator.CreateInstance(entryType, true), "skill", skill, "tooltipText", tooltips[i]));
        }

        MakeButton("Close", panel, 0f, -120f).onClick.AddListener(skillTree.CloseSkillTree);
    }

    /// <summary>
    /// A null parent makes the object a root, where localPosition is the world position.
    /// </summary>
    private static GameObject Place(GameObject gameObject, GameObject parent, float x, float y)
    {
        gameObject.transform.parent = parent == null ? null : parent.transform;
        gameObject.transform.localPosition = new Vector3(x, y, 0f);
        return gameObject;
    }

    /// <summary>An object with a trigger box.</summary>
    private static GameObject Thing(string name, GameObject parent, float x, float y, float width, float height)
    {
        GameObject gameObject = Place(new GameObject(name), parent, x, y);
        // Every Thing gets a collider, which the engine uses for trigger contacts.
        gameObject.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return gameObject;
    }

    private static Sprite Blank(string name)
    {
        // The sprite carries only a name, which is all the engine and Look use.
        return new Sprite { name = name };
    }

    private static SpriteRenderer Art(string name, GameObject parent, float x, float y, string sprite, int sortingOrder)
    {
        SpriteRenderer renderer = Place(new GameObject(name), parent, x, y).AddComponent<SpriteRenderer>();
        renderer.sprite = Blank(sprite);
        renderer.sortingOrder = sortingOrder;
        return renderer;
    }

    private static GameObject Hint(GameObject owner)
    {
        // The hint sits 0.9 above its owner with sorting order 10, above the other art.
        return Art("Hint", owner, 0f, 0.9f, "hint_e", 10).gameObject;
    }

    private static GameObject Pickup(Item.ItemType type, float x, float y)
    {
        GameObject item = Thing(type.ToString(), null, x, y, 0.5f, 0.5f);
        Art(type + "Sprite", item, 0f, 0f, type.ToString().ToLowerInvariant(), 1);
        Engine.Set(item.AddComponent<Item>(), "itemType", type, "interactionHint", Hint(item));
        return item;
    }

    private static GameObject Ui(string name, GameObject parent, float x, float y)
    {
        // Passing RectTransform gives the object a RectTransform in place of a plain Transform, as
        // UI objects have.
        return Place(new GameObject(name, typeof(RectTransform)), parent, x, y);
    }

    private static TMP_Text Text(string name, GameObject parent, float x, float y, string text)
    {
        TMP_Text label = Ui(name, parent, x, y).AddComponent<TMP_Text>();
        label.text = text;
        return label;
    }

    private static Button MakeButton(string name, GameObject parent, float x, float y)
    {
        GameObject gameObject = Ui(name, parent, x, y);
        Button button = gameObject.AddComponent<Button>();
        // The Image becomes the button's target graphic, and Look shows it by its colour.
        button.targetGraphic = gameObject.AddComponent<Image>();
        return button;
    }
}
