/*
 * Drives the whole GUI through one Animation component as a singleton. Each play method starts one
 * serialized clip, looked up by its name. Start defers Initialize by one second; Initialize caches
 * two controllers and uses SavingData flags to choose the first-run clip, the normal start clip or
 * the saved-game load sequence. The Event methods forward to other controllers. Within this class
 * only EventGetCointPresent is called, scheduled by Present through Invoke.
 */
using UnityEngine;
using System.Collections;

namespace Obnerix
{
	public class GUIAnimator : MonoSingleton<GUIAnimator>
	{
	/// <summary>
	/// Every clip below must also be added to this Animation component, because Play and GetClip
	/// find clips by name, and the fields only supply those names.
	/// </summary>
	[SerializeField]
	[HeavyDutyInspector.Comment("Аниматор", HeavyDutyInspector.CommentType.Info)]
	private Animation _guiAnimation;
	[SerializeField]
	[HeavyDutyInspector.Comment("Самый первый запуск игры", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _firstRunGameClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("Самый первый старт игры с простыми кнопками", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _firstPlayGameClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("Самый первый старт игры с простыми кнопками", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _firstPlayGameFromShopClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("Старт игры с большой кнопкой", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _endTutorialClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("Запуск игры", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _runGameClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("Запуск сохранённой игры", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _runSaveGameClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("Запуск сохранённой игры", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _runSaveGame2Clip;
	[SerializeField]
	[HeavyDutyInspector.Comment("Старт игры с простыми кнопками", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _playGameClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("Играем туториал", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _playTutorialClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("Конец игры стандартный", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _gameOverClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("Конец игры стандартный", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _gameOverContinueClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("Конец игры стандартный", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _gameOverNoContinueClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("Конец игры стандартный", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _continueClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("резет из нормального геймовера в нормальное меню", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _gameoverToMenuClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("резет из нормального геймовера в магазин", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _gameoverToShopClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("Открываем настройки", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _openSettingsClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("Закрываем настройки", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _closeSettingsClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("включение паузы", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _openShopClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("включение паузы", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _closeShopClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("включение паузы", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _closeShopPlayGameClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("включение паузы", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _pauseOnClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("закрытие паузы и продолжение игры", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _pauseOffClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("подарок", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _presentClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("после получения подарка", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _afterPresentClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("закрытие получения подарка", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _closeAfterPresentClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("подарок за видео", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _presentForVideoClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("после просмотра видео", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _videoRewardedClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("после получения вознаграждения за видео", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _afterVideoRewardedClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("перед запуском спинера спинера", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _beforeSpinnerClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("после прокрутки и остановки спинера", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _afterSpinnerClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("после спинера в простое меню", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _closeSpinnerClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("При рекорде очков", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _bestScoreClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("после видео в главном меню получаем кристаллы", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _videoRewardedInMenuClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("после видео в главном меню прячем кристаллы", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _afterVideoRewardedInMenuClip;
	[SerializeField]
	[HeavyDutyInspector.Comment("после шарингов", HeavyDutyInspector.CommentType.Info)]
	private AnimationClip _shareRewardActionClip;
	/// <summary>
	/// Both are assigned only in Initialize. LoadGame, EvenPauseOff and EventOneShotSound read
	/// these fields, while the other event methods fetch Instance on every call.
	/// </summary>
	private GUIController _guiController;
	private SoundController _soundController;

		

	void Start()			
		{
		// Invoke finds the method by its string name, so renaming Initialize breaks this call
		// without a compile error.
		Invoke("Initialize", 1f);
		}

	void Initialize()
		{
		_guiController = GUIController.Instance;
		_soundController = SoundController.Instance;
		// Если первый старт игры
		if (SavingData.GetData("FirstRun") == 1)
		{
			// The first-run flag wins over a saved game, and the return skips the save check. Only
			// the value 1 counts as a first run.
			FirstRunGame();			
			return;
		}

		// не сохранялась ли игра
		if (SavingData.GetData("SaveIsAvailable") == 0)
		{
			// Only 0 means no save; any other value starts the load sequence.
			RunGame();
		}
		else
		{
			StartCoroutine(LoadGame());
		}
		}

	/// <summary>
	/// The order matters. The state is set to pause before data is restored. GameOver graphics load
	/// before the first clip starts, and GUIController graphics load only after it. The second
	/// saved-game clip runs last.
	/// </summary>
	IEnumerator LoadGame()
		{
		GameController.Instance.GameState = EGameState.Pause;
		SaveGameProcess.Instance.LoadGame();
		// грузим графику GameOver ОБЯЗАТЕЛЬНО ДО ЗАПУСКА АНИМАЦИИ
		GUIGameOver.Instance.OnLoadGame();
		RunSaveGame();
		// WaitForSeconds resumes no earlier than the next frame, so each of these waits spans at
		// least one frame, not just five milliseconds.
		yield return new WaitForSeconds(0.005f);
		ShareController.Instance.ChangeTextureData();
		yield return new WaitForSeconds(0.005f);
		// грузим графику GUIController ПОСЛЕ ЗАПУСКА АНИМАЦИИ
		_guiController.OnLoadGame();
		RunSaveGame2();
		}

	// Возвращает длину анимации по имени
	public float ClipLength(string clipName)
		{
		return _guiAnimation.GetClip(clipName).length;
		}

	/// <summary>
	/// Animation.Play with the default mode stops other clips on the same layer, so each of these
	/// calls replaces the running clip unless the clips use different layers.
	/// </summary>
	public void FirstRunGame()
		{
		_guiAnimation.Play(_firstRunGameClip.name);
		}

	public void RunGame()
		{
		_guiAnimation.Play(_runGameClip.name);
		}

	public void RunSaveGame()
		{
		_guiAnimation.Play(_runSaveGameClip.name);
		}

	public void RunSaveGame2()
		{
		_guiAnimation.Play(_runSaveGame2Clip.name);
		}

	public void PlayGameNormal()
		{
		_guiAnimation.Play(_playGameClip.name);
		}

	public void PlayTutorial()
		{
		_guiAnimation.Play(_playTutorialClip.name);
		}

	public void FirstPlayGameNormal()
		{
		_guiAnimation.Play(_firstPlayGameClip.name);
		}

	public void FirstPlayGameFromShop()
		{
		_guiAnimation.Play(_firstPlayGameFromShopClip.name);
		}

	public void EndTutorial()
		{
		_guiAnimation.Play(_endTutorialClip.name);
		}

	public void GameOverNormal()
		{
		_guiAnimation.Play(_gameOverClip.name);
		}

	public void GameOverContinue()
		{
		_guiAnimation.Play(_gameOverContinueClip.name);
		}

	public void GameOverNoContinue()
		{
		_guiAnimation.Play(_gameOverNoContinueClip.name);
		}


	public void Continue()
		{
		_guiAnimation.Play(_continueClip.name);
		}

	public void ResetNormalToNormal()
		{
		_guiAnimation.Play(_gameoverToMenuClip.name);
		}
	
	public void ResetNormalToShop()
		{
		_guiAnimation.Play(_gameoverToShopClip.name);
		}
	
	public void PauseOn()
		{
		_guiAnimation.Play(_pauseOnClip.name);
		}

	public void PauseOff()
		{
		_guiAnimation.Play(_pauseOffClip.name);
		}

	public void Present()
		{
		_guiAnimation.Play(_presentClip.name);
		// The reward is scheduled after the length of the clip named "13_Present" in this
		// Animation component. It is looked up by that literal name, not through _presentClip.
		Invoke("EventGetCointPresent", ClipLength("13_Present"));
		}

	public void AfterPresent()
		{
		_guiAnimation.Play(_afterPresentClip.name);
		}

	public void PresentForVideo()
		{
		_guiAnimation.Play(_presentForVideoClip.name);
		}

	public void CloseAfterPresent()
		{
		_guiAnimation.Play(_closeAfterPresentClip.name);
		}

	public void VideoRewarded()
		{
		_guiAnimation.Play(_videoRewardedClip.name);
		}

	public void AfterVideoRewarded()
		{
		_guiAnimation.Play(_afterVideoRewardedClip.name);
		}

	public void BeforeSpinner()
		{
		_guiAnimation.Play(_beforeSpinnerClip.name);
		}

	public void AfterSpinner()
		{
		_guiAnimation.Play(_afterSpinnerClip.name);
		}

	public void SpinnerToNormal()
		{
		_guiAnimation.Play(_closeSpinnerClip.name);
		}

	public void VideoRewardedInMenu()
		{
		_guiAnimation.Play(_videoRewardedInMenuClip.name);
		}

	public void AfterVideoRewardedInMenu()
		{
		_guiAnimation.Play(_afterVideoRewardedInMenuClip.name);
		}

	public void BestScore()
		{
		_guiAnimation.Play(_bestScoreClip.name);
		}

	public void OpenSettings()
		{
		_guiAnimation.Play(_openSettingsClip.name);
		}

	public void CloseSettings()
		{
		_guiAnimation.Play(_closeSettingsClip.name);
		}

	public void OpenShop()
		{
		_guiAnimation.Play(_openShopClip.name);
		}

	public void CloseShop()
		{
		_guiAnimation.Play(_closeShopClip.name);
		}

	public void CloseShopPlayGame()
		{
		_guiAnimation.Play(_closeShopPlayGameClip.name);
		}

	public void ShareRewardAction()
		{
		_guiAnimation.Play(_shareRewardActionClip.name);
		}

	// события
	public void EventPlayGame()
		{
		// Uses GUIController.Instance directly rather than the cached field, so this works even
		// before Initialize has run.
		GUIController.Instance.StartGame();
		}

	public void EventFirstPlayGame()
		{
		GUIController.Instance.StartTutorial();
		}

	public void EvenPauseOff()
		{
		// Goes through the cached controller, so it needs Initialize to have run first.
		_guiController.PauseOff();
		}

	public void EventGetCointPresent()
		{
		Debug.Log("present!");
		// The present and the video present both end in the same RewardGift call.
		GiftController.Instance.RewardGift();
		}

	public void EventGetPresentForVideo()
		{
		GiftController.Instance.RewardGift();
		}

	public void EventVideoRewarded()
		{
		// The rewarded-video and in-menu video events both call the same RewardVideo.
		VideoReward.Instance.RewardVideo();
		}

	public void EventShareRewardAction()
		{
		ShareReward.Instance.RewardShareAction();
		}

	public void EventVideoRewardedInMenu()
		{
		VideoReward.Instance.RewardVideo();
		}

	public void EventInMainMenu()
		{
		// The in-menu and in-shop events use different centering calls:
		// CenterOnChildSkinAfterAnimation with false here, CenterOnChildSkin in the shop.
		SkinManagerNGUI.Instance.CenterOnChildSkinAfterAnimation(false);
		}

	public void EventInOpenShop()
		{
		SkinManagerNGUI.Instance.CenterOnChildSkin();
		}

	public void EventRebuildGUI()
		{
		GUIController.Instance.RebuildGUI();
		}

	public void EventOneShotSound(int numberClip)
		{
		// Passes the fixed first argument 10 and the given clip number to PlayOneShotClip.
		_soundController.PlayOneShotClip(10, numberClip);
		}
	}
}
