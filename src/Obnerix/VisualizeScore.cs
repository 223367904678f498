/*
 * A pooled floating score popup. Initialize moves it under the object tagged VisualizeScoreParent,
 * parks it at 10000 on every axis and caches the label, tweens and plus label from its children.
 * Show places it, sets the number and restarts both tweens. Despawn hands the transform back to
 * the pool. Start and Show both treat a null _transform as a sign that Initialize has not run.
 */
using UnityEngine;

namespace Obnerix
{
	public class VisualizeScore : MonoBehaviour 
	{
	[SerializeField]
	private Transform _transform;
	private UILabel _label;
	private TweenAlpha _tweenAlpha;
	private TweenPosition _tweenPosition;
	// local GUI label
	private UILabel _plusLabel;
	private Transform _board;

		// Когда спавнят новый - инициализируем, если Show ещё не успел
		public void Start()
			{
			if (_transform == null)
				{
				Initialize();
				}
			}
		
	void Initialize()
		{

		_transform = transform;
		_board = GameObject.FindGameObjectWithTag("VisualizeScoreParent").transform;

		_transform.parent = _board;
		_transform.localScale = Vector3.one;
		_transform.localPosition = new Vector3(10000f, 10000f, 10000f);
		
		// The hierarchy is fixed: the first child holds the label and both tweens, and that
		// label's first child holds the plus label.
		_label = _transform.GetChild(0).GetComponent<UILabel>();
		_tweenAlpha = _transform.GetChild(0).GetComponent<TweenAlpha>();
		_tweenPosition = _transform.GetChild(0).GetComponent<TweenPosition>();
		_plusLabel = _label.transform.GetChild(0).GetComponent<UILabel>();
		}
		
	// Выводим очки в определённое место
	public void Show(Vector3 position, int value)
		{
		if (_transform == null)
			{
			Initialize();
			}

		// The parent and scale are set again on every Show, so a reused popup ends up under the
		// board even if it was moved since.
		_transform.parent = _board;
		_transform.localPosition = position;
		_transform.localScale = Vector3.one;
		_label.text = value.ToString();
		// Resetting before PlayForward makes a reused popup replay its fade and movement from the
		// start rather than from where they stopped.
		_tweenAlpha.ResetToBeginning();
		_tweenAlpha.PlayForward();
		_tweenPosition.ResetToBeginning();
		_tweenPosition.PlayForward();
		_plusLabel.UpdateAnchors();
		}

	// Деспавним
	public void Despawn()
		{
		// The VisualizeScore pool must be the pool this element came from.
		PoolCollection.GetPool(EPoolType.VisualizeScore).FreeElement(_transform);		
		}
	}
}
