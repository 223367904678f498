/*
 * Decides at each game over which ad to show and which buttons fill the three big-button slots,
 * using counters that tick once per game over. The turn and hop counters count down and are saved
 * through SavingData, while the interstitial, promo, gift and share counters live only in memory.
 * Init must run first to fetch the controllers and load saved state. GameOver then shows at most
 * one of cross ads, the hop panel, an interstitial or the rate menu, fills slots 2, 1 and 0, saves
 * the countdowns and plays the game-over animation.
 */
using HeavyDutyInspector;
using System;
using System.Collections;
using UnityEngine;

namespace Obnerix
{
public class GUIGameOver : MonoSingleton<GUIGameOver> {

    [SerializeField, ComplexHeader("Трансформы, геймобжекты, префабы", Style.Line, Alignment.Center, ColorEnum.Blue, ColorEnum.Blue)]
    [Comment("Слоты для больших кнопок", CommentType.Info)]
    Transform[] _bbSlots;
    [SerializeField, Comment("Парент для кнопок которые не на экране", CommentType.Info)]
    Transform _bbReserveParent;
    [Comment("Большие кнопки", CommentType.Info)]
    [SerializeField]
    Transform _bbVideoReward;
    [SerializeField]
    Transform _bbSpinnerFree;
    [SerializeField]
    Transform _bbSpinnerVideo;
    [SerializeField]
    Transform _bbPresent;
    [SerializeField]
    Transform _bbPresentVideo;
    [SerializeField]
    Transform _bbRateGame;
    [SerializeField]
    Transform _bbShareRecord;
    [SerializeField]
    Transform _bbShareEarn;
    [SerializeField]
    Transform _bbNewSkinCounter;
    [SerializeField]
    Transform _bbNewSkin;

    [SerializeField, Comment("Геймобжект хоп рекламы", CommentType.Info)]
    TweenAlpha _taPanelHop;
    [SerializeField]
    TweenScale _taHopCloseButton;

    [SerializeField]
    int _interstitialCounter;
    int _promoCounter;
    int _giftCounter;
    [SerializeField]
    int _shareCounter;
    [SerializeField]
    int _shareRewardCounter;
    int _hopCounter;
    int _turnCounter;
    GameController _gameController;
    GUIController _guiController;
    GUIAnimator _guiAnimator;
    /// <summary>
    /// Flips on every game over, so slot 2 alternates between the video reward and a spinner
    /// button, starting with the video reward.
    /// </summary>
    bool _videoRewardType;

    [SerializeField, ComplexHeader("Настройки геймовера", Style.Line, Alignment.Center, ColorEnum.Green, ColorEnum.Green)]
    [Comment("Частота появления межстранички", CommentType.Info)]
    int _interstitialPeriod = 4;
    [SerializeField, Comment("Частота появления промо", CommentType.Info)]
    int _promoPeriod = 3;
    [SerializeField, Comment("Частота появления подарка", CommentType.Info)]
    int _giftPeriod = 5;
    [SerializeField, Comment("Частота появления шаринга", CommentType.Info)]
    int _sharePeriod = 10;
    [SerializeField, Comment("Частота появления шаринга за вознаграждение внутри простого шаринга", CommentType.Info)]
    int _shareRewardPeriod = 3;
    [SerializeField, Comment("Частота появления хоп-рекламы", CommentType.Info)]
    int _hopFirstShow = 5;
    [SerializeField]
    int _hopPeriod = 5;
    [SerializeField, Comment("Частота появления турн-рекламы", CommentType.Info)]
    int _turnFirstShow = 5;
    [SerializeField]
    int _turnPeriod = 5;

    [SerializeField, ComplexHeader("Дебажные данные", Style.Line, Alignment.Center, ColorEnum.Red, ColorEnum.Red)]
    TweenAlpha _taDebugPromo;
    [SerializeField]
    TweenAlpha _taDebugInterstetial;

    bool _firstRun;
    bool _spinnerIsUse;
    Transform _oldButtonInSlot;
    /// <summary>
    /// Set when the hop panel or rate menu is shown, and keeps the promo square from showing in the
    /// same game over.
    /// </summary>
    bool _hideKetchappSquare;

    public bool NewSkinAvailable { get; set; }

