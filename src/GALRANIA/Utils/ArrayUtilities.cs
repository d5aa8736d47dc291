/*
 * Static helpers for two-dimensional arrays. Rotate90 builds a new array with the two dimensions
 * swapped. Rotate180 and Rotate270 chain two or three Rotate90 calls, so each allocates its
 * intermediate arrays. Transpose returns a new swapped copy. ReverseRows mirrors the array in
 * place along its first index.
 */
using UnityEngine;


namespace GALRANIA.Utils
{
    public static class ArrayUtilities
    {
       
        /// <summary>
        ///  return a new rotated specified clockwise 
        /// </summary>
        public static T[,] Rotate90<T>(this T[,] original)
        {
            //https://rosettacode.org/wiki/Matrix_transposition#C.23

            int originalWidth = original.GetLength(0);
            int originalHeight = original.GetLength(1);

            // Size is inversed, ex.: 4x8 is 8x4
            T[,] rotated = new T[originalHeight, originalWidth];

            for (int originalY = 0; originalY < originalHeight; originalY++)
            {
                for (int originalX = 0; originalX < originalWidth; originalX++)
                {
                    // With clockwise rotation, a value of 1 is going to be 0xmax_y, adding Y have no effect
                    int newX = originalWidth - (originalX + 1);

                    // For a 2x3 source (width 2, height 3), the result is 3x2. Source [0,0] lands
                    // at [0,1] and source [1,2] at [2,0]: the old second index becomes the first,
                    // and the old first index is mirrored.
                    rotated[originalY, newX] = original[originalX, originalY];
                }
            }

            return rotated;
        }

        public static T[,] Rotate180<T>(this T[,] original)
        {
            return Rotate90(Rotate90(original));
        }

        public static T[,] Rotate270<T>(this T[,] original)
        {
            return Rotate90(Rotate90(Rotate90(original)));
        }

        public static T[,] Transpose<T>(T[,] array)
        {
            // https://rosettacode.org/wiki/Matrix_transposition#C.23
            int colLength = array.GetLength(1);
            int rowLength = array.GetLength(0);

            T[,] transpose = new T[colLength, rowLength];

            for (int row = 0; row < rowLength; row++)
            {
                for (int col = 0; col < colLength; col++)
                {
                    transpose[col, row] = array[row, col];
                }
            }

            return transpose;
        }

        public static T[,] ReverseRows<T>(T[,] array)
        {
            var width = array.GetLength(0); // length of row
            var height = array.GetLength(1); // length of column

            for (int y = 0; y < height; y++)
            {
                // Stopping at width / 2 swaps each pair once. With width 5, columns 0 and 1 trade
                // with 4 and 3, and column 2 stays put.
                for (int x = 0; x < (width / 2); x++)
                {
                    var tmp = array[x, y];
                    array[x, y] = array[width - x - 1, y];
                    array[width - x - 1, y] = tmp;
                }
            }


            // The input array itself is modified and returned, not a copy.
            return array;
        }
    }
}
