/*
 * Blinks a UIWidget by flipping its alpha between 0 and 1 every _delay seconds with a repeating
 * invoke, and can end the blink after a set time with a coroutine that calls StopBlink. With
 * runOnStart set, both Awake and OnEnable try to start the blink on first activation, and the
 * IsInvoking guard lets only the first call through.
 */
using System.Collections;
using UnityEngine;

public class BlinkSprite : MonoBehaviour {

    UIWidget _cachedRenderer;
    [SerializeField]
    private float _delay = 0.1f;
    [SerializeField]
    private bool runOnStart;

    void Awake() {
        _cachedRenderer = GetComponent<UIWidget>();

        if (runOnStart) {
            StartBlink();
        }
    }

    void OnEnable() {
        _cachedRenderer = GetComponent<UIWidget>();
        if (runOnStart) {
            StartBlink();
        }
    }

    public void StartBlink() {
        StartBlink(0);
    }

    public void StartBlink(float delay) {
        // A call made while already blinking is ignored, along with its auto-stop delay.
        if (!IsInvoking()) {
            InvokeRepeating("BlinkMethod", 0, _delay);
            if (delay > 0) {
                StartCoroutine(StopedBlink(delay));
            }
        }
    }

    public void StopBlink() {
        // Leaves alpha at 1 so a stop never leaves the widget invisible; an auto-stop still
        // waiting is dropped so it cannot stop a later blink.
        CancelInvoke();
        StopAllCoroutines();
        if (_cachedRenderer == null) {
            _cachedRenderer = GetComponent<UIWidget>();
        }
        _cachedRenderer.alpha = 1;
    }

    void BlinkMethod() {
        _cachedRenderer.alpha = (_cachedRenderer.alpha > 0) ? 0 : 1;
    }

    IEnumerator StopedBlink(float delay) {
        yield return new WaitForSeconds(delay);
        StopBlink();
    }
}
