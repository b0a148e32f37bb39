// The engine's part of the start: builds the two scenes that the game loads, in code, as the scene
// files would hold them. Sprites, materials and meshes are blank placeholders.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds each scene for SceneManager while the engine's loading flag is set, so no script wakes
/// until the whole scene exists. Awake then runs on the active roots, so each script's Awake can
/// read fields set here after AddComponent.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// A load takes effect at the end of a frame: the previous scene's root objects are removed and
    /// the named builder runs from scratch, so each visit to a scene gets fresh objects.
    /// </summary>
    public static void Register()
    {
        SceneManager.Register("Title", Title);
        SceneManager.Register("Terrain", Terrain);
    }

    /// <summary>
    /// With worldPositionStays false the position is relative to the parent: the camera, made one
    /// unit up under the player at (0, 20, 0), ends at (0, 21, 0). Without a parent the object is a
    /// root and the position is in world space.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, Vector3 position = default)
    {
        GameObject g = new GameObject(name);
        g.transform.SetParent(parent, false);
        g.transform.localPosition = position;
        return g;
    }

    // Sets a private [SerializeField] field, as the scene file does.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    static void Title()
    {
        CanvasGroup title = Make("Title").AddComponent<CanvasGroup>();
        GameObject credits = Make("Credits");
        CreditScript creditScript = credits.AddComponent<CreditScript>();
        creditScript.CreditsProbably = Make("CreditsProbably", credits.transform);
        creditScript.CreditsProbably.AddComponent<TextMeshProUGUI>().text = "Made by the team";
        // It is made inactive after its text is set, and GameObject.Find skips inactive objects,
        // so Screen lists it as shown only once something activates it.
        creditScript.CreditsProbably.SetActive(false);
        GameObject settingsMenu = Make("SettingsMenu");
        SceneSwapper swapper = Make("SceneSwapper").AddComponent<SceneSwapper>();
        swapper.titleScreen = title;
        swapper.CreditScreen = credits;
        swapper.SettingsMenu = settingsMenu;
        swapper.Journey = Make("Journey").AddComponent<Button>();
        swapper.Assist = Make("Assist", settingsMenu.transform).AddComponent<Button>();
        swapper.Background = Make("Background").AddComponent<Image>();
        swapper.Tundra = new Sprite { name = "Tundra" };
        swapper.Desert = new Sprite { name = "Desert" };
        swapper.Swamp = new Sprite { name = "Swamp" };
        swapper.Forest = new Sprite { name = "Forest" };
        AddSettings(settingsMenu, title);
        DropdownSample sample = Make("DropdownSample").AddComponent<DropdownSample>();
        Set(sample, "text", Make("DropdownText").AddComponent<TextMeshProUGUI>());
        Set(sample, "dropdownWithoutPlaceholder", Make("Dropdown").AddComponent<TMP_Dropdown>());
        TMP_Dropdown placeholder = Make("PlaceholderDropdown").AddComponent<TMP_Dropdown>();
        // Only this dropdown is given -1 before it reaches the sample; the one without a
        // placeholder keeps the value it was created with.
        placeholder.value = -1;
        Set(sample, "dropdownWithPlaceholder", placeholder);
    }

    /// <summary>
    /// Both scenes use this: the Title scene passes its settings menu and the Title group, and the
    /// Terrain scene passes a new PauseMenu object and the HUD group.
    /// </summary>
    static void AddSettings(GameObject menu, CanvasGroup sceneStuff)
    {
        Settings settings = Make("Settings").AddComponent<Settings>();
        settings.SettingMenu = menu;
        settings.SceneStuff = sceneStuff;
        Slider brightness = Make("Brightness", menu.transform).AddComponent<Slider>();
        Slider sound = Make("Sound", menu.transform).AddComponent<Slider>();
        brightness.value = sound.value = 1;
        Set(settings, "brightness", brightness);
        Set(settings, "sound", sound);
    }

    /// <summary>
    /// Each point is made a child of the generator because TerrainGenerator.Awake collects its
    /// points with GetComponentsInChildren. Only the name, position, colour, count list and prefabs
    /// differ between points; the ranges and multipliers below are the same for all three.
    /// </summary>
    static BiomePoint AddPoint(string name, TerrainGenerator generator, Vector3 position, Color color, List<Vector3Int> countRange, params GameObject[] prefabs)
    {
        BiomePoint point = Make(name, generator.transform, position).AddComponent<BiomePoint>();
        point.material = new Material { name = name, color = color };
        point.countRange = countRange;
        point.prefabs = prefabs.ToList();
        point.innerRange = 60;
        point.falloff = 260;
        point.exponent = 1;
        point.widthMult = new Vector3(0.02f, 0.1f, 0.5f);
        point.heightMult = new Vector3(12, 3, 0.5f);
        return point;
    }

    /// <summary>
    /// Builds the inactive prefab holder, then the generator and its three points. Next come the
    /// intro rig, which carries the player with its camera, gun and knife, then the HUD and pause
    /// menu, then the ark, a pickup and one placed enemy.
    /// </summary>
    static void Terrain()
    {
        // Prefabs are assets: kept under an inactive holder, so only their copies run.
        GameObject prefabs = Make("Prefabs");
        prefabs.SetActive(false);
        GameObject tree = Make("Tree", prefabs.transform);
        tree.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new Vector3[4] };
        tree.AddComponent<MeshRenderer>();
        tree.AddComponent<TreeScriptYes>();
        GameObject mushroom = Make("Mushroom", prefabs.transform);
        mushroom.AddComponent<MeshRenderer>();
        mushroom.AddComponent<MushroomScale>();
        GameObject enemy = Make("Enemy", prefabs.transform);
        enemy.AddComponent<MeshRenderer>();
        Enmity enmity = enemy.AddComponent<Enmity>();
        enmity.body = enemy.AddComponent<Rigidbody>();
        enmity.body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        enmity.detectionCollider = enemy.AddComponent<CapsuleCollider>();
        enemy.AddComponent<Animator>();
        // Screen counts UnloadFarObject components whose isEnemy is false as scattered, so this
        // flag keeps the enemy and its copies out of that count.
        enemy.AddComponent<UnloadFarObject>().isEnemy = true;
        enmity.sightRange = 40;
        enmity.moveSpeed = 0.05f;
        enmity.health = 30;
        enmity.damage = 10;
        enmity.knockback = 25;
        GameObject bullet = Make("Bullet", prefabs.transform);

        // TerrainGenerator.Awake copies material into baseMaterial and gathers the points added
        // below. Both work only because Awake runs after this builder returns.
        TerrainGenerator generator = Make("TerrainGenerator").AddComponent<TerrainGenerator>();
        generator.material = new Material { name = "Ground" };
        // With viewDistance 2, each Update fills a 5 by 5 square of chunks around the player's
        // chunk, each 16 × 2 = 32 units wide. From the start at (0, 20, 0) that is chunks (-2, -2)
        // to (2, 2).
        generator.viewDistance = 2;
        AddPoint("BasePoint", generator, Vector3.zero, new Color(0.2f, 0.2f, 0.2f), new List<Vector3Int> { new Vector3Int(1, 2, 1) }, tree).isBasePoint = true;
        BiomePoint forest = AddPoint("Forest", generator, new Vector3(0, 0, 40), new Color(0.1f, 0.6f, 0.2f), new List<Vector3Int> { new Vector3Int(1, 3, 1), new Vector3Int(0, 1, 1) }, mushroom, enemy);
        BiomePoint swamp = AddPoint("Swamp", generator, new Vector3(200, 0, 0), new Color(0.3f, 0.4f, 0.2f), new List<Vector3Int> { new Vector3Int(1, 3, 1) }, mushroom);

        Animator rig = Make("IntroRig", null, new Vector3(0, 20, 0)).AddComponent<Animator>();
        rig.AddState("Intro", 1);
        rig.AddState("Released", 0, new EnablePlayer());
        rig.defaultState = "Released";
        rig.Play("Intro");
        // The player is a child of the rig, so moving the rig carries the player and everything
        // under it.
        GameObject player = Make("Player", rig.transform);
        Rigidbody body = player.AddComponent<Rigidbody>();
        body.isKinematic = true;
        player.AddComponent<CapsuleCollider>();
        PlayerController controller = player.AddComponent<PlayerController>();
        // PlayerController.Awake copies health into maxHealth, so the 100 set here becomes the cap
        // for heal and the value restored on respawn.
        controller.health = 100;
        controller.moveSpeed = 5;
        controller.audioFolder = Make("Audio", player.transform).transform;
        Make("Chime", controller.audioFolder).AddComponent<AudioSource>();
        Make("Main Camera", player.transform, Vector3.up).AddComponent<Camera>();
        Gun gun = Make("Gun", player.transform).AddComponent<Gun>();
        gun.projectile = bullet;
        gun.point = new Vector3(0, 0, 1.5f);
        gun.projectileSpeed = 1;
        gun.cooldown = 0.2f;
        gun.lifetime = 1;
        gun.reloadTime = 1;
        gun.damage = 10;
        gun.maxAmmo = 5;
        MeleWeapon knife = Make("Knife", player.transform).AddComponent<MeleWeapon>();
        knife.animator = knife.gameObject.AddComponent<Animator>();
        knife.animator.AddState("Idle", 1);
        knife.animator.AddState("Stab", 0.5f);
        knife.animator.AddState("Block", 0.5f);
        knife.animator.defaultState = "Idle";
        knife.m1Cooldown = 1;
        knife.m1HitboxSize = 1;
        knife.knockback = 10;
        knife.blockPercent = 0.5f;
        knife.m1Damage = 10;
        knife.hitboxPoint = new Vector3(0, 0, 1.5f);

        CanvasGroup hud = Make("HUD").AddComponent<CanvasGroup>();
        GameObject fps = Make("FPS", hud.transform);
        fps.AddComponent<TextMeshProUGUI>();
        fps.AddComponent<FPS>();
        CurrentNameDisplay display = hud.gameObject.AddComponent<CurrentNameDisplay>();
        display.NameText = Make("Name", hud.transform).AddComponent<TextMeshProUGUI>();
        display.NameText.text = display.CurrentName;
        display.Player = body;
        AddSettings(Make("PauseMenu"), hud);

        Ark ark = Make("Ark", null, new Vector3(10, 20, 10)).AddComponent<Ark>();
        ark.arkType = "swamp";
        ark.audioName = "Chime";
        ark.padOrb = Make("PadOrb", ark.transform).transform;
        ark.points = new List<BiomePoint> { forest, swamp };
        Make("Orb", ark.transform, Vector3.up).AddComponent<Orb>();
        Make("Pickup", null, new Vector3(0, 20, 5)).AddComponent<Tools>().upgrades = new List<string> { "grapple", "dash" };
        // This is a root copy of the enemy prefab, so it is active in the hierarchy and wakes with
        // the scene, unlike the prefab under its holder. It is renamed Enemy so Find and the
        // commands reach it by that name. It stands 15 units from the player's start, inside the
        // prefab's sightRange of 40.
        GameObject guard = Object.Instantiate(enemy, null);
        guard.name = "Enemy";
        guard.transform.position = new Vector3(0, 20, 15);
    }

    /// <summary>One line of what the screen shows.</summary>
    public static string Screen()
    {
        // Time.time is printed to two places: after the two start-up frames at timeScale 1 it
        // reads 0.04.
        string line = $"[{SceneManager.current} t={Time.time:0.00}s timeScale={Time.timeScale}]";
        // Only these fixed names are checked, and GameObject.Find sees only active objects, so a
        // name appears just while an active object bears it.
        string shown = " shown: " + string.Join(", ", new[] { "Title", "Credits", "CreditsProbably", "Journey", "SettingsMenu", "Assist", "HUD", "PauseMenu" }.Where(n => GameObject.Find(n) != null));
        string texts = " texts: " + string.Join(", ", Object.FindObjectsOfType<TextMeshProUGUI>().Select(t => $"{t.gameObject.name} \"{t.text}\""));
        line += $" light {RenderSettings.ambientIntensity} volume {AudioListener.volume};" + shown + ";" + texts;
        if (SceneManager.current == "Title")
        {
            // The Title builder makes one CanvasGroup and one Image, so the first found are the
            // Title group and the Background image. A missing sprite prints as an empty name.
            CanvasGroup title = Object.FindObjectsOfType<CanvasGroup>()[0];
            return line + $"; title alpha {title.alpha} interactable {title.interactable}; background {Object.FindObjectsOfType<Image>()[0].sprite?.name}";
        }
        // Any other scene is taken to be Terrain: the player's fields are read through the
        // instance that its Awake stored.
        PlayerController player = PlayerController.instance;
        Chunk[] chunks = Object.FindObjectsOfType<Chunk>();
        return line + $"; player {player.transform.position} health {player.health} active {player.active} upgrades [{string.Join(", ", player.upgrades.Keys)}]"
            + $"; chunks {chunks.Length} ({chunks.Count(c => c.loaded)} loaded), scattered {Object.FindObjectsOfType<UnloadFarObject>().Count(u => !u.isEnemy)}, enemies {Object.FindObjectsOfType<Enmity>().Length}, orbs {Orb.orbList.Count}";
    }
}
