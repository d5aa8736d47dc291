/*
 * A box of editable size centred on this transform and drawn as a blue gizmo; the transform's
 * rotation is ignored.
 */
using System;
using UnityEngine;

[Serializable]
public class RelativeBounds : MonoBehaviour {
	
	public Vector3 size;
	
	void OnDrawGizmos () {
		Gizmos.color = Color.blue;
		Gizmos.DrawWireCube(transform.position, size);
	}

	public Bounds GetBounds()
	{
		return new Bounds(this.transform.position, this.size);
	}
}
