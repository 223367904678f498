/*
 * Cycles a UIWidget's color every _delay seconds. It uses its own _flicker colors when that array
 * is non-empty, and otherwise the shared ColorManager palette. StopColorCoroutine ends both loops
 * and resets the color to white. _state records whether cycling was last started, so OnEnable
 * restarts it on re-enable even without _runOnStart.
 */
using HeavyDutyInspector;
using System.Collections;
using UnityEngine;

namespace Obnerix
{ 
public class ColorizeObjectNGUI : MonoBehaviour {

    [SerializeField, ReorderableArray(true)]
    public Color[] _flicker;

    [SerializeField]
    bool _runOnStart;

    UIWidget _sprite;
    [SerializeField]
    float _delay = 0.2f;
    bool _state;

    void OnEnable() {
        if (_runOnStart || _state) {
            StartColorCoroutine();
        }
    }

    public void StartColorCoroutine() {
        if (_flicker.Length > 0) {
            // The coroutines are started by name so that StopColorCoroutine can stop them by the
            // same string.
            StartCoroutine("SetColorFlicker");
        } else {
            StartCoroutine("SetColor");
        }
        _state = true;
    }

    public void StopColorCoroutine() {
        StopCoroutine("SetColorFlicker");
        StopCoroutine("SetColor");
        _state = false;
        if (_sprite == null) {
            _sprite = GetComponent<UIWidget>();
        }
        _sprite.color = Color.white;
    }

    IEnumerator SetColor() {

        if (_sprite == null) {
            _sprite = GetComponent<UIWidget>();
        }
        var counter = 0;
        // The palette length is read once, when the loop starts.
        var counterMax = MonoSingleton<ColorManager>.Instance._flicker.Length;
        while (true) {
            _sprite.color = MonoSingleton<ColorManager>.Instance._flicker[counter];
            counter++;
            // Wraps the index back to 0 after the last color, so with 3 colors it runs 0, 1, 2, 0,
            // 1 and so on.
            if (counter >= counterMax) {
                counter = 0;
            }
            yield return new WaitForSeconds(_delay);
        }
    }

    IEnumerator SetColorFlicker() {

        if (_sprite == null) {
            _sprite = GetComponent<UIWidget>();
        }
        var counter = 0;
        var counterMax = _flicker.Length;
        while (true) {
            _sprite.color = _flicker[counter];
            counter++;
            if (counter >= counterMax) {
                counter = 0;
            }
            yield return new WaitForSeconds(_delay);
        }
    }
}
}
