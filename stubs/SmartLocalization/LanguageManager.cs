// Stand-in for the SmartLocalization package: texts per language from Resources/Localization/<code>.json next to
// the program, a flat JSON object key -> text. A missing file or key gives the key itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode;

        public SmartCultureInfo(string languageCode) { this.languageCode = languageCode; }
    }

    public class LanguageManager
    {
        static LanguageManager instance;
        Dictionary<string, string> texts = new Dictionary<string, string>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Subscribe() { Engine.OnReset += () => instance = null; }

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LanguageManager();
                    instance.ChangeLanguage("en-US");
                }
                return instance;
            }
        }

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        public void ChangeLanguage(string languageCode)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", languageCode + ".json");
            texts = File.Exists(file)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                : new Dictionary<string, string>();
            CurrentlyLoadedCulture = new SmartCultureInfo(languageCode);
        }

        public bool HasKey(string key) { return texts.ContainsKey(key); }

        public string GetTextValue(string key)
        {
            string text;
            return texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
