using System;
using UnityEngine;

/*
 * Helper struct with common operators for XZ vectors.
 */
[Serializable]
public struct VectorXZ : IComparable {
	#region statics
	public static VectorXZ One {
		get{
			return new VectorXZ(1,1);
		}
	}

	public static VectorXZ Zero {
		get{
			return new VectorXZ(0,0);
		}
	}
	#endregion

	public VectorXZ(int x, int z){
		this.x = x;
		this.z = z;
	}

	public int x;
	public int z;

	/// <summary>
	/// Determines whether the specified <see cref="VectorXZ"/> is equal to the current <see cref="VectorXZ"/>.
	/// </summary>
	/// <param name="other">The <see cref="VectorXZ"/> to compare with the current <see cref="VectorXZ"/>.</param>
	/// <returns><c>true</c> if the specified <see cref="VectorXZ"/> is equal to the current
	/// <see cref="VectorXZ"/>; otherwise, <c>false</c>.</returns>
	public override bool Equals(object other){
		if(other == null) return false;

		if(!(other is VectorXZ))
			return false;

		var otherVect = ((VectorXZ)other);

		return otherVect.x == x && otherVect.z == z;
	}

	/// <summary>
	/// Serves as a hash function for a <see cref="VectorXZ"/> object.
	/// </summary>
	/// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
	public override int GetHashCode(){
		// unchecked lets the multiply wrap instead of throwing inside a checked build.
		unchecked{
			int hash = 13;
			hash = hash * 7 + x.GetHashCode();
			return hash * 7 + z.GetHashCode();
		}
	}

	/// <summary>
	/// Implements the operator +.
	/// </summary>
	/// <returns>Returns a sum of the two vectors</returns>
	/// <param name="a">The first vector.</param>
	/// <param name="b">The second vector.</param>
	public static VectorXZ operator +(VectorXZ a, VectorXZ b){
		return new VectorXZ(a.x + b.x, a.z + b.z);
	}

	/// <summary>
	/// Implements the operator -.
	/// </summary>
	/// <returns>Returns the difference of two vectors</returns>
	/// <param name="a">The first vector.</param>
	/// <param name="b">The second vector.</param>
	public static VectorXZ operator -(VectorXZ a, VectorXZ b){
		return new VectorXZ(a.x - b.x, a.z - b.z);
	}

	/// <summary>
	/// Implements the operator /.
	/// </summary>
	/// <returns>Divides both components in the vector by a divisor (scalar).</returns>
	/// <param name="a">The vector.</param>
	/// <param name="divisor">The divisor.</param>
	public static VectorXZ operator /(VectorXZ a, int divisor){
		// Integer division truncates toward zero, so (-3,5)/2 gives (-1,2). A divisor of 0 throws.
		return new VectorXZ(a.x/divisor, a.z/divisor);
	}

	/// <summary>
	/// Implements the operator *.
	/// </summary>
	/// <returns>Multiplies both components in the vector by a multiplier (scalar).</returns>
	/// <param name="a">The vector.</param>
	/// <param name="multiplier">The multiplier.</param>
	public static VectorXZ operator *(VectorXZ a, int multiplier){
		return new VectorXZ(a.x*multiplier, a.z*multiplier);
	}

	/// <summary>
	/// Implements the operator ==.
	/// </summary>
	/// <param name="lhs">The left hand side.</param>
	/// <param name="rhs">The right hand side.</param>
	/// <returns>True if the two vectors have the same x and z value.</returns>
	public static bool operator ==(VectorXZ lhs, VectorXZ rhs){
		return lhs.x == rhs.x && lhs.z == rhs.z;
	}

	/// <summary>
	/// Implements the operator !=.
	/// </summary>
	/// <returns><c>true</c>, if the vectors differ, <c>false</c> otherwise.</returns>
	/// <param name="lhs">Lhs.</param>
	/// <param name="rhs">Rhs.</param>
	public static bool operator !=(VectorXZ lhs, VectorXZ rhs){
		return !(lhs == rhs);
	}

	/// <summary>
	/// Implements the operator >.
	/// </summary>
	/// <returns>True if the lefthand side is greater than (both axis) than the right side.</returns>
	/// <param name="lhs">The left hand side.</param>
	/// <param name="rhs">The right hand side.</param>
	public static bool operator >(VectorXZ lhs, VectorXZ rhs){
		// Both axes must be greater, so (2,0) and (0,2) are neither greater nor less than each
		// other.
		return lhs.x > rhs.x && lhs.z > rhs.z;	
	}

	/// <summary>
	/// Implements the operator <.
	/// </summary>
	/// <returns>True if the lefthand side is less than (both axis) than the right side.</returns>
	/// <param name="lhs">The left hand side.</param>
	/// <param name="rhs">The right hand side.</param>
	public static bool operator <(VectorXZ lhs, VectorXZ rhs){
		return lhs.x < rhs.x && lhs.z < rhs.z;	
	}

	/// <summary>
	/// Returns the vector in a string format.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current <see cref="VectorXZ"/>.</returns>
	public override string ToString ()
	{
		return "[" + x + "," + z + "]";
	}

	/// <summary>
	/// CompareTo the specified object.
	/// </summary>
	/// <param name="obj">Object.</param>
	public int CompareTo(object obj){
		if(obj == null) return 1;
		// A non-VectorXZ argument throws InvalidCastException.
		var rhs = (VectorXZ)obj;

		// Orders by x first, then by z, so this order is consistent with Equals.
		int cmp = x.CompareTo(rhs.x);
		return cmp != 0 ? cmp : z.CompareTo(rhs.z);
	}

	/// <summary>
	/// Return the distance between two vectors
	/// </summary>
	/// <param name="one">One.</param>
	/// <param name="two">Two.</param>
	public static int Distance(VectorXZ one, VectorXZ two){
		int dx = one.x - two.x;
		int dz = one.z - two.z;
		// Euclidean length truncated to an int. (0,0) to (1,1) gives 1, not 1.41.
		return (int)Mathf.Sqrt(dx * dx + dz * dz);
	}

	/// <summary>
	/// Return the distance between two vectors, component by component.
	/// </summary>
	/// <param name="one">One.</param>
	/// <param name="two">Two.</param>
	public static VectorXZ DistanceVector(VectorXZ one, VectorXZ two){
		// Absolute difference per axis; the order of the arguments does not matter.
		return new VectorXZ(Mathf.Abs(two.x - one.x), Mathf.Abs(two.z - one.z));
	}
}
