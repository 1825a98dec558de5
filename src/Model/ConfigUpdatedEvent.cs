/*
 * A parameterless UnityEvent subclass in Model with no members of its own.
 */
using UnityEngine.Events;

namespace Model
{
	public class ConfigUpdatedEvent : UnityEvent
	{
	}
}
