/*
 * Drives the in-game user interface: it keeps the current score, best score, coins and the record
 * flag, and mirrors them into score, share and game-over labels. Unity calls Start once to load
 * saved best score, coins and colour mode. Buttons then call the public On... handlers, which
 * change GameController.GameState and ask the animator, world, skin, ads and social singletons to
 * act. AddScore, GameOver and Reset work together: AddScore raises the record flag when the score
 * passes the best score, GameOver copies the score into the best score, and Reset submits and
 * saves it. Two alternating flags rotate the cross-promotion objects each time pause or game-over
 * screens appear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HeavyDutyInspector;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Obnerix
{
    public class GUIController : MonoSingleton<GUIController>
    {
        //динамические
        private int _scores;
        /// <summary>
        /// Score for the current run. OnPlayButton, OnPlayFromShop and OnPlayTutorial zero it, and
        /// AddScore raises it only while the state is Game or Tutorial.
        /// </summary>
        public int Score
        {
            get { return _scores; }
            set { _scores = value; }
        }

        /// <summary>
        /// Best score, loaded from "BestScore" in Start. GameOver replaces it with Score only when
        /// the record flag is set, and Reset submits and saves it.
        /// </summary>
        private int _bestScores;

        /// <summary>
        /// Record flag for the current run. AddScore sets it once Score passes _bestScores.
        /// StartGame, StartTutorial, OnReset and OnResetToShop clear it.
        /// </summary>
        private bool _bestScoresFlag;
        public bool IsRecord
        {
            get { return _bestScoresFlag; }
            set
            {
                _bestScoresFlag = value;
            }
        }

        /// <summary>
        /// Coin balance, loaded from "Coins" in Start and saved again on every AddCoin.
        /// </summary>
        private int _coins;


        //ссылки на остальные классы
        private GameController _gameController;
        private GUIAnimator _guiAnimator;
        private Color _guiColor1, _guiColor2;

        //Массивы трансформов
        //массивы объектов на сцених
        [SerializeField,
         ComplexHeader("Префабы, трансформы, геймобжекты", Style.Box, Alignment.Center, ColorEnum.White,
             ColorEnum.Blue)]
        [Comment("Лейбл очков", CommentType.Info)]
        private UIPanel _rootPanel;

        [Comment("Лейбл очков", CommentType.Info), SerializeField] private GUICounter _scoresLabel;
        private TweenAlpha _scoresTweenAlpha;
        [Comment("Лейбл бестскоров", CommentType.Info), SerializeField] private UILabel _bestScoresLabel;
        [Comment("Лейбл бестскоров", CommentType.Info), SerializeField] private GUICounterRecord _bestScoresGameOverLabel;
        private BlinkSprite _bestScoresGameOverBlinkSprite;
        [Comment("Лейбл рекордных очков", CommentType.Info), SerializeField] private UIWidget _recordScoresLabel;

        [Comment("Лейбл скоров для шары", CommentType.Info), SerializeField]
        private UILabel _sharedScoresLabel1;

        [Comment("Лейбл скоров для шары", CommentType.Info), SerializeField]
        private UILabel _sharedScoresLabel2;

        [Comment("Лейбл бестскоров для шары", CommentType.Info), SerializeField]
        private UILabel _sharedBestScoresLabel;

        [Comment("Кнопка шаринга", CommentType.Info), SerializeField]
        private BlinkSprite _shareButton;

        [Comment("Кнопка фотоаппарата шаринга", CommentType.Info), SerializeField]
        private BlinkSprite _cameraShareButton;

        [Comment("Корона над цифрой очков при рекорде", CommentType.Info), SerializeField]
        private BlinkSprite _crownBestScore;

        [Comment("Лейбл монет", CommentType.Info), SerializeField]
        private UILabel _coinsLabel;

        [Comment("Лейбл монет оставшихся до получения новго скина на большой кнопке в геймовере", CommentType.Info), SerializeField]
        private UILabel _coinsOnBigButtonLabel;

        [Comment("", CommentType.Info), SerializeField] private TweenAlpha _availableNewSkinTweenAlpha;

        [Comment("объекты ноадс", CommentType.Info), SerializeField]
        private GameObject[] _noadsGameObjects;

        [SerializeField] private GameObject[] _helpGameObjects;

        //кросспромо
        [Comment("объекты кросспромо для показа и скрытия турна", CommentType.Info), SerializeField]
        private UIWidget _caprionTopWidget;

        [SerializeField] private UIWidget _caprionBottomWidget;
        [SerializeField] private UIWidget _crossAds;
        [Comment("объекты кросспромо в паузе", CommentType.Info), SerializeField]
        private GameObject[] _promogamesObjects;

        [Comment("объекты кросспромо в главное меню на месте рейта", CommentType.Info), SerializeField]
        private GameObject[] _promoRatesObjects;

        [Comment("объекты которые прячутся при китайской локализации", CommentType.Info), SerializeField]
        private GameObject _localizeShowObject;

        [Comment("объекты которые прячутся при китайской локализации", CommentType.Info), SerializeField]
        private GameObject _localizeHiddenObject;

        //переключение режима цветов
        [Comment("Камера у которой меняется цвет задника", CommentType.Info),
         ComplexHeader("Объекты для изменения цвета ночного режима", Style.Line, Alignment.Center, ColorEnum.Blue,
             ColorEnum.Blue), SerializeField]
        private Camera[] _coloredCameras;

        [SerializeField,Comment("Спрайт игрового поля",CommentType.Info)] private UISprite _boardSprite;
        [SerializeField] private UISprite _boardTutorialSprite;
        [SerializeField] private UILabel _nightModeLabel;
        [SerializeField] private string _keyLocalizeNightMode;
        [SerializeField] private string _keyLocalizeDayMode;

        [Comment("Массивы типизированных объектов", CommentType.Info), ReorderableArray(true), SerializeField]
        private UILabel[] _colorizeLabels;

        [SerializeField, ReorderableArray(true)] private UISprite[] _colorizeSprites;
        [SerializeField, ReorderableArray(true)] private UIButton[] _colorizeButtons;
        [SerializeField, ReorderableArray(true)] private UISprite[] _colorizeNegativeSprites;
        [SerializeField, ReorderableArray(true)] private UIButton[] _colorizeNegativeButtons;
        [Comment("Спрайт кнопки режима", CommentType.Info), SerializeField,
         ComplexHeader("Кнопка ночного режима", Style.Line, Alignment.Center, ColorEnum.Blue, ColorEnum.Blue)]
        private UIButton _nightModeButtonSprite;

        [Comment("название спрайта для ночного режима", CommentType.Info), SerializeField]
        private String _nightSpriteName = "EMPTY";

        [Comment("название спрайта для дневного режима", CommentType.Info), SerializeField]
        private String _daySpriteName = "EMPTY";

        [SerializeField] private UISprite _nightModeSettingsButtonSprite;
        [SerializeField] private UIButton _leaderboardButton;

        /// <summary>
        /// Colour mode read in Start and saved by OnSwitchNightMode. SwitchNightMode treats 0 as
        /// one palette and any other value as the other, and the toggle only ever writes 0 or 1.
        /// </summary>
        public int NightMode { get; set; }

        /// <summary>
        /// Needs the GameController, GUIAnimator and ColorManager singletons to exist already,
        /// because SwitchNightMode reads ColorManager colours here.
        /// </summary>
        private void Start()
        {
            _gameController = MonoSingleton<GameController>.Instance;
            _guiAnimator = MonoSingleton<GUIAnimator>.Instance;

            // Starts the counter at 0, because Score is not loaded from storage.
            _scoresLabel.SetText(0);

            _bestScores = SavingData.GetData("BestScore");
            UpdateScore();

            _coins = SavingData.GetData("Coins");
            _coinsLabel.text = _coins.ToString();

            // Looks up these two components once here, because OnPause, StartGame and Reset use
            // them without checking for null.
            _scoresTweenAlpha = _scoresLabel.GetComponent<TweenAlpha>();
            _bestScoresGameOverBlinkSprite = _bestScoresGameOverLabel.GetComponent<BlinkSprite>();

            NightMode = SavingData.GetData("NightMode");
            SwitchNightMode();
            // With the "Chinese" language active, one object is hidden and the other is shown. For
            // every other language the scene's own active states are left as they are.
            if (LocalizationManager.CurrentLanguage == "Chinese")
            {
                _localizeHiddenObject.SetActive(false);
                _localizeShowObject.SetActive(true);
            }

            // The chained assignment gives all four button states the same sprite name, so the
            // button never changes look when hovered, pressed or disabled.
            _leaderboardButton.normalSprite = _leaderboardButton.hoverSprite =
                _leaderboardButton.pressedSprite = _leaderboardButton.disabledSprite = "t_bu_AndroidLeaderboards";
        }

        /// <summary>
        /// Restores the screen after a saved game is loaded. The score counter is redrawn, the
        /// pause overlay is made fully visible and the promo rotation moves one step. On a record
        /// run, the game-over best label is hidden and the crown blinks at a short 0.1 interval
        /// with its first child hidden.
        /// </summary>
        public void OnLoadGame()
        {
            SwitchPromoGames();
            _scoresLabel.SetText(Score);
            _pauseTweenAlpha.value = 1f;
            if (_bestScoresFlag)
            {
                _bestScoresGameOverLabel.GetComponent<UIWidget>().alpha = 0f;
                _crownBestScore.StartBlink(0.1f);
                _crownBestScore.transform.GetChild(0).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Does nothing unless GameController._gameIsRun is set. Going to the background during
        /// Game does the save work of OnPause without its animation or ads. Coming back while
        /// paused re-shows the pause overlay and hides the share menu.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (!GameController._gameIsRun)
                return;
            if (!pauseStatus)
            {
                if (_gameController.GameState == EGameState.Pause)
                {
                    _pauseTweenAlpha.value = 1f;
                    _guiAnimator.RunSaveGame();
                    _guiAnimator.RunSaveGame2();
                    ShareController.Instance.HideShareMenu();
                }
            }
            else
            {
                if (_gameController.GameState == EGameState.Game)
                {
                    // The state switches to Pause first, so that a later resume takes the
                    // pauseStatus == false branch above.
                    _gameController.GameState = EGameState.Pause;
                    SwitchPromoGames();
                    if (_bestScoresFlag)
                    {
                        StopBlinkShareElements();
                        // On a record run, Score is written to "BestScore" at once. The in-memory
                        // _bestScores is left unchanged until GameOver.
                        SavingData.SetData("BestScore", Score);
                        _bestScoresGameOverLabel.GetComponent<UIWidget>().alpha = 0f;
                        _bestScoresGameOverBlinkSprite.StartBlink();
                        _bestScoresGameOverLabel.SetText(_bestScores, true);
                    }

                    ShareController.Instance.ChangeTextureData();
                    // Stores the board so that it can be restored after the app comes back.
                    WorldManager.Instance.SaveField();
                }
            }
        }

        public void RebuildGUI()
        {
            _rootPanel.Refresh();
        }

        /// <summary>
        /// Starts a normal run. UpdateScore runs before the flag is cleared, so the labels are
        /// redrawn with the previous run's record state. _bestScoresFlag = false then arms the
        /// record celebration in AddScore again.
        /// </summary>
        public void StartGame()
        {
            HideCrossAds();
            _gameController.GameState = EGameState.Game;
            WorldManager.Instance.PlayGame();
            _bestScoresLabel.alpha = 1f;
            _recordScoresLabel.alpha = 0f;
            _shareButton.StopBlink();
            _bestScoresGameOverBlinkSprite.StopBlink();

            UpdateScore();
            _bestScoresFlag = false;
        }

        /// <summary>
        /// Same as StartGame but puts GameController into the Tutorial state. It leaves the cross
        /// ads, the best-score labels and the share button as they are.
        /// </summary>
        public void StartTutorial()
        {
            _bestScoresGameOverBlinkSprite.StopBlink();
            _gameController.GameState = EGameState.Tutorial;
            WorldManager.Instance.PlayGame();
            UpdateScore();
            _bestScoresFlag = false;
        }

        /// <summary>
        /// Best-score handling happens before UpdateScore, so the labels show the new best.
        /// Example: best 10, run ends at 14 with the flag set, so _bestScores becomes 14 and the
        /// label and share button blink.
        /// </summary>
        public void GameOver()
        {
            if (_bestScoresFlag)
            {
                _bestScores = Score;
                _bestScoresGameOverBlinkSprite.StartBlink();
                _shareButton.StartBlink();
            }

            // Shows how many coins are still needed for the next skin price, clamped at zero.
            // Price 100 with 30 coins gives "70"; with 120 coins it gives "0".
            if (SkinManagerNGUI.Instance.getPriceSkin() - _coins > 0)
            {
                _coinsOnBigButtonLabel.text = (SkinManagerNGUI.Instance.getPriceSkin() - _coins).ToString();
            }
            else
            {
                _coinsOnBigButtonLabel.text = "0";
            }

            UpdateScore();
            // Each game over moves the rate-screen promo rotation one step.
            SwitchPromoRateGames();
        }

        /// <summary>
        /// Stops the score fade and restores the counter's opacity. It then submits _bestScores to
        /// the leaderboard and saves it, so any best score set by GameOver is kept.
        /// </summary>
        public void Reset()
        {
            _scoresTweenAlpha.enabled = false;
            _scoresTweenAlpha.value = 1f;
            UpdateScore();

            SocialController.Instance.SubmitScore(_bestScores);
            SavingData.SetData("BestScore", _bestScores);
        }


        /// <summary>
        /// Scores count only in Game or Tutorial, so points that arrive in Pause or Menu are
        /// dropped.
        /// </summary>
        public void AddScore(int value)
        {
            if (MonoSingleton<GameController>.Instance.GameState == EGameState.Game ||
                MonoSingleton<GameController>.Instance.GameState == EGameState.Tutorial)
            {
                Score += value;
                UpdateScore();
                if (Score > _bestScores)
                {
                    // When no best score exists yet (0), the first point sets the flag straight
                    // away. This skips the sound and the blink on a player's first run.
                    if (_bestScores == 0)
                    {
                        _bestScoresFlag = true;
                    }

                    // The celebration fires once per run, because the flag stays set afterwards.
                    // Example: best 10, Score 9, AddScore(3) gives 12 > 10, so clip 9 plays and
                    // the flag is set; AddScore(1) then gives 13 and nothing fires.
                    if (!_bestScoresFlag)
                    {
                        SoundController.Instance.PlayClip(9);
                        // In a tutorial run only the sound plays. The share camera, the crown and
                        // the animator's best-score effect are skipped.
                        if (!_isTutorialGame)
                        {
                            _cameraShareButton.StartBlink(2f);
                            _crownBestScore.StartBlink(2f);
                            _guiAnimator.BestScore();
                        }

                        _bestScoresFlag = true;
                    }
                }
            }
        }


        /// <summary>
        /// Writes Score to the counter and both share labels. When Score exceeds _bestScores, it
        /// also saves Score as "BestScore". The best labels and the game-over label end up showing
        /// _bestScores, because the last two lines run in every case.
        /// </summary>
        public void UpdateScore()
        {
            _scoresLabel.SetText(Score);
            _sharedScoresLabel2.text = _sharedScoresLabel1.text = Score.ToString();
            if (Score > _bestScores)
            {
                _bestScoresLabel.text =
                _sharedBestScoresLabel.text = _sharedScoresLabel1.text;
                _bestScoresGameOverLabel.SetText(Score, _bestScoresFlag);
                SavingData.SetData("BestScore", Score);
            }

            _bestScoresLabel.text = _sharedBestScoresLabel.text = _bestScores.ToString();
            _bestScoresGameOverLabel.SetText(_bestScores, _bestScoresFlag);
        }


        /// <summary>
        /// Unlike GameOver, this remaining-coins value is not clamped. With price 100 and 120 coins
        /// the big button shows "-20" until the next GameOver.
        /// </summary>
        public void AddCoin(int value)
        {
            _coins += value;
            _coinsLabel.text = _coins.ToString();
            _coinsOnBigButtonLabel.text =(SkinManagerNGUI.Instance.getPriceSkin() - _coins).ToString();
            SavingData.SetData("Coins", _coins);
        }

        /// <summary>
        /// Ends the pause. On a record run the game-over best label becomes visible again. If
        /// OnExit was pressed, a game over starts instead of resuming, and _pausetoGameover is
        /// cleared so the next pause resumes normally.
        /// </summary>
        public void PauseOff()
        {
            if (_bestScoresFlag)
            {
                _bestScoresGameOverLabel.GetComponent<UIWidget>().alpha = 1f;
            }

            //continue press is here
            if (_pausetoGameover)
            {
                StartCoroutine(WorldManager.Instance.GameOverFromGUI(0f));
                _pausetoGameover = false;
            }
            else
            {
                _gameController.GameState = EGameState.Game;
            }
        }

        /// <summary>
        /// Deactivates every object in _noadsGameObjects.
        /// </summary>
        public void HideIAPButtons()
        {
            foreach (var noadsGameObject in _noadsGameObjects)
            {
                noadsGameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Set only by OnExit and read once by PauseOff, which chooses between resume and game
        /// over.
        /// </summary>
        private bool _pausetoGameover;

        /// <summary>
        /// Applies the palette for NightMode. Cameras, board, label and button sprites get their
        /// own colours, and _guiColor1 becomes the foreground colour used for all colourised items
        /// below. The label text comes from the key of the other mode, so with NightMode 0 it reads
        /// the night-mode key.
        /// </summary>
        public void SwitchNightMode()
        {
            if (NightMode == 0)
            {
                _nightModeLabel.text = ScriptLocalization.Get(_keyLocalizeNightMode);
                _nightModeButtonSprite.normalSprite = _nightSpriteName+"2";
                _nightModeSettingsButtonSprite.spriteName = _nightSpriteName;
                // Only the first two cameras are coloured, so _coloredCameras needs at least two
                // entries. ColorManager._guiColors needs at least four.
                _coloredCameras[0].backgroundColor = _coloredCameras[1].backgroundColor =
                    ColorManager.Instance._guiColors[0];
                _boardTutorialSprite.color = _boardSprite.color = ColorManager.Instance._guiColors[3];
                _guiColor1 = ColorManager.Instance._guiColors[1];
                _guiColor2 = ColorManager.Instance._guiColors[3];
            }
            else
            {
                _nightModeLabel.text = ScriptLocalization.Get(_keyLocalizeDayMode);
                _nightModeButtonSprite.normalSprite = _daySpriteName+"2";
                _nightModeSettingsButtonSprite.spriteName = _daySpriteName;
                _coloredCameras[0].backgroundColor = _coloredCameras[1].backgroundColor =
                    ColorManager.Instance._guiColors[2];
                _boardTutorialSprite.color = _boardSprite.color = ColorManager.Instance._guiColors[1];
                _guiColor1 = ColorManager.Instance._guiColors[0];
                _guiColor2 = ColorManager.Instance._guiColors[1];
            }

            foreach (var label in _colorizeLabels)
            {
                // The new colour keeps each label's own alpha, so faded labels stay faded after a
                // mode switch.
                label.color = new Color(_guiColor1.r, _guiColor1.g, _guiColor1.b, label.color.a);
            }

            foreach (var button in _colorizeButtons)
            {
                // The new Color is built before any assignment, so its alpha comes from the
                // button's defaultColor as it was before the switch.
                button.defaultColor = button.disabledColor =
                       button.pressed = button.hover = new Color(_guiColor1.r, _guiColor1.g, _guiColor1.b, button.defaultColor.a);
            }

            foreach (var sprite in _colorizeSprites)
            {
                sprite.color = new Color(_guiColor1.r, _guiColor1.g, _guiColor1.b, sprite.color.a);
            }

            // These items use the background colour of the first camera instead of the foreground,
            // so they contrast with the foreground. Here the alpha stays per sprite.
            foreach (var sprite in _colorizeNegativeSprites)
            {
                sprite.color = new Color(_coloredCameras[0].backgroundColor.r, _coloredCameras[0].backgroundColor.g,
                    _coloredCameras[0].backgroundColor.b, sprite.color.a);
            }

            foreach (var button in _colorizeNegativeButtons)
            {
                // These buttons take the camera colour including its alpha.
                button.disabledColor = button.defaultColor =
                    button.pressed = button.hover = _coloredCameras[0].backgroundColor;
            }
        }

        /// <summary>
        /// Waits 60% of the given clip length before picking a random skin. A 1.5 s clip gives a
        /// wait of 0.9 s.
        /// </summary>
        private IEnumerator SwitchToRandomSkin(float delay)
        {
            yield return new WaitForSeconds(delay * 0.6f);
            SkinManagerNGUI.Instance.SelectRandomSkin();
        }

        /// <summary>
        /// Activates every help object. It is called for non-tutorial runs in OnPlayButton and
        /// OnPlayFromShop.
        /// </summary>
        private void ShowHelp()
        {
            foreach (var helpGameObject in _helpGameObjects)
            {
                helpGameObject.SetActive(true);
            }
        }

        public void HideHelp()
        {
            foreach (var helpGameObject in _helpGameObjects)
            {
                helpGameObject.SetActive(false);
            }
        }

        /// <summary>
        /// True while the current run started as a tutorial. AddScore reads it to skip the visual
        /// record celebration.
        /// </summary>
        private bool _isTutorialGame;

        /// <summary>
        /// Cross ads and the top and bottom widgets are opposite states: one set is shown at alpha
        /// 1 while the other is hidden at alpha 0.
        /// </summary>
        public void ShowCrossAds()
        {
            _crossAds.alpha = 1f;
            _caprionTopWidget.alpha = 0f;
            _caprionBottomWidget.alpha = 0f;
        }

        public void HideCrossAds()
        {
            _crossAds.alpha = 0f;
            _caprionTopWidget.alpha = 1f;
            _caprionBottomWidget.alpha = 1f;
        }


        /// <summary>
        /// Alternates between the two pause promo objects on each call. With _promoGames starting
        /// false, the first call shows entry 1, the second shows entry 0, and so on.
        /// _promogamesObjects needs at least two entries.
        /// </summary>
        private void SwitchPromoGames()
        {
            if (_promoGames)
            {
                _promogamesObjects[0].SetActive(true);
                _promogamesObjects[1].SetActive(false);
            }
            else
            {
                _promogamesObjects[1].SetActive(true);
                _promogamesObjects[0].SetActive(false);
            }

            _promoGames = !_promoGames;
        }

        /// <summary>
        /// Same alternation as SwitchPromoGames, driven by GameOver, for _promoRatesObjects, which
        /// also needs two entries.
        /// </summary>
        private void SwitchPromoRateGames()
        {
            if (_promoRateGames)
            {
                _promoRatesObjects[0].SetActive(true);
                _promoRatesObjects[1].SetActive(false);
            }
            else
            {
                _promoRatesObjects[1].SetActive(true);
                _promoRatesObjects[0].SetActive(false);
            }

            _promoRateGames = !_promoRateGames;
        }

        public void StopBlinkShareElements()
        {
            _cameraShareButton.StopBlink();
            _crownBestScore.StopBlink();
        }

        /// <summary>
        /// Resets the score and starts the world. When saved "FirstRun" is 1, the run goes into the
        /// tutorial and help is hidden; otherwise help is shown with the normal play animation.
        /// </summary>
        public void OnPlayButton()
        {
            Score = 0;
            _scoresLabel.SetText(Score);
            WorldManager.Instance.StartGame();
            if (SavingData.GetData("FirstRun") == 1)
            {
                Tutorial.Instance.StartTutorial();
                _guiAnimator.FirstPlayGameNormal();
                HideHelp();
                _isTutorialGame = true;
            }
            else
            {
                ShowHelp();
                _guiAnimator.PlayGameNormal();
                _isTutorialGame = false;
            }
        }

        /// <summary>
        /// Same branching as OnPlayButton, but it uses the animator transitions that leave the
        /// shop.
        /// </summary>
        public void OnPlayFromShop()
        {
            Score = 0;
            _scoresLabel.SetText(Score);
            WorldManager.Instance.StartGame();
            if (SavingData.GetData("FirstRun") == 1)
            {
                Tutorial.Instance.StartTutorial();
                _guiAnimator.FirstPlayGameFromShop();
                HideHelp();
                _isTutorialGame = true;
            }
            else
            {
                ShowHelp();
                _guiAnimator.CloseShopPlayGame();
                _isTutorialGame = false;
            }
        }

        /// <summary>
        /// "FirstRun" is 1 while WorldManager.StartGame and Tutorial.StartTutorial run and is reset
        /// to 0 afterwards. Any read of it during those calls sees 1, and later OnPlayButton calls
        /// take the normal path.
        /// </summary>
        public void OnPlayTutorial()
        {
            Score = 0;
            _scoresLabel.SetText(Score);
            _isTutorialGame = true;
            SavingData.SetData("FirstRun", 1);
            WorldManager.Instance.StartGame();
            Tutorial.Instance.StartTutorial();
            _guiAnimator.PlayTutorial();
            HideHelp();
            SavingData.SetData("FirstRun", 0);
        }

        /// <summary>
        /// Counts consecutive OnReset calls that found a new skin available. It is cleared when
        /// none is available or when the shop route is taken.
        /// </summary>
        private int _counterAvailableNewSkin;

        public void OnReset()
        {
            // After four such resets in a row, the fifth call opens the shop through OnResetToShop
            // instead of the menu. Example: counter 4, so it is set to 0 and OnResetToShop runs.
            if (_counterAvailableNewSkin == 4)
            {
                _counterAvailableNewSkin = 0;
                OnResetToShop();
                return;
            }

            SkinManagerNGUI.Instance.IgnoreSkinCenterOnChild = true;
            _guiAnimator.ResetNormalToNormal();
            if (GUIGameOver.Instance.NewSkinAvailable)
            {
                _counterAvailableNewSkin++;
                _availableNewSkinTweenAlpha.Toggle();
                SkinManagerNGUI.Instance.PrepareNewSkinAfterGameOver();
                // The skin switch waits for 60% of the game-over-to-menu clip through
                // SwitchToRandomSkin, so it happens during the transition.
                StartCoroutine(SwitchToRandomSkin(_guiAnimator.ClipLength("06_GameOverToMenu")));
            }
            else
            {
                // When no skin is available, the counter is reset and the new-skin tween is
                // stopped with alpha 0.
                _counterAvailableNewSkin = 0;
                _availableNewSkinTweenAlpha.enabled = false;
                _availableNewSkinTweenAlpha.value = 0f;
            }

            _bestScoresFlag = false;
            _gameController.GameState = EGameState.Menu;
        }

        /// <summary>
        /// Leaves game over into the shop. When a new skin is available, it prepares that skin and
        /// switches to a random one during the game-over-to-shop clip, then returns to the Menu
        /// state.
        /// </summary>
        public void OnResetToShop()
        {
            SkinManagerNGUI.Instance.IgnoreSkinCenterOnChild = true;
            _guiAnimator.ResetNormalToShop();
            if (GUIGameOver.Instance.NewSkinAvailable)
            {
                _availableNewSkinTweenAlpha.Toggle();
                SkinManagerNGUI.Instance.PrepareNewSkinAfterGameOver();
                StartCoroutine(SwitchToRandomSkin(_guiAnimator.ClipLength("06_GameOverToShop")));
            }

            _bestScoresFlag = false;
            _gameController.GameState = EGameState.Menu;
        }

        [SerializeField] private TweenAlpha _pauseTweenAlpha;

        /// <summary>
        /// Only acts during Game, so pauses in Tutorial or Menu are ignored. It saves the field
        /// before the state becomes Pause, then starts the pause animation, shows an interstitial
        /// and rotates the promo objects.
        /// </summary>
        public void OnPause()
        {
            if (_gameController.GameState != EGameState.Game)
                return;
            if (_bestScoresFlag)
            {
                StopBlinkShareElements();
                _bestScoresGameOverLabel.GetComponent<UIWidget>().alpha = 0f;
                _bestScoresGameOverBlinkSprite.StartBlink();
                _bestScoresGameOverLabel.SetText(_bestScores, true);
            }

            WorldManager.Instance.SaveField();
            _gameController.GameState = EGameState.Pause;
            _guiAnimator.PauseOn();

            // Restarts the overlay fade from its beginning, so each pause plays the full fade-in.
            _pauseTweenAlpha.ResetToBeginning();
            _pauseTweenAlpha.PlayForward();
            AdsController.Instance.ShowInterstitial();
            SwitchPromoGames();
            // Any exception from the share texture update is discarded, so the pause still
            // completes.
            try
            {
                ShareController.Instance.ChangeTextureData();
            }
            catch (Exception)
            {
            }
        }

        public void OnContinue()
        {
            _guiAnimator.PauseOff();
        }

        /// <summary>
        /// Clears "SaveIsAvailable" and marks the pause to end in game over. The game over starts
        /// when PauseOff runs.
        /// </summary>
        public void OnExit()
        {
            SavingData.SetData("SaveIsAvailable", 0);
            _pausetoGameover = true;
            _guiAnimator.PauseOff();
        }

        public void OnOpenSettings()
        {
            _guiAnimator.OpenSettings();
        }

        public void OnCloseSettings()
        {
            _guiAnimator.CloseSettings();
        }

        /// <summary>
        /// With a new skin available, the skin is prepared and then switched to a random one after
        /// 60% of the open-shop clip. Otherwise the skin list is told to ignore centring on its
        /// child.
        /// </summary>
        public void OnOpenShop()
        {
            if (GUIGameOver.Instance.NewSkinAvailable)
            {
                SkinManagerNGUI.Instance.PrepareNewSkinAfterGameOver();
                StartCoroutine(SwitchToRandomSkin(_guiAnimator.ClipLength("09_OpenShop")));
            }
            else
            {
                SkinManagerNGUI.Instance.IgnoreSkinCenterOnChild = true;
            }

            _guiAnimator.OpenShop();
        }

        /// <summary>
        /// Leaves the new-skin indicator running only while a new skin is still available.
        /// </summary>
        public void OnCloseShop()
        {
            if (!GUIGameOver.Instance.NewSkinAvailable)
            {
                _availableNewSkinTweenAlpha.enabled = false;
                _availableNewSkinTweenAlpha.value = 0f;
            }

            SkinManagerNGUI.Instance.CloseSkinMenu();
            _guiAnimator.CloseShop();
        }

        public void OnTakeScreenshot()
        {
        }

        public void OnGetPresent()
        {
            _guiAnimator.Present();
        }

        public void OnPresentForVideo()
        {
            _guiAnimator.PresentForVideo();
        }

        public void OnClosePresent()
        {
            _guiAnimator.CloseAfterPresent();
        }

        public void OnCloseSpinner()
        {
            _guiAnimator.SpinnerToNormal();
        }

        /// <summary>
        /// Flips between 0 and 1 and saves the value before redrawing. Any other stored value
        /// becomes 1 on the first toggle.
        /// </summary>
        public void OnSwitchNightMode()
        {
            NightMode = NightMode == 1 ? 0 : 1;
            SavingData.SetData("NightMode", NightMode);
            SwitchNightMode();
        }

        public void OnFacebook()
        {
            // Passes the Facebook app package and a facewebmodal address built from
            // URLS.Instance.PUBLISHER_FB to the native Android layer.
            NativeAndroid.Instance.RequestOpenFacebook(null, "com.facebook.katana",
                "fb://facewebmodal/f?href=" + URLS.Instance.PUBLISHER_FB);
        }

        public void OnRemoveAds()
        {
            IAPController.Instance.NoAds();
        }

        public void OnRestorePurshase()
        {
            IAPController.Instance.RestoreTransactions();
        }

        public void OnRateApp()
        {
            NativeAndroid.Instance.RateApp();
        }

        public void OnLeaderboard()
        {
            SocialController.Instance.ShowLeaderboard();
        }

        public void OnOpenOtherGameHop()
        {
            NativeAndroid.Instance.OpenOtherAppsHop();
        }

        public void OnOpenOtherGameTurn()
        {
            NativeAndroid.Instance.OpenOtherAppsTurn();
        }

        /// <summary>
        /// Only acts when GameController._testBuild is set. It then starts an immediate game over
        /// without delay.
        /// </summary>
        public void OnDebugGameOver()
        {
            if (!_gameController._testBuild)
                return;
            StartCoroutine(WorldManager.Instance.GameOverFromGUI(0f));
        }

        /// <summary>
        /// Alternating flags for SwitchPromoGames and SwitchPromoRateGames. Both start false and
        /// flip on every call.
        /// </summary>
        private bool _promoGames, _promoRateGames;
    }
}