    public override void Init() {
        base.Init();
        _gameController = MonoSingleton<GameController>.Instance;
        _guiController = MonoSingleton<GUIController>.Instance;
        _guiAnimator = MonoSingleton<GUIAnimator>.Instance;
        _spinnerIsUse = SavingData.GetData("SpinnerIsUse") == 1;

        _firstRun = SavingData.GetData("FirstRun") == 1;
        if (_firstRun) {
            SavingData.SetData("HopAds", _hopFirstShow);
            SavingData.SetData("TurnAds", _turnFirstShow);
        }

        _hopCounter = SavingData.GetData("HopAds");
        _turnCounter = SavingData.GetData("TurnAds");

        if (_firstRun) {
            // With the default periods, these first-run seeds make the present appear on the third
            // game over and the share button on the second if no new skin is pending. That first
            // share can offer the reward because the reward counter starts already due.
            _giftCounter = 2;
            _shareCounter = _sharePeriod - 2;
            _shareRewardCounter = _shareRewardPeriod;
        }
        // Starting at the period makes the first game over after Init show an interstitial, unless
        // the turn or hop branch takes that game over.
        _interstitialCounter = _interstitialPeriod;
    }

    public void GameOver(bool afterContinue, bool showInterstetial = true) {

        _hideKetchappSquare = false;

        // Turn has priority, and hop only counts down when turn has not expired. With both
        // starting at 5, game over 5 shows cross ads and game over 6 shows the hop panel, because
        // hop was not decremented on the fifth.
        _turnCounter--;
        if (_turnCounter <= 0) {
            _turnCounter = _turnPeriod;
            SavingData.SetData("TurnAds", _turnCounter);
            MonoSingleton<GUIController>.Instance.ShowCrossAds();
        } else {

            _hopCounter--;
            if (_hopCounter <= 0) {
                _hopCounter = _hopPeriod;
                SavingData.SetData("HopAds", _hopCounter);
                // With no-ads purchased, the countdown still resets but nothing is shown and the
                // promo square is not blocked.
                if(!IAPController.NoAdsPurchased) {
                    _hideKetchappSquare = true;
                    MonoSingleton<AdsController>.Instance.KetchappSquareHide();
                    ShowHopAds();
                }
            } else {
                // When showInterstetial is false the count does not advance, but an interstitial
                // that is already due still shows.
                if (showInterstetial) {
                    _interstitialCounter++;
                }
                if (_interstitialCounter >= _interstitialPeriod) {
                    StartCoroutine(ShowInterstetial());
                    _interstitialCounter = 0;
                } else if (MonoSingleton<RateApp>.Instance.CheckRateApp()) {
                    MonoSingleton<RateApp>.Instance.ShowMenu();
                    _hideKetchappSquare = true;
                }
            }

        }

        // The promo counter is not reset while blocked, so with period 3 a blocked third game over
        // leaves it at 3 and the next unblocked game over shows the square.
        _promoCounter++;
        if (_promoCounter >= _promoPeriod) {

            if (!_hideKetchappSquare) {
                _promoCounter = 0;
                StartCoroutine(ShowKetchappPromo());
            }
        }

        if (!_videoRewardType) {
            PlaceButtonOnSlot(_bbSlots[2], _bbVideoReward);
        } else {
            if (!_spinnerIsUse) {
                PlaceButtonOnSlot(_bbSlots[2], _bbSpinnerFree);
            } else {
                PlaceButtonOnSlot(_bbSlots[2], _bbSpinnerVideo);
            }
        }
        _videoRewardType = !_videoRewardType;

        _giftCounter++;
        if (_giftCounter >= _giftPeriod) {
            _giftCounter = 0;
            if (_firstRun) {
                _firstRun = false;
                SavingData.SetData("FirstRun", _firstRun ? 1 : 0);
            }
            //вставить подарок
            PlaceButtonOnSlot(_bbSlots[1], _bbPresent);
        } else {
            //вставить звезды
            PlaceButtonOnSlot(_bbSlots[1], _bbRateGame);
        }

        // A pending new skin takes slot 0 and pauses the share count.
        if (MonoSingleton<SkinManagerNGUI>.Instance.CheckNewSkin()) {
            NewSkinAvailable = true;
            PlaceButtonOnSlot(_bbSlots[0], _bbNewSkin);
        } else {
            NewSkinAvailable = false;
            _shareCounter++;
            if (_shareCounter >= _sharePeriod) {
                _shareCounter = 0;
                _shareRewardCounter++;
                // With the default periods, the share button comes every tenth game over without a
                // new skin. Every third of those offers the reward version, unless all skins are
                // open or the GUI controller reports a record.
                if (!MonoSingleton<SkinManagerNGUI>.Instance.OpenAllSkins() &&
                    _shareRewardCounter >= _shareRewardPeriod &&
                    !_guiController.IsRecord) {
                    _shareRewardCounter = 0;
                    PlaceButtonOnSlot(_bbSlots[0], _bbShareEarn);
                } else {
                    PlaceButtonOnSlot(_bbSlots[0], _bbShareRecord);
                }
            } else
            {
                PlaceButtonOnSlot(_bbSlots[0], _bbNewSkinCounter);
            }
        }

        SavingData.SetData("HopAds", _hopCounter);
        SavingData.SetData("TurnAds", _turnCounter);

        if (afterContinue) {
            _guiAnimator.GameOverNormal();
        } else {
            _guiAnimator.GameOverNoContinue();
        }
    }

