// Stand-in for M2H's Localization package (a Unity asset not available here): strings read from the game's shipped language sheets.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public static class Language
{
    private const string DefaultSheet = "UI";
    private const string FallbackLanguage = "English";

    private static readonly Dictionary<string, Dictionary<string, string>> _sheets = new Dictionary<string, Dictionary<string, string>>();

    public static string Get(string key)
    {
        return Get(key, DefaultSheet);
    }

    public static string Get(string key, string sheet)
    {
        string value;
        return key != null && GetSheet(sheet).TryGetValue(key, out value) ? value : key;
    }

    private static Dictionary<string, string> GetSheet(string sheet)
    {
        string language = Application.systemLanguage.ToString();
        string id = language + "/" + sheet;
        Dictionary<string, string> strings;
        if (_sheets.TryGetValue(id, out strings))
        {
            return strings;
        }

        TextAsset asset = Resources.Load<TextAsset>("Languages/" + id);
        if (asset == null)
        {
            asset = Resources.Load<TextAsset>("Languages/" + FallbackLanguage + "/" + sheet);
        }
        if (asset == null)
        {
            return new Dictionary<string, string>();
        }
        strings = JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text) ?? new Dictionary<string, string>();
        _sheets[id] = strings;
        return strings;
    }
}
