/*
 * Empty Unity PropertyAttribute used to mark fields; it carries no data.
 */
using UnityEngine;

namespace GALRANIA.Items
{
	public class ResourceTypeAttribute : PropertyAttribute
	{
	}
}
