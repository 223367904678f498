/*
 * On screens exactly 2436 pixels tall, Start replaces the anchors of the listed widgets once,
 * keeping only each old anchor's target: left-group widgets get a new right anchor offset by
 * _leftShift, and right-group widgets get a new left anchor offset by _rightShift.
 */
using UnityEngine;

public class AnchorManager : MonoBehaviour
{

    [SerializeField]
    UIWidget[] _leftAnchors;
    [SerializeField]
    UIWidget[] _rightAnchors;
    [SerializeField]
    int _leftShift = 50;
    [SerializeField]
    int _rightShift = 50;
   
    private void Start() {

        if (Screen.height == 2436) {
            foreach (UIWidget widget in _leftAnchors) {
                UIRect.AnchorPoint anch = new UIRect.AnchorPoint();
                anch.target = widget.rightAnchor.target;
                anch.absolute = _leftShift;
                widget.rightAnchor = anch;
            }

            foreach (UIWidget widget in _rightAnchors) {
                UIRect.AnchorPoint anch = new UIRect.AnchorPoint();
                anch.target = widget.leftAnchor.target;
                // Relative 1 measures from the target's far edge, while the left group leaves
                // relative at 0.
                anch.relative = 1;
                anch.absolute = _rightShift;
                widget.leftAnchor = anch;
            }
        }
    }
}
