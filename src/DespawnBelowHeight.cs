using UnityEngine;

/// <summary>
/// Destroys the whole GameObject once it falls below the set height.
/// </summary>
public class DespawnBelowHeight : MonoBehaviour
{
    /// <summary>
    /// Default of -1000 only catches objects that have fallen far out of the level.
    /// </summary>
    [SerializeField] float _despawnBelowY = -1000f;


    // Update is called once per frame
    void Update()
    {
        if (transform.position.y < _despawnBelowY)
        {
            Destroy(this.gameObject);
        }
    }
}
