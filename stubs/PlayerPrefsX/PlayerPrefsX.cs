// Stand-in for the PlayerPrefsX plug-in (extra PlayerPrefs types): a bool kept as the int 1 or 0.
public static class PlayerPrefsX
{
    public static void SetBool(string name, bool value)
    {
        UnityEngine.PlayerPrefs.SetInt(name, value ? 1 : 0);
    }
}
