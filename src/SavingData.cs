/// <summary>
/// The game's saved values, all kept through EncryptedPlayerPrefs under the same keys.
/// </summary>
public static class SavingData
{
    public static int GetData(string key, int defaultValue = 0)
    {
        return EncryptedPlayerPrefs.GetInt(key, defaultValue);
    }

    public static float GetFloatData(string key)
    {
        return EncryptedPlayerPrefs.GetFloat(key);
    }

    public static void SetData(string key, int value)
    {
        EncryptedPlayerPrefs.SetInt(key, value);
    }

    public static void SetData(string key, float value)
    {
        EncryptedPlayerPrefs.SetFloat(key, value);
    }

    public static void SetData(string key, string value)
    {
        EncryptedPlayerPrefs.SetString(key, value);
    }
}
