/*
 * Serializable box descriptions that a component turns into NavMesh build sources placed relative
 * to its own transform.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

[System.Serializable]
public class BuildSourceData
{
    public Vector3 Offset;
    public Vector3 Size;
    public int Area;
}

public class NavMeshBuildingData : MonoBehaviour
{
    [SerializeField] public BuildSourceData[] AllSourceDatas;

    public List<NavMeshBuildSource> GetAllSources()
    {
        // Returns null rather than an empty list when no boxes are set;
        // NavMeshBaker.GetBuildSources skips a null result.
        if (AllSourceDatas.Length == 0)
        {
            return null;
        }

        List<NavMeshBuildSource> allSources = new List<NavMeshBuildSource>(AllSourceDatas.Length);

        
        for (int i = 0; i < AllSourceDatas.Length; i++)
        {
            allSources.Add(new NavMeshBuildSource()
            {
                transform = transform.localToWorldMatrix * Matrix4x4.Translate(AllSourceDatas[i].Offset),
                shape = NavMeshBuildSourceShape.Box,
                size = AllSourceDatas[i].Size,
                area = AllSourceDatas[i].Area,
            });
        }
        
        return allSources;
    }
}
