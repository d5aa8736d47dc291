/*
 * Grid of item slots laid out from the zone's position and filled one at a time at random by
 * RandomItemSpawner. Initialize must run before FillSlot or hasEmptySlots: it builds xNum by yNum
 * by zNum slots at positions computed for the room's rotation and copies them into the empty-slot
 * list. FillSlot spawns an item, moves it onto a random empty slot and removes that slot from the
 * list.
 */
using GALRANIA.Items;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One grid cell: a fixed position and the item placed there, if any.
/// </summary>
public class SpawnSlot
{
    public GameObject item { get; private set; }
    public Vector3 pos;
    public bool isFilled { get { return item != null; } }

    public SpawnSlot(Vector3 pos)
    {
        this.pos = pos;
        item = null;
    }

    /// <summary>
    /// A null object leaves the slot empty; otherwise the item is moved to the slot position
    /// without changing its rotation.
    /// </summary>
    public void FillSlot(GameObject g, Vector3 roomPos, RotateAngle r)
    {
        if (g == null)
        {
            Debug.LogError("Error, no pickup for slot");
            return;
        }

        item = g;
        item.transform.position = pos;
    }
}

public class SpawnZone : MonoBehaviour
{
    [Range(1, 100)]
    public int xNum = 1;

    public int yNum = 1;

    [Range(1, 100)]
    public int zNum = 1;

    public Vector3 spawnBlockSize;

    public Vector3 spawnBlockPadding;

    [SerializeField]
    private List<SpawnSlot> slots;

    private List<SpawnSlot> emptySlots;

    private RandomItemSpawner parent;

    /// <summary>
    /// Example: xNum 2, yNum 3 and zNum 4 give 24 slots.
    /// </summary>
    public int NumSlots
    {
        get { return xNum * zNum * yNum; }
    }

    public List<SpawnSlot> Slots
    {
        get { return slots; }
    }

    public bool hasEmptySlots
    {
        // FillSlot draws from emptySlots, so a slot whose item failed to spawn is not offered again.
        get { return emptySlots.Count > 0; }
    }

    public void Initialize(RandomItemSpawner parent, RotateAngle rotateAngle)
    {
        slots = new List<SpawnSlot>();

        for (int j = 0; j < yNum; j++)
        {
            for (int i = 0; i < xNum; i++)
            {
                for (int k = 0; k < zNum; k++)
                {
                    slots.Add(new SpawnSlot(GetSlotPosition(i, j, k, rotateAngle)));
                }
            }
        }

        emptySlots = new List<SpawnSlot>(slots);
        this.parent = parent;
    }

    public void FillSlot(ItemSpawnData itemData, Vector3 roomPos, RotateAngle rotateAngle)
    {
        if (!hasEmptySlots)
        {
            Debug.LogError("Error, no empty slots to fill.");
            return;
        }

        GameObject spawnedGO = itemData.SpawnInstance();

        if (spawnedGO == null)
        {
            Debug.LogError($"Error, failed to spawn item '{itemData.itemReference.name}'");
        }

        // Picks uniformly among the remaining empty slots, then removes that slot so it is not
        // offered again.
        int r = Random.Range(0, emptySlots.Count);
        emptySlots[r].FillSlot(spawnedGO, roomPos, rotateAngle);
        emptySlots.RemoveAt(r);
    }

    public Vector3 GetSlotPosition(int x, int y, int z, RotateAngle angle)
    {
        Vector3 slotPos = transform.position;
        // Each layer up adds block height plus padding; for example, size.y 1 and padding.y 0.5
        // put layer 2 at +3.
        slotPos.y += spawnBlockSize.y * y + spawnBlockPadding.y * y;
        // deg0 steps along +x and +z; deg90 moves grid z along +x and grid x along -z; deg270
        // moves grid z along -x and grid x along +z; any other angle steps along -x and -z.
        switch (angle)
        {
            case RotateAngle.deg90:
                slotPos.x += spawnBlockSize.z * z + spawnBlockPadding.z * z;
                slotPos.z -= spawnBlockSize.x * x + spawnBlockPadding.x * x;
                break;

            default:
                slotPos.x -= spawnBlockSize.x * x + spawnBlockPadding.x * x;
                slotPos.z -= spawnBlockSize.z * z + spawnBlockPadding.z * z;
                break;

            case RotateAngle.deg270:
                slotPos.x -= spawnBlockSize.z * z + spawnBlockPadding.z * z;
                slotPos.z += spawnBlockSize.x * x + spawnBlockPadding.x * x;
                break;

            case RotateAngle.deg0:
                slotPos.x += spawnBlockSize.x * x + spawnBlockPadding.x * x;
                slotPos.z += spawnBlockSize.z * z + spawnBlockPadding.z * z;
                break;
        }

        return slotPos;
    }
}
