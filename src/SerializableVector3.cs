using UnityEngine;
using System;

/// <summary>
/// Holds a Vector3 as plain fields so it can be serialized.
/// </summary>
[Serializable]
public class SerializableVector3
{
	/// <summary>
	/// x component of the vector.
	/// </summary>
	public float x;

	/// <summary>
	/// y component of the vector.
	/// </summary>
	public float y;

	/// <summary>
	/// z component of the vector.
	/// </summary>
	public float z;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="SerializableVector3"/> class.
	/// </summary>
	/// <param name="vector3">Vector3 to store.</param>
	public SerializableVector3(Vector3 vector3) {
		x = vector3.x;
		y = vector3.y;
		z = vector3.z;
	}

	/// <summary>
	/// Returns a Vector3 object from this serializable version.
	/// </summary>
	/// <returns>The Vector3 object.</returns>
	public Vector3 toVector3() {
		return new Vector3(x, y, z);
	}
}
