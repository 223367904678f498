using UnityEngine;
using System.Collections;
using Com.Vampire.App;
using HeavyDutyInspector;

namespace Obnerix
{
	/// <summary>
	/// Ad button that pays a shrinking crystal bonus for each watched video, between the min and
	/// max values.
	/// </summary>
	public class VideoReward : MonoSingleton<VideoReward>
	{
		[SerializeField] Transform _buttonTransform;
		[SerializeField] UILabel[] _labelPrice;
		[SerializeField] UILabel _labelBeforePrice;
		[SerializeField] UILabel _labelAfterPrice;
		[SerializeField] TweenAlpha _widgetNoResult;
		[SerializeField] TweenAlpha _videoNotReady;
		[SerializeField] int _videoRewardMin = 20;
		[SerializeField] int _videoRewardMax = 50;
		[SerializeField] int _videoRewardStep = 10;
		int _videoRewardValue;
		bool _videoInView;
		EGameState _gameStateOnStartingVideoRewarded;
		
		public override void Init ()
		{
			base.Init ();
			// Stored value of the next bonus. It defaults to the maximum when nothing is stored.
			_videoRewardValue = EncryptedPlayerPrefs.GetInt ("VideoReward", _videoRewardMax);
			string text = string.Format ("+{0}", _videoRewardValue);
			foreach (UILabel label in _labelPrice) {
				label.text = text;
			}
		}
		public void ShowVideoReward ()
		{
			if (MonoSingleton<AdsController>.Instance.CheckVideoReward ()) {
				/* если видео уже в просмотре то ждём окончания */
				if (_videoInView) return;
				/* глобально указываем что видео запущено */
				_videoInView = true;
				/* запоминаем текущее состояние игры, для восстановления */
				_gameStateOnStartingVideoRewarded = MonoSingleton<GameController>.Instance.GameState;
				// Remembers which button was pressed so crystals fly from that spot.
				_buttonTransform = UIButton.current.transform;
				MonoSingleton<AdsController>.Instance.ShowVideoReward (AfterShowVideo);
			} else {
				_videoNotReady.ResetToBeginning ();
				_videoNotReady.PlayForward ();
			}
		}
		public void AfterShowVideo (bool reward /* колбэк - указывает окончилось просмотр рекламы провалом или успехом */)
		{
			if (reward) {
				// Success handling depends on where the ad was started. Other states only get the
				// reward flow that GUIAnimator triggers.
				if (_gameStateOnStartingVideoRewarded == EGameState.GameOver) {
					/* сбрасывает счётчик межстраничной рекламы */
					MonoSingleton<GUIGameOver>.Instance.ResetInterstetialCounter ();
					/* запускаем анимацию исчезновения панели селектора скинов */
					MonoSingleton<GUIAnimator>.Instance.VideoRewarded ();
				} else if (_gameStateOnStartingVideoRewarded == EGameState.Menu) {
					MonoSingleton<GUIAnimator>.Instance.VideoRewardedInMenu ();
				}
			} else {
				/* если неуспешный просмотр рекламы */
				StartCoroutine (AfterVideoIncomplete ());
			}
		}
		public void RewardVideo ()
		{
			/* процесс генерации монет с епохой спуска */
			MonoSingleton<CrystallManager>.Instance.CreateCrystalls (AfterRewardVideo, _videoRewardValue, _buttonTransform.position, 15);
			/* фиксируем новуое значение */
			_videoRewardValue = Mathf.Clamp (_videoRewardValue - _videoRewardStep, _videoRewardMin, _videoRewardMax);
			SavingData.SetData ("VideoReward", _videoRewardValue);
		}
		public void AfterRewardVideo ()
		{
			/* после получения вознаграждение за просмотр видео */
			if (_gameStateOnStartingVideoRewarded == EGameState.GameOver) {
				/* запускаем анимацию исчезновения панели селектора скинов */
				MonoSingleton<GUIAnimator>.Instance.AfterVideoRewarded ();
				/* заменяем кнопку нью скин на кнопку продолжить игру */
				MonoSingleton<GUIGameOver>.Instance.ReplaceNewSkinButton ();
			} else if (_gameStateOnStartingVideoRewarded == EGameState.Menu) {
				/* перемешетили большие кнопки */
				MonoSingleton<SkinManagerNGUI>.Instance.SwitchBigButtons ();
				/* запускаем анимацию уехавшего магазина с нижней кнопкой */
				MonoSingleton<GUIAnimator>.Instance.AfterVideoRewardedInMenu ();
			}
			/* восстановили игровому процессу прежнее состояние */
			MonoSingleton<GameController>.Instance.GameState = _gameStateOnStartingVideoRewarded;
			/* выводим новое значение вознаграждения */
			string text = string.Format ("+{0}", _videoRewardValue);
			foreach (UILabel label in _labelPrice) {
				label.text = text;
			}
			/* сбросили флаг */
			_videoInView = false;
		}
		/// <summary>
		/// Failed ad: shows the notice, restores the saved state, and clears the flag so the button
		/// works again.
		/// </summary>
		IEnumerator AfterVideoIncomplete ()
		{
			/* показываем окошко что видео не дотсупно, закрываем окантовку рекламы, и сбрасываем состояния в первоначальные */
			_widgetNoResult.PlayForward ();
			/* задержка, сервисная */
			yield return new WaitForSeconds (2.5f);
			/* закрываем окошко что видео не дотсупно */
			_widgetNoResult.PlayReverse ();
			yield  return new WaitForSeconds (0.5f);
			/* возвращаем игровому процессу прежнее состояние */
			MonoSingleton<GameController>.Instance.GameState = _gameStateOnStartingVideoRewarded;
			/* сбрасываем флаг */
			_videoInView = false;
		}
	}
}
