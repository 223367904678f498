using UnityEngine;

/// <summary>
/// Base of the scene's one-of-a-kind scripts. Init runs exactly once per instance: on Awake, or
/// earlier, on the first Instance read, so a singleton whose Init reads another singleton brings
/// that one up first.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    static T _instance;

    bool _isInitialized;

    /// <summary>
    /// A destroyed object compares equal to null, so after a scene reload the new scene's
    /// component is found again.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance != null)
                {
                    _instance.InitOnce();
                }
            }
            return _instance;
        }
    }

    protected virtual void Awake()
    {
        _instance = (T)this;
        InitOnce();
    }

    public virtual void Init()
    {
    }

    void InitOnce()
    {
        if (_isInitialized)
        {
            return;
        }
        // Marked before Init, because Init may read other singletons whose Init reads this one.
        _isInitialized = true;
        Init();
    }
}
