// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredTypes: plain values and PlayerPrefs-backed prefs, no obfuscation.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        /// <summary>
        /// Keys and values go to PlayerPrefs as given, so entries saved by ObscuredPrefs, which
        /// encrypts them, are not read back here.
        /// </summary>
        public static string GetString(string key, string defaultValue = "") { return PlayerPrefs.GetString(key, defaultValue); }

        public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
    }

    public struct ObscuredString
    {
        private readonly string _value;

        private ObscuredString(string value) { _value = value; }

        public static implicit operator ObscuredString(string value) { return new ObscuredString(value); }

        public static implicit operator string(ObscuredString value) { return value._value; }

        public override string ToString() { return _value; }
    }

    public struct ObscuredBool
    {
        private readonly bool _value;

        private ObscuredBool(bool value) { _value = value; }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }

        public static implicit operator bool(ObscuredBool value) { return value._value; }

        public override string ToString() { return _value.ToString(); }
    }
}
