/*
 * Declares an empty Unity component with no fields, methods or behaviour.
 */
using GALRANIA.Streaming;
using GALRANIA.UI;
using UnityEngine;

public class SCP012 : MonoBehaviour
{

}
