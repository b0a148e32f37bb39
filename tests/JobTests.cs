using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one static world, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job, through the scenes that the start builds, frame by frame.</summary>
public class JobTests
{
    /// <summary>Loads a scene of the start; its scripts have woken and not yet started.</summary>
    internal static void Load(string scene)
    {
        Scenes.Register();
        Time.timeScale = 1;
        SceneManager.LoadScene(scene);
        Engine.RunFrames(1);
    }

    [Fact]
    public void Terrain_MakesChunksFromTheBiomePointsAndUnloadsFarOnes()
    {
        Load("Terrain");
        Engine.RunFrames(20);
        Chunk[] chunks = Object.FindObjectsOfType<Chunk>();
        Assert.Equal(25, chunks.Length);
        foreach (Chunk chunk in chunks)
        {
            Vector3[] vertices = chunk.GetComponent<MeshFilter>().mesh.vertices;
            Assert.Equal(17 * 17, vertices.Length);
            Assert.All(vertices, v => Assert.Equal(Chunk.GetPoint(chunk.transform.position + v), v.y));
            Assert.NotNull(chunk.GetComponent<MeshCollider>().sharedMesh);
            Assert.NotEqual(TerrainGenerator.baseMaterial.color, chunk.GetComponent<MeshRenderer>().material.color);
        }
        PlayerController.main.position += new Vector3(500, 0, 0);
        Engine.RunFrames(1);
        Chunk far = TerrainGenerator.getChunkFromPos(new Vector2Int(0, 0));
        Assert.False(far.loaded);
        Assert.False(far.GetComponent<MeshRenderer>().enabled);
        Assert.Equal(50, Object.FindObjectsOfType<Chunk>().Length);
    }
}
