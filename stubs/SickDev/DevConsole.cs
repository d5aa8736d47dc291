// Stand-in for SickDev's DevConsole (SickDev.DevConsole): a command registry that runs typed lines, and a log of entries kept and printed to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using SickDev.CommandSystem;
using UnityEngine;

namespace SickDev.DevConsole
{
    public class EntryOptions
    {
        public Color color = Color.white;
    }

    public enum EntryType
    {
        Log,
        Warning,
        Error
    }

    public class Entry
    {
        public string text;
        public EntryType type;
        public EntryOptions options;
    }

    public class Settings
    {
        public KeyCode openKey = KeyCode.BackQuote;
    }

    /// <summary>
    /// Without its prefab the console creates itself on first access, as an object kept across scenes.
    /// </summary>
    public class DevConsole : MonoBehaviour
    {
        public static Settings settings = new Settings();

        private static DevConsole instance;

        static DevConsole()
        {
            UnityPlayer.onReset += () => settings = new Settings();
        }

        private readonly List<Command> commands = new List<Command>();

        public readonly List<Entry> entries = new List<Entry>();

        public event Action<bool> onOpenStateChanged;

        public bool isOpen { get; private set; }

        public static DevConsole singleton
        {
            get
            {
                if (instance == null)
                {
                    var consoleObject = new GameObject("DevConsole");
                    DontDestroyOnLoad(consoleObject);
                    instance = consoleObject.AddComponent<DevConsole>();
                }
                return instance;
            }
        }

        private void Awake()
        {
            instance = this;
        }

        private void Update()
        {
            if (Input.GetKeyDown(settings.openKey))
            {
                isOpen = !isOpen;
                onOpenStateChanged?.Invoke(isOpen);
            }
        }

        public void AddCommand(Command command)
        {
            commands.Add(command);
        }

        public Command[] GetCommands()
        {
            return commands.ToArray();
        }

        public void RemoveCommands(Command[] toRemove)
        {
            commands.RemoveAll(toRemove.Contains);
        }

        public void Log(object message)
        {
            Log(message, new EntryOptions());
        }

        public void Log(object message, EntryOptions options)
        {
            AddEntry(message, EntryType.Log, options);
        }

        public void LogWarning(object message)
        {
            AddEntry(message, EntryType.Warning, new EntryOptions { color = Color.yellow });
        }

        public void LogError(object message)
        {
            AddEntry(message, EntryType.Error, new EntryOptions { color = Color.red });
        }

        private void AddEntry(object message, EntryType type, EntryOptions options)
        {
            var entry = new Entry { text = message == null ? "Null" : message.ToString(), type = type, options = options };
            entries.Add(entry);
            Console.WriteLine(type == EntryType.Log ? entry.text : type + ": " + entry.text);
        }

        /// <summary>
        /// What the input field sends: the first word names the command (any case), the rest are its arguments,
        /// double quotes keeping spaces inside one.
        /// </summary>
        public void ExecuteCommand(string line)
        {
            var words = Split(line);
            if (words.Count == 0)
            {
                return;
            }
            Log("> " + line);
            var named = commands.Where(c => string.Equals(c.name, words[0], StringComparison.OrdinalIgnoreCase)).ToList();
            if (named.Count == 0)
            {
                LogError("Command \"" + words[0] + "\" not found");
                return;
            }
            var command = named.FirstOrDefault(c => c.parameters.Length == words.Count - 1);
            if (command == null)
            {
                LogError("Wrong number of arguments. Usage: " + string.Join(" | ", named.Select(c => c.signature.ToString())));
                return;
            }
            var args = new object[command.parameters.Length];
            for (int i = 0; i < args.Length; i++)
            {
                Type type = command.parameters[i].ParameterType;
                if (!TryConvert(words[i + 1], type, out args[i]))
                {
                    LogError("Argument \"" + words[i + 1] + "\" is not a valid " + type.Name + ". Usage: " + command.signature);
                    return;
                }
            }
            try
            {
                command.Execute(args);
            }
            catch (Exception e)
            {
                LogError(e.GetType().Name + ": " + e.Message);
            }
        }

        private static bool TryConvert(string word, Type type, out object value)
        {
            value = null;
            if (type == typeof(string))
            {
                value = word;
            }
            else if (type == typeof(int) && int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
            {
                value = i;
            }
            else if (type == typeof(float) && float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
            {
                value = f;
            }
            else if (type == typeof(bool))
            {
                if (bool.TryParse(word, out bool b) || word == "0" || word == "1")
                {
                    value = b || word == "1";
                }
            }
            return value != null;
        }

        private static List<string> Split(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line ?? "")
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any)
                    {
                        words.Add(word.ToString());
                    }
                    word.Clear();
                    any = false;
                }
                else
                {
                    word.Append(c);
                    any = true;
                }
            }
            if (any)
            {
                words.Add(word.ToString());
            }
            return words;
        }
    }
}
