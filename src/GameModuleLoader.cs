/*
 * Instantiates each prefab in _modules when GameLoadBegin is broadcast, except in playground
 * games, where it returns without spawning anything.
 */
using UnityEngine;

public class GameModuleLoader : MonoBehaviour
{

    [SerializeField]
    private GameObject[] _modules;

    private void Awake()
    {
        // The listener is added in Awake, so it is in place before any load message that arrives
        // later.
        GALRANIA.Messages.Messenger.AddListener(GALRANIA.Messages.LoadEvents.GameLoadBegin, OnGameLoadBegin);
    }

    private void OnGameLoadBegin()
    {
        if (Engine.gameType == GameType.playground)
        {
            return;
        }

        for (int i = 0; i < _modules.Length; i++)
        {
            Instantiate(_modules[i]);
        }
    }

}
