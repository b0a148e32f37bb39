using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one static world, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job (shared/JOBS.md), through the scenes that the start builds, frame by frame.</summary>
public class JobTests
{
    /// <summary>Loads a scene of the start; its scripts have woken and not yet started.</summary>
    internal static void Load(string scene)
    {
        // Registering before LoadScene lets the scene name resolve, and Time.timeScale is static,
        // so it is put back to 1 in case an earlier test left time paused.
        Scenes.Register();
        Time.timeScale = 1;
        SceneManager.LoadScene(scene);
        Engine.RunFrames(1);
    }

    /// <summary>The Terrain scene after the intro has released the player and the enemies woke.</summary>
    internal static Enmity Released()
    {
        // Load runs 1 frame and this adds 60, so 61 in all.
        // PlayerRelease_UnparentsAndWakesThePlayerWhereItStands finds the player released by 1 + 2
        // + 50 = 53 frames, so the player is free by the time this returns.
        Load("Terrain");
        Engine.RunFrames(60);
        return GameObject.Find("Enemy").GetComponent<Enmity>();
    }

    /// <summary>
    /// Send throws a NullReferenceException when no active object has the name. Shown is false for
    /// an object that is inactive itself or has an inactive ancestor.
    /// </summary>
    static void Send(string name, string method) => GameObject.Find(name).SendMessage(method);
    static bool Shown(string name) => GameObject.Find(name) != null;
    static CanvasGroup TitleScreen => GameObject.Find("Title").GetComponent<CanvasGroup>();

    /// <summary>
    /// The key is released only after the frames have run, so the scripts see it held for exactly
    /// that many frames.
    /// </summary>
    static void Press(KeyCode key, int frames)
    {
        Input.Hold(key);
        Engine.RunFrames(frames);
        Input.Release(key);
    }

    [Fact]
    public void TitleScreen_StartsInteractableWithCreditsHiddenAndABackground()
    {
        Load("Title");
        // This extra frame lets the scripts' Start run, since Load returns with them woken but not
        // yet started.
        Engine.RunFrames(1);
        Assert.True(TitleScreen.interactable);
        Assert.Equal(1, TitleScreen.alpha);
        Assert.False(Shown("Credits") || Shown("Journey"));
        // Any of the four biome backgrounds passes; the test does not fix which one is chosen.
        Assert.Contains(GameObject.Find("Background").GetComponent<Image>().sprite.name, new[] { "Tundra", "Desert", "Swamp", "Forest" });
    }

    [Fact]
    public void Credits_ShowAndHideWithTheTitle()
    {
        Load("Title");
        Engine.RunFrames(1);
        // No frame runs between a message and its assertions, so each handler must change the
        // objects at once, not in a later Update or coroutine step.
        Send("SceneSwapper", "WhoDidThis");
        Assert.True(Shown("Credits") && Shown("Journey") && GameObject.Find("Journey").GetComponent<Button>().interactable);
        Assert.False(TitleScreen.interactable);
        Assert.Equal(0, TitleScreen.alpha);
        Send("Credits", "WakeUp");
        Assert.True(Shown("CreditsProbably"));
        Send("Credits", "Dormir");
        Assert.False(Shown("CreditsProbably"));
        // WaitNoGoBack has to undo everything WhoDidThis did: hide both panels and restore
        // interactable and alpha 1 on the title.
        Send("SceneSwapper", "WaitNoGoBack");
        Assert.False(Shown("Credits") || Shown("Journey"));
        Assert.True(TitleScreen.interactable);
        Assert.Equal(1, TitleScreen.alpha);
    }

    [Fact]
    public void HelpPanel_OpensOverTheTitleAndCloses()
    {
        Load("Title");
        Engine.RunFrames(1);
        // The help panel shows both SettingsMenu and Assist, and the title stops taking input
        // while it is open.
        Send("SceneSwapper", "NeedHelp");
        Assert.True(Shown("SettingsMenu") && Shown("Assist"));
        Assert.False(TitleScreen.interactable);
        Send("Settings", "CloseSettings");
        Assert.False(Shown("SettingsMenu"));
        Assert.True(TitleScreen.interactable);
    }

