/*
 * A MonoBehaviour whose Start and Update hooks have empty bodies.
 */
using UnityEngine;

public class DamageOverTime : MonoBehaviour
{

    private void Start()
    {

    }

    private void Update()
    {

    }

}
