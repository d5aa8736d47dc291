using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * Class to keep track of map pieces. It's really, really complicated, so be careful. 
 * a description for the basic methods are avaiable as comments above the methods.
 */
public class Mapped2dGrid<T>: IEnumerable where T:class {
	/// <summary>
	/// The grid is always square; size sets both axes, so valid coordinates run from 0 to size - 1
	/// on x and z.
	/// </summary>
	public Mapped2dGrid(int size){
		Debug.Log ("Creating mapped2dgrid of size " + size);
		this.elementPositions = new Dictionary<T,VectorXZ> ();
		this.grid = new T[size, size];
		this.elements = new List<T>();
	}

	#region fields
	/// <summary>
	/// Three views of the same contents (lookup by element, lookup by cell, insertion order) that
	/// every add and remove must update together.
	/// </summary>
	private Dictionary<T, VectorXZ> elementPositions;

	private T[,] grid;

	private List<T> elements;

	#endregion

	/*
	 * Size of the grid
	 */ 
	public int size{
		get{
			return this.grid.GetLength(0);
		}
	}

	/*
	 * Number of elements on the grid
	 */
	public int count{
		get{
			return this.elements.Count;
		}
	}

	/*
	 * Adds an element to a given vector position on the grid
	 */
	public void Add(T element, VectorXZ pos){
		// An occupied cell leaves the grid unchanged and only logs. Adding an element that is
		// already on the grid throws from the dictionary after the cell and list are already
		// written.
		if(grid[pos.x, pos.z] != null){
			Debug.Log ("Cannot add, location " + pos + " already contains " + grid[pos.x, pos.z]);
			return;
		}
		else{
			grid[pos.x, pos.z] = element;
			this.elements.Add(element);
			this.elementPositions.Add(element, pos);
		}
	}
	/*
	 * Inserts an element to the grid, pushing the old element out of the grid
	 */
	public void Insert(T element, VectorXZ pos){
		// Clearing the cell first lets Add succeed; without it Add would log and keep the old
		// element.
		if(grid[pos.x, pos.z] != null){
			this.RemoveAt(pos);
		}
		this.Add(element, pos);
	}

	/*
	 * Removes an element from the grid
	 */
	public void Remove(T element){
		// Throws KeyNotFoundException when the element is not on the grid, before any of the three
		// collections change.
		var oldPos  = elementPositions[element];
		elements.Remove(element);
		elementPositions.Remove(element);
		grid[oldPos.x, oldPos.z] = null;
	}

	/*
	 * Removes an element at a given position from the grid
	 */
	public void RemoveAt(VectorXZ pos){
		var obj = grid[pos.x, pos.z];
		if(obj == null){
			Debug.LogWarning("Error, " + pos + " contains nothing.");
			return;
		}
		this.elements.Remove(obj);
		this.elementPositions.Remove(obj);
		grid[pos.x, pos.z] = null;
	}

	/// <summary>
	/// Index follows insertion order, which shifts down whenever an earlier element is removed.
	/// </summary>
	public T Get(int index){
		return elements[index];
	}

	/*
	 * Gets the element at the given position.
	 */
	public T GetAt(VectorXZ pos){
		return grid[pos.x, pos.z];
	}

	/*
	 * Gets the position of an element in the grid
	 */
	public VectorXZ GetPosition(T element){
		// A missing element logs and returns (1,1), a real cell, so callers cannot tell failure
		// from an element sitting at (1,1).
		try{
			return elementPositions[element];
		}
		catch(KeyNotFoundException){
			Debug.LogError("Error, cannot find position of " + element + " in the grid.");
			return VectorXZ.One;
		}
	}

	public IEnumerable<T> GetAll(){
		foreach(var thing in this.elements){
			yield return thing;
		}
	}

	#region random position stuff
	/*
	 * Returns a random position on the grid. It can be set to return a empty or non empty position.
	 * min and max sets the bounds the values should be within, and can be used for random spawn work...
	 */
	public VectorXZ GetRandomPos(bool empty, int min, int max){

		// Without these two guards the loop below would never end on a full or an empty grid.
		if(empty && this.size * this.size == this.count){
			Debug.LogError("Error, cannot find random empty position as grid is full");
			return VectorXZ.Zero;
		}
		if(empty == false && this.count == 0){
			Debug.LogError("Error, cannot find random filled position as grid is empty");
			return VectorXZ.Zero;
		}

		bool found = false;
		for(int x = Mathf.Max(min, 0); x < Mathf.Min(max, this.size) && !found; x++){
			for(int z = Mathf.Max(min, 0); z < Mathf.Min(max, this.size) && !found; z++){
				found = (grid[x, z] == null) == empty;
			}
		}
		if(!found && min < max){
			Debug.LogError("Error, cannot find random position of the wanted kind within the given bounds");
			return VectorXZ.Zero;
		}

		bool done = false;
		VectorXZ thePos = VectorXZ.Zero;

		while(!done){

			// Random.Range with ints excludes max, so min 0 and max size covers the whole grid.
			// The loop only ends if the range holds a cell of the wanted kind, and max above size
			// throws IndexOutOfRangeException.
			int randomX = Random.Range(min, max);
			int randomZ = Random.Range(min, max);

			thePos = new VectorXZ(randomX, randomZ);

			if((grid[thePos.x, thePos.z] == null) == empty){
				done = true;
			}
		}
		return thePos;
			
	}
	#endregion

