using UnityEngine;

/// <summary>
/// A struct for returning data on a nearby object
/// </summary>
/// <typeparam name="T"></typeparam>
public struct NeighborStruct<T>
{
	/// <summary>
	/// The neighbour found, paired with the direction from the asking cell towards it.
	/// </summary>
	public T entity;
	public GridDirection directionToEntity;

	public NeighborStruct (T element, GridDirection direction)
	{
		entity = element;
		directionToEntity = direction;
	}
}
