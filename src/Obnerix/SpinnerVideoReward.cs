using UnityEngine;
using System.Collections;
using Com.Vampire.App;
using HeavyDutyInspector;

/**
	Не только награда с видео, но ещё и просто колесо рандома	
**/

namespace Obnerix
{
	/// <summary>
	/// Prize wheel. The first spin is free and every later spin needs a rewarded video; it also
	/// runs as a plain random wheel.
	/// </summary>
	public class SpinnerVideoReward : MonoSingleton<SpinnerVideoReward>
	{
		[SerializeField] UIPanel _mainPanel;
		[SerializeField] GameObject _gameobjectReEarnButton;
		[SerializeField] UILabel _labelAfterPrice;
		[SerializeField] TweenAlpha _fadeSpinnerSprite;
		[SerializeField] TweenAlpha _widgetNoResult;
		[SerializeField] TweenAlpha _videoNotReady;
		[SerializeField] TweenScale _rewardButtonTweenScale;
		[Comment("Трансформ указателя", CommentType.Info)]
		[SerializeField] Transform _spinnerTransform;
		TweenScale _spinnerTweenScale;
		GameObject _spinnerFlickerGameObject;
		[SerializeField] [Comment("Список лейблов стоимости вознаграждения", CommentType.Info)] UILabel[] _priceRevardLabels;
		UISprite[] _spinnerSectorSprites;
		[SerializeField] [ReorderableArray(true)] [Comment("Список цветов секторов", CommentType.Info)] Color[] _spinnerSectorColors;
		float _spinnerCurrentSpeedFast;
		float _spinnerCurrentSpeed;
		float speedUpValue;
		float _spinnerRotateDirection;
		float _spinnerTimeRotation;
		float _currentSpinnerSoundPitch;
		bool _spinnerIsRotate;
		[ComplexHeader("Настройки рулетки", Style.Line, Alignment.Center, ColorEnum.White, ColorEnum.Green)]
		[SerializeField] [Comment("Стандартная скорость вращения указателя", CommentType.Info)] float _spinnerSpeedStandart = 5.5f;
		[SerializeField] [Comment("Максимальная скорость вращения указателя (мин / макс)", CommentType.Info)] float _spinnerSpeedFastMin = 8f;
		[SerializeField] float _spinnerSpeedFastMax = 10f;
		[SerializeField] [Comment("Значение уменьшения скорости вращения указателя", CommentType.Info)] float _spinnerSpeedDown = 0.2f;
		[SerializeField] [Comment("Время ускорения вращения указателя", CommentType.Info)] float _spinnerTimeAcceleration = 2f;
		[SerializeField] [Comment("Время вращения указателя на большой скорости (мин / макс)", CommentType.Info)] float _spinnerTimeRotationMin = 4f;
		[SerializeField] float _spinnerTimeRotationMax = 4f;
		[SerializeField] [Comment("Мнинимальный / максимальный питч для звука рулетки", CommentType.Info)] float _spinnerSoundPitchMin = 0.5f;
		[SerializeField] float _spinnerSoundPitchMax = 1f;
		[SerializeField] [Comment("Список значений награды", CommentType.Info)] int[] _videoReward;
		int[] _tempVideoReward;
		int _videoRewardValue;
		int _spinnerSector;
		int _spinnerOldSector;
		bool _spinnerIsUse;
		bool _spinnerIsRun;
		bool _videoInView;
		Color _guiColor1;
		Color _guiColor2;
		EGameState _gameStateOnStartingVideoRewarded;
		bool _isRespin;