	/*
	 * Sets the grid to an empty list.
	 */
	public void RemoveAll(){
		// size is read from the old array before it is replaced, so the new grid keeps the same
		// dimensions.
		this.elements = new List<T>();
		this.elementPositions = new Dictionary<T, VectorXZ>();
		this.grid = new T[size, size];
	}
	/*
	 * Returns the maximum bounds of the grid.
	 * Plot the result on the grid, and the maximum bound is the top right corner
	 */
	public VectorXZ GetMaxBounds(){
		// Throws when the grid is empty, since there is no first element.
		var pos = elementPositions[elements[0]];
		int minX = pos.x;
		int maxX = pos.x;
		int minZ = pos.z;
		int maxZ = pos.z;

		for(int i = 1; i < elements.Count; i++){
			var tempPos = elementPositions[elements[i]];
			if(minX > tempPos.x){
				minX = tempPos.x;
			}
			else if(maxX < tempPos.x){
				maxX = tempPos.x;
			}

			if(minZ < tempPos.z){
				minZ = tempPos.z;
			}
			else if(maxZ > tempPos.z){
				maxZ = tempPos.z;
			}
		}

		// Result is a width in cells, not a corner position. For x at 2 and 5 it gives 4, and a
		// single row or column counts as one wide.
		var toReturn = new VectorXZ(maxX - minX + 1, minZ - maxZ + 1);

		if(toReturn.x == 0){
			toReturn.x = 1;
		}
		if(toReturn.z == 0){
			toReturn.z = 1;
		}
		return toReturn;
	}

	/*
	 * Copies all elements from this grid into another grid at startpoint.
	 */
	public void MapGridTo(Mapped2dGrid<T> grid, VectorXZ startPoint){
		// Reads from the argument grid and writes into this one, overwriting whatever already sits
		// at each target cell. Target cells outside this grid throw.
		for(int i = 0; i < grid.elements.Count; i++){
			var elem = grid.elements[i];
			var pos = startPoint + grid.elementPositions[elem];
			this.Insert(elem, pos);
		}
	}

	/*
	 * Returns the left neighbor. If there is no left neighbor, returns null.
	 */
	private T GetLeftNeighbor(T element){
		var pos = this.GetPosition(element);
		// Each edge check keeps the lookup inside the array; an element on the border gets null
		// instead of an index error.
		if(pos.x - 1 < 0){
			return null;
		}
		return this.GetAt(new VectorXZ(pos.x -1, pos.z));
	}

	/*
	 * Returns the top neighbor. If there is no top neighbor, returns null.
	 */
	private T GetTopNeighbor(T element){
		var pos = this.GetPosition(element);
		if(pos.z + 1 == size){
			return null;
		}
		return this.GetAt(new VectorXZ(pos.x, pos.z + 1));
	}
	/*
	 * Returns the right neighbor. If there is no right neighbor, returns null.
	 */
	private T GetRightNeighbor(T element){
		var pos = this.GetPosition(element);
		if(pos.x + 1 == size){
			return null;
		}
		return this.GetAt(new VectorXZ(pos.x + 1, pos.z));
	}
	/*
	 * Returns the bottom neighbor. If there is no bottom neighbor, returns null.
	 */
	private T GetBottomNeighbor(T element){
		var pos = this.GetPosition(element);
		if(pos.z - 1 < 0){
			return null;
		}
		return this.GetAt(new VectorXZ(pos.x, pos.z - 1));
	}

	/*
	 * Returns the neighbor of an entity
	 */
	public T GetNeighbor(T element, GridDirection direction){
		
		// Any other direction value falls through to null, the same result as an empty or off-grid
		// neighbour.
		switch(direction){
		case GridDirection.up:
			return GetTopNeighbor(element);
		case GridDirection.left:
			return GetLeftNeighbor(element);
		case GridDirection.right:
			return GetRightNeighbor(element);
		case GridDirection.down:
			return GetBottomNeighbor(element);
		}
		return null;
	}

