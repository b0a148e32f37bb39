/*
 * Drives a melee enemy that wanders near its spawn, chases the player over the terrain's nav grid,
 * attacks in range and shrinks away when killed. FixedUpdate picks a target each physics step and
 * refreshes currentPath through Pathfind, an A* search over GridPoint cells. Cell costs come from
 * chunk nav weights, which BiomePoint raises around placed props. A single timestamp, lastUpdate,
 * paces repathing, node skipping and wandering. Damage reports a heal amount when it kills, and
 * Attack hurts and knocks back the player when close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Enmity : MonoBehaviour
{
    public CapsuleCollider detectionCollider;
    public Rigidbody body;
    public Vector2Int currentChunk;
    public float sightRange;
    public float sightAngle;
    public float attackCooldown;
    public float moveSpeed;
    public float lastUpdate;
    public float knockback;
    public bool isActive; //Tell it to move or not
    public int health;
    public int damage;

    /// <summary>
    /// Player position at the last repath; repathing is skipped until the player has moved at least
    /// 10 units from it.
    /// </summary>
    private Vector3 lastSeen = Vector3.zero;
    private List<Vector3> currentPath = new List<Vector3>();
    private Animator animator;
    private Vector3 startPos;
    private bool agroed;
    private int maxHealth;
    void Start()
    {
        maxHealth = health;
        animator = GetComponent<Animator>();
        lastUpdate = Time.time;
        startPos = transform.position;
        // Detached so the enemy moves independently of whatever spawned it.
        transform.parent = null;
    }

    void FixedUpdate()
    {
        if (!isActive) { return; }
        if (health <= 0)
        {
            // A dying enemy shrinks by 0.01 per axis each physics step, so scale 1 vanishes after
            // 100 steps and the object is then destroyed.
            transform.localScale = new Vector3(Mathf.Clamp(transform.localScale.x - 0.01f, 0, float.MaxValue), Mathf.Clamp(transform.localScale.y - 0.01f, 0, float.MaxValue), Mathf.Clamp(transform.localScale.z - 0.01f, 0, float.MaxValue));
            
            if (transform.localScale.Equals(Vector3.zero))
            {
                Destroy(gameObject);
            }
            return;
        }
        if (PlayerController.main == null) { return; }
        Vector3 targetPos = Vector3.zero;
        bool walking = false;

        float elapsedTime = Time.time - lastUpdate;

        float distToPlayer = Vector3.Distance(transform.position, PlayerController.main.position);
        // Repaths toward the player at most once a second, and only while the player is within
        // sightRange and has moved 10 units since the last sighting.
        if(elapsedTime > 1 && distToPlayer <= sightRange && Vector3.Distance(lastSeen, PlayerController.main.position) >= 10)
        {
            agroed = true;
            lastSeen = PlayerController.main.position;
            lastUpdate = Time.time;
            currentPath = Pathfind(transform.position, PlayerController.main.position);

        } else if (elapsedTime > 1 && distToPlayer > sightRange && agroed) 
        {
            // Losing sight while chasing sends the enemy to the last seen spot once and ends the
            // chase.
            lastUpdate = Time.time;
            agroed = false;
            currentPath = Pathfind(transform.position, lastSeen);
        }
        // After 10 idle seconds with nothing to follow, it picks a random spot within 25 units of
        // its spawn.
        if(elapsedTime > 10 && currentPath.Count == 0 && !agroed)
        {
            currentPath = Pathfind(transform.position, startPos + new Vector3(UnityEngine.Random.Range(-25f, 25f), 0, UnityEngine.Random.Range(-25f, 25f)));
            lastUpdate = Time.time;
        }

        if(elapsedTime > 0.2f && currentPath.Count > 0)
        {
            float distToNode = Vector3.Distance(transform.position, currentPath[0]);
            // A node is dropped once reached within 1 unit, or when the player is nearer than the
            // node. This happens at most every 0.2 seconds, because dropping also resets the
            // timer.
            if (distToNode <= 1 || distToPlayer < distToNode)
            {
                lastUpdate = Time.time;
                currentPath.RemoveAt(0);
            }
        }

        // Beyond 3 units it follows the path. When closer, or with no path, it heads straight for
        // the player until within 1 unit.
        if (currentPath.Count > 0 && distToPlayer > 3)
        {
            targetPos = currentPath[0];
            walking = true;
        } else if (distToPlayer > 1)
        {
            targetPos = PlayerController.main.position;
            walking = true;
        }


        // AttackId 0 means no attack is playing; int Range(1, 3) picks 1 or 2.
        if(distToPlayer <= 1.5f && animator.GetInteger("AttackId") == 0)
        {
            animator.SetInteger("AttackId", UnityEngine.Random.Range(1, 3));
        }

        if (walking)
        {

            // Force pushes toward the path node, or the player; y is zeroed so it stays on the
            // ground.
            Vector3 targetForce = (targetPos - transform.position).normalized * moveSpeed;

            targetForce.y = 0;
            body.AddForce(targetForce, ForceMode.VelocityChange);
        }

        // Faces along its velocity. When moving faster than 0.2, the vertical part is limited to
        // ±0.15 to keep the pitch small; slower motion is flattened.
        if(body.velocity.magnitude > 0)
        {
            Vector3 inverse = body.velocity;
            if (body.velocity.magnitude > 0.2f)
            {
                inverse.y = Mathf.Clamp(inverse.y, -.15f, .15f);
            } else
            {
                inverse.y = 0;
            }
            transform.rotation = Quaternion.LookRotation(inverse);
        }

        animator.SetFloat("Velocity", body.velocity.magnitude);
    }

    public List<Vector3> Pathfind(Vector3 startWP, Vector3 endWP)
    {
        List<Vector3> path = new List<Vector3>();

        float gridDensity = TerrainGenerator.gridDensity;
        int chunkSize = TerrainGenerator.chunkSize;
        int navDensity = PreloadSettings.navDensity;

        // Maps world x,z to nav cells at navDensity cells per chunk width. With gridDensity 2,
        // chunkSize 16 and navDensity 8, x = 100 maps to cell 25.
        Vector2Int startPoint = Vector2Int.RoundToInt(new Vector2(startWP.x, startWP.z) * navDensity / (gridDensity * chunkSize));

        Vector2Int end = Vector2Int.RoundToInt(new Vector2(endWP.x, endWP.z) * navDensity / (gridDensity * chunkSize));
        GridPoint current = new GridPoint(startPoint, end);

        List<GridPoint> open = new List<GridPoint> { current };
        List<GridPoint> closed = new List<GridPoint>();

        Dictionary<Vector2Int, GridPoint> grids = new Dictionary<Vector2Int, GridPoint>
        {
            { startPoint, current }
        };
        


        // Each pass takes the open cell with the lowest fCost by a linear scan, closes it and
        // expands its eight neighbours. startPoint is reused as the current cell, so the loop ends
        // on reaching the goal or running out of open cells.
        while (!startPoint.Equals(end) && open.Count > 0)
        {
            float lowestF = -1;
            foreach (GridPoint candidate in open)
            {
                if(lowestF == -1 || candidate.fCost < lowestF)
                {
                    lowestF = candidate.fCost;
                    current = candidate;
                }
            }
            open.Remove(current);
            closed.Add(current);
            startPoint = current.pos;

            for (int i = -1; i <= 1; i++) { 
                for(int j = -1; j <= 1; j++)
                {
                    if(i == 0 && j == 0) { continue; }
                    Vector2Int validPos = new Vector2Int(i, j) + startPoint;

                    Chunk chunk = TerrainGenerator.getChunkFromPos(validPos);
                    // Neighbours without a chunk are skipped, so the search stays within loaded
                    // terrain.
                    if (chunk == null) { continue; }
                    
                    // The nav grid must exist before a GridPoint reads navGrid, because the
                    // three-argument constructor does not build it.
                    if (!chunk.navLoaded)
                    {
                        chunk.GenerateNavGrid();
                    }

                    if (grids.ContainsKey(validPos))
                    {
                        GridPoint neighbour = grids[validPos];
                        // A known open cell takes a cheaper route through current if one exists;
                        // closed cells are left unchanged.
                        if (!closed.Contains(neighbour)) { neighbour.UpdateGCost(current); }
                    } else
                    {
                        GridPoint validGrid = new GridPoint(validPos, end, current);
                        grids.Add(validPos, validGrid);
                        validGrid.prev = current;
                        open.Add(validGrid);
                        
                    }
                }
            }
        }

        // Walks prev back from the goal to the start cell, whose prev is null, then reverses, so
        // the path runs from start to goal. Equal start and goal cells give a single node.
        if (startPoint.Equals(end))
        {
            List<Vector3> tempPath = new List<Vector3>();
            while(current != null)
            {
                tempPath.Add(current.worldPos);
                current = current.prev;
            }
            for(int i = tempPath.Count - 1; i >= 0; i--)
            {
                path.Add(tempPath[i]);
            }
        } else
        {
            // Callers get an empty list, which FixedUpdate treats as having no path.
            Debug.LogWarning("No path found.");
        }

        return path;
    }

    public int Damage(int amount)
    {
        // A hit on an already dead enemy does nothing and returns 0.
        if(health <= 0) { return 0; }
        health -= amount;
        if(health <= 0)
        {
            // Unfreezing these rotations lets the body tip over while it shrinks.
            body.constraints &= ~RigidbodyConstraints.FreezeRotationX;
            body.constraints &= ~RigidbodyConstraints.FreezeRotationZ;
            // The kill reward is a tenth of starting health, using integer division: 55 gives 5.
            return maxHealth / 10;
        }
        return 0;
    }

    public void Attack()
    {
        // Lands only within 2.5 units, slightly beyond the 1.5 at which an attack starts.
        if (Vector3.Distance(transform.position, PlayerController.main.position) < 2.5f)
        {
            PlayerController.instance.Damage(damage);
            PlayerController.main.GetComponent<Rigidbody>().AddForce((PlayerController.main.position - transform.position).normalized * knockback, ForceMode.Impulse);
        }
    }
}

/// <summary>
/// One nav cell in a Pathfind search. It holds the cell's world position, the cost to reach it
/// (gCost), the estimate to the goal (hCost), their sum (fCost) and the cell it was reached from.
/// </summary>
public class GridPoint
{
    public Chunk chunk;
    public Vector2Int pos;
    public Vector2Int chunkPos;
    public Vector3 worldPos;
    public float gCost;
    public float hCost;
    public float fCost;
    public GridPoint prev;


    public GridPoint(Vector2Int pos, Vector2Int end) 
    {
        this.pos = pos;
        gCost = 0;
        // hCost is the straight-line distance measured in cell units.
        hCost = Vector2Int.Distance(pos, end);
        fCost = hCost;
        chunk = TerrainGenerator.getChunkFromPos(pos);
        int navDensity = PreloadSettings.navDensity;
        // Wraps the cell into its chunk's grid. C# remainder keeps the sign, so -3 with navDensity
        // 8 gives -3, which becomes 5.
        chunkPos = new Vector2Int(pos.x % navDensity, pos.y % navDensity);
        if (chunkPos.x < 0) { chunkPos.x += navDensity; }
        if (chunkPos.y < 0) { chunkPos.y += navDensity; }
        if (!chunk.navLoaded)
        {
            chunk.GenerateNavGrid();
        }
        worldPos = chunk.navGrid[chunkPos.x, chunkPos.y];
    }

    public GridPoint(Vector2Int pos, Vector2Int end, GridPoint other)
    {
        this.pos = pos;
        chunk = TerrainGenerator.getChunkFromPos(pos);
        int navDensity = PreloadSettings.navDensity;
        chunkPos = new Vector2Int(pos.x % navDensity, pos.y % navDensity);
        if (chunkPos.x < 0) { chunkPos.x += navDensity; }
        if (chunkPos.y < 0) { chunkPos.y += navDensity; }
        worldPos = chunk.navGrid[chunkPos.x, chunkPos.y];
        // -1 marks the cost as unset, so UpdateGCost accepts the first route.
        gCost = -1;
        UpdateGCost(other);
        hCost = Vector2Int.Distance(pos, end);
        fCost = gCost + hCost;
    }

    public void UpdateGCost(GridPoint other)
    {
        // The step cost is the world distance between the two cells scaled by this cell's nav
        // weight, so cells weighted near props cost more.
        float newGCost = other.gCost + Vector3.Distance(worldPos, other.worldPos) * chunk.navWeight[chunkPos.x, chunkPos.y];
        // prev and fCost change only when the new route is cheaper.
        if (newGCost < gCost || gCost == -1)
        {
            gCost = newGCost;
            prev = other;
            fCost = gCost + hCost;
        }
    }
}
