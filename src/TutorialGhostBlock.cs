/*
 * Hint animation for the tutorial's ghost block: it steps the block three columns left or right in
 * a loop and restarts the finger tween on each cycle.
 */
using System.Collections;
using UnityEngine;

public class TutorialGhostBlock : MonoBehaviour
{
    private Transform _transform;
    [SerializeField] private TweenPosition _fihgerTweenPosition;

    private void Start()
    {
        _transform = transform;
    }

    public void StartMoveLeft()
    {
        // Started by name so StopMove can stop it with StopCoroutine using the same name.
        StartCoroutine("MoveLeft");
    }
    
    public void StartMoveRight()
    {
        StartCoroutine("MoveRight");
    }

    public void StopMove()
    {
        StopCoroutine("MoveLeft");
        StopCoroutine("MoveRight");
        // Both loops are stopped, whichever is running, and the block is parked at (0, 440).
        _transform.localPosition = new Vector3(0, 440, 0);
    }

    /// <summary>
    /// One cycle takes 0.4 + 0.4 + 0.6 = 1.4 s, visiting x 400, 200 and 0 (columns 2, 1 and 0 at
    /// 200 units per cell) on row y 1200.
    /// </summary>
    private IEnumerator MoveLeft()
    {
        while (true)
        {
            _fihgerTweenPosition.ResetToBeginning();
            _fihgerTweenPosition.PlayForward();
            _transform.localPosition = new Vector3(400, 1200, 0);
            yield return new WaitForSeconds(.4f);
            _transform.localPosition = new Vector3(200, 1200, 0);
            yield return new WaitForSeconds(.4f);
            _transform.localPosition = new Vector3(0, 1200, 0);
            yield return new WaitForSeconds(.6f);
        }
    }
    
    private IEnumerator MoveRight()
    {
        while (true)
        {
            _fihgerTweenPosition.ResetToBeginning();
            _fihgerTweenPosition.PlayForward();
            _transform.localPosition = new Vector3(400, 1200, 0);
            yield return new WaitForSeconds(.4f);
            _transform.localPosition = new Vector3(600, 1200, 0);
            yield return new WaitForSeconds(.4f);
            _transform.localPosition = new Vector3(800, 1200, 0);
            yield return new WaitForSeconds(.6f);
        }
    }
}