	/*
	 * Returns a list of direction-element pairs. These represent all available neighbors for the given element.
	 */
	public List<NeighborStruct<T>> GetNeighbors(T element){
		// Only occupied neighbours end up in the list, so it holds 0 to 4 entries in the order up,
		// left, right, down.
		T topNeighbor = this.GetTopNeighbor(element);
		T leftNeighbor = this.GetLeftNeighbor(element);
		T rightNeighbor = this.GetRightNeighbor(element);
		T bottomNeighbor = this.GetBottomNeighbor(element);

		List<NeighborStruct<T>> toReturn = new List<NeighborStruct<T>>();

		if(topNeighbor != null){
			toReturn.Add(new NeighborStruct<T>(topNeighbor, GridDirection.up));
		}
		if(leftNeighbor != null){
			toReturn.Add(new NeighborStruct<T>(leftNeighbor, GridDirection.left));
		}
		if(rightNeighbor != null){
			toReturn.Add(new NeighborStruct<T>(rightNeighbor, GridDirection.right));
		}
		if(bottomNeighbor != null){
			toReturn.Add(new NeighborStruct<T>(bottomNeighbor, GridDirection.down));
		}

		return toReturn;
	}

	/*
	 * Returns the position of a neighbor in a given direction. This is useful if there is no element at the position, and you would like to find out the position of it.
	 */
	public VectorXZ GetNeighborPos(T element, GridDirection neighborDirection){
		var pos = this.GetPosition(element);

		// No bounds check here, so the result can lie off the grid, for example x = -1 at the left
		// edge.
		switch(neighborDirection){
		case GridDirection.up:
			return new VectorXZ(pos.x, pos.z + 1);
		case GridDirection.left:
			return new VectorXZ(pos.x - 1, pos.z);
		case GridDirection.right:
			return new VectorXZ(pos.x + 1, pos.z);
		case GridDirection.down:
			return new VectorXZ(pos.x, pos.z - 1);
		}
		return pos;
	}

	/*
	 * Returns the opposite of a given direction. Right <-> Left and Down <-> Up
	 */
	public GridDirection GetOppositeDirection(GridDirection dir){
		switch(dir){
		case GridDirection.down:
			return GridDirection.up;
		case GridDirection.left:
			return GridDirection.right;
		case GridDirection.right:
			return GridDirection.left;
		case GridDirection.up:
			return GridDirection.down;
		}
		return GridDirection.up;
	}

	/*
	 * Returns the direction to the neighbor of another element. For example, if B is to the right of A, GetDirection(A, B) will return right.
	 */
	public GridDirection GetDirectionToNeighbor(T elementFrom, T elementTo){
		var posFrom = this.GetPosition(elementFrom);
		var posTo = this.GetPosition(elementTo);

		// x is tested before z, so for cells that are not adjacent the result only points along x.
		// From (0,0) to (3,5) gives right.
		if(posFrom.x < posTo.x){
			return GridDirection.right;
		}
		else if(posFrom.x > posTo.x){
			return GridDirection.left;
		}
		else if(posFrom.z < posTo.z){
			return GridDirection.up;
		}
		else if(posFrom.z > posTo.z){
			return GridDirection.down;
		}
		else{
			Debug.LogError("Error, " + elementFrom + " and " + elementTo + " have the same position on the grid!");
			return GridDirection.down;
		}
	}

	/*
	 * Returns all elements contained within a GridBounds struct
	 */
	public List<T> GetEntitiesInBounds(GridBounds b){
		var toReturn = new List<T>();

		//if these conditions are true, no cells actually in the grid are included in the bound.
		if(b.start.x >= this.size || b.start.z >= this.size){
			return toReturn;
		}

		//cut off the end off the areas without any squares
		if(b.end.x >= this.size){
			b.end.x = this.size - 1;
		}
		if(b.end.z >= this.size){
			b.end.z = this.size - 1;
		}

		//cut off the bounds for squares out of bounds in grid
		if(b.start.x < 0){
			b.start.x = 0;
		}
		if(b.start.z < 0){
			b.start.z = 0;
		}

		Debug.LogWarning("Getting entities in bounds " + b);

		// A bound with end below start, or end below 0, yields no iterations and an empty list.
		for(int x = b.start.x; x <= b.end.x; x++){
			for(int z = b.start.z; z <= b.end.z; z++){
				if(this.grid[x, z]!= null){
					toReturn.Add(this.grid[x, z]);
				}
			}
		}
		return toReturn;
	}

	/*
	 * Returns the position of each of the elements on this grid
	 */
	public List<VectorXZ> GetPositionsForEntities(List<T> entities){
		List<VectorXZ> toReturn = new List<VectorXZ> ();
		for(int i = 0; i < entities.Count; i++){
			var pos = GetPosition (entities [i]);
			toReturn.Add (pos);
		}
		return toReturn;
	}

	public List<VectorXZ> GetAllPositions(){
		var toReturn = new List<VectorXZ> ();
		for(int i = 0; i < this.elements.Count; i++){
			var myPos = GetPosition(this.elements[i]);
			toReturn.Add (myPos);
		}
		return toReturn;
	}

	#region IEnumerable implementation
	public IEnumerator GetEnumerator (){
		return this.elements.GetEnumerator ();
	}
	#endregion
}
