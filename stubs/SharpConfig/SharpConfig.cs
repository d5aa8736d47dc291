// Stand-in for SharpConfig (SharpConfig): INI text of [Section] and Name = Value lines, mapped to and from objects' public properties and fields.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace SharpConfig
{
    public interface ITypeStringConverter
    {
        Type ConvertibleType { get; }

        string ConvertToString(object value);

        object ConvertFromString(string value, Type hint);
    }

    public abstract class TypeStringConverter<T> : ITypeStringConverter
    {
        public Type ConvertibleType => typeof(T);

        public abstract string ConvertToString(object value);

        public abstract object ConvertFromString(string value, Type hint);
    }

    public class Configuration
    {
        private static readonly Dictionary<Type, ITypeStringConverter> converters = new Dictionary<Type, ITypeStringConverter>();

        private readonly List<Section> sections = new List<Section>();

        public static void RegisterTypeStringConverter(ITypeStringConverter converter)
        {
            converters[converter.ConvertibleType] = converter;
        }

        public void Add(Section section)
        {
            sections.Add(section);
        }

        /// <summary>
        /// A name with no section throws KeyNotFoundException in this stub, unlike SharpConfig,
        /// whose indexer creates a section of that name, adds it to the configuration and returns
        /// it.
        /// </summary>
        public Section this[string name]
        {
            get
            {
                return sections.FirstOrDefault(s => s.Name == name)
                    ?? throw new KeyNotFoundException("The configuration has no section \"" + name + "\".");
            }
        }

        public static Configuration LoadFromFile(string filename)
        {
            var config = new Configuration();
            Section section = null;
            int number = 0;
            foreach (string rawLine in File.ReadAllLines(filename))
            {
                number++;
                string line = rawLine.Trim();
                if (line.Length == 0 || line[0] == '#' || line[0] == ';')
                {
                    continue;
                }
                int equals = line.IndexOf('=');
                if (line[0] == '[' && line[line.Length - 1] == ']')
                {
                    section = new Section(line.Substring(1, line.Length - 2).Trim());
                    config.Add(section);
                }
                else if (equals > 0 && section != null)
                {
                    section.settings.Add(new KeyValuePair<string, string>(line.Substring(0, equals).Trim(), Unquote(line.Substring(equals + 1).Trim())));
                }
                else
                {
                    throw new FormatException("settings file \"" + filename + "\", line " + number + ": \"" + rawLine + "\" is neither a [Section] nor a Name = Value line in a section.");
                }
            }
            return config;
        }

        public void SaveToFile(string filename)
        {
            var text = new StringBuilder();
            foreach (var section in sections)
            {
                text.Append('[').Append(section.Name).Append(']').AppendLine();
                foreach (var setting in section.settings)
                {
                    text.Append(setting.Key).Append(" = ").Append(Quote(setting.Value)).AppendLine();
                }
                text.AppendLine();
            }
            File.WriteAllText(filename, text.ToString());
        }

        internal static string ToText(object value)
        {
            if (value == null)
            {
                return "";
            }
            if (converters.TryGetValue(value.GetType(), out var converter))
            {
                return converter.ConvertToString(value);
            }
            if (value is float f)
            {
                return f.ToString("R", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        internal static object FromText(string text, Type type)
        {
            if (converters.TryGetValue(type, out var converter))
            {
                return converter.ConvertFromString(text, type);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static string Quote(string value)
        {
            bool padded = value.Length > 0 && (char.IsWhiteSpace(value[0]) || char.IsWhiteSpace(value[value.Length - 1]) || value[0] == '"');
            return padded ? "\"" + value + "\"" : value;
        }

        private static string Unquote(string value)
        {
            return value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"' ? value.Substring(1, value.Length - 2) : value;
        }
    }

    public class Section
    {
        internal readonly List<KeyValuePair<string, string>> settings = new List<KeyValuePair<string, string>>();

        internal Section(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// The public properties with both accessors and the public fields, by name.
        /// </summary>
        public static Section FromObject(string name, object obj)
        {
            var section = new Section(name);
            foreach (var member in Members(obj.GetType()))
            {
                object value = member is PropertyInfo property ? property.GetValue(obj) : ((FieldInfo)member).GetValue(obj);
                section.settings.Add(new KeyValuePair<string, string>(member.Name, Configuration.ToText(value)));
            }
            return section;
        }

        /// <summary>
        /// Builds T with the given constructor arguments, then sets each member that has a setting of its name;
        /// a value that does not convert throws.
        /// </summary>
        public T ToObject<T>(params object[] ctorArgs)
        {
            var obj = (T)Activator.CreateInstance(typeof(T), ctorArgs);
            foreach (var member in Members(typeof(T)))
            {
                var setting = settings.FirstOrDefault(s => s.Key == member.Name);
                if (setting.Key == null)
                {
                    continue;
                }
                if (member is PropertyInfo property)
                {
                    property.SetValue(obj, Configuration.FromText(setting.Value, property.PropertyType));
                }
                else
                {
                    var field = (FieldInfo)member;
                    field.SetValue(obj, Configuration.FromText(setting.Value, field.FieldType));
                }
            }
            return obj;
        }

        private static IEnumerable<MemberInfo> Members(Type type)
        {
            var properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.GetGetMethod() != null && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0);
            return properties.Cast<MemberInfo>().Concat(type.GetFields(BindingFlags.Instance | BindingFlags.Public));
        }
    }
}