    [Fact]
    public void SceneChanges_BuildTheTerrainAndTheTitle()
    {
        Load("Title");
        // The message is sent before any Start has run. Two frames are then allowed for the
        // switch, after which the Title's SceneSwapper must be gone and the Terrain must have made
        // chunks.
        Send("SceneSwapper", "GoOutside");
        Engine.RunFrames(2);
        Assert.Equal("Terrain", SceneManager.current);
        Assert.False(Shown("SceneSwapper"));
        Assert.NotEmpty(Object.FindObjectsOfType<Chunk>());
        Send("Settings", "GoInside");
        Engine.RunFrames(2);
        Assert.Equal("Title", SceneManager.current);
        Assert.Contains(GameObject.Find("Background").GetComponent<Image>().sprite.name, new[] { "Tundra", "Desert", "Swamp", "Forest" });
    }

    [Fact]
    public void Pause_EscapeStopsTimeAndEscapeAgainRunsIt()
    {
        Load("Terrain");
        Engine.RunFrames(1);
        // The Escape frame turns the pause on. Time.time is read only after that, so five paused
        // frames must leave it exactly unchanged at timeScale 0.
        Press(KeyCode.Escape, 1);
        Settings settings = Object.FindObjectsOfType<Settings>()[0];
        float time = Time.time;
        Engine.RunFrames(5);
        Assert.True(settings.Frozen && Shown("PauseMenu"));
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(time, Time.time);
        // The unpause is checked with no frame after the key press, so it happens within the held
        // frame. One more running frame must then move Time.time forward.
        Press(KeyCode.Escape, 1);
        Assert.False(settings.Frozen || Shown("PauseMenu"));
        Engine.RunFrames(1);
        Assert.True(Time.time > time);
    }

    [Fact]
    public void BrightnessAndSound_TakeTheSliders()
    {
        Load("Title");
        Engine.RunFrames(1);
        Send("SceneSwapper", "NeedHelp");
        // The sliders are set directly and the two messages copy them across unscaled: 0.4 becomes
        // ambientIntensity 0.4, and 0.3 becomes volume 0.3.
        GameObject.Find("Brightness").GetComponent<Slider>().value = 0.4f;
        GameObject.Find("Sound").GetComponent<Slider>().value = 0.3f;
        Send("Settings", "fixbrightness");
        Send("Settings", "fixaudio");
        Assert.Equal(0.4f, RenderSettings.ambientIntensity);
        Assert.Equal(0.3f, AudioListener.volume);
    }

    [Fact]
    public void DropdownSample_ShowsBothValuesOrTheError()
    {
        Load("Title");
        TextMeshProUGUI text = GameObject.Find("DropdownText").GetComponent<TextMeshProUGUI>();
        // With both dropdowns at their default 0 the handler reports the error. At 1 and 2 it
        // writes both values on a second line, separated by " - ".
        Send("DropdownSample", "OnButtonClick");
        Assert.Equal("Error: Please make a selection", text.text);
        GameObject.Find("Dropdown").GetComponent<TMP_Dropdown>().value = 1;
        GameObject.Find("PlaceholderDropdown").GetComponent<TMP_Dropdown>().value = 2;
        Send("DropdownSample", "OnButtonClick");
        Assert.Equal("Selected values:\n1 - 2", text.text);
    }