    public void ShowHopAds() {
        _taPanelHop.gameObject.SetActive(true);
        _taPanelHop.ResetToBeginning();
        _taPanelHop.PlayForward();
        _taHopCloseButton.ResetToBeginning();
        _taHopCloseButton.PlayForward();
        // Sound is muted only if it was on, and SwitchSound turns it back on after the length of
        // the "05_GameOver" clip; if sound was off, it stays off.
        if (MonoSingleton<SoundController>.Instance.SoundEnabled) {
            MonoSingleton<SoundController>.Instance.SoundEnabled = false;
            Invoke("SwitchSound", MonoSingleton<GUIAnimator>.Instance.ClipLength("05_GameOver"));
        }
    }

    public void OnOpenHophophop() {
        _taPanelHop.gameObject.SetActive(false);
    }

    public void OnCloseHophophop() {
        _taPanelHop.gameObject.SetActive(false);
    }

    IEnumerator ShowInterstetial() {
        yield return new WaitForSeconds(0.3f);
        try {
            MonoSingleton<AdsController>.Instance.ShowInterstitial();
        } catch (Exception) {

        }
    }

    IEnumerator ShowKetchappPromo() {
        yield return new WaitForSeconds(0.8f);
        MonoSingleton<AdsController>.Instance.KetchappSquareShow();
    }

    public void CloseInterstetial() {
    }

    /// <summary>
    /// Restarts the interstitial count, gives back one promo tick, and raises the hop and turn
    /// countdowns to at least 4 and 6. Only the values it raises are saved, and higher values are
    /// kept.
    /// </summary>
    public void ResetInterstetialCounter() {
        _interstitialCounter = 0;
        _promoCounter--;

        if (_hopCounter < 4) {
            _hopCounter = 4;
            SavingData.SetData("HopAds", _hopCounter);
        }
        if (_turnCounter < 6) {
            _turnCounter = 6;
            SavingData.SetData("TurnAds", _turnCounter);
        }
    }

    public void ReplaceNewSkinButton() {
        if (MonoSingleton<SkinManagerNGUI>.Instance.CheckNewSkin()) {
            NewSkinAvailable = true;
            PlaceButtonOnSlot(_bbSlots[0], _bbNewSkin);
        }
    }

    public void ReplacePresentButtons() {
        PlaceButtonOnSlot(_bbSlots[1], _bbPresentVideo);
    }

    public void ReplaceSpinnerButtons() {
        PlaceButtonOnSlot(_bbSlots[2], _bbSpinnerVideo);
        _spinnerIsUse = true;
    }

    /// <summary>
    /// Only the slot's first child is moved out, to the reserve parent at its origin; the new
    /// button is then parented at unit scale and origin. Placing a button that is already in the
    /// slot moves it out and straight back.
    /// </summary>
    void PlaceButtonOnSlot(Transform slot, Transform button) {
        if (slot.childCount > 0) {
            _oldButtonInSlot = slot.GetChild(0);
            _oldButtonInSlot.parent = _bbReserveParent;
            _oldButtonInSlot.localPosition = Vector3.zero;
        }
        button.parent = slot;
        button.localScale = Vector3.one;
        button.localPosition = Vector3.zero;
    }

    /// <summary>
    /// The slot must hold a child, since GetChild(0) throws on an empty slot. Unlike
    /// PlaceButtonOnSlot, this leaves the slot empty.
    /// </summary>
    public void FreeSlot(int numberSlot) {
        _oldButtonInSlot = _bbSlots[numberSlot].GetChild(0);
        _oldButtonInSlot.parent = _bbReserveParent;
        _oldButtonInSlot.localPosition = Vector3.zero;
    }

    void SwitchSound() {
        MonoSingleton<SoundController>.Instance.SoundEnabled = true;
    }

    /// <summary>
    /// With -1 and a period of 4, the fifth game over that advances the count is the first to show
    /// an interstitial.
    /// </summary>
    public void OnLoadGame() {
        _interstitialCounter = -1;
    }
}
}
