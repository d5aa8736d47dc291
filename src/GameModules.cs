/*
 * Creates an empty list of IGameModule in Awake. AddModule and RemoveModule have empty bodies, so
 * the list stays empty.
 */
using System.Collections.Generic;
using GALRANIA.Settings;
using GALRANIA.Streaming;
using I2.Loc;
using UnityEngine;

public class GameModules : MonoBehaviour
{
    private List<IGameModule> currentModules;

    private void Awake()
    {
        currentModules = new List<IGameModule>();

    }

    public void AddModule(IGameModule module)
    {
    }

    public void RemoveModule(IGameModule module)
    {
    }

}