    [Fact]
    public void Terrain_MakesChunksFromTheBiomePointsAndUnloadsFarOnes()
    {
        Load("Terrain");
        // After 20 frames there are 25 chunks, each with 17 × 17 = 289 vertices.
        Engine.RunFrames(20);
        Chunk[] chunks = Object.FindObjectsOfType<Chunk>();
        Assert.Equal(25, chunks.Length);
        foreach (Chunk chunk in chunks)
        {
            Vector3[] vertices = chunk.GetComponent<MeshFilter>().mesh.vertices;
            Assert.Equal(17 * 17, vertices.Length);
            // Vertices are stored relative to the chunk, and each one's height equals the world
            // sample at the chunk's position plus the vertex.
            Assert.All(vertices, v => Assert.Equal(Chunk.GetPoint(chunk.transform.position + v), v.y));
            Assert.NotNull(chunk.GetComponent<MeshCollider>().sharedMesh);
            // Each chunk's material colour must differ from the shared base material's, so every
            // chunk tints a copy of its own.
            Assert.NotEqual(TerrainGenerator.baseMaterial.color, chunk.GetComponent<MeshRenderer>().material.color);
        }
        // The world-position sample gives the same mix-weighted height as the list of points.
        Assert.Equal(Chunk.GetPoint(TerrainGenerator.biomePoints, new Vector2(30, 50)), Chunk.GetPoint(new Vector3(30, 0, 50)), 4);
        // A 500-unit jump in x unloads the chunk at (0, 0) and hides its renderer, but it is not
        // destroyed. The 25 old chunks stay alongside 25 new ones, giving 50.
        PlayerController.main.position += new Vector3(500, 0, 0);
        Engine.RunFrames(1);
        Chunk far = TerrainGenerator.getChunkFromPos(new Vector2Int(0, 0));
        Assert.False(far.loaded || far.GetComponent<MeshRenderer>().enabled);
        Assert.Equal(50, Object.FindObjectsOfType<Chunk>().Length);
    }

    [Fact]
    public void BiomeScatter_StandsPropsOnTheirChunkAndKeepsTreesOnlyFarOut()
    {
        Released();
        MushroomScale[] mushrooms = Object.FindObjectsOfType<MushroomScale>();
        Assert.NotEmpty(mushrooms);
        foreach (MushroomScale m in mushrooms)
        {
            Chunk chunk = m.transform.parent.GetComponent<Chunk>();
            // Dividing the offset from the chunk by 4 gives the navWeight cell. A mushroom 10
            // units along x and 6 along z from the chunk's origin falls in cell [2, 1].
            Vector3 p = m.transform.position, local = (p - chunk.transform.position) / 4;
            // Each mushroom stands 0.25 below the ground at its point, on a cell of weight at
            // least 4, scaled between 1.4 and 8, and can unload when far.
            Assert.Equal(Chunk.GetPoint(p) - 0.25f, p.y, 3);
            Assert.True(chunk.navWeight[(int)local.x, (int)local.z] >= 4);
            Assert.NotNull(m.GetComponent<UnloadFarObject>());
            Assert.InRange(m.transform.localScale.x, 1.4f, 8f);
        }
        Assert.Empty(Object.FindObjectsOfType<TreeScriptYes>());

        Load("Terrain");
        // The rig is moved before any frame runs, so the chunks are made around (7000, 7000).
        // Indexing [0] throws unless at least one tree was made there.
        GameObject.Find("IntroRig").transform.position = new Vector3(7000, 20, 7000);
        Engine.RunFrames(60);
        TreeScriptYes tree = Object.FindObjectsOfType<TreeScriptYes>()[0];
        // Every tree vertex lies between 0.0001 and 0.87 from the tree's origin, so none sits on
        // the origin itself.
        Assert.All(tree.GetComponent<MeshFilter>().mesh.vertices, v => Assert.InRange(v.magnitude, 0.0001f, 0.87f));
    }

