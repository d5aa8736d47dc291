using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// SCP-173's mover. It follows the paths of the Seeker beside it by lerping between the path
/// points at maxSpeed, while enabled and allowed to move. The NodeCanvas tasks drive it as an
/// IAstarAI. Every onMoveBegin is followed by an onMoveEnd: at the end of the path, when it stops
/// moving and when it is disabled.
/// </summary>
[RequireComponent(typeof(Seeker))]
public class SCP173Lerp : MonoBehaviour, IAstarAI
{
	public Action onMoveBegin;
	public Action onMoveEnd;
	/// <summary>
	/// Raised on every frame that moves, with the distance moved and the positions before and after.
	/// </summary>
	public Action<float, Vector3, Vector3> onMoveUpdate;

	[SerializeField] private float _maxSpeed = 5f;

	private static readonly Vector3 NoDestination = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);

	public float maxSpeed { get { return _maxSpeed; } set { _maxSpeed = value; } }
	public bool canMove { get; set; } = true;
	public bool canSearch { get; set; } = true;
	public Vector3 destination { get; set; } = NoDestination;
	public bool pathPending { get; private set; }
	public Vector3 position { get { return transform.position; } }

	public bool hasPath { get { return path.Count > 0; } }
	public bool reachedEndOfPath { get { return hasPath && segment >= path.Count - 1; } }
	public bool reachedDestination { get { return reachedEndOfPath && Vector3.Distance(position, destination) <= 0.2f; } }

	private readonly List<Vector3> path = new List<Vector3>();
	/// <summary>
	/// The position lies between path[segment] and path[segment + 1], distanceAlongSegment past
	/// the first.
	/// </summary>
	private int segment;
	private float distanceAlongSegment;
	private Vector3 searchedDestination = NoDestination;
	private Seeker seeker;
	private bool moving;

	private void OnEnable()
	{
		seeker = GetComponent<Seeker>();
		seeker.pathCallback += OnPathComplete;
	}

	private void OnDisable()
	{
		seeker.pathCallback -= OnPathComplete;
		EndMove();
	}

	public void SearchPath()
	{
		if (float.IsInfinity(destination.x))
		{
			return;
		}
		searchedDestination = destination;
		pathPending = true;
		seeker.StartPath(ABPath.Construct(position, destination, null));
	}

	/// <summary>
	/// The new path starts from where 173 stands, so a path found mid-move carries on without a
	/// jump. Its end becomes the destination, as for paths the Seeker was given directly.
	/// </summary>
	private void OnPathComplete(Path p)
	{
		pathPending = false;
		path.Clear();
		segment = 0;
		distanceAlongSegment = 0f;
		if (p.error || p.vectorPath.Count == 0)
		{
			return;
		}
		path.AddRange(p.vectorPath);
		path[0] = position;
		destination = searchedDestination = path[path.Count - 1];
	}

	private void Update()
	{
		if (canSearch && destination != searchedDestination)
		{
			SearchPath();
		}

		if (!canMove || reachedEndOfPath || !hasPath || Time.deltaTime <= 0f)
		{
			EndMove();
			return;
		}

		Vector3 before = transform.position;
		distanceAlongSegment += maxSpeed * Time.deltaTime;
		while (segment < path.Count - 1 && distanceAlongSegment >= Vector3.Distance(path[segment], path[segment + 1]))
		{
			distanceAlongSegment -= Vector3.Distance(path[segment], path[segment + 1]);
			segment++;
		}

		Vector3 after = reachedEndOfPath ? path[path.Count - 1] : Vector3.MoveTowards(path[segment], path[segment + 1], distanceAlongSegment);
		transform.position = after;

		if (!moving)
		{
			moving = true;
			onMoveBegin?.Invoke();
		}
		onMoveUpdate?.Invoke(Vector3.Distance(before, after), before, after);

		if (reachedEndOfPath)
		{
			EndMove();
		}
	}

	private void EndMove()
	{
		if (moving)
		{
			moving = false;
			onMoveEnd?.Invoke();
		}
	}
}
