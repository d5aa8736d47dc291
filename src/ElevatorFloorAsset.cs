/*
 * Stores a floor's display name for elevator floors and is created from the asset menu; only the
 * name is exposed.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "CB/Game Assets/Elevator Floor")]
public class ElevatorFloorAsset : ScriptableObject
{
    [SerializeField] private string _floorName;
    [SerializeField] private string _description;

    public string floorName => _floorName;
}
