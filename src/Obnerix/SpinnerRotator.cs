/*
 * Animates a spinner button forever. Every _delay seconds it toggles the parent button sprite
 * between two colours, lights the next diamond sprite while clearing the previous one, and shows a
 * random price. RunRotator clears every diamond and starts the coroutine, either at Start or when
 * called by other code.
 */
using UnityEngine;
using System.Collections;

namespace Obnerix
{
	public class SpinnerRotator : MonoBehaviour
	{
	[SerializeField]
	[HeavyDutyInspector.Comment("Лейбл стоимости", HeavyDutyInspector.CommentType.Info)]
	private UILabel _priceLabel;
	[SerializeField]
	[HeavyDutyInspector.Comment("Список спрайтов подложек под кристалликами", HeavyDutyInspector.CommentType.Info)]
	private UISprite[] _diamondSprites;
	private WaitForSeconds _delayerWaitForSeconds;
	private UISprite _buttonBodySprite;
	[SerializeField]
	private Color[] _buttonColor;
	private ColorManager _colorManager;
	[SerializeField]
	[HeavyDutyInspector.Comment("Запускать при старте", HeavyDutyInspector.CommentType.Info)]
	private bool _runOnStart = true;
	[SerializeField]
	[HeavyDutyInspector.Comment("Время смены цвета", HeavyDutyInspector.CommentType.Info)]
	private float _delay = 1f;

		void Start()						
		{
		_colorManager = ColorManager.Instance;
		_buttonBodySprite = transform.parent.GetComponent<UISprite>();
		if (_runOnStart)
			{
			RunRotator();
			}
		}

	// Запуск спинер-ротатора
	public void RunRotator()
		{
		// The wait object is created once here and reused on every tick, so a change to _delay
		// applies only on the next RunRotator call.
		_delayerWaitForSeconds = new WaitForSeconds(_delay);
		
		foreach (UISprite sprite in _diamondSprites)
			{
			sprite.color = Color.clear;
			}
		
		// Each call starts another coroutine by name, so calling RunRotator twice runs two
		// rotators side by side.
		StartCoroutine("Rotator");
		}

	IEnumerator Rotator()
		{
		int counter = 0;
		// This is the index of the last diamond, used both for the wrap-around and as the reset
		// bound.
		int countDiamonds = _diamondSprites.Length - 1;
		bool flickerButton = false;
		while (true)
			{
			yield return _delayerWaitForSeconds;

			// меняем цвета подложек
			_buttonBodySprite.color = _buttonColor[flickerButton ? 1 : 0];
			flickerButton = !flickerButton;
			// The previous index wraps around. With 4 diamonds, counter 0 clears index 3 and
			// lights 0, then counter 1 clears 0 and lights 1.
			_diamondSprites[counter - 1 < 0 ? countDiamonds : counter - 1].color = Color.clear;
			_diamondSprites[counter].color = Color.white;
			// The integer Random.Range excludes 99, so the price shown runs from 30 to 98.
			_priceLabel.text = Random.Range(30, 99).ToString();
			counter++;

			if (counter > countDiamonds)
				{
				counter = 0;
				}
			}
		}
	}
}
