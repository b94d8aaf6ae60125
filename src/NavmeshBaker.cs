/*
 * Builds the NavMesh at runtime from the box sources of registered NavMeshBuildingData components,
 * inside one fixed bounds box. Init builds the data once. ReCalculateNavMesh rebuilds it
 * asynchronously and then registers it with NavMesh, replacing any earlier instance. GetPath
 * refuses queries before Init and during a rebuild, and it smooths longer paths by inserting
 * evenly spaced points.
 */
using System.Collections;
using System.Collections.Generic;
using Framework;
using UnityEngine;
using UnityEngine.AI;


public class NavMeshBaker : Singleton<NavMeshBaker>
{
    [SerializeField] private Vector3 BoundsCenter = Vector3.zero;
    [SerializeField] private Vector3 BoundsSize = new Vector3(100, 1, 100);

    public float AgentHeight = 1f;
    public float AgentRadius = 0.1f;

    public float DistanceToAddPoint;


    public int TileSize = 256;

    [SerializeField]
    private List<NavMeshBuildingData> allNavMeshBuildingDatas = new List<NavMeshBuildingData>();


    private NavMeshData NavMeshData;
    private NavMeshDataInstance NavMeshDataInstance;

    private Coroutine recalculateCor;

    private bool isCalculatingNavMesh = false;


    private bool isInitialized = false;

    public void Init()
    {
        if (isInitialized)
        {
            return;
        }

        isInitialized = true;

        // The data built here is registered with NavMesh only by AddNavMeshData, which runs after
        // a recalculation finishes.
        NavMeshData = NavMeshBuilder.BuildNavMeshData(GetSettings(), GetBuildSources(), GetBounds(),
            Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// Duplicates are not checked, so adding the same component twice contributes its boxes twice.
    /// Pass recalculate false to batch several changes, then call ReCalculateNavMesh once.
    /// </summary>
    public void AddNavMeshBuildSource(NavMeshBuildingData buildingData, bool recalculate)
    {
        allNavMeshBuildingDatas.Add(buildingData);
        if (recalculate)
        {
            ReCalculateNavMesh();
        }
    }

    public void RemoveNavMeshBuildSource(NavMeshBuildingData buildingData, bool recalculate)
    {
        allNavMeshBuildingDatas.Remove(buildingData);
        if (recalculate)
        {
            ReCalculateNavMesh();
        }
    }

    public void ReCalculateNavMesh()
    {
        // Only one rebuild coroutine runs at a time: a new request stops the previous one, and the
        // new coroutine sets the calculating flag again until it completes.
        if (recalculateCor != null)
        {
            StopCoroutine(recalculateCor);
        }

        recalculateCor = StartCoroutine(ReCalculateNavMesh_IE());
    }

    public IEnumerator ReCalculateNavMesh_IE()
    {
        isCalculatingNavMesh = true;

        // Updates the same NavMeshData object that Init built, so Init must have run first.
        AsyncOperation operation = NavMeshBuilder.UpdateNavMeshDataAsync(NavMeshData, GetSettings(), GetBuildSources(),
            GetBounds());

        yield return operation;

        AddNavMeshData();

        isCalculatingNavMesh = false;
    }

    private void AddNavMeshData()
    {
        if (NavMeshData)
        {
            // Removing the previous instance before adding keeps a single copy of this data
            // registered.
            if (NavMeshDataInstance.valid)
            {
                NavMesh.RemoveNavMeshData(NavMeshDataInstance);
            }

            NavMeshDataInstance = NavMesh.AddNavMeshData(NavMeshData);
        }
    }

    private NavMeshBuildSettings GetSettings()
    {
        // Climb and slope are zero and the tile size is overridden. AgentHeight, AgentRadius and
        // TileSize are read at each build, so changes apply on the next recalculation.
        NavMeshBuildSettings settings = new NavMeshBuildSettings
            { agentClimb = 0, agentHeight = AgentHeight, agentRadius = AgentRadius, agentSlope = 0, tileSize = TileSize, overrideTileSize = true};
        return settings;
    }

    private List<NavMeshBuildSource> GetBuildSources()
    {
        List<NavMeshBuildSource> allSources = new List<NavMeshBuildSource>();


        for (int i = 0; i < allNavMeshBuildingDatas.Count; i++)
        {
            List<NavMeshBuildSource> tmpSources = allNavMeshBuildingDatas[i].GetAllSources();
            if (tmpSources != null && tmpSources.Count > 0)
            {
                for (int j = 0; j < tmpSources.Count; j++)
                {
                    allSources.Add(tmpSources[j]);
                }
            }
        }


        return allSources;
    }


    private Bounds GetBounds()
    {
        return new Bounds(BoundsCenter, BoundsSize);
    }


    public bool GetPath(Vector3 startPos, Vector3 targetPos, out Vector3[] pathArray, out float pathLength)
    {
        if (!isInitialized)
        {
            pathLength = 0;
            pathArray = null;
            return false;
        }

        if (isCalculatingNavMesh)
        {
            pathLength = 0;
            pathArray = null;
            return false;
        }


        // Both points are flattened to y 0 before the query, so the input heights are ignored.
        startPos.y = targetPos.y = 0;
        NavMeshPath navMeshPath = new NavMeshPath();

        if (!NavMesh.CalculatePath(startPos, targetPos, NavMesh.AllAreas, navMeshPath))
        {
            pathLength = 0;
            pathArray = null;
            return false;
        }
        else
        {
            // With two corners the straight distance is the length; paths with more corners go
            // through SmoothPath.
            if (navMeshPath.corners.Length > 2)
            {
                pathArray = SmoothPath(navMeshPath.corners, out pathLength);
                return true;
            }
            else
            {
                pathLength = Vector3.Distance(navMeshPath.corners[0], navMeshPath.corners[1]);
                pathArray = navMeshPath.corners;
                return true;
            }
        }
    }


    /// <summary>
    /// 在相交的线段上面每隔DistanceToAddPoint长度生成一个点
    /// 能够对路线进行平滑
    /// </summary>
    private Vector3[] SmoothPath(Vector3[] prePoints, out float pathLength)
    {
        pathLength = 0;

        List<Vector3> newPoints = new List<Vector3>();
        for (int i = 0; i < prePoints.Length - 1; i++)
        {
            newPoints.Add(prePoints[i]);

            float totalDistance = Vector3.Distance(prePoints[i], prePoints[i + 1]);
            // pathLength sums the original segment lengths; the inserted points lie on those
            // segments and do not change it.
            pathLength += totalDistance;

            // For a segment 10 long with spacing 3: amount 3, points at 0.25, 0.5, 0.75 of the
            // way, after the start point added above.
            int amount = Mathf.FloorToInt(totalDistance / DistanceToAddPoint);
            if (amount > 0)
            {
                float percent = 1f / (amount + 1);
                for (int j = 1; j <= amount; j++)
                {
                    newPoints.Add(prePoints[i] * (1 - percent * j) + prePoints[i + 1] * (percent * j));
                }
            }
        }

        // The loop adds only each segment's start point, so the final corner is appended once
        // here.
        newPoints.Add(prePoints[prePoints.Length - 1]);

        return newPoints.ToArray();
    }
}
