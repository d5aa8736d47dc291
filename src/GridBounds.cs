using UnityEngine;

/// <summary>
/// A struct/helper class to use grids that have different "start" and "end" coordinates. 
/// 
/// By default, Grids go from (0, 0 - x, z). However, in cases where you want to generate only an area, or
/// you want it to be centered around something else, this is required.
/// 
/// For instance, if you want from -10 to 10, you'd do (-10, -10) (10, 10).
/// </summary>
public class GridBounds
{
    public VectorXZ start;
    public VectorXZ end;
    public VectorXZ center
    {
        get
        {
            // Integer division rounds toward zero: from (-3, 0) to (4, 2) the centre is (-3 + 3, 0
            // + 1) = (0, 1).
            return new VectorXZ(start.x + (end.x - start.x) / 2, start.z + (end.z - start.z) / 2);
        }
    }

	public int largestSize
	{
		get
		{
			// The larger span of the two axes: from (-10, -10) to (10, 4) it is 20.
			return Mathf.Max(Mathf.Abs(end.x - start.x), Mathf.Abs(end.z - start.z));
		}
	}

    public GridBounds(VectorXZ start, VectorXZ end)
    {
        this.start = start;
        this.end = end;
    }

    /// <summary>
    /// Rotates the bounds, since the DungeonCreator will always start facing "up".
    /// </summary>
    /// <param name="angle"></param>
    public void Rotate(RotateAngle angle)
    {
        switch (angle)
        {
            // Negating x and then swapping the axes turns (x, z) into (z, -x).
            case RotateAngle.deg90:
                //flip x
                start.x *= -1;
                end.x *= -1;
                //swap x/z
                start = SwapCoords(start);
                end = SwapCoords(end);

                break;
            case RotateAngle.deg180:
                //flip x and z
                start.x *= -1;
                start.z *= -1;
                end.x *= -1;
                end.z *= -1;

                break;
            // Swapping the axes and then negating x turns (x, z) into (-z, x).
            case RotateAngle.deg270:
                //swap x/z
                start = SwapCoords(start);
                //flip x
                start.x *= -1;

                //swap x/z
                end = SwapCoords(end);
                //flip x
                end.x *= -1;



                break;
        }

        //Finally, swap start and end if start < end.
        if (start < end)
        {
			//freaky swap!
	        VectorXZ swapVector = start;
	        start = end;
	        end = swapVector;
        }


    }

    private VectorXZ SwapCoords(VectorXZ input)
    {
        //freaky swap code!
        int swapCoord = input.x;
        input.x = input.z;
        input.z = swapCoord;

        return input;
    }

	/// <summary>
	/// Makes the bounds larger by (amount) cells, in all directions.
	/// </summary>
	/// <param name="amount"></param>
	public void Expand(int amount)
	{
		// Assumes start is the lower corner and end the upper one; after the swap in Rotate that
		// may not hold.
		start = new VectorXZ(start.x - amount, start.z - amount);
		end = new VectorXZ(end.x + amount, end.z + amount);
	}

    public override string ToString()
    {
        return "GridBounds\n" + "Start: " + start.ToString() + "\nEnd: " + end.ToString() + "\n\nCenter: " + center.ToString();
    }
}
