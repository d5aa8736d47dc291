using UnityEngine;

/// <summary>
/// Raised by an EventTrigger when a collider enters or leaves it.
/// </summary>
public delegate void EnterEventTrigger(Collider other);
public delegate void ExitEventTrigger(Collider other);