    [Fact]
    public void FarObjects_HideAndWakeByTheirDistanceToThePlayer()
    {
        Enmity enemy = Released();
        MeshRenderer mushroom = Object.FindObjectsOfType<MushroomScale>()[0].GetComponent<MeshRenderer>();
        Vector3 home = PlayerController.main.position;
        // An offset of (150, 0, 150) is √(150² + 150²) ≈ 212 units away and hides the mushroom.
        // The later (100, 0, 100) offset, about 141 units, shows it again. 55 frames are allowed
        // each time for the check to run.
        PlayerController.main.position = mushroom.transform.position + new Vector3(150, 0, 150);
        Engine.RunFrames(55);
        Assert.False(mushroom.enabled);
        // The enemy's activity must match a 200-unit reach, checked both ways here, and 300 units
        // away it must sleep.
        Assert.Equal(Vector3.Distance(PlayerController.main.position, enemy.transform.position) <= 200, enemy.isActive);
        PlayerController.main.position = mushroom.transform.position + new Vector3(100, 0, 100);
        Engine.RunFrames(55);
        Assert.True(mushroom.enabled);
        PlayerController.main.position = enemy.transform.position + new Vector3(300, 0, 0);
        Engine.RunFrames(55);
        Assert.False(enemy.isActive);
    }

