/*
 * Cycles through skin textures on a UITexture every 0.56 seconds. Each texture is paired with a
 * random tile value from 1 to 8. That value picks the tint from ColorManager and is shown as a
 * power of two, in a font size and colour chosen by the value. The coroutine runs for as long as
 * the component is active.
 */
using UnityEngine;
using System.Collections;

namespace Obnerix
{
	public class SkinRotator : MonoBehaviour
	{
	private float _delay = 0.56f;
	private UITexture _skinSprite;
	private UILabel _skinLabel;
	private WaitForSeconds _wfs;
	private int _totalSkins;
	private ColorManager _colorManager;

		void Start()					
		{
		_skinSprite = GetComponent<UITexture>();
		_skinLabel = transform.GetChild(0).GetComponent<UILabel>();
		_totalSkins = SavingData.GetData("TotalSkins");
		_colorManager = ColorManager.Instance;
		StartCoroutine(SkinRotatorCoroutine());
		}

	IEnumerator SkinRotatorCoroutine()
		{
		_wfs = new WaitForSeconds(_delay);
		int counter = 1;
		int oldValue = 0;

		while (true)
			{
				int tempValue;
				do
				{
					// The integer Random.Range excludes its upper bound, so values run from 1 to
					// 8. The loop rerolls, so the same value never appears twice in a row, and
					// _blockColors needs at least 8 entries.
					tempValue = Random.Range(1, 9);
				}
				while (tempValue == oldValue);

				oldValue = tempValue;

				_skinSprite.mainTexture = SkinManagerNGUI.Instance.GetSkinTexture(counter);
				_skinSprite.color       = _colorManager._blockColors[tempValue - 1];
				// Example: 5 shows "32" at size 120. Values 7 and 8 show "128" and "256" at the
				// smaller size 80, and values 1 and 2 use the second GUI colour.
				_skinLabel.fontSize     = tempValue <= 6 ? 120 : 80;
				_skinLabel.text         = ((int)Mathf.Pow(2, tempValue)).ToString();
				_skinLabel.color        = tempValue < 3 ? _colorManager._guiColors[1] : Color.white;
					
				yield return _wfs;
				
				counter++;
				// The counter runs from 1 to TotalSkins minus 1. With TotalSkins 5 that gives 1,
				// 2, 3, 4, 1, so index 0 and index TotalSkins are never shown.
				if (counter >= _totalSkins)
					{
					counter = 1;
					}
			}
		}
	}
}
