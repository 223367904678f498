/*
 * A pooled crystal sprite that tweens from its spawn parent's origin out to a given offset, then
 * later tweens into a collector and returns itself to the Crystalls pool. Spawn and Collect reuse
 * one TweenPosition, and IsCollect marks a crystal already sent to the collector.
 */
using UnityEngine;

public class Crystall : MonoBehaviour
{

	Transform _transform;
	TweenPosition _tweenPosition;

	public Vector3 GetPosition {
		get {
			return _transform.localPosition;
		}
	}

	public bool IsCollect { get; set; }

	void Start ()
	{
		Initialize();
	}

	void Initialize ()
	{
		_transform = transform;
		_tweenPosition = _transform.GetComponent<TweenPosition>();
	}

	public void Spawn ( Transform parent, Vector2 endPosition, float duration, AnimationCurve curve )
	{
		// Spawn can run on a pooled object before its Start has run, so the cached references are
		// filled in here when they are still missing.
		if ( _transform == null ) {
			Initialize();
		}
		IsCollect = false;
		_transform.parent = parent;
		_transform.GetComponent<UISprite>().ParentHasChanged();
		_transform.localScale = Vector3.one;
		_tweenPosition.from = Vector3.zero;
		_tweenPosition.to = endPosition;
		_tweenPosition.animationCurve = curve;
		_tweenPosition.duration = duration;
		_tweenPosition.ResetToBeginning();
		_tweenPosition.PlayForward();
	}

	public void Collect ( Transform parentEndPosition, float duration, AnimationCurve curve )
	{
		// Unity keeps the world position when the parent changes. So the local position read below
		// is measured from the collector, and tweening to zero lands the crystal on it.
		_transform.parent = parentEndPosition;
		IsCollect = true;
		_tweenPosition.from = _transform.localPosition;
		_tweenPosition.to = Vector3.zero;
		_tweenPosition.animationCurve = curve;
		_tweenPosition.duration = duration;
		_tweenPosition.ResetToBeginning();
		_tweenPosition.PlayForward();
		// Returns the crystal to the pool slightly after the tween ends. For example, a duration
		// of 0.7 gives a delay of 0.75 s.
		Invoke( "Despawn", duration + 0.05f );
	}

	public void Despawn ()
	{
		_transform.localPosition = new Vector3( 10000f, 10000f, 10000f );
		PoolCollection.GetPool( EPoolType.Crystalls ).FreeElement( _transform );
	}

}
