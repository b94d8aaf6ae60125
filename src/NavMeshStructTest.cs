/*
 * Packs inspector-set shape, size and area fields into a NavMeshBuildSource placed at this
 * GameObject.
 */
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// 测试struct的结构，这个类为了添加NavMeshBuildSource的struct
/// </summary>
public class NavMeshStructTest : MonoBehaviour
{
	public Vector3 Size;
	public NavMeshBuildSourceShape NavMeshBuildSourceShape;
	public int area;

	public NavMeshBuildSource GetNavMeshSource()
	{
		// Because localToWorldMatrix is read on each call, the source reflects the object's
		// current position, rotation and scale.
		return new NavMeshBuildSource()
		{
			transform = transform.localToWorldMatrix,
			shape = NavMeshBuildSourceShape,
			size = Size,
			area = area,
		};
	}
 	
}
