// Stand-in for NGUI's buttons, input fields and event delegates: a tap (the engine's OnClick) or a
// submit runs the delegate list; delegates name a script and a method, so Instantiate copies them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;
    public Color defaultColor = Color.white;
    public Color hover = Color.white;
    public Color pressed = Color.white;
    public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    public bool isEnabled
    {
        get { return enabled; }
        set { enabled = value; }
    }

    void OnClick()
    {
        if (!isEnabled)
        {
            return;
        }
        UIButton previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(onClick);
        }
        finally
        {
            current = previous;
        }
    }
}

public class UIInput : MonoBehaviour
{
    public static UIInput current;

    public string value = "";
    public List<EventDelegate> onSubmit = new List<EventDelegate>();

    public void Submit()
    {
        UIInput previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(onSubmit);
        }
        finally
        {
            current = previous;
        }
    }
}

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    Callback mCallback;

    public EventDelegate()
    {
    }

    /// <summary>
    /// A callback on a script is kept as script and method name; any other callback only as itself.
    /// </summary>
    public EventDelegate(Callback call)
    {
        mTarget = call.Target as MonoBehaviour;
        mMethodName = call.Method.Name;
        mCallback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    public MonoBehaviour target
    {
        get { return mTarget; }
    }

    public string methodName
    {
        get { return mMethodName; }
    }

    /// <summary>
    /// Calls the target's parameterless method (public or private); nothing when the target is
    /// missing or destroyed.
    /// </summary>
    public void Execute()
    {
        if ((object)mTarget != null && mTarget == null)
        {
            return;
        }
        if (mCallback == null)
        {
            if ((object)mTarget == null || string.IsNullOrEmpty(mMethodName))
            {
                return;
            }
            MethodInfo method = Engine.FindMethod(mTarget.GetType(), mMethodName, 0);
            if (method == null || method.ReturnType != typeof(void))
            {
                Debug.LogError(string.Format("Could not find method '{0}' on {1}", mMethodName, mTarget.GetType()));
                return;
            }
            mCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, method);
        }
        mCallback();
    }

    bool Matches(Callback callback)
    {
        if (callback.Target is MonoBehaviour behaviour)
        {
            return ReferenceEquals(mTarget, behaviour) && mMethodName == callback.Method.Name;
        }
        return mCallback != null && mCallback.Equals(callback);
    }

    /// <summary>
    /// Adds the callback unless the list already holds one for the same target and method.
    /// </summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        foreach (EventDelegate d in list)
        {
            if (d != null && d.Matches(callback))
            {
                return d;
            }
        }
        EventDelegate added = new EventDelegate(callback);
        list.Add(added);
        return added;
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].Matches(callback))
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Runs a copy of the list, so handlers may change it.
    /// </summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (EventDelegate d in list.ToArray())
        {
            d?.Execute();
        }
    }
}
