// Reverses the direction of a MeshCollider mesh (or reverses its normals)
// Useful for the inside of meshes which use a MeshCollider (like in order to create a trap enclosure. Just attach to the object3d


using UnityEngine;

[RequireComponent(typeof(MeshFilter))]

public class ReverseNormals : MonoBehaviour
{
	void Start()
	{
		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter != null) {
			// The filter's per-object mesh is edited, not the shared asset.
			Mesh mesh = filter.mesh;

			Vector3[] normals = mesh.normals;
			for (int i = 0; i < normals.Length; i++)
				normals[i] = -normals[i];
			mesh.normals = normals;

			for (int m = 0; m < mesh.subMeshCount; m++) {
				int[] triangles = mesh.GetTriangles(m);
				// Swapping two indices reverses each triangle's winding, so faces are drawn from
				// the other side.
				for (int i = 0; i < triangles.Length; i += 3) {
					int temp = triangles[i + 0];
					triangles[i + 0] = triangles[i + 1];
					triangles[i + 1] = temp;
				}
				mesh.SetTriangles(triangles, m);
			}
		}


		MeshCollider c1 = GetComponent<MeshCollider>();
		// The collider gets the flipped mesh so it collides from the inside.
		c1.sharedMesh = filter.mesh;

	}
}
