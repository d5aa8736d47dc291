/*
 * Assigns one floor's entrance prop sets to the up, right and left directions and turns each one
 * to face its side. Initialize asks the generated floor for the cluster in each of those
 * directions, sets a flag for each direction that has one, and records a direction name for each
 * cluster that clusterPropsMap refers to. Each prop in propList is then placed. A prop mapped to a
 * cluster goes to that cluster's direction. Any other prop takes the first direction in the order
 * up, right, left that has no cluster and no prop yet, and is deactivated if none is left. Last,
 * every placed prop is rotated for its direction and its streamed members' static bounds are
 * recomputed.
 */
using GALRANIA.Utils;
using GALRANIA.WorldGen;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CoreRoomEntrancePropAligner : SerializedMonoBehaviour
{
    [SerializeField, Range(0, 99), Tooltip("The floor this is on, 0 at the bottom")]
    private int _floor;

    /// <summary>
    /// A prop listed here as a value is only placed at its cluster's direction and never takes a
    /// free slot.
    /// </summary>
    [OdinSerialize]
    private Dictionary<ClusterReference, GameObject> clusterPropsMap;
    /// <summary>
    /// The order matters: unmapped props claim free directions in list order, so later props are
    /// the ones deactivated.
    /// </summary>
    [SerializeField]
    private List<GameObject> propList;

    /// <summary>
    /// Holds at most one prop per direction, because Dictionary.Add throws when a direction already
    /// has a prop.
    /// </summary>
    Dictionary<GridDirection, GameObject> placedPropSets = new Dictionary<GridDirection, GameObject>();
    /// <summary>
    /// Holds only clusters that clusterPropsMap refers to, each with "north", "east" or "west".
    /// </summary>
    Dictionary<RadialGridCluster, string> clusterDirections = new Dictionary<RadialGridCluster, string>();

    /// <summary>
    /// These flags are set in Initialize and read by PlaceProps, so the cluster lookups must finish
    /// before any prop is placed.
    /// </summary>
    bool northHasCluster;
    bool eastHasCluster;
    bool westHasCluster;

    public int floor
    {
        get
        {
            return _floor;
        }
    }
    public void Initialize(GeneratedRGFloor floor)
    {
        RadialGridClusterBuilder up = floor.GetClusterForDirection(GridDirection.up);
        RadialGridClusterBuilder right = floor.GetClusterForDirection(GridDirection.right);
        RadialGridClusterBuilder left = floor.GetClusterForDirection(GridDirection.left);

        if (up != null)
        {
            northHasCluster = true;
            AddClusterDirection(up.clusterData.cluster, "north");
        }
        if (right != null)
        {
            eastHasCluster = true;
            AddClusterDirection(right.clusterData.cluster, "east");
        }
        if (left != null)
        {
            westHasCluster = true;
            AddClusterDirection(left.clusterData.cluster, "west");
        }

        // This must come after the three cluster checks, because PlaceProps depends on the flags
        // and on clusterDirections.
        foreach (var prop in propList)
        {
            PlaceProps(prop);
        }
        

        foreach(var entrancePropSet in placedPropSets)
        {
            RotateAngle rotateAngle = GetRotateAngle(entrancePropSet.Key);
            entrancePropSet.Value.transform.rotation = Quaternion.Euler(Utilities.ConvertRotateAngleToEuler(rotateAngle));
            // Rotating the prop moves its geometry, so static bounds are recomputed only after the
            // new rotation is set.
            var memberComponents = entrancePropSet.Value.GetComponentsInChildren<StreamedSECTR_Member>();
            foreach (var memberComp in memberComponents)
            {
                memberComp.UpdateStaticBounds();
            }
        }
    }

    /// <summary>
    /// Maps up to 0°, right to 90° and left to 270°. Any other direction logs an error and leaves
    /// the prop unrotated at 0°.
    /// </summary>
    RotateAngle GetRotateAngle(GridDirection placementDirection)
    {
        switch (placementDirection)
        {
            case GridDirection.up:
                return RotateAngle.deg0;
            case GridDirection.right:
                return RotateAngle.deg90;
            case GridDirection.left:
                return RotateAngle.deg270;
            default:
                Debug.LogError("Core Room Prop Direction Not Found");
                return RotateAngle.deg0;
        }
    }

    void PlaceProps(GameObject prop)
    {
        // If a prop is the value of several map entries, it goes through SetClusterPropDirection
        // once for each of them.
        if (clusterPropsMap.ContainsValue(prop))
        {
            foreach (KeyValuePair<ClusterReference, GameObject> keyValuePair in clusterPropsMap)
            {
                if (prop == keyValuePair.Value)
                {
                    SetClusterPropDirection(keyValuePair.Key, keyValuePair.Value);
                }
            }
        }
        else
        {
            // Example: if only the right direction has a cluster, the first unmapped prop takes up
            // and the second takes left, and a third is disabled.
            if (!northHasCluster && !placedPropSets.ContainsKey(GridDirection.up))
            {
                placedPropSets.Add(GridDirection.up, prop);
                return;
            }
            if (!eastHasCluster && !placedPropSets.ContainsKey(GridDirection.right))
            {
                placedPropSets.Add(GridDirection.right, prop);
                return;
            }
            if (!westHasCluster && !placedPropSets.ContainsKey(GridDirection.left))
            {
                placedPropSets.Add(GridDirection.left, prop);
                return;
            }
            prop.SetActive(false);
        }
    }

    /// <summary>
    /// A cluster is recorded only when some map key carries its id, so clusters with no mapped prop
    /// stay out of clusterDirections.
    /// </summary>
    void AddClusterDirection(RadialGridCluster cluster, string directionName)
    {
        foreach(KeyValuePair<ClusterReference, GameObject> keyValuePair in clusterPropsMap)
        {
            if (cluster.id.Equals(keyValuePair.Key.clusterId))
            {
                clusterDirections.Add(cluster, directionName);
            }
        }
    }
    void SetClusterPropDirection(ClusterReference clusterReference, GameObject prop)
    {
        // The cluster is matched by id. It is null when the mapped cluster is not in any of this
        // floor's three directions.
        RadialGridCluster matchingCluster = clusterDirections.Keys.FirstOrDefault(x => x.id.Equals(clusterReference.clusterId));
        if (matchingCluster == null)
        {
            // In that case the prop is left unplaced: it is neither rotated nor deactivated.
            Debug.LogError("Cannot find key for" + clusterReference.ToString());
            return;
        }
        switch(clusterDirections[matchingCluster])
        {
            case "north":
                placedPropSets.Add(GridDirection.up, prop);
                return;
            case "east":
                placedPropSets.Add(GridDirection.right, prop);
                return;
            case "west":
                placedPropSets.Add(GridDirection.left, prop);
                return;
            default:
                Debug.LogError("No direction exists for this cluster");
                return;
        }
    }
}
