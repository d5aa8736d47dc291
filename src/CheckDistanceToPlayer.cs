using GALRANIA.Movement;
using UnityEngine;

/// <summary>
/// Component with empty Start and Update methods.
/// </summary>
public class CheckDistanceToPlayer : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
