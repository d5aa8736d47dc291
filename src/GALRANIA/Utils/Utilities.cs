/*
 * Static helpers for grid-based world generation and gameplay: integer XZ grid arithmetic and
 * directions, quarter-turn rotation of vectors and bounds, placement of room-local offsets, 2D
 * array resizing, list shuffling, raycast and layer checks, and creation of scene objects and
 * triggers. The rotation helpers share the four RotateAngle values. GetRotateAngle maps an Euler Y
 * back onto them, RotateBounds swaps X and Z extents, and GetOffsetPosInRoom turns a room-local
 * offset into a world position; RotateAndPlaceBounds and UpdateSectorBounds combine the last two.
 * The hallway helpers first pick a piece type from exits and directions, then a rotation for that
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALRANIA.WorldGen;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GALRANIA.Utils
{
    public static class Utilities
    {
        /// <summary>
        /// Returns a new grid position shifted by the given cell counts, for example (3,4) with
        /// (1,-2) gives (4,2).
        /// </summary>
        public static VectorXZ GetOffset(this VectorXZ startPos, int xDiff, int zDiff)
        {
            return new VectorXZ(startPos.x + xDiff, startPos.z + zDiff);
        }
        
        /// <summary>
        /// Inclusive square test on both axes: the default distance of 1 covers the 3x3 block
        /// around center, center included. With center (5,5), (6,4) is inside and (7,5) is not.
        /// </summary>
        public static bool IsAround(this VectorXZ pos, VectorXZ center, int distance = 1)
        {
            int xMin = center.x - distance;
            int xMax = center.x + distance;
            int zMin = center.z - distance;
            int zMax = center.z + distance;
            return (pos.x >= xMin && pos.x <= xMax && pos.z >= zMin && pos.z <= zMax);
        }

        /// <summary>
        /// Grid X and Z map straight onto world X and Z, with Y set to 0.
        /// </summary>
        public static Vector3 ToVector3(this VectorXZ pos)
        {
            return ToVector3(pos, 0);
        }

        public static Vector3 ToVector3(this VectorXZ pos, int y)
        {
            return new Vector3(pos.x, y, pos.z);
        }

        /// <summary>
        /// Per-axis multiply on the copy received as a parameter, for example (1,2,3) scaled by
        /// (2,0,-1) gives (2,0,-3).
        /// </summary>
        public static Vector3 ScaleVector(Vector3 input, Vector3 scale)
        {
            input.x *= scale.x;
            input.y *= scale.y;
            input.z *= scale.z;
            return input;
        }

        /// <summary>
        /// Starts at spawnFrom's world position, moves distance units along its forward axis, then
        /// optionally jitters X and Z each by up to 0.2 in either direction; Y is never jittered.
        /// </summary>
        public static Vector3 GetSpotToSpawnAt(Transform spawnFrom, bool randomize = true, float distance = 0.5f)
        {
            var pos = spawnFrom.position;
            pos += spawnFrom.forward * distance;
            if (randomize)
            {
                var xDiff = UnityEngine.Random.Range(-0.2f, 0.2f);
                var zDiff = UnityEngine.Random.Range(-0.2f, 0.2f);
                pos.x += xDiff;
                pos.z += zDiff;
            }

            return pos;
        }

        public static Vector3 SwapCoords(Vector3 input)
        {
            var temp = input.x;
            input.x = input.z;
            input.z = temp;
            return input;
        }

        /// <summary>
        /// Only the extents are swapped. The center stays where it was, so this describes the same
        /// box turned a quarter turn about its own center.
        /// </summary>
        public static Bounds SwapBounds(Bounds input)
        {
            var newExtents = input.extents;
            newExtents.x = input.extents.z;
            newExtents.z = input.extents.x;
            input.extents = newExtents;
            return input;
        }

        /// <summary>
        /// Despite the name, these overloads just exchange two values through their references.
        /// </summary>
        public static void SwapBounds(ref int x, ref int z)
        {
            var temp = x;
            x = z;
            z = temp;
        }

        public static void SwapBounds(ref float x, ref float z)
        {
            var temp = x;
            x = z;
            z = temp;
        }

        /// <summary>
        /// Only 90 and 270 change the box. deg180 matches no case and falls through unchanged,
        /// which is correct because a half turn keeps an axis-aligned box's extents.
        /// </summary>
        public static Bounds RotateBounds(this Bounds input, RotateAngle rotateAngle)
        {
            switch (rotateAngle)
            {
                case RotateAngle.deg90:
                case RotateAngle.deg270:
                    input = SwapBounds(input);
                    break;
                case RotateAngle.deg0:
                    break;
            }

            return input;
        }

        /// <summary>
        /// SwapBounds leaves the center alone, so the box's original center is read here as a
        /// room-local offset. It is rotated and added to roomPos, giving a box with the rotated
        /// shape at the rotated world location.
        /// </summary>
        public static Bounds RotateAndPlaceBounds(Vector3 roomPos, RotateAngle rotateAngle, Bounds input)
        {
            var rotatedCenter = RotateBounds(input, rotateAngle);
            var offsetPos = GetOffsetPosInRoom(rotateAngle, rotatedCenter.center, roomPos);
            rotatedCenter.center = offsetPos;
            return rotatedCenter;
        }
        
        /// <summary>
        /// Builds 8 characters, each drawn independently from the 62 letters and digits with a
        /// fresh System.Random.
        /// </summary>
        public static string GetRandomSeed()
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            char[] stringChars = new char[8];
            var random = new System.Random();

            for (int i = 0; i < stringChars.Length; i++)
            {
                stringChars[i] = chars[random.Next(chars.Length)];
            }

            return new String(stringChars);
        }

        public static GameObject FindOrCreateObject(string name)
        {
            // GameObject.Find only searches active objects by name, so an inactive object of that
            // name still leads to a new one being created at the scene root.
            GameObject g = GameObject.Find(name);

            if (g == null)
            {
                g = new GameObject();
                g.name = name;
            }

            return g;
        }

        /// <summary>
        /// The parent is applied only to a newly created object. A found object keeps whatever
        /// parent it already had.
        /// </summary>
        public static GameObject FindOrCreateObject(string name, GameObject parent)
        {
            GameObject g = GameObject.Find(name);

            if (g == null)
            {
                g = new GameObject();
                g.name = name;
                g.transform.SetParent(parent.transform);
            }

            return g;
        }

        public static T FindOrCreateComponent<T>(this GameObject parent) where T : Component
        {
            // Adds the component only when the object lacks one, so repeated calls return the same
            // instance.
            T component = parent.GetComponent<T>();

            if (component == null)
            {
                component = parent.AddComponent<T>();
            }

            return component;
        }


        public static RotateAngle GetRotateAngle(GameObject g)
        {
            return GetRotateAngle(g.transform.rotation.eulerAngles);
        }

        public static RotateAngle GetRotateAngle(this Vector3 eulerAngles)
        {
            // Y is matched only to exact quarter turns within Mathf.Approximately's tolerance. Any
            // other value, such as 45 or 89.5, falls through to deg0, and so does a raw -90,
            // although eulerAngles read from a rotation lie in 0 to 360.
            if (Mathf.Approximately(eulerAngles.y, 90))
            {
                return RotateAngle.deg90;
            }
            else if (Mathf.Approximately(eulerAngles.y, 180))
            {
                return RotateAngle.deg180;
            }
            else if (Mathf.Approximately(eulerAngles.y, 270))
            {
                return RotateAngle.deg270;
            }

            return RotateAngle.deg0;
        }

        /// <summary>
        /// Uses the room's own rotation and world position as the pivot for the local offset.
        /// </summary>
        public static Vector3 GetOffsetPosInRoom(RoomPrefab room, Vector3 offsetPos)
        {
            return GetOffsetPosInRoom(room.rotateAngle, offsetPos, room.transform.position);
        }

        //Warning, matrix multiplication, pretty hard to actually get your head around.
        public static Vector3 RotateObjectAroundRoom(Vector3 startVector, RotateAngle rotateAngle)
        {
            // deg90 negates x and then swaps, turning (x,z) into (z,-x): (1,0,2) becomes (2,0,-1).
            // deg270 swaps and then negates x, giving (-z,x): (1,0,2) becomes (-2,0,1). Y is never
            // touched. These mappings agree with Rotate and GetOffsetPosInRoom.
            switch (rotateAngle)
            {
                case RotateAngle.deg90:
                    startVector.x *= -1;
                    startVector = SwapCoords(startVector);
                    break;
                case RotateAngle.deg180:
                    startVector.x *= -1;
                    startVector.z *= -1;
                    break;
                case RotateAngle.deg270:
                    startVector = SwapCoords(startVector);
                    startVector.x *= -1;
                    break;
                case RotateAngle.deg0:
                    break;
            }

            return startVector;
        }

        public static Vector3 GetOffsetPosInRoom(RotateAngle rotateAngle, Vector3 offsetPos, Vector3 centerPos)
        {
            // Y of the offset is added without rotation. X and Z are rotated by the same
            // quarter-turn mapping as Rotate and then added to centerPos. With center (10,0,10),
            // offset (1,2,3) and deg90, the result is (13,2,9).
            Vector3 finalOffsetPos = centerPos;
            finalOffsetPos.y += offsetPos.y;
            var x = offsetPos.x;
            var z = offsetPos.z;
            switch (rotateAngle)
            {
                case RotateAngle.deg0:
                    finalOffsetPos.x += x;
                    finalOffsetPos.z += z;
                    break;
                case RotateAngle.deg90:
                    finalOffsetPos.x += z;
                    finalOffsetPos.z -= x;
                    break;
                case RotateAngle.deg180:
                    finalOffsetPos.x -= x;
                    finalOffsetPos.z -= z;
                    break;
                case RotateAngle.deg270:
                    finalOffsetPos.x -= z;
                    finalOffsetPos.z += x;
                    break;
            }

            return finalOffsetPos;
        }


        #region List Utilities

        //Fisher-Yates Shuffle - https://en.wikipedia.org/wiki/Fisher-Yates_shuffle
        public static void Shuffle<T>(this IList<T> list, int times, bool useUnityRandom = false)
        {
            // Zero or negative counts still give one pass. Each pass is a complete shuffle of its
            // own.
            if (times <= 0)
                times = 1;
            for (int i = 0; i < times; i++)
            {
                list.Shuffle(useUnityRandom);
            }
        }

        public static void Shuffle<T>(this IList<T> list, bool useUnityRandom = false)
        {
            // The System.Random is created on every call even when useUnityRandom picks
            // UnityEngine.Random instead.
            System.Random rng = new System.Random();

            int n = list.Count;
            // Walks n down from Count-1 to 1, swapping slot n with a random slot from 0 to n. The
            // int Range and Next exclude their upper bound, hence n + 1. Lists of zero or one
            // element are left as they are.
            while (n > 1)
            {
                n--;
                int k = useUnityRandom ? UnityEngine.Random.Range(0, n + 1) : rng.Next(n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        #endregion
        #region Math


        public static float Normalize(float value, float min, float max)
        {
            // Maps min to 0 and max to 1 without clamping: 15 in [10,20] gives 0.5, and 25 gives
            // 1.5. Because this is float division, min equal to max yields infinity or NaN rather
            // than an exception.
            var normalized = (value - min) / (max - min);
            return normalized;
        }

        #endregion

        #region Physics

        public static bool RaycastBlockBetween(Vector3 start, Vector3 end, LayerMask blockingLayers)
        {
            // The cast length is the distance between the points, so colliders beyond end do not
            // count as blocking. The debug line is drawn red when blocked and blue when clear.
            var dir = end - start;
            Ray ray = new Ray(start, dir);
            var distance = Vector3.Distance(start, end);
            RaycastHit raycastHit;
            if (Physics.Raycast(ray, out raycastHit, distance, blockingLayers))
            {
                Debug.DrawRay(start, dir, Color.red);
                return true;
            }
            else
            {
                Debug.DrawRay(start, dir, Color.blue);
                return false;
            }
        }

        public static float GetTerrainHeightAtPos(float startHeight, Vector3 pos) 
        {
            // Casts straight down from startHeight at pos's X and Z, against the Terrain layer
            // only. If nothing is hit, the original pos.y is returned: for pos (3,1,4) it is 1
            // with no terrain, or 2.5 when terrain lies at 2.5 below startHeight.
            float terrainHeight = pos.y;
            pos.y = startHeight;
            
            var terrainRay = new Ray(pos, Vector3.down);
            RaycastHit terrainRaycast;
		    if (Physics.Raycast(terrainRay, out terrainRaycast, Mathf.Infinity, LayerMask.GetMask("Terrain"))) 
            {
					terrainHeight = terrainRaycast.point.y;
		    }
            return terrainHeight;
        }

        #endregion

        #region Resources

        public static T[] LoadAllResourcesInFolder<T>(string folderName)
        {
            // Loads every asset of type T under the given path inside any Resources folder and
            // casts the results into an array.
            return Resources.LoadAll(folderName, typeof(T)).Cast<T>().ToArray();
        }

        #endregion

        #region Radius

        public static float GetRandomAngle()
        {
            // Returns an angle in radians, between 0 and 2π.
            return UnityEngine.Random.Range(0f, Mathf.PI * 2);
        }

        /// <summary>
        /// The angle is in radians, with sine on X and cosine on Z, so angle 0 points along +Z.
        /// With start (5,0,5), radius 2 and angle π/2, X and Z become 7 and about 5.
        /// </summary>
        public static Vector3 GetRandomPosAroundPoint(Vector3 startPoint, float radius, float angle)
        {
            var point = Vector3.one;
            point.x *= Mathf.Sin(angle) * radius;
            point.z *= Mathf.Cos(angle) * radius;
            point.x += startPoint.x;
            point.z += startPoint.z;
            return point;
        }

        #endregion

        #region Layers

        public static bool CheckColliderLayer(this Collider collider, string layerName)
        {
            
            // NameToLayer returns -1 for an unknown name, which no object layer equals, so the
            // check is then false.
            return collider.gameObject.layer == LayerMask.NameToLayer(layerName);
        }

        public static bool IsColliderPlayer(this Collider collider)
        {
            // An object on either the Player or the NoClip layer counts as the player.
            return collider.gameObject.layer == LayerMask.NameToLayer("Player")
                || collider.gameObject.layer == LayerMask.NameToLayer("NoClip");
        }

        public static bool CheckCollisionLayer(this Collision collision, string layerName)
        {
            
            return collision.gameObject.layer == LayerMask.NameToLayer(layerName);
        }
        #endregion

        #region List Utilities

        public static void Swap<T>(List<T> list, T swapEntity, int index)
        {
            // Out-of-range indices and entities not in the list are logged and leave the list
            // unchanged.
            if (index < 0 || index >= list.Count)
            {
                Debug.Log("Error, cannot move an element to an invalid index.");
                return;
            }

            if (!list.Contains(swapEntity))
            {
                Debug.LogError("Error, cannot swap an element that doesn't already exist in the list.");
                return;
            }
            
            // IndexOf finds the first occurrence, so with duplicates only that one moves. In
            // [a,b,c], moving c to index 0 gives [c,b,a].
            var currentIndex = list.IndexOf(swapEntity);
            
            //Stop if we're being swapped to the same spot.
            if (currentIndex == index) return;
            
            var swappedOut = list[index];
            list[index] = swapEntity;
            list[currentIndex] = swappedOut;
            Debug.Log("Swap successful.");
        }

        #endregion

        #region Direction

        public static VectorXZ GetVectorFromDirection(VectorXZ start, GridDirection dir, int vectorLength = 1)
        {
            // Down and up move along Z, and left and right along X. A direction matching no case
            // returns VectorXZ.One rather than an offset of start.
            switch (dir)
            {
                case GridDirection.down:
                    return new VectorXZ(start.x, start.z - vectorLength);
                case GridDirection.up:
                    return new VectorXZ(start.x, start.z + vectorLength);
                case GridDirection.left:
                    return new VectorXZ(start.x - vectorLength, start.z);
                case GridDirection.right:
                    return new VectorXZ(start.x + vectorLength, start.z);
            }

            return VectorXZ.One;
        }

        public static bool DirectionsArePerpendicular(GridDirection one, GridDirection two)
        {
            // Returns false only when both directions lie on the same axis, for example up with
            // down, or left with left. Any mixed pair, such as up with left, reaches the final
            // true.
            switch (one)
            {
                case GridDirection.up:
                case GridDirection.down:
                    switch (two)
                    {
                        case GridDirection.up:
                        case GridDirection.down:
                            return false;
                    }

                    break;
                case GridDirection.right:
                case GridDirection.left:
                    switch (two)
                    {
                        case GridDirection.right:
                        case GridDirection.left:
                            return false;
                    }

                    break;
            }

            return true;
        }
        #endregion

        #region Generation

        public static float AddAngleToObjectAngle(GameObject obj, float angle)
        {
            // Adds the object's quarter turn in degrees without wrapping, so 300 on a deg270
            // object gives 570.
            RotateAngle rotateAngle = GetRotateAngle(obj);
            switch (rotateAngle)
            {
                case RotateAngle.deg0:
                    return angle;
                case RotateAngle.deg90:
                    return angle + 90;
                case RotateAngle.deg180:
                    return angle + 180;
                case RotateAngle.deg270:
                    return angle + 270;
                default:
                    Debug.LogError("Error, no handler for " + rotateAngle);
                    return angle;
            }
        }

        

        #endregion
        #region Pathfinding

        public static bool IsPlayerOnGrid()
        {
            // Looks for nodes within 16 units of the player in the current map's player graph. It
            // needs Engine.player and Engine.world to be set up.
            var nodes = PathfindingUtilities.GetNodesNearTarget(Engine.player.transform,
                Engine.world.currentMap.GetMapService<PathfindingGridService>().playerGraph, 16f);
            return nodes.Count > 0;
        }
        #endregion

        #region Ground
        public static bool GroundBelowObject(this GameObject gameObject)
        {
            // Unlimited downward cast on all layers. It is true only when the first collider hit
            // is on Terrain, so anything in between gives false.
            var ray = new Ray(gameObject.transform.position, Vector3.down);
            if (Physics.Raycast(ray, out var hit))
            {
                if (hit.collider.CheckColliderLayer("Terrain"))
                {
                    return true;
                }
            }
            return false;
        }

        public static Vector3 GetPlayerFootPosition()
        {
            var position = Engine.player.transform.position;
            // Subtracts half the CharacterController height, which lands on the controller's base
            // when the transform sits at its vertical middle.
            position.y -= Engine.player.Mover.GetComponent<CharacterController>().height / 2;
            return position;
        }
        #endregion

        #region Comparison

        public static bool CompareNumbers(DistanceComparator comparisonType, float distance, float compareUpperRange, float compareLowerRange = 0)
        {
            // Only BETWEEN reads compareLowerRange; every other case compares against
            // compareUpperRange. The equal, LTE and GTE cases use Mathf.Approximately, so
            // 5.0000001 passes GTE against 5. Unlisted comparators return false.
            switch (comparisonType)
            {
                case DistanceComparator.BETWEEN:
                    if (distance > compareUpperRange && distance < compareLowerRange)
                        return true;
                    break;
                case DistanceComparator.EQUAL:
                    if (Mathf.Approximately(distance, compareUpperRange))
                        return true;
                    break;
                case DistanceComparator.GT:
                    if (distance > compareUpperRange)
                        return true;
                    break;
                case DistanceComparator.LT:
                    if (distance < compareUpperRange)
                        return true;
                    break;
                case DistanceComparator.LTE:
                    if (Mathf.Approximately(distance, compareUpperRange) || distance < compareUpperRange)
                        return true;
                    break;
                case DistanceComparator.GTE:
                    if (Mathf.Approximately(distance, compareUpperRange) || distance > compareUpperRange)
                        return true;
                    break;
            }

            return false;
        }
        
        public static bool UnitInsideDoorframe(Bounds unitBounds)
        {
            // OverlapBox takes half extents, which Bounds.extents already provides. The box is
            // axis-aligned and tested on all layers, and any collider tagged Door counts.
            var overlaps = Physics.OverlapBox(unitBounds.center, unitBounds.extents);

            foreach (var overlapCollider in overlaps)
            {
                if (overlapCollider.tag == "Door")
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Rotations

        public static RotateAngle CombineRotateAngles(this RotateAngle baseAngle, RotateAngle additionalAngle)
        {
            // Adds the two Y angles and lets the quaternion bring the sum back into 0 to 360, so
            // deg270 plus deg180 gives 450, which becomes 90, or deg90.
            Vector3 box = ConvertRotateAngleToEuler(baseAngle);
            Vector3 rotateAngle = ConvertRotateAngleToEuler(additionalAngle);
            return Quaternion.Euler(box + rotateAngle).eulerAngles.GetRotateAngle();
        }

        /// <summary>
        /// Only Y is ever set. A value matching no case yields zero rotation.
        /// </summary>
        public static Vector3 ConvertRotateAngleToEuler(this RotateAngle angle)
        {
            switch (angle)
            {
                case RotateAngle.deg0:
                    return new Vector3(0, 0, 0);
                case RotateAngle.deg90:
                    return new Vector3(0, 90, 0);
                case RotateAngle.deg180:
                    return new Vector3(0, 180, 0);
                case RotateAngle.deg270:
                    return new Vector3(0, 270, 0);
            }

            return new Vector3(0, 0, 0);
        }

        public static Bounds UpdateSectorBounds(Bounds sectorBounds, RotateAngle rotateAngle, Vector3 offsetPos)
        {
            // Same steps as RotateAndPlaceBounds: the box's own center is the local offset and
            // offsetPos is the pivot it is placed around.
            sectorBounds = RotateBounds(sectorBounds, rotateAngle);
            var finalPos = Utilities.GetOffsetPosInRoom(rotateAngle, sectorBounds.center, offsetPos);
            sectorBounds.center = finalPos;
            return sectorBounds;
        }
        #endregion
        public static bool IsPlayer(this GameObject gameObject)
        {
            // Matches only that exact name, which Unity gives to an instantiated Player prefab.
            return gameObject.name.Equals("Player(Clone)");
        }

        /// <summary>
        /// A clockwise quarter turn seen from above, keeping Y: (1,5,2) at deg90 becomes (2,5,-1)
        /// and at deg270 becomes (-2,5,1).
        /// </summary>
        public static Vector3 Rotate(this Vector3 vector, RotateAngle angle)
        {
            switch (angle)
            {
                case RotateAngle.deg0:
                    return vector;
                case RotateAngle.deg90:
                    return new Vector3(vector.z, vector.y, -vector.x);
                case RotateAngle.deg180:
                    return new Vector3(-vector.x, vector.y, -vector.z);
                case RotateAngle.deg270:
                    return new Vector3(-vector.z, vector.y, vector.x);
            }

            return vector;
        }

        /// <summary>
        /// The grid version of the same mapping: (1,2) at deg180 becomes (-1,-2).
        /// </summary>
        public static VectorXZ Rotate(this VectorXZ vector, RotateAngle angle)
        {
            switch (angle)
            {
                case RotateAngle.deg0:
                    return vector;
                case RotateAngle.deg90:
                    return new VectorXZ(vector.z, -vector.x);
                case RotateAngle.deg180:
                    return new VectorXZ(-vector.x, -vector.z);
                case RotateAngle.deg270:
                    return new VectorXZ(-vector.z, vector.x);
            }

            return vector;
        }

        public static VectorXZ Copy(this VectorXZ baseVector)
        {
            return new VectorXZ(baseVector.x, baseVector.z);
        }
        
        public static T[,] Resize2DArray<T>(T[,] original, int rows, int cols)
        {
            // Copies only the top-left overlap of the two shapes and leaves the rest at
            // default(T). Resizing 3x3 to 2x4 keeps rows 0 and 1, columns 0 to 2, and leaves
            // column 3 as defaults.
            var newerArray = new T[rows, cols];
            int minRows = Mathf.Min(rows, original.GetLength(0));
            int minCols = Mathf.Min(cols, original.GetLength(1));
            for(int i = 0; i < minRows; i++)
                for(int j = 0; j < minCols; j++)
                    newerArray[i, j] = original[i, j];
            return newerArray;
        }

        public static void CopyArrayFrom<T>(this T[,] copyInto, T[,] copyFrom, VectorXZ insertPoint)
        {
            // Loops over destination indices starting at insertPoint and reads the source at that
            // index minus insertPoint. A 2x2 source inserted at (1,2) into a 4x4 array fills rows
            // 1 and 2 and columns 2 and 3.
            var offsetX = -insertPoint.x;
            var offsetZ = -insertPoint.z;
            //Adjust for when we have an insert point before 0,0
            
            for (int i = insertPoint.x; i < insertPoint.x + copyFrom.GetLength(0); i++)
            {
                // Source cells that would fall past the destination's edge are dropped, which is
                // how a smaller destination clips the copy.
                if (i >= copyInto.GetLength(0)) break; //If we're outside the bounds of the input array, break out of the loop.
                for (int j = insertPoint.z; j < insertPoint.z + copyFrom.GetLength(1); j++)
                {
                    if (j >= copyInto.GetLength(1)) break; //If we're outside the bounds of the input array, break out of the loop.
                    copyInto[i, j] = copyFrom[i + offsetX, j + offsetZ];
                }
            }
        }

        public static void Grow2DArrayUpdateReferences<T>(ref T[,] array, int xIncrease, int zIncrease)
        {
            // Old contents stay at the origin and new cells at the high ends hold default(T).
            // Through ref, the caller's variable now points at the new array, while other
            // references still see the old one.
            var newArray = new T[array.GetLength(0) + xIncrease, array.GetLength(1) + zIncrease];
            CopyArrayFrom(newArray, array, VectorXZ.Zero);
            array = newArray;
        }

        public static T[,] Grow2DArray<T>(T[,] array, int xIncrease, int zIncrease)
        {
            // Same growth as above, but the caller decides where to store the new array.
            var returnArray = new T[array.GetLength(0) + xIncrease, array.GetLength(1) + zIncrease];
            CopyArrayFrom(returnArray, array, VectorXZ.Zero);
            return returnArray;
        }
        
        public static T[,] Shrink2DArray<T>(T[,] array, int xDecrease, int zDecrease)
        {
            // Keeps the low-index corner. The high rows and columns are cut off by CopyArrayFrom's
            // bounds breaks.
            var returnArray = new T[array.GetLength(0) - xDecrease, array.GetLength(1) - zDecrease];
            CopyArrayFrom(returnArray, array, VectorXZ.Zero);
            return returnArray;
        }

        /// <summary>
        /// Values matching no case return down.
        /// </summary>
        public static GridDirection GetOppositeDirection(this GridDirection direction)
        {
            if (direction == GridDirection.up) return GridDirection.down;
            if (direction == GridDirection.down) return GridDirection.up;
            if (direction == GridDirection.left) return GridDirection.right;
            if (direction == GridDirection.right) return GridDirection.left;
            return GridDirection.down;
        }

        public static GridDirection GetDirectionToNeighbor(VectorXZ from, VectorXZ to)
        {
            // The X difference is checked first, so a diagonal step from (0,0) to (1,1) gives
            // right, and identical points give up.
            if (from.x < to.x) return GridDirection.right;
            if (from.x > to.x) return GridDirection.left;
            if (from.z < to.z) return GridDirection.up;
            if (from.z > to.z) return GridDirection.down;
            return GridDirection.up;
        }

        public static List<GridDirection> GetAllDirections()
        {
            // The list is fresh each call, so callers may shuffle or edit it safely.
            return new List<GridDirection>() {GridDirection.left, GridDirection.up, GridDirection.right, GridDirection.down};
        }

        public static HallwayType GetHallwayType(int numExits, List<GridDirection?> connectingDirections)
        {
            // Exit counts other than 1 to 4, such as 0, fall back to hallway1. The list's length
            // is not checked against numExits.
            switch (numExits)
            {
                case 1:
                    return HallwayType.hallway1;
                case 2:
                    // On a nullable list FirstOrDefault yields null when a direction is missing.
                    // Two exits form a straight hallway2 when both up and down, or both left and
                    // right, are present. Otherwise the piece is the hallway2c corner, as
                    // [up,left] gives.
                    if (connectingDirections.FirstOrDefault(x => x == GridDirection.up) == null ||
                        connectingDirections.FirstOrDefault(x => x == GridDirection.down) == null)
                    {
                        if (connectingDirections.FirstOrDefault(x => x == GridDirection.left) == null ||
                            connectingDirections.FirstOrDefault(x => x == GridDirection.right) == null)
                        {
                            //Neither pair of opposite directions is fully connected, so this is a corner.
                            return HallwayType.hallway2c;
                        }
                    }
                    return HallwayType.hallway2;
                case 3:
                    return HallwayType.hallway3;
                case 4:
                    return HallwayType.hallway4;
            }

            return HallwayType.hallway1;
        }

        public static RotateAngle GetHallwayRotation(List<GridDirection> directions, HallwayType type)
        {
            switch (type)
            {
                case HallwayType.hallway1:
                case HallwayType.hallway2:
                    // Straight and dead-end pieces are oriented by the first direction only, so
                    // [right, ...] gives deg270. An empty list fails at this index.
                    var dir = directions[0];
                    if (dir == GridDirection.up) return RotateAngle.deg180;
                    if (dir == GridDirection.down) return RotateAngle.deg0;
                    if (dir == GridDirection.left) return RotateAngle.deg90;
                    if (dir == GridDirection.right) return RotateAngle.deg270;
                    break;
                case HallwayType.hallway2c:
                    // Corners need at least two entries and ignore order. Down with right gives
                    // 180, down with left 270, and up with left 0; every other pair, such as up
                    // with right, gives 90.
                    var direction1 = directions[0];
                    var direction2 = directions[1];
                    if ((direction1 == GridDirection.down && direction2 == GridDirection.right) ||
                        (direction1 == GridDirection.right && direction2 == GridDirection.down))
                        return RotateAngle.deg180;
                    if ((direction1 == GridDirection.down && direction2 == GridDirection.left) ||
                        (direction1 == GridDirection.left && direction2 == GridDirection.down))
                        return RotateAngle.deg270;
                    if ((direction1 == GridDirection.up && direction2 == GridDirection.left) ||
                        (direction1 == GridDirection.left && direction2 == GridDirection.up))
                        return RotateAngle.deg0;
                    return RotateAngle.deg90;
                case HallwayType.hallway3:
                    // Three-way pieces are picked by the missing side. Without down it is 0,
                    // without left 90, without up 180, and anything else, normally up, down and
                    // left, gives 270.
                    if (directions.Contains(GridDirection.up) && directions.Contains(GridDirection.left) &&
                        directions.Contains(GridDirection.right))
                        return RotateAngle.deg0;
                    if (directions.Contains(GridDirection.up) && directions.Contains(GridDirection.down) &&
                        directions.Contains(GridDirection.right))
                        return RotateAngle.deg90;
                    if (directions.Contains(GridDirection.down) && directions.Contains(GridDirection.left) &&
                        directions.Contains(GridDirection.right))
                        return RotateAngle.deg180;
                    else
                        return RotateAngle.deg270;
                // Four-way pieces are symmetric and fall through to deg0.
                case HallwayType.hallway4:
                    break;
            }

            return RotateAngle.deg0;
        }

        public static Vector3 ShiftPositionByClusterOffset(Vector3 pos, GridDirection direction,
            float shiftClusterCells)
        {
            // Moves the position along one world axis with the same axis mapping as
            // GetVectorFromDirection; other directions leave it unchanged.
            switch (direction)
            {
                case GridDirection.left:
                    pos.x -= shiftClusterCells;
                    break;
                case GridDirection.up:
                    pos.z += shiftClusterCells;
                    break;
                case GridDirection.right:
                    pos.x += shiftClusterCells;
                    break;
                case GridDirection.down:
                    pos.z -= shiftClusterCells;
                    break;
            }

            return pos;
        }
        public static VectorXZ GetConnectorOffset(VectorXZ basePoint, GridDirection direction)
        {
            // A one-cell step in the given direction, matching GetVectorFromDirection with length
            // 1.
            if (direction == GridDirection.up) basePoint.z += 1;
            else if (direction == GridDirection.down) basePoint.z -= 1;
            else if (direction == GridDirection.left) basePoint.x -= 1;
            else if (direction == GridDirection.right) basePoint.x += 1;
            return basePoint;
        }

        public static Vector3 GetRandomSpotInBounds(Bounds bounds)
        {
            // Each axis is drawn uniformly and independently within the extents, around the
            // center, so the point can lie on any face.
            var randX = UnityEngine.Random.Range(-bounds.extents.x, bounds.extents.x);
            var randY = UnityEngine.Random.Range(-bounds.extents.y, bounds.extents.y);
            var randZ = UnityEngine.Random.Range(-bounds.extents.z, bounds.extents.z);
            Vector3 spot = new Vector3(randX, randY, randZ) + bounds.center;
            return spot;
        }

        public static Bounds ConstrainBoundsBetweenFloorAndCeiling(float floorHeight, float floorCeiling,
            AdditionalFloorBounds additionalBounds, Bounds bounds)
        {
            // Only Y is rebuilt: first the span from floor to ceiling, then extended by both extra
            // spaces. Floor 0, ceiling 4, 1 above and 0.5 below give center 2.25 and size 5.5,
            // spanning -0.5 to 5. X and Z are kept.
            float newCenterHeight = floorHeight + (floorCeiling - floorHeight) / 2;
            float newSizeHeight = floorCeiling - floorHeight;
            Vector3 newCenter = bounds.center;
            Vector3 newSize = bounds.size;
            newCenter.y = newCenterHeight;
            newSize.y = newSizeHeight;
            newCenter.y += (additionalBounds.spaceAboveCeiling - additionalBounds.spaceBelowFloor) / 2;
            newSize.y += additionalBounds.spaceAboveCeiling + additionalBounds.spaceBelowFloor;
            bounds.center = newCenter;
            bounds.size = newSize;
            return bounds;
        }

        /// <summary>
        /// Adds a caved-out trigger area around the bounds provided in the scene. Used to map out bounds of rooms and areas
        /// and identify whether entities *and* the player are currently within the provided bounds.
        /// </summary>
        /// <param name="triggerName">The name of the resultant gameobject.</param>
        /// <param name="bounds">The bounds the trigger should recognize.</param>
        /// <param name="parent">The parent the resultant gameobject should be attached to.</param>
        /// <returns>The resultant EventTrigger script.</returns>
        public static InstanceEventTrigger CreateBoundsTrigger(string triggerName, Bounds bounds, Transform parent = null)
        {
            var gameObject = new GameObject(triggerName);
            var trigger = gameObject.AddComponent<InstanceEventTrigger>();
            trigger.Initialize();
            trigger.SetDefaultLayers();
            trigger.SetBounds(bounds);
            // Parenting keeps the world position, so the trigger stays where its bounds put it.
            if (parent != null)
            {
                gameObject.transform.SetParent(parent, true);
            }
            return trigger;
        }
        
        public static Bounds GetCoreRoomBounds(int coreRoomSize, GridSizeData sizeData, float coreRoomFloorHeight, float coreRoomCeilingHeight)
        {
            // Each cell counts a gutter on both sides. 3 cells of size 4 with gutter 0.5 give 3 ×
            // 5 = 15 units per side, centered on the world origin in X and Z.
            float sizeAndHeight = coreRoomSize * (sizeData.cellSize + sizeData.gutterSize * 2);
            float newCenterHeight = coreRoomFloorHeight + (coreRoomCeilingHeight - coreRoomFloorHeight) / 2;
            float newSizeHeight = coreRoomCeilingHeight - coreRoomFloorHeight;
            Bounds bounds = new Bounds(new Vector3(0f, newCenterHeight, 0f), new Vector3(sizeAndHeight, newSizeHeight, sizeAndHeight));
            return bounds;
        }
        
        /// <summary>
        /// This method will generate a random point in a ARC of radius (min, max) around the target point.
        /// </summary>
        public static Vector3 GetRandomPointInArcNearTarget(Vector3 entityPos, Vector3 targetPos, float minDistanceFromTarget, float maxDistanceFromTarget)
        {
            // Starts from the direction pointing from the target toward the entity, scales it to a
            // random distance in the given range, and turns it up to 45 degrees either way about
            // Y. The point thus lands on the entity's side of the target. An entity exactly at the
            // target normalizes to zero and yields targetPos.
            var moveDir = (entityPos - targetPos).normalized;
            moveDir *= UnityEngine.Random.Range(minDistanceFromTarget, maxDistanceFromTarget);

            Vector3 offset = Quaternion.AngleAxis(UnityEngine.Random.Range(-45f, 45f), Vector3.up) * moveDir;
            var randomPoint = targetPos;
            randomPoint += offset;

            return randomPoint;
        }

        /// <summary>
        /// Generates a new GameObject and zeroes out its transform component.
        /// Good for when we're generating spawn points that *aren't* calculated via the grid data.
        /// </summary>
        public static GameObject CreateGameObjectZeroed(string name, Transform parent = null)
        {
            var gameObject = new GameObject(name);
            // A null parent puts the object at the scene root. Local rotation, position and scale
            // are reset after parenting, so the object ends up aligned with the parent.
            gameObject.transform.SetParent(parent);
            gameObject.transform.localRotation = Quaternion.identity;
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localScale = Vector3.one;
            return gameObject;
        }

        public static bool RoughlyEquals(this Vector3 a, Vector3 b, float epsilon = 0.01f)
        {
            // Compares squared distance with epsilon, so the default 0.01 accepts points within
            // 0.1 units. For example, (0,0,0) and (0.05,0,0.05) have squared distance 0.005 and
            // pass.
            return Vector3.SqrMagnitude(a-b) < epsilon;
        }
    }
}
