/*
 * Shows the preloader panel for four seconds with sound muted, then restores the sound setting and
 * deactivates itself. When the no-ads purchase is set, it hides at once and leaves sound
 * untouched. After it has hidden once, OnEnable turns it off again on any later enable.
 */
using UnityEngine;
using Obnerix;

public class Preloader : MonoBehaviour 
{
	// Сохраняем состояние звука
	bool soundEnabled;
	bool _hidePreloader;

	void Start()					
		{
		if (IAPController.NoAdsPurchased)
		{
			_hidePreloader = true;
			gameObject.SetActive(false);
			return;
		}

		GetComponent<UIPanel>().alpha = 1f;
		// The setting is saved before muting, so HidePreloader restores the player's choice rather
		// than forcing sound on.
		soundEnabled = SoundController.Instance.SoundEnabled;
		SoundController.Instance.SoundEnabled = false;
		// Скрываем преллоадер
		Invoke("HidePreloader", 4);
		}

	void OnEnable()
		{
		if (_hidePreloader)
		{
			gameObject.SetActive(false);
		}
		}

	// Скрываем преллоадер и воспроизводим звук
	void HidePreloader()
		{
		_hidePreloader = true;
		SoundController.Instance.SoundEnabled = soundEnabled;
		GetComponent<UIPanel>().alpha = 0f;
		gameObject.SetActive(false);
		}
}
