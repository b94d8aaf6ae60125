// Stand-in for UnityEngine.AI's NavMesh, NavMeshPath, NavMeshBuilder, NavMeshData, NavMeshDataInstance and
// NavMeshBuildSource/Settings (the Unity engine is not available here); see README. Building data is accepted and
// kept, but no mesh is made: CalculatePath gives the straight path from start to end.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public static class NavMesh
    {
        public const int AllAreas = -1;

        internal static readonly List<NavMeshData> s_Data = new List<NavMeshData>();

        static NavMesh()
        {
            Engine.Resetting += () => s_Data.Clear();
        }

        // corners = [start, end] when both are finite points.
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            // areaMask is ignored here, while Unity limits the path to those areas. Any finite
            // pair succeeds even with no data added, whereas Unity fails without a mesh near both
            // points.
            bool finite = float.IsFinite(sourcePosition.x) && float.IsFinite(sourcePosition.y) && float.IsFinite(sourcePosition.z)
                && float.IsFinite(targetPosition.x) && float.IsFinite(targetPosition.y) && float.IsFinite(targetPosition.z);
            path.corners = finite ? new[] { sourcePosition, targetPosition } : new Vector3[0];
            return finite;
        }

        public static NavMeshDataInstance AddNavMeshData(NavMeshData navMeshData)
        {
            s_Data.Add(navMeshData);
            return new NavMeshDataInstance(navMeshData);
        }

        public static void RemoveNavMeshData(NavMeshDataInstance handle)
        {
            handle.Remove();
        }
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    public sealed class NavMeshData : Object
    {
        internal List<NavMeshBuildSource> sources;
    }

    public struct NavMeshDataInstance
    {
        private readonly NavMeshData m_Data;

        internal NavMeshDataInstance(NavMeshData data)
        {
            m_Data = data;
        }

        public bool valid { get { return m_Data != null && NavMesh.s_Data.Contains(m_Data); } }

        public void Remove()
        {
            NavMesh.s_Data.Remove(m_Data);
        }
    }

    public static class NavMeshBuilder
    {
        public static NavMeshData BuildNavMeshData(NavMeshBuildSettings buildSettings, List<NavMeshBuildSource> sources, Bounds localBounds, Vector3 position, Quaternion rotation)
        {
            // Only the sources are kept; the settings, bounds, position and rotation are dropped,
            // while Unity bakes with all of them.
            return new NavMeshData { sources = new List<NavMeshBuildSource>(sources) };
        }

        // Done on the next frame.
        public static AsyncOperation UpdateNavMeshDataAsync(NavMeshData data, NavMeshBuildSettings buildSettings, List<NavMeshBuildSource> sources, Bounds localBounds)
        {
            // The sources are copied into data at the call itself, whereas Unity updates the data
            // in the background.
            data.sources = new List<NavMeshBuildSource>(sources);
            return new AsyncOperation();
        }
    }

    public enum NavMeshBuildSourceShape
    {
        Mesh = 0,
        Terrain = 1,
        Box = 2,
        Sphere = 3,
        Capsule = 4,
        ModifierBox = 5,
    }

    public struct NavMeshBuildSource
    {
        public Matrix4x4 transform { get; set; }
        public NavMeshBuildSourceShape shape { get; set; }
        public Vector3 size { get; set; }
        public int area { get; set; }
    }

    public struct NavMeshBuildSettings
    {
        public float agentRadius { get; set; }
        public float agentHeight { get; set; }
        public float agentSlope { get; set; }
        public float agentClimb { get; set; }
        public bool overrideTileSize { get; set; }
        public int tileSize { get; set; }
    }
}
