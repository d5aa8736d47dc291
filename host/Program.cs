// The start, in the Unity player's place: creates what the boot scene holds, runs the player loop at a fixed step and
// hands each line typed on standard input to the in-game console, as its input field would.
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using GALRANIA.Integration.Discord;
using GALRANIA.Movement;
using GALRANIA.Settings;
using Rewired;
using SickDev.DevConsole;
using UnityEngine;

public static class Program
{
    // Frames still run after the end of input, so that what the last line started can finish.
    private const int FramesAfterInput = 100;

    public static int Main()
    {
        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = System.Console.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        });
        reader.IsBackground = true;

        // The boot scene: the "Engine" object with Engine, its SettingsLoader with a QualitySettingsMap asset and its
        // DiscordController, and a child with InputController.
        var engineObject = new GameObject("Engine");
        engineObject.SetActive(false);
        var engine = engineObject.AddComponent<Engine>();
        typeof(SettingsLoader).GetField("_settingsMap", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(engineObject.AddComponent<SettingsLoader>(), ScriptableObject.CreateInstance<QualitySettingsMap>());
        var discordController = engineObject.AddComponent<DiscordController>();
        typeof(Engine).GetField("discordController", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(engine, discordController);
        var inputObject = new GameObject("InputController");
        inputObject.transform.SetParent(engineObject.transform);
        inputObject.AddComponent<InputController>();
        // The input manager's data that the console reads: "Console" (action 17) on the back quote key.
        ReInput.players.GetPlayer(0).controllers.maps.AddButtonMap(ControllerType.Keyboard, "Console", 17, KeyCode.BackQuote);
        engineObject.SetActive(true);

        reader.Start();
        int framesLeft = FramesAfterInput;
        while (!UnityPlayer.quitRequested && framesLeft > 0)
        {
            UnityPlayer.Step();
            while (lines.TryTake(out string line))
            {
                DevConsole.singleton.ExecuteCommand(line);
            }
            if (lines.IsCompleted)
            {
                framesLeft--;
            }
            else
            {
                Thread.Sleep((int)(Time.fixedDeltaTime * 1000));
            }
        }
        Application.Quit();
        return 0;
    }
}
