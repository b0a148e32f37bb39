/*
 * Unit tests for the terrain mixing, height averaging, prefab counts, pathfinding, enemy damage
 * and movement, and name display that the job tests rely on. Most tests load the Terrain scene
 * through JobTests.Load, step frames with Engine.RunFrames, then find named scene objects. The
 * mixing and steering tests check the numbers their components return or set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// Looks up a scene object by name, so a scene must already be loaded.
    /// </summary>
    static BiomePoint Point(string name) => GameObject.Find(name).GetComponent<BiomePoint>();

    [Fact]
    public void GetMix_WeighsAPointByDistance_AndTheBasePointOnlyFarFromTheOthers()
    {
        JobTests.Load("Terrain");
        // Forest: at (0, 40), innerRange 60, falloff 260, exponent 1; Swamp at (200, 0).
        BiomePoint forest = Point("Forest"), basePoint = Point("BasePoint");
        Vector2 centre = new Vector2(0, 40);
        Assert.Equal(1.3f, forest.GetMix(centre), 4);
        Assert.Equal(1, forest.GetMix(centre + new Vector2(60, 0)), 4);
        // 160 units out lies halfway between innerRange 60 and falloff 260, and the asserted mix
        // is 0.5.
        Assert.Equal(0.5f, forest.GetMix(centre + new Vector2(160, 0)), 4);
        Assert.Equal(0, forest.GetMix(centre + new Vector2(0, 400)));
        // The base point's mix stays near 0.001 close to the other points and rises the farther a
        // spot is from them.
        Assert.Equal(0.001f, basePoint.GetMix(centre), 5);
        Assert.Equal(50.001f, basePoint.GetMix(centre + new Vector2(-6050, 0)), 2);
        Assert.Equal(100.001f, basePoint.GetMix(new Vector2(0, 20000)), 3);
    }

    [Fact]
    public void GetPoint_AveragesTheHeightsByMix()
    {
        // Builds a point whose falloff ends 10 units past its innerRange, with exponent and
        // flatness 1 and its height in offset.
        BiomePoint Flat(float x, float innerRange, float height)
        {
            BiomePoint p = new GameObject().AddComponent<BiomePoint>();
            p.transform.position = new Vector3(x, 0, 0);
            p.innerRange = innerRange;
            p.falloff = innerRange + 10;
            p.exponent = p.flatness = 1;
            p.offset = height;
            return p;
        }
        // At the origin the mixes are 3 and 1.
        List<BiomePoint> points = new List<BiomePoint> { Flat(0, 20, 10), Flat(10, 10, 2) };
        // Weighted by the mixes 3 and 1, the heights give (3 × 10 + 1 × 2) / 4 = 8.
        Assert.Equal(8, Chunk.GetPoint(points, new Vector2(0, 0)), 4);
        // Far from both points neither has any mix, and the result is exactly 0.
        Assert.Equal(0, Chunk.GetPoint(points, new Vector2(500, 0)));
    }

    [Fact]
    public void ObjectCount_DrawsFromThePoolWithinTheInclusiveRange()
    {
        List<GameObject> pool = new List<GameObject> { new GameObject("a"), new GameObject("b") };
        // 300 draws make it very likely that each count from 2 to 4 shows up, so the upper bound
        // is shown to be inclusive.
        List<List<GameObject>> draws = Enumerable.Range(0, 300).Select(_ => new ObjectCount(new Vector2Int(2, 4), pool).GetPrefabs()).ToList();
        Assert.Equal(new[] { 2, 3, 4 }, draws.Select(d => d.Count).Distinct().OrderBy(n => n));
        Assert.All(draws.SelectMany(d => d), g => Assert.Contains(g, pool));
    }

    [Fact]
    public void Pathfind_GoesAroundWeightedCells_AndFindsNothingOutsideTheChunks()
    {
        JobTests.Load("Terrain");
        Engine.RunFrames(1);
        // A wall of heavy cells across x = 3 (12 units), from y = -3 to 3.
        for (int y = -3; y <= 3; y++)
        {
            // The chunk at chunk coordinate x = 3 supplies nav column 3, which is the wall at 12
            // units.
            Chunk chunk = TerrainGenerator.getChunkFromPos(new Vector2Int(3, y));
            if (!chunk.navLoaded) { chunk.GenerateNavGrid(); }
            // Adding navDensity before the modulo turns negative y into a valid row, so y = -1
            // lands in row navDensity - 1.
            chunk.navWeight[3, (y + PreloadSettings.navDensity) % PreloadSettings.navDensity] = 1000;
        }
        Enmity enemy = GameObject.Find("Enemy").GetComponent<Enmity>();
        List<Vector3> path = enemy.Pathfind(Vector3.zero, new Vector3(24, 0, 0));
        Assert.Equal((0f, 0f), (path[0].x, path[0].z));
        Assert.Equal((24f, 0f), (path.Last().x, path.Last().z));
        Assert.DoesNotContain(path, p => p.x == 12 && Mathf.Abs(p.z) <= 12);
        // A target this far away lies outside every loaded chunk, so no path is returned.
        Assert.Empty(enemy.Pathfind(Vector3.zero, new Vector3(10000, 0, 0)));
        // A cheaper route to an open cell lowers its fCost too, so the open list ranks it right.
        Vector2Int end = new Vector2Int(5, 0);
        GridPoint near = new GridPoint(new Vector2Int(0, 0), end), far = new GridPoint(new Vector2Int(2, 0), end) { gCost = 50 };
        // The cell first points back to far, which has gCost 50, so the route through near is the
        // cheaper one.
        GridPoint cell = new GridPoint(new Vector2Int(1, 0), end, far);
        cell.UpdateGCost(near);
        // UpdateGCost must move prev to near and also recompute fCost as gCost + hCost.
        Assert.Equal((near, cell.gCost + cell.hCost), (cell.prev, cell.fCost));
    }

    [Fact]
    public void EnemyDamage_HealsOnlyOnTheKillingHit_AndNothingOnceDead()
    {
        JobTests.Load("Terrain");
        Engine.RunFrames(1);
        Enmity enemy = GameObject.Find("Enemy").GetComponent<Enmity>();
        // Damage returns 0 on a hit that does not kill, and 3 on the killing hit.
        Assert.Equal(0, enemy.Damage(10));
        Assert.Equal(3, enemy.Damage(25));
        // After the killing hit the body's constraints are cleared to None.
        Assert.Equal(RigidbodyConstraints.None, enemy.body.constraints);
        // Once dead, another hit returns 0 and health stays at -5.
        Assert.Equal(0, enemy.Damage(10));
        Assert.Equal(-5, enemy.health);
    }

    [Fact]
    public void Enemy_SteersToItsPathNode_AndWandersNearItsStart()
    {
        JobTests.Load("Terrain");
        Engine.RunFrames(2);
        Enmity enemy = GameObject.Find("Enemy").GetComponent<Enmity>();
        // currentPath is private, so the test reads and writes it by reflection.
        FieldInfo currentPath = typeof(Enmity).GetField("currentPath", BindingFlags.Instance | BindingFlags.NonPublic);
        Vector3 start = enemy.transform.position;
        enemy.isActive = true;
        enemy.lastUpdate = Time.time;
        // A single node 3 units along +x should drive the velocity straight along x at moveSpeed.
        currentPath.SetValue(enemy, new List<Vector3> { start + new Vector3(3, 0, 0) });
        Engine.RunFrames(1);
        Assert.Equal(enemy.moveSpeed, enemy.body.velocity.x, 4);
        Assert.Equal(0, enemy.body.velocity.z, 4);

        // Out of sight and idle for over ten seconds, it plans a walk to within 25 of its start.
        PlayerController.main.position = new Vector3(0, 20, -100);
        enemy.sightRange = 0;
        currentPath.SetValue(enemy, new List<Vector3>());
        // Moving the player away, setting sightRange to 0 and putting lastUpdate 11 seconds back
        // makes the enemy idle, so it plans a wander.
        enemy.lastUpdate = Time.time - 11;
        Engine.RunFrames(1);
        Vector3 end = ((List<Vector3>)currentPath.GetValue(enemy)).Last();
        Assert.InRange(Vector2.Distance(new Vector2(end.x, end.z), new Vector2(start.x, start.z)), 0, 25 * 1.42f + 3);
    }

    [Fact]
    public void NameDisplay_ResetsAnOverlongNameAndShrinksTheFont()
    {
        JobTests.Load("Terrain");
        Engine.RunFrames(2);
        CurrentNameDisplay display = Object.FindObjectsOfType<CurrentNameDisplay>()[0];
        float size = display.NameText.fontSize;
        // A 10000-character name is far too long, so the display resets it to its default and
        // shrinks the font to 0.9 of its size.
        display.CurrentName = new string('x', 10000);
        Engine.RunFrames(1);
        Assert.Equal("Zoinne", display.CurrentName);
        Assert.Equal(size * 0.9f, display.NameText.fontSize);
    }
}
