// Stand-in for I2 Localization (I2.Loc): the language sources with their languages, the current language, and Localize components' terms.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace I2.Loc
{
    public class LanguageSourceData
    {
        public List<string> languages = new List<string> { "English" };
    }

    public class LanguageSourceAsset : ScriptableObject, ILanguageSource
    {
        public LanguageSourceData SourceData { get; set; } = new LanguageSourceData();
    }

    public class Localize : MonoBehaviour
    {
        public string Term { get; set; }

        public void SetTerm(string primary)
        {
            Term = primary;
        }
    }

    /// <summary>
    /// A language is taken only when a source holds it, as the real manager does.
    /// </summary>
    public static class LocalizationManager
    {
        public static readonly List<LanguageSourceData> Sources = new List<LanguageSourceData> { new LanguageSourceData() };

        private static string currentLanguage = "English";

        static LocalizationManager()
        {
            UnityPlayer.onReset += () => currentLanguage = "English";
        }

        public static string CurrentLanguage
        {
            get => currentLanguage;
            set
            {
                if (GetAllLanguages(true).Contains(value))
                {
                    currentLanguage = value;
                }
            }
        }

        public static List<string> GetAllLanguages(bool SkipDisabled = true)
        {
            return Sources.SelectMany(source => source.languages).Distinct().ToList();
        }
    }
}