		/// <summary>
		/// Sectors start in base GUI colours. The price labels are shuffled once per Init from the
		/// serialized reward table.
		/// </summary>
		public override void Init ()
		{
			base.Init ();
			// The persisted flag decides whether the next spin is the free one (0) or needs an ad
			// (1).
			_spinnerIsUse = SavingData.GetData ("SpinnerIsUse") == 1;
			_spinnerTweenScale = _spinnerTransform.GetComponent <TweenScale> ();
			_spinnerFlickerGameObject = _spinnerTransform.GetChild (0).gameObject;
			_tempVideoReward = new int[_videoReward.Length];
			/* при генерации секторы раскрашиваються в серый цвет, дабы глаза не резануло зайчиком */
			_spinnerSectorSprites = new UISprite[_priceRevardLabels.Length];
			_guiColor1 = MonoSingleton<ColorManager>.Instance._guiColors [3];
			_guiColor2 = MonoSingleton<ColorManager>.Instance._guiColors [0];
			for (int i = 0, max = _priceRevardLabels.Length; i < max; i ++) {
				// Each sector sprite is taken as the first child of the price label's parent, so
				// the label and sprite arrays share indices.
				_spinnerSectorSprites [i] = _priceRevardLabels [i].transform.parent.GetChild (0).GetComponent <UISprite> ();
				_spinnerSectorSprites [i].color = _guiColor1;
				_priceRevardLabels [i].color = _guiColor2;
			}
			/* заполняет лейблы случайными числами по временной таблице */
			FillRewardLabels ();
			/* получаем напрвление вращения указателя */
			_spinnerRotateDirection = Random.Range (0, 100) > 50 ? 1 : -1;
		}
		public void HideMenu ()
		{
			/* скрываем панельку колеса удачи */
			_mainPanel.alpha = 0f;
		}
		/// <summary>
		/// Entry point for a fresh session: clears the respin flag so the first successful reward
		/// shows the collect button instead of spinning at once.
		/// </summary>
		public void Spin ()
		{
			/* точка входа */
			_isRespin = false;
			Respin ();
		}
		public void Respin ()
		{
			/* есть ли готовое вознаграждение, если нет то показываем сообщение */
			if (_spinnerIsUse && !MonoSingleton<AdsController>.Instance.CheckVideoReward ()) {
				// Only paid spins need a ready ad. The free spin skips this check.
				_videoNotReady.ResetToBeginning ();
				_videoNotReady.PlayForward ();
				return;
			}
			/* если видео уже в просмотре то ждём окончания */
			if (_videoInView) return;
			/* глобально указываем что видео запущено */
			_videoInView = true;
			/* раскрашиваем колесо */
			_guiColor1 = MonoSingleton<ColorManager>.Instance._guiColors [3];
			_guiColor2 = MonoSingleton<ColorManager>.Instance._guiColors [0];
			/* панель колеса удачи показываем */
			_mainPanel.alpha = 1f;
			// Colours are re-read on each spin in case the colour set changed since Init.
			for (int i = 0, max = _priceRevardLabels.Length; i < max; i ++) {
				_spinnerSectorSprites [i].color = _guiColor1;
				_priceRevardLabels [i].color = _guiColor2;
			}
			/* скрываем наиграду и кнопку реролла */
			_labelAfterPrice.GetComponent <TweenAlpha> ().enabled = false;
			_labelAfterPrice.alpha = 0f;
			_gameobjectReEarnButton.SetActive (false);
			/* случайным обазом определяем напраление вращения указателя */
			_spinnerRotateDirection = Random.Range (0, 100) > 50 ? 1 : -1;
			/* устанавлиаем произвольный стартовый поворот указателя */
			_spinnerTransform.Rotate (0f, 0f, Random.Range (0f, 360f));
			/* устанавливаем текущую скорость = 0 */
			_spinnerCurrentSpeed = 0;
			/* запускаем процесс показа рекламы - это необходимо сделать до запуска вращения колеса, иначе тормоза */
			ShowVideoReward ();
		}
		/// <summary>
		/// The free path saves the used flag before granting, so the free spin is consumed even if
		/// the app closes mid-spin. Both paths store the game state so it can be restored after the
		/// spin.
		/// </summary>
		public void ShowVideoReward ()
		{
			/* показывает видео после того как игрок смотрит рекламу за вознаграждение */
			if (!_spinnerIsUse) {
				/* ставим флаг что награда за рекламу уже показываеться */
				_spinnerIsUse = true;
				/* запоминаем текущее состояние игры, для восстановления */
				_gameStateOnStartingVideoRewarded = MonoSingleton<GameController>.Instance.GameState;
				/* сохраняем что колесо уже использовано */
				SavingData.SetData ("SpinnerIsUse", 1);
				/* заменяем кнопку нью скин на кнопку продолжить игру */
				MonoSingleton<GUIGameOver>.Instance.ReplaceSpinnerButtons ();
				/* запускаем метод AfterVideoReward вручную */
				AfterVideoReward (true);
			} else {
				/* ставим флаг что награда за рекламу уже показываеться */
				_spinnerIsUse = true;
				/* запоминаем текущее состояние игры, для восстановления */
				_gameStateOnStartingVideoRewarded = MonoSingleton<GameController>.Instance.GameState;
				/* запускаем показ видео за вознаграждение */
				MonoSingleton<AdsController>.Instance.ShowVideoReward (AfterVideoReward);
			}
		}
		/// <summary>
		/// This is an ad callback and is also called directly for the free spin. On success without
		/// a respin it waits for OnGetReward; with a respin it spins immediately.
		/// </summary>
		public void AfterVideoReward (bool reward /* колбэк - указывает окончилось просмотр рекламы провалом или успехом */)
		{
			/* останавливаем вращение угловойстрелки */
			StopCoroutine ("RotateSpinner");
			/* успешный просмотр рекламы */
			if (reward) {
				/* сбрасывает счётчик межстраничной рекламы */
				MonoSingleton<GUIGameOver>.Instance.ResetInterstetialCounter ();
				/* запускаем анимацию исчезновения панели селектора скинов */
				MonoSingleton<GUIAnimator>.Instance.BeforeSpinner ();
				/* если награда не первая */
				if (_isRespin) {
					/* запускаем вращение колеса */
					StartCoroutine (VideoRewardAction ());
				} else {
					/* кнопка забрать - шоб не кликали как заяц - скрываем */
					_spinnerTransform.gameObject.SetActive (false);
					/* проигрываем анимацию твин скейла кнопки забрать */
					_rewardButtonTweenScale.PlayForward ();
					/* ставим флаг, при следующем вызове сразу запускаем вращение */
					_isRespin = true;
				}
			} else {
				/* если неуспешный просмотр рекламы */
				StartCoroutine (AfterVideoIncomplete ());
			}
		}
		/// <summary>
		/// Collect button handler: hides the button with the reverse tween and then starts the
		/// spin.
		/// </summary>
		public void OnGetReward ()
		{
			/* игрок ударил по лапке */
			_rewardButtonTweenScale.PlayReverse ();
			StartCoroutine (VideoRewardAction ());
		}
		/// <summary>
		/// The spin runs in three phases: acceleration over _spinnerTimeAcceleration, a fast phase
		/// of random length, then a linear slowdown. The result is read only after the speed
		/// reaches 0.
		/// </summary>
		IEnumerator VideoRewardAction ()
		{
			/* задержка после просмотра до обновления */
			yield return new WaitForSeconds (0.2f);
			/* показываем указатель */
			_spinnerTransform.gameObject.SetActive (true);
			// принудительно устанавлиаем скейл спинера на стандартную позицию, иначе на некоторых устройствах бывшего скейла нет
			_spinnerTransform.localScale = Vector3.one;
			/* не совсем качественно, но достаточно быстро, таймаут для отображения уже нового спинера, ибо старый проигрывает анимацию */
			yield return new WaitForSeconds (0.5f);
			/* случайным образом выбираем финальную скорость спинера */
			_spinnerCurrentSpeedFast = Random.Range (_spinnerSpeedFastMin, _spinnerSpeedFastMax);
			/* запускаем флаг коротый даёт метод ColorizeSector на вывод звука перещелкивания указателей */
			_spinnerIsRun = true;
			/* процесс разгона */
			float timer = 0;
			// The speed added per frame grows linearly with elapsed time, so the ramp starts
			// slowly and then steepens. The speed is capped at the chosen fast speed.
			while (timer < _spinnerTimeAcceleration) {
				/* вдвигаем медленно, для разгона медленного значения и быстрого в конце */
				speedUpValue = Mathf.Lerp (0f, _spinnerCurrentSpeedFast, timer / _spinnerTimeAcceleration);
				/* процесс ускорения */
				_spinnerCurrentSpeed += Time.deltaTime * speedUpValue;
				/* фиксируем скорость до текущей, иначе скорость выходит за рамки, чтоб не выглядело странно */
				if (_spinnerCurrentSpeed > _spinnerCurrentSpeedFast) {
					_spinnerCurrentSpeed = _spinnerCurrentSpeedFast;
				}
				/* разворачиваем угловой указатель */
				_spinnerTransform.Rotate (0f, 0f, _spinnerCurrentSpeed * _spinnerRotateDirection);
				/* выделяем активный сектор по позиции указателя */
				ColorizeSector ();
				/* сервисные таймауты для хождения цикла */
				timer += Time.deltaTime;
				yield return new WaitForSeconds (0.01f);
			}
			/* процесс ускорения завершен, процесс поддержки быстрой скорости перед замедлением */
			timer = 0f;
			/* случайное время остановки - для рандома, иначе всегда останавливаеться с определённой скоростью */
			_spinnerTimeRotation = Random.Range (_spinnerTimeRotationMin, _spinnerTimeRotationMax);
			/* процесс разворота указателя, зависит от случайного времени */
			while (timer < _spinnerTimeRotation) {
				/* разворачиваем угловой указатель */
				_spinnerTransform.Rotate (0f, 0f, _spinnerCurrentSpeedFast * _spinnerRotateDirection);
				/* выделяем активный сектор по позиции указателя */
				ColorizeSector ();
				/* сервисные таймауты для хождения цикла */
				timer += Time.deltaTime;
				// Rotation is applied per step, not scaled by deltaTime, so the on-screen speed
				// depends on the step rate.
				yield return new WaitForSeconds (0.01f);
			}
			/* процесс замедления спинера */
			while (_spinnerCurrentSpeed > 0f) {
				/* разворачиваем угловой указатель */
				_spinnerTransform.Rotate (0f, 0f, _spinnerCurrentSpeed * _spinnerRotateDirection);
				/* выделяем активный сектор по позиции указателя */
				ColorizeSector ();
				/* сервисные таймауты для хождения цикла */
				yield return new WaitForSeconds (0.02f);
				/* замедление скорости указателя */
				_spinnerCurrentSpeed -= _spinnerSpeedDown;
				/* фиксируем стандартную скорость в месте загиба синусоиды скорости, ибо скорость выходит за рамки, чтоб не выглядело странно */
				if (_spinnerCurrentSpeed < 0) {
					// The speed is clamped at 0 so the last step does not turn backwards. From a
					// speed of 10 at 0.2 per 0.02 s step, stopping takes about 50 steps.
					_spinnerCurrentSpeed = 0f;
				}
			}
			/* запоминаем значение награды в секторе, на котором остановился указатель */
			_labelAfterPrice.text = _priceRevardLabels [11 - (int)_spinnerTransform.rotation.eulerAngles.z / 30].text;
			/* конвертируем текст числа награды в инт */
			_videoRewardValue = int.Parse (_labelAfterPrice.text);
			/* задержка, сервисна */
			yield return new WaitForSeconds (0.5f);
			/* запускаем анимацию остановки указателя */
			_spinnerFlickerGameObject.SetActive (true);
			_spinnerTweenScale.PlayForward ();
			MonoSingleton<SoundController>.Instance.PlayClip (12);
			/* задержка, сервисна */
			yield return new WaitForSeconds (1.6f);
			/* скрываем вспышку */
			_spinnerFlickerGameObject.SetActive (false);
			/* отключаем скалинг работу */
			_spinnerTweenScale.enabled = false;
			_spinnerTweenScale.ResetToBeginning ();
			/* скрываем указатель */
			_spinnerTransform.gameObject.SetActive (false);
			/* запускаем анимацию затемнения спинера */
			_fadeSpinnerSprite.PlayForward ();
			/* процесс генерации монет с епохой спуска */
			MonoSingleton<CrystallManager>.Instance.CreateCrystalls (AfterRewardVideo, _videoRewardValue, _spinnerTransform.position, 15);
		}
		/// <summary>
		/// Finishes a spin: restores the game state saved before the ad and clears the flags so
		/// another spin can start.
		/// </summary>
		public void AfterRewardVideo ()
		{
			/* перемешетили большие кнопки */
			MonoSingleton<SkinManagerNGUI>.Instance.SwitchBigButtons ();
			/* запускаем анимацию уехавшего указателя */
			MonoSingleton<GUIAnimator>.Instance.AfterSpinner ();
			/* восстановили игровому процессу прежнее состояние */
			MonoSingleton<GameController>.Instance.GameState = _gameStateOnStartingVideoRewarded;
			/* заменили кнопки */
			MonoSingleton<GUIGameOver>.Instance.ReplaceNewSkinButton ();
			/* убрали затемнение спинера */
			_fadeSpinnerSprite.PlayReverse ();
			/* сбросили флаги */
			_spinnerIsRun = false;
			_videoInView = false;
		}
		/// <summary>
		/// Runs until stopped by name. AfterVideoReward stops it through
		/// StopCoroutine("RotateSpinner"), so the method name must not change.
		/// </summary>
		IEnumerator RotateSpinner ()
		{
			/* Метод поворачивает спинер до конца */
			while (true) {
				/* разворачиваем угловой указатель */
				_spinnerTransform.Rotate (0f, 0f, _spinnerCurrentSpeed * _spinnerRotateDirection);
				/* выделяем активный сектор по позиции указателя */
				ColorizeSector ();
				/* сервисный таймаут для хождения цикла */
				yield return new WaitForSeconds (0.01f);
			}
		}
		void ColorizeSector ()
		{
			/* определяем текущий сектор */
			_spinnerSector = 11 - (int)_spinnerTransform.rotation.eulerAngles.z / 30;
			/* раскрашиваем сектора */
			_spinnerSectorSprites [_spinnerSector].color = _spinnerSectorColors [_spinnerSector];
			/* если сектор в правом соседстве от нулевого, то выполняем незамысловаты шаг */
			int tmpSector = _spinnerSector - 1 < 0 ? 11 : _spinnerSector - 1;
			/* если сектор к наивысшему нужно выполнить дополниетлный шаг */
			_spinnerSectorSprites [(_spinnerSector + 1 > 11) ? 0 : _spinnerSector + 1].color = _guiColor1;
			_spinnerSectorSprites [tmpSector].color = _guiColor1;
			/* раскрашиваем лейблы цен */
			_priceRevardLabels [_spinnerSector].color = Color.white;
			/* если сектор к наивысшему нужно выполнить дополниетлный шаг */
			_priceRevardLabels [(_spinnerSector + 1 > 11) ? 0 : _spinnerSector + 1].color = _guiColor2;
			_priceRevardLabels [tmpSector].color = _guiColor2;
			/* воспроизводим коротенький щелчок при переходе */
			if (_spinnerIsRun && _spinnerSector != _spinnerOldSector) {
				_spinnerOldSector = _spinnerSector;
				// Pitch falls as the speed rises. At full fast speed the ratio is 1 and gives the
				// minimum pitch (0.5). At rest the ratio is 0 and gives the maximum pitch (1).
				_currentSpinnerSoundPitch = Mathf.Lerp (_spinnerSoundPitchMax, _spinnerSoundPitchMin, _spinnerCurrentSpeed / _spinnerCurrentSpeedFast);
				MonoSingleton<SoundController>.Instance.SetAudioSourcePitch (13, _currentSpinnerSoundPitch);
				MonoSingleton<SoundController>.Instance.PlayOneShotClip (13, 1);
			}
		}
		/// <summary>
		/// Copies the reward table, then gives each label a distinct entry. Used entries are
		/// zeroed, so only positive values can be drawn.
		/// </summary>
		void FillRewardLabels ()
		{	
			/* создаём локальную генерацию временной таблицы значений */
			for (int i = 0, max = _tempVideoReward.Length; i < max; i ++) {
				_tempVideoReward [i] = _videoReward [i];
			}
			int index;
			/* заполняем лейблы случайными значениями из временной таблицы */
			foreach (UILabel label in _priceRevardLabels) {
				while (true) {
					// Indices are drawn from 0..11, so the table is expected to have 12 entries.
					index = Random.Range (0, 12);
					if (_tempVideoReward [index] > 0) {
						label.text = _tempVideoReward [index].ToString ();
						/* после вывода значения на лейбл, значение в таблице обнуляем */
						_tempVideoReward [index] = 0;
						break;
					}
				}
			}
		}
		/// <summary>
		/// Failed or aborted ad: shows the notice for 2.5 s, fades it out, then restores the state
		/// and hides the wheel.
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
			if (MonoSingleton<AdsController>.Instance.CheckVideoReward ()) {
			}
			/* сбрасываем флаги запуска процесса */
			_spinnerIsRun = false;
			_videoInView = false;
			/* скрываем панель */
			_mainPanel.alpha = 0f;
		}
	}
}
