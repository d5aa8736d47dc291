/*
 * Initializes the trigger in Awake instead of waiting for a streaming enable.
 */
using GALRANIA.Streaming;
using UnityEngine;
using GALRANIA.Utils;

public class InstanceEventTrigger : EventTrigger
{
    void Awake()
    {
        if (!isInitialized)
            Initialize();
    }

}
