/*
 * Declares an empty MonoBehaviour component with no fields or methods.
 */
using UnityEngine;
using UnityEngine.UI;
using GALRANIA.Items;
using GALRANIA;
using GALRANIA.Messages;

public class ItemsList : MonoBehaviour
{
}
