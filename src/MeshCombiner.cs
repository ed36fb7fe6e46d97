//
// http://answers.unity3d.com/questions/40466/combine-multiple-meshes-into-one-mesh-efficiently.html
// Adapted it to combine all of the cubes in one building
//
//
using UnityEngine;
using System.Collections;


/// <summary>
/// Merges meshes into the base object's filter, keeping any mesh it already has.
/// </summary>
public class MeshCombiner : MonoBehaviour {
	
	public static void MyCombineMeshes (ArrayList meshes, Transform baseObject) {
		MeshFilter baseFilter = (MeshFilter)baseObject.GetComponent(typeof(MeshFilter));
		bool existingMesh = baseFilter.mesh != null;
		// One extra slot holds the base object's own mesh.
		int length = existingMesh ? meshes.Count + 1 : meshes.Count;
		
		CombineInstance[] combine = new CombineInstance[length];
		int i;
		for (i = 0; i < meshes.Count; i++) {
			MeshFilter mc = (MeshFilter) meshes[i];
			combine[i].mesh = mc.sharedMesh;
			combine[i].transform = mc.transform.localToWorldMatrix;
		}
		if (existingMesh) {
			// i equals meshes.Count after the loop, so this fills the last slot.
			combine[i].mesh = baseFilter.sharedMesh;
			combine[i].transform = baseFilter.transform.localToWorldMatrix;
		}
		
		
		
		// The combined result is written into a new mesh so the base's shared mesh is left as it
		// was.
		baseFilter.mesh = new Mesh();
		baseFilter.mesh.CombineMeshes(combine);
		baseFilter.mesh.Optimize ();
		
		// baseObject takes over, may be a child object whith the mesh or a new cube
		
		((MeshRenderer)baseObject.GetComponent(typeof(MeshRenderer))).enabled = true;
	}
}
