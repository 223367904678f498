using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// PlayerPrefs with a check value beside each entry: the MD5 of the key, the value, the private
/// key and one of the keys. A value edited by hand no longer matches its check and reads as the
/// default.
/// </summary>
public static class EncryptedPlayerPrefs
{
    public static string[] keys = new string[0];

    static string _privateKey = "";

    public static string SetPrivatKey
    {
        set { _privateKey = value; }
    }

    public static bool HasKey(string key)
    {
        return Load(key) != null;
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        int value;
        return int.TryParse(Load(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public static void SetInt(string key, int value)
    {
        Save(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static float GetFloat(string key, float defaultValue = 0f)
    {
        float value;
        return float.TryParse(Load(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public static void SetFloat(string key, float value)
    {
        Save(key, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public static string GetString(string key, string defaultValue = "")
    {
        return Load(key) ?? defaultValue;
    }

    public static void SetString(string key, string value)
    {
        Save(key, value);
    }

    static void Save(string key, string value)
    {
        string salt = keys.Length == 0 ? "" : keys[key.Length % keys.Length];
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.SetString(key + "_check", Md5(key + value + _privateKey + salt));
    }

    /// <summary>
    /// The stored text, or null when it is missing or its check matches none of the keys.
    /// </summary>
    static string Load(string key)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return null;
        }
        string value = PlayerPrefs.GetString(key);
        string check = PlayerPrefs.GetString(key + "_check");
        if (keys.Length == 0)
        {
            return check == Md5(key + value + _privateKey) ? value : null;
        }
        foreach (string salt in keys)
        {
            if (check == Md5(key + value + _privateKey + salt))
            {
                return value;
            }
        }
        return null;
    }

    static string Md5(string text)
    {
        byte[] hash;
        using (MD5 md5 = MD5.Create())
        {
            hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
        }
        StringBuilder hex = new StringBuilder(hash.Length * 2);
        foreach (byte b in hash)
        {
            hex.Append(b.ToString("x2"));
        }
        return hex.ToString();
    }
}