    [Fact]
    public void PlayerRelease_UnparentsAndWakesThePlayerWhereItStands()
    {
        Load("Terrain");
        // While the intro holds the player, it is a child of the rig and inactive. Once released,
        // it has no parent, is no longer kinematic, and its respawn point is where it stood.
        Engine.RunFrames(2);
        PlayerController player = PlayerController.instance;
        Assert.False(player.active);
        Assert.NotNull(player.transform.parent);
        Engine.RunFrames(50);
        Assert.True(player.active);
        Assert.Null(player.transform.parent);
        Assert.False(player.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(player.transform.position, player.respawnPoint);
    }

    [Fact]
    public void Player_MovesWhileActive_TakesMultipliedDamage_HealsAndRespawns()
    {
        Released();
        PlayerController player = PlayerController.instance;
        Vector3 start = player.transform.position;
        // Ten frames with W held move the player exactly one unit along z. With active cleared,
        // ten frames of D move it not at all.
        Press(KeyCode.W, 10);
        Assert.Equal(start.z + 1, player.transform.position.z, 3);
        Engine.RunFrames(1);
        player.active = false;
        Vector3 stopped = player.transform.position;
        Press(KeyCode.D, 10);
        Assert.Equal(stopped, player.transform.position);

        player.damageMult["armour"] = 0.5f;
        player.damageMult["curse"] = 3;
        // 20 × 0.5 × 3 = 30 damage takes 100 down to 70. Healing 10 gives 80, and healing 50 stops
        // at 100, not 130.
        player.Damage(20);
        Assert.Equal(70, player.health);
        player.heal(10);
        Assert.Equal(80, player.health);
        player.heal(50);
        Assert.Equal(100, player.health);
        // Both multipliers remain, so this is 100 × 1.5 = 150 damage, more than the player's
        // health. The player comes back at 100 health at the start position, which is its respawn
        // point.
        player.Damage(100);
        Assert.Equal(100, player.health);
        Assert.Equal(start, player.transform.position);
    }

    [Fact]
    public void Enemy_ChasesAttacksAndDies()
    {
        Enmity enemy = Released();
        Animator animator = enemy.GetComponent<Animator>();
        float closest = float.MaxValue;
        // Up to 200 frames are allowed for the chase. The loop stops as soon as AttackId leaves 0,
        // and the enemy must have come within 1.5 units by then.
        for (int i = 0; i < 200 && animator.GetInteger("AttackId") == 0; i++)
        {
            Engine.RunFrames(1);
            closest = Mathf.Min(closest, Vector3.Distance(enemy.transform.position, PlayerController.main.position));
        }
        Assert.InRange(animator.GetInteger("AttackId"), 1, 2);
        Assert.True(closest <= 1.5f);

        // At 2 units away the attack deals the enemy's damage and throws the player back along -z
        // faster than 20. At 3 units it misses, so the attack's reach lies between the two.
        enemy.transform.position = PlayerController.main.position + new Vector3(0, 0, 2);
        Send("Enemy", "Attack");
        Assert.Equal(100 - enemy.damage, PlayerController.instance.health);
        Assert.True(PlayerController.main.GetComponent<Rigidbody>().velocity.z < -20);
        enemy.transform.position = PlayerController.main.position + new Vector3(0, 0, 3);
        Send("Enemy", "Attack");
        Assert.Equal(100 - enemy.damage, PlayerController.instance.health);

        // The dying enemy must have shrunk to about half scale 50 frames later and be destroyed
        // within 55 more. The stub's == makes a destroyed object equal to null.
        enemy.Damage(enemy.health);
        Engine.RunFrames(50);
        Assert.InRange(enemy.transform.localScale.x, 0.4f, 0.6f);
        Engine.RunFrames(55);
        Assert.True(enemy == null);
    }

    [Fact]
    public void Gun_FiresFromTheMuzzle_HitsRunsOutReloadsAndShotsExpire()
    {
        Enmity enemy = Released();
        // The melee weapon is disabled so that Mouse0 only fires the gun.
        Object.FindObjectsOfType<MeleWeapon>()[0].enabled = false;
        Gun gun = Object.FindObjectsOfType<Gun>()[0];
        enemy.transform.position = PlayerController.main.position + new Vector3(0, 0, 6);
        HashSet<Projectile> shots = new HashSet<Projectile>();
        Input.Hold(KeyCode.Mouse0);
        Engine.RunFrames(1);
        Projectile first = Object.FindObjectsOfType<Projectile>().Single();
        // The first shot appears at the gun's point, taken into world space, on the same frame the
        // trigger is held.
        Assert.Equal(gun.transform.TransformPoint(gun.point), first.transform.position);
        Engine.RunFrames(8);
        Assert.Equal(20, enemy.health);
        // Lifting the enemy 100 units makes the later shots miss, so they live out their full
        // time. The loop gathers every distinct projectile seen over 100 frames.
        enemy.transform.position += new Vector3(0, 100, 0);
        for (int frame = 0; frame < 100; frame++)
        {
            Engine.RunFrames(1);
            shots.UnionWith(Object.FindObjectsOfType<Projectile>());
        }
        // Five shots, then the reload: the sixth waits reloadTime past the empty pull.
        Assert.Equal(4, shots.Count);
        Projectile last = null;
        for (int frame = 0; frame < 20 && last == null; frame++)
        {
            Engine.RunFrames(1);
            last = Object.FindObjectsOfType<Projectile>().SingleOrDefault(p => !shots.Contains(p));
        }
        // The last shot still exists 45 frames after the trigger is released and is gone 10 frames
        // later, which brackets its lifetime.
        Input.Release(KeyCode.Mouse0);
        Engine.RunFrames(45);
        Assert.True(last != null);
        Engine.RunFrames(10);
        Assert.True(last == null);
    }

    [Fact]
    public void Melee_StabsOnceAKill_HealsOnTheKillAndBlocks()
    {
        Enmity enemy = Released();
        Object.FindObjectsOfType<Gun>()[0].enabled = false;
        MeleWeapon knife = Object.FindObjectsOfType<MeleWeapon>()[0];
        PlayerController player = PlayerController.instance;
        // The gun is disabled and the enemy is placed on the knife's hitbox. Five frames of Mouse0
        // must land a single stab, set m1Speed to 0.5 and knock the enemy along +z faster than 5.
        enemy.transform.position = knife.transform.TransformPoint(knife.hitboxPoint);
        Press(KeyCode.Mouse0, 5);
        Assert.Equal(20, enemy.health);
        Assert.Equal(0.5f, knife.animator.GetFloat("m1Speed"));
        Assert.True(enemy.body.velocity.z > 5);

        // After a 60-frame wait, an enemy at 10 health dies to the stab. The kill raises the
        // player from 50 to 53.
        Engine.RunFrames(60);
        enemy.health = 10;
        player.health = 50;
        enemy.transform.position = knife.transform.TransformPoint(knife.hitboxPoint);
        Press(KeyCode.Mouse0, 5);
        Assert.Equal(53, player.health);

        Engine.RunFrames(30);
        // Holding F puts the knife's blockPercent into damageMult under "block", and the frame
        // after F is released the key is gone.
        Input.Hold(KeyCode.F);
        Engine.RunFrames(1);
        Assert.Equal(knife.blockPercent, player.damageMult["block"]);
        Input.Release(KeyCode.F);
        Engine.RunFrames(1);
        Assert.False(player.damageMult.ContainsKey("block"));
    }

    [Fact]
    public void Shrine_ChangesItsBiomePointsOnce_PlaysItsSoundAndTakesItsOrb()
    {
        Load("Terrain");
        Engine.RunFrames(2);
        Ark ark = Object.FindObjectsOfType<Ark>()[0];
        GameObject orb = ark.transform.Find("Orb").gameObject;
        // All the shrine's points are set to acidRate 5 before each activation. The first
        // activation zeroes them, plays the chime and takes the orb off the list. The second
        // leaves them at 5, so the change happens only once.
        ark.points.ForEach(p => p.acidRate = 5);
        Send("Ark", "Activate");
        Assert.All(ark.points, p => Assert.Equal(0, p.acidRate));
        Assert.True(GameObject.Find("Chime").GetComponent<AudioSource>().isPlaying);
        Assert.DoesNotContain(orb, Orb.orbList);
        ark.points.ForEach(p => p.acidRate = 5);
        Send("Ark", "Activate");
        Assert.All(ark.points, p => Assert.Equal(5, p.acidRate));
        // The orb is only destroyed after a frame, since Destroy waits for the end of the frame,
        // and the pad orb must have turned around y.
        Engine.RunFrames(1);
        Assert.True(orb == null);
        Assert.True(ark.padOrb.rotation.y > 0);
    }

    [Fact]
    public void Orbs_AreListedFaceTheCameraAndRemoveThemselves()
    {
        Load("Terrain");
        Engine.RunFrames(2);
        GameObject orb = GameObject.Find("Orb");
        Assert.Contains(orb, Orb.orbList);
        Vector3 toCamera = (Camera.main.transform.position - orb.transform.position).normalized;
        // The orb's forward must match the unit vector toward the camera to within 0.001.
        Assert.True(Vector3.Distance(toCamera, orb.transform.forward) < 0.001f);
        // RemoveOrb takes the orb off the list at once; the object itself is gone only after the
        // next frame.
        Send("Orb", "RemoveOrb");
        Assert.DoesNotContain(orb, Orb.orbList);
        Engine.RunFrames(1);
        Assert.True(orb == null);
    }

    [Fact]
    public void Pickup_GivesItsUpgradesAndGoes()
    {
        Load("Terrain");
        // The message is sent straight after the load. One frame later both upgrades are granted
        // and the pickup is no longer active.
        Send("Pickup", "use");
        Engine.RunFrames(1);
        Assert.True(PlayerController.instance.upgrades["grapple"] && PlayerController.instance.upgrades["dash"]);
        Assert.False(Shown("Pickup"));
    }

    [Fact]
    public void Hud_ShowsTheFrameRateAndGarblesTheNameOnAJolt()
    {
        Load("Terrain");
        Engine.RunFrames(2);
        CurrentNameDisplay display = Object.FindObjectsOfType<CurrentNameDisplay>()[0];
        // After two frames the FPS label reads exactly "50".
        Assert.Equal("50", GameObject.Find("FPS").GetComponent<TextMeshProUGUI>().text);
        // With z velocity 19 the name stays "Zane". On the next frame, setting it to -1 must
        // garble the name to 6 to 9 characters, and CurrentName must match what is shown.
        display.Player.velocity = new Vector3(0, 0, 19);
        Engine.RunFrames(1);
        Assert.Equal("Zane", display.NameText.text);
        display.Player.velocity = new Vector3(0, 0, -1);
        Engine.RunFrames(1);
        Assert.InRange(display.NameText.text.Length, 6, 9);
        Assert.Equal(display.CurrentName, display.NameText.text);
    }
}
