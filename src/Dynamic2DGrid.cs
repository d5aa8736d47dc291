using System;
using System.Collections.Generic;
using GALRANIA.Utils;
using UnityEngine;

/// <summary>
/// A grid that creates/removes elements for you based on the user's position, and
/// how much area you'd like to cover.
/// 
/// Someone might ask: "Why doesn't this inherit from Mapped2DGrid?". The answer is
/// that would create too much overhead if we ever had to iterate through the whole
/// thing in order to create/remove objects. 
/// 
/// For instance, if we have a 20x20 grid, we're currently updating based on 15 around,
/// and the player moves to X: 2, Z: 10. If we want it only around the player, we need to
/// run a loop to check all around that new coord, and then do a foreach which checks
/// all 400 cells in that Mapped2DGrid.
/// 
/// As another example, looping through this converter by cell is much more efficient:
/// 
///		int maxXdistance = (numCircles * 2) + 1;
/// 	for (int i = 0; i <= maxXdistance; i++)
///		{
///			for (int n = 0; n <= maxXdistance)
///			{
///				// create object.
///			}
///		}
///  
///  Compared to doing:
///  
///  	foreach (T element in grid){} // do nothing with it
/// 		foreach (cell in Mapped2DGrid.GetAround)
///		{
///			// created or remove objects.
///		}
/// 
/// </summary>
/// <typeparam name="T"></typeparam>
public class Dynamic2DGrid<T>

    where T : class
{
    /// <summary>
    /// Output for getting the "center" of the grid. The grid's generic center (0, 0 in Unity units)
    /// is not useful for our purposes, since it's using negative numbers and all.
    /// </summary>
    public VectorXZ gridCenter
    {
        // Integer division: a size of 5 gives the centre (2, 2).
        get
        { return new VectorXZ(grid.size / 2, grid.size / 2); }
    }

    //our center, which updates when you call Translate
    private VectorXZ localCenter;

    //how many circles out we want to allow - 1 would mean directly around us, 2 would mean directly around us AND 
    //around that however many times.
    private int numCircles;

    //our actual grid we will be operating on.
    private Mapped2dGrid<T> grid;

    //the create/remove actions need a parameter to tell you WHERE they are, since they could just be something
    //that updates a visual in the world and not an object instantiate/destroy.
    private Func<VectorXZ, T> createAction;
    private Action<T> removeAction;

    public int count
    {
        get { return grid.count; }
    }

    public Dynamic2DGrid(int size, int numCircles, Func<VectorXZ, T> createAction, Action<T> removeAction)
    {
        //create our underlying grid.
        grid = new Mapped2dGrid<T>(size);

        //Make sure our # circles is correct.
        if (numCircles < 1)
        {
            // At least one ring is kept, so the grid always covers the 3×3 block around the
            // centre.
            numCircles = 1;
        }
        this.numCircles = numCircles;
        //our "center" is the center of the grid (grid will go from the bottom left (0, 0) to the top right (size, size).
        localCenter = gridCenter;
        this.createAction = createAction;
        this.removeAction = removeAction;
    }

    public void PlaceStartingCell()
    {
        Debug.Log("Placing starting cell.");
        T element = createAction(localCenter);
        grid.Add(element, localCenter);        
    }

    public void TranslateGrid(VectorXZ newCenter)
    {
        localCenter = newCenter;

        UpdateGrid();
    }

    public void UpdateGrid()
    {
        // Removal runs before adding, so the out-of-range cells are gone before the new ones are
        // created.
        RemoveCells();
        AddElements();
    }

    /// <summary>
    /// Recentres on the cell where the element is stored.
    /// </summary>
    public void TranslateGrid(T element)
    {
        VectorXZ newPos = grid.GetPosition(element);
        TranslateGrid(newPos);
    }

    /// <summary>
    /// Runs the remove action on every cell, then clears the grid. This doesn't call TranslateGrid.
    /// </summary>
    public void RemoveAll()
    {
        foreach (T element in grid)
        {
            removeAction(element);
        }

        grid.RemoveAll();
    }

    /// <summary>
    /// Only the centre is reset; new cells are not created until the next update or
    /// PlaceStartingCell call.
    /// </summary>
    public void Reset()
    {
        localCenter = gridCenter;
        RemoveAll();
    }

    void RemoveCells()
    {
        // Removals are collected and applied after the loop, because removing from the grid while
        // it is being enumerated would break the foreach.
        List<T> toRemove = new List<T> ();
        //loop over all cells, is it too far away?
        foreach (T element in grid)
        {
            //get this element's "position" (x/z)
            VectorXZ itemPos = grid.GetPosition(element);

            //if it's not around our local center, it should be removed.
            if (!itemPos.IsAround(localCenter, numCircles))
            {               
                //run the removeAction.
                removeAction(element);
                toRemove.Add (element);
            }
        }

        for (int i = 0; i < toRemove.Count; i++)
        {
            grid.Remove (toRemove [i]);
        }

    }


    /// <summary>
    /// Fills the whole square from centre minus numCircles to centre plus numCircles. With
    /// numCircles 2 that is 5×5, or 25 cells, and only empty cells are created.
    /// </summary>
    void AddElements()
    {
        //create our where center and then +/- numCircles out.
        int minX = localCenter.x - numCircles;
        int maxX = localCenter.x + numCircles;

        int minZ = localCenter.z - numCircles;
        int maxZ = localCenter.z + numCircles;


        //loop over all of our coordinates.
        for (int x = minX; x <= maxX; x++)
        {
            for (int z = minZ; z <= maxZ; z++)
            {
                //Create our vector to test.
                VectorXZ testCoord = new VectorXZ(x, z);

                //if we're missing something here, we need to fix that.
                if (grid.GetAt(testCoord) == null)
                {
                    T newItem = createAction(testCoord);
                    grid.Add(newItem, testCoord);
                }
            }
        }
    }



}
