/*
 * Vibrates the device on click unless this component is disabled or a UIButton on the same object
 * is disabled.
 */
using UnityEngine;

public class ButtonHaptic : MonoBehaviour
{
    bool canPlay
    {
        get
        {
            if (!enabled) return false;
            UIButton btn = GetComponent<UIButton>();
            return btn == null || btn.isEnabled;
        }
    }

    void OnClick()
    {
        if (canPlay) Handheld.Vibrate();
    }
}
