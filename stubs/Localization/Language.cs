// Stand-in for the localization plug-in: Language.Get answers from the current language's table
// the game ships (Resources/Localization/<code>.json: {"sheet": {"key": "text"}}), EN from the
// start, else with the key itself; SwitchLanguage sends the SwitchLanguage(LanguageCode) message
// to the active behaviours.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public enum LanguageCode { N, EN, ES, FR, DE, IT, PT, RU, JA, KO, ZH, TR, NL, PL, SV, AR }

public static class Language
{
    private static LanguageCode _current = LanguageCode.EN;
    private static Dictionary<string, Dictionary<string, string>> _table;   // the current language's, loaded at its first use

    public static event Action<LanguageCode> OnLanguageChanged;

    public static LanguageCode CurrentLanguage() { return _current; }

    /// <summary>Loads the table of a language; false when the game ships none for it.</summary>
    public static bool SwitchLanguage(LanguageCode code)
    {
        var table = Load(code);
        if (table == null) return false;
        _table = table;
        _current = code;
        OnLanguageChanged?.Invoke(code);
        foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            if (mb.isActiveAndEnabled) mb.InvokeMessage("SwitchLanguage", code);
        return true;
    }

    private static Dictionary<string, Dictionary<string, string>> Load(LanguageCode code)
    {
        var asset = Resources.Load<TextAsset>("Localization/" + code);
        return asset == null ? null : JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(asset.text);
    }

    /// <summary>A new launch: the default language, its table loaded again at its first use.</summary>
    internal static void Reset() { _current = LanguageCode.EN; _table = null; }

    public static bool SwitchLanguage(string code)
    {
        return Enum.TryParse(code, true, out LanguageCode parsed) && SwitchLanguage(parsed);
    }

    public static string Get(string key) { return Get(key, null); }

    public static string Get(string key, string sheetTitle)
    {
        if (key == null) return null;
        if (_table == null) _table = Load(_current) ?? new Dictionary<string, Dictionary<string, string>>();
        if (sheetTitle != null && _table.TryGetValue(sheetTitle, out var sheet) && sheet.TryGetValue(key, out string text)) return text;
        foreach (var s in _table.Values)
        {
            if (s.TryGetValue(key, out string any)) return any;
        }
        return key;
    }
}
