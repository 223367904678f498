/*
 * Runs an NGUI skin shop: it builds one scrollable tile per skin plus a final "random" tile,
 * tracks which skins are open, and lets the player buy, select or unlock skins. The saved skin
 * data is read once after a delay in PostInitialize, and that must finish before any selection
 * method runs. When the scroll view centers a tile, ManualCenterOnChildSkin decides which button
 * set to show. The choices are the play button for open skins and the random tile, the special
 * button for a locked special skin, or the lock/reward/spinner buttons for other locked skins.
 * SelectSkin, OpenNewSkin and the special-button path write the result back to saved data and to
 * WorldManager. A tile's index is its GameObject name, and _currentSkin, _numberCurrentSkin and
 * _numberOldSkin carry the state between these calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using HeavyDutyInspector;

namespace Obnerix {

    public class SkinManagerNGUI : MonoSingleton<SkinManagerNGUI> {
        /// <summary>
        /// While true, ManualCenterOnChildSkin only remembers the centered tile and does nothing
        /// else; startup, SelectOldSkin and the random-skin jump set it so that programmatic
        /// centering shows no buttons and plays no sound.
        /// </summary>
        public bool IgnoreSkinCenterOnChild { get; set; }
        public bool IsSpinnerButton { get; set; }
        public bool _soundEnabledOnCenterOfChild { get; set; }

        [SerializeField]
        [Comment("Стиль кролла скинов (отмечен - зацикленный, не отмечен - от начала к концу)", CommentType.Info)]
        private bool _wrapMode = false;


        //=== скины
        [SerializeField]
        [ComplexHeader("Префабы и объекты", Style.Box, Alignment.Center, ColorEnum.White, ColorEnum.Blue)]
        private Transform _skinClone = null;
        [SerializeField]
        private Transform _skinParent = null;
        private UICenterOnChild _centerOnChild = null;
        private UIScrollView _scrollView = null;

        [Comment("Формат названия скинов \n по умолчанию {0}-1", CommentType.Info)]
        [SerializeField]
        [ComplexHeader("Данные по скинам", Style.Box, Alignment.Center, ColorEnum.White, ColorEnum.Yellow)]
        private string formatName = "{0}-1";
        [SerializeField]
        private TweenAlpha _taPlayButton = null;
        [SerializeField]
        private TweenAlpha _taSpecialButton = null;
        private UIButton _spriteBodySpecialButton;
        private UISprite _spriteSpecialButton;
        private UILabel _localizeSpecialButton;
        [SerializeField]
        private TweenAlpha _taLockButton = null;
        private UISprite _unlockNewSkinButton;
        private UIWidget _rewardVideoButton;
        private UIWidget _spinnerVideoButton;
        [SerializeField]
        private TweenAlpha _taSkinInfo = null;
        [SerializeField]
        private UILabel _skinInfoProgressLabel = null;
        [SerializeField]
        private UILabel _randomSkinLabel = null;
        [SerializeField]
        private UITexture[] _previewSprites = null;

        [Comment("Стоимость скинов", CommentType.Info)]
        [SerializeField]
        private int _priceForAllSkins = 100;

        [SerializeField]
        [ComplexHeader("Спец кнопки", Style.Box, Alignment.Center, ColorEnum.White, ColorEnum.Green)]
        [Comment("Порядковые номера спец кнопок (начинается с 0)", CommentType.Info)]
        public int[] _specialButtonsNumber; //порядковые номера спец кнопок
        [Comment("Ссылки которые будут открывать спецкнопки", CommentType.Info)]
        [SerializeField]
        private string[] _specialButtonsURL; //ссылки которые будут открывать
        [Comment("Ключи локализаций для названия спецкнопок", CommentType.Info)]
        [SerializeField]
        private string[] _specialButtonsLocalizeKey; //ключи локализаций
        [SerializeField]
        [Comment("Имена спрайтов для спецкнопок", CommentType.Info)]
        private string[] _specialButtonsSpriteNames; //имена спрайтов для спецкнопок
        [Comment("Имена спрайтов для скинов спецкнопок", CommentType.Info)]
        [SerializeField]
        private string[] _specialButtonsSkinSpriteNames; //имена спрайтов для спецкнопок
        [Comment("Цвета спецкнопок в скинах", CommentType.Info)]
        public Color[] _specialButtonColors; //цвета спецкнопок в скинах
        public SpecialButton[] _specialButtons;
         
        [SerializeField]
        [Comment("Названия скинов", CommentType.Info)] //названия скинов
        private List<string> skinNames = null;
        [SerializeField]
        [ReorderableList(true)]
        [Comment("Порядок расположения скинов в магазине", CommentType.Info)]  //порядок расположения скинов в магазине
        private List<int> _skinsOrder = null;
        [SerializeField]
        private List<int> skinPrices = null; //цены на скины
        [SerializeField]
        [ReorderableList(true)]
        [Comment("Текстуры скинов", CommentType.Info)]
        private List<Texture> _skinTextures = null;

        /// <summary>
        /// Holds _totalSkins + 1 entries; the last one, at index _totalSkins, is the random tile
        /// rather than a real skin.
        /// </summary>
        private Transform[] _transformSkins = null;


        private int _totalSkins = 0;
        /// <summary>
        /// One entry per skin, 1 for open and 0 for locked, parsed from the comma-separated saved
        /// string and written back by getFormattingOpenSkins.
        /// </summary>
        private int[] _openSkins = null;
        private int _openSkinsCounter = 0;
        private int _openSpecialSkins = 0;
        private int _currentSkin = 0;
        private int _currentShareSkin = 0;
        private int _startPage = 0;

        private TweenScale _oldSkinTweenScale = null;


        /// <summary>
        /// Index of the tile centered most recently; OpenNewSkin buys this index, because centering
        /// a locked tile does not change _currentSkin.
        /// </summary>
        private int _numberCurrentSkin = -1;
        /// <summary>
        /// Previous centered index; ManualCenterOnChildSkin skips its button and sound work when
        /// the new index equals it, and -1 forces the next centering to count as a change.
        /// </summary>
        private int _numberOldSkin = -1;

        private bool scrollInMove = false;

        [SerializeField]
        private UIPanel _colliderPanel = null;


        private GameObject _lastSkinGameObject = null;

        private int _oldWrapIndex = 0;


        /// <summary>
        /// Skin index of the special skin whose link was just opened; ResultUpdateSpecialButton
        /// treats 0 as "nothing pending" and resets it to 0 after handling.
        /// </summary>
        private int _numberSpecialButton = -1;
        private int _numberSpecialButtonInList = -1;
        private int numberOpenSkin = -1;

        #region new skins

        /// <summary>
        /// Draw pool for getOpenRandomSkinNumber: each open skin is removed when drawn, and the
        /// pool is refilled only once it is empty.
        /// </summary>
        private List<int> _poolOpenSkins = null;
        private int _lastNumberRandomSkin = -1;

        #endregion

        public override void Init() {
            base.Init();

            StartCoroutine(PostInitialize());
        }


        /// <summary>
        /// The order of steps matters here: saved data is read first, the open list must exist
        /// before tiles are built, and tiles must exist before they can be centered. Callbacks stay
        /// ignored from the start until one second after the first CenterOn.
        /// </summary>
        private IEnumerator PostInitialize() {
            IgnoreSkinCenterOnChild = true;
            yield return new WaitForSeconds(1f);

            _poolOpenSkins = new List<int>();

            _totalSkins = SavingData.GetData("TotalSkins");

            GenerateListOpenSkins();

            _currentSkin = SavingData.GetData("CurrentSkin");

            numberOpenSkin = -1;


            _specialButtons = new SpecialButton[_specialButtonsNumber.Length];

            _spriteBodySpecialButton = _taSpecialButton.transform.GetChild(0).GetComponent<UIButton>();
            _spriteSpecialButton = _taSpecialButton.transform.GetChild(0).GetChild(0).GetComponent<UISprite>();
            _localizeSpecialButton = _taSpecialButton.transform.GetChild(0).GetChild(1).GetComponent<UILabel>();
            _unlockNewSkinButton = _taLockButton.transform.GetChild(0).GetComponent<UISprite>();
            _rewardVideoButton = _taLockButton.transform.GetChild(1).GetComponent<UIWidget>();
            _spinnerVideoButton = _taLockButton.transform.GetChild(2).GetComponent<UIWidget>();

            GenerateListSkins();


            // A saved CurrentSkin equal to _totalSkins means the random tile was chosen, so a real
            // open skin is drawn for WorldManager; anything past the range falls back to skin 0.
            int skinNumber = _currentSkin == _totalSkins ? getOpenRandomSkinNumber() : _currentSkin;

            if (skinNumber >= _totalSkins) {
                skinNumber = 0;
            }
          
            // formatName is applied twice: for example with "{0}-1", GetSpriteName gives the
            // stored name plus "-1", three characters from index 5 are cut out, and "-1" is
            // appended again. Formatted names therefore need at least 8 characters.
            MonoSingleton<WorldManager>.Instance.SkinName = string.Format(formatName, GetSpriteName(skinNumber).Substring(5, 3));
            MonoSingleton<WorldManager>.Instance.SkinNumber = skinNumber;

            _scrollView = _skinParent.parent.GetComponent<UIScrollView>();
            _scrollView.onStoppedMoving += StoppedMoving;
            _centerOnChild = _skinParent.GetComponent<UICenterOnChild>();

            yield return new WaitForSeconds(0.7f);
            _centerOnChild.CenterOn(_transformSkins[_currentSkin]);
            _lastSkinGameObject = _transformSkins[_currentSkin].gameObject;


            _randomSkinLabel.alpha = 0;

            yield return new WaitForSeconds(1f);

            IgnoreSkinCenterOnChild = false;

            // Clearing the previous index makes the first real centering callback take the full
            // button-update path.
            _numberOldSkin = -1;
        }




        /// <summary>
        /// Splits the saved string by commas and stores each value at the matching index. The
        /// string may have fewer entries than _totalSkins, leaving the rest at 0, but not more.
        /// _openSkinsCounter is only incremented here, so callers that rebuild the list reset it
        /// first.
        /// </summary>
        private void GenerateListOpenSkins() {
            _openSkins = new int[_totalSkins];

            string[] temporaryOpenSkins = EncryptedPlayerPrefs.GetString("OpenSkins").Split(','); //string массив

            for (int i = 0; i < temporaryOpenSkins.Length; i++) {
                _openSkins[i] = int.Parse(temporaryOpenSkins[i]);

                if (_openSkins[i] == 1) {
                    _openSkinsCounter++;
                }
            }

            // Without wrap mode the wrap content is limited to real indices 0 to _totalSkins - 1.
            if (!_wrapMode) {
                _skinParent.GetComponent<UIWrapContent>().maxIndex = _totalSkins - 1;
            }
        }



        /// <summary>
        /// Each tile is a copy of _skinClone where child 0 is the skin texture and child 1 is an
        /// overlay sprite; an active child 1 is what later code reads as "still locked". Names are
        /// two-digit indices such as "07", so SortAlphabetically orders tiles by index only while
        /// indices stay below 100.
        /// </summary>
        private void GenerateListSkins() {
            _transformSkins = new Transform[_totalSkins + 1];

            for (int i = 0; i < _totalSkins; i++) {

                Transform skin = Instantiate(_skinClone);
                skin.name = i.ToString("00");
                skin.parent = _skinParent;
                skin.localScale = Vector3.one;

                bool result = false;
                // For a skin listed in _specialButtonsNumber, the saved "SpecialSkin{i}" flag
                // decides between a flickering locked tile and an already-unlocked one. The
                // parallel arrays (colors, sprite names, URLs, keys) are indexed by the same j and
                // must be at least as long as _specialButtonsNumber.
                for (int j = 0; j < _specialButtonsNumber.Length; j++) {
                    if (_specialButtonsNumber[j] == i) {
                        if (SavingData.GetData(string.Format("{0}{1}", "SpecialSkin", i), 0) == 0) {
                            skin.GetChild(0).GetComponent<ColorizeObjectNGUI>()._flicker[0] = _specialButtonColors[j];
                            skin.GetChild(0).GetComponent<UITexture>().mainTexture = GetSkinTexture(i);
                            skin.GetChild(0).GetComponent<ColorizeObjectNGUI>().StartColorCoroutine();
                            skin.GetChild(1).GetComponent<UISprite>().spriteName = _specialButtonsSkinSpriteNames[j];
                            skin.GetChild(1).GetComponent<UISprite>().color = Color.white;


                            // number equal to the skin index marks a special skin that is still
                            // locked; the unlocked branch below stores number = -1, and several
                            // methods test for that value.
                            SpecialButton special = new SpecialButton {
                                number = i,
                                idSkin = i,
                                id = j,
                                openURL = _specialButtonsURL[j],
                                localizeKey = _specialButtonsLocalizeKey[j],
                                spriteName = _specialButtonsSpriteNames[j]
                            };

                            _specialButtons[j] = special;

                            // Tapping this locked special tile calls SelectSkinFromButton, which
                            // removes this handler after the first tap.
                            EventDelegate.Add(skin.GetComponent<UIButton>().onClick, SelectSkinFromButton);
                        } else {
                            _openSpecialSkins++;

                            skin.GetChild(0).GetComponent<UITexture>().mainTexture = GetSkinTexture(i);
                            skin.GetChild(0).GetComponent<UITexture>().color = MonoSingleton<ColorManager>.Instance._skinsInShop[(int)ESkinState.Buyed];


                            skin.GetChild(1).gameObject.SetActive(false);

                            SpecialButton special = new SpecialButton {
                                id = j,
                                idSkin = i,
                                number = -1
                            };

                            _specialButtons[j] = special;
                        }

                        result = true;
                        break;
                    }
                }

                // Ordinary skins take their look only from _openSkins: open ones get the bought
                // color and lose the overlay, locked ones get the disabled color and keep it.
                if (!result) {
                    skin.GetChild(0).GetComponent<UITexture>().mainTexture = GetSkinTexture(i);

                    if (_openSkins[i] == 1) {
                        skin.GetChild(0).GetComponent<UITexture>().color = MonoSingleton<ColorManager>.Instance._skinsInShop[(int)ESkinState.Buyed];
                        skin.GetChild(1).gameObject.SetActive(false);
                    } else {
                        skin.GetChild(0).GetComponent<UITexture>().color = MonoSingleton<ColorManager>.Instance._skinsInShop[(int)ESkinState.Disable];
                    }
                }




                _transformSkins[i] = skin;
            }

            // The extra random tile reuses the last texture in _skinTextures and always looks
            // bought, so it is handled like an open skin.
            Transform skin2 = Instantiate(_skinClone);
            skin2.name = _totalSkins.ToString("00");
            skin2.parent = _skinParent;
            skin2.localScale = Vector3.one;

            skin2.GetChild(0).GetComponent<UITexture>().mainTexture = GetSkinTexture(_skinTextures.Count - 1);
            skin2.GetChild(0).GetComponent<UITexture>().color = MonoSingleton<ColorManager>.Instance._skinsInShop[(int)ESkinState.Buyed];
            skin2.GetChild(1).gameObject.SetActive(false);

            _transformSkins[_totalSkins] = skin2;

            _skinParent.GetComponent<UIWrapContent>().SortAlphabetically();
            _skinParent.GetComponent<UIWrapContent>().WrapContent();
        }



        /// <summary>
        /// Maps a shop position through _skinsOrder to an entry of skinNames and formats it with
        /// formatName; positions past _skinsOrder fall back to position 0.
        /// </summary>
        public string GetSpriteName(int number) {
            if (number >= _skinsOrder.Count) {
                number = 0;
            }

            return string.Format(formatName, skinNames[_skinsOrder[number]]);
        }


        public void CenterOnChildSkin() {
            _centerOnChild.CenterOn(_transformSkins[_currentSkin]);
        }

        /// <summary>
        /// Without manualCenter, and with enough coins for a locked skin, this jumps to a random
        /// locked skin and shows the unlock button. Callbacks are re-enabled after one second, and
        /// the last centered tile is then replayed. Otherwise callbacks are re-enabled at once and
        /// the replay happens directly.
        /// </summary>
        public void CenterOnChildSkinAfterAnimation(bool manualCenter = false) {
            if (!manualCenter && CheckNewSkin()) {
                SelectRandomSkin();
                _taPlayButton.PlayReverse();
                _taSpecialButton.value = 0f;
                _taLockButton.value = 1f;
                SwitchBigButtons();
                SetInfoSkin(int.Parse(_centerOnChild.centeredObject.name));
                _randomSkinLabel.alpha = 0f;
                _skinInfoProgressLabel.alpha = 1f;

                StartCoroutine(SettingsAfterCenterOnChild());
            } else {
                IgnoreSkinCenterOnChild = false;
                ManualCenterOnChildSkin(_lastSkinGameObject);
            }
        }


        private IEnumerator SettingsAfterCenterOnChild() {
            yield return new WaitForSeconds(1f);
            IgnoreSkinCenterOnChild = false;
            ManualCenterOnChildSkin(_lastSkinGameObject);
        }




        /// <summary>
        /// Only reacts while the game is in the Menu state. The centered object is remembered even
        /// when callbacks are ignored, so CenterOnChildSkinAfterAnimation can replay it later.
        /// </summary>
        public void ManualCenterOnChildSkin(GameObject go) {
            // Outside the menu the call is dropped completely, so _lastSkinGameObject does not
            // change either.
            if (MonoSingleton<GameController>.Instance.GameState != EGameState.Menu) {
                return;
            }

            _lastSkinGameObject = go;

            if (IgnoreSkinCenterOnChild) {
                return;
            }

            SpecialButton special;

            _numberCurrentSkin = int.Parse(go.name);

            if (_numberOldSkin != _numberCurrentSkin) {
                MonoSingleton<SoundController>.Instance.PlayOneShotClip(10, 1);
               
                // The random tile shows the play button and the random label, and previews texture
                // 0.
                if (_numberCurrentSkin == _totalSkins) {
                    _taPlayButton.PlayForward();
                    _taSpecialButton.value = 0f;
                    _taLockButton.value = 0f;
                    _randomSkinLabel.alpha = 1f;
                    _skinInfoProgressLabel.alpha = 0f;
                    _rewardVideoButton.alpha = 0f;
                    _spinnerVideoButton.alpha = 0f;
                    SetInfoSkin(0);
                    _currentSkin = _numberCurrentSkin;
                }
                else {
                    // An inactive overlay means the skin is open: it shows play and becomes
                    // _currentSkin at once.
                    if (!_transformSkins[_numberCurrentSkin].GetChild(1).gameObject.activeSelf) {
                        _taPlayButton.PlayForward();
                        _taSpecialButton.value = 0f;
                        _taLockButton.value = 0f;
                        _randomSkinLabel.alpha = 0f;
                        _skinInfoProgressLabel.alpha = 0f;
                        _rewardVideoButton.alpha = 0f;
                        _spinnerVideoButton.alpha = 0f;
                        SetInfoSkin(_numberCurrentSkin);
                        _currentSkin = _numberCurrentSkin;
                    } else {
                        // A locked skin whose SpecialButton still has number equal to this index
                        // gets the special button, tinted with its configured color and labeled by
                        // localization key. The early return still records _numberOldSkin.
                        for (int i = 0; i < _specialButtons.Length; i++) {
                            special = _specialButtons[i];

                            if (special != null && special.number == _numberCurrentSkin) {
                                _spriteSpecialButton.spriteName = special.spriteName;
                                _spriteBodySpecialButton.defaultColor = _spriteBodySpecialButton.hover = _spriteBodySpecialButton.pressed = _specialButtonColors[special.id];
                                _localizeSpecialButton.text = ScriptLocalization.Get(special.localizeKey);

                                _taPlayButton.PlayReverse();
                                _taSpecialButton.value = 1f;
                                _taLockButton.value = 0f;
                                _skinInfoProgressLabel.alpha = 0f;
                                _rewardVideoButton.alpha = 0f;
                                _spinnerVideoButton.alpha = 0f;
                                SetInfoSkin(_numberCurrentSkin);
                                _numberOldSkin = _numberCurrentSkin;
                                return;
                            }
                        }

                        // Any other locked skin shows the lock panel, and SwitchBigButtons chooses
                        // between unlock, reward video and spinner. _currentSkin stays unchanged
                        // here.
                        _taPlayButton.PlayReverse();
                        _taSpecialButton.value = 0f;
                        _taLockButton.value = 1f;

                        SwitchBigButtons();

                        SetInfoSkin(_numberCurrentSkin);
                        _randomSkinLabel.alpha = 0f;
                        _skinInfoProgressLabel.alpha = 1f;
                    }
                }
            }


            _numberOldSkin = _numberCurrentSkin;
        }

        public void ManualUnselectSkin(GameObject go) {
        }

        /// <summary>
        /// When no new skin can be bought, the reward video and spinner buttons take turns on each
        /// call: starting with IsSpinnerButton false, the first call shows reward and the second
        /// shows spinner. When a skin is affordable, only the unlock button shows.
        /// </summary>
        public void SwitchBigButtons() {
            if (!CheckNewSkin()) {
                _unlockNewSkinButton.alpha = 0f;
                if (!IsSpinnerButton) {
                    _rewardVideoButton.alpha = 1f;
                    _spinnerVideoButton.alpha = 0f;
                }
                else {
                    _rewardVideoButton.alpha = 0f;
                    _spinnerVideoButton.alpha = 1f;
                }
                IsSpinnerButton = !IsSpinnerButton;
            } else {
                _unlockNewSkinButton.alpha = 1f;
                _rewardVideoButton.alpha = 0f;
                _spinnerVideoButton.alpha = 0f;
            }
        }

        private void BlinkSkin() {
            StartCoroutine(BlinkSelectSkin(_centerOnChild.centeredObject));
        }

        /// <summary>
        /// Hides both the texture and the overlay sprite of the tile for 0.2 seconds, then shows
        /// them again.
        /// </summary>
        private IEnumerator BlinkSelectSkin(GameObject skinGameObject) {
            skinGameObject.transform.GetChild(0).GetComponent<UITexture>().enabled = false;
            skinGameObject.transform.GetChild(1).GetComponent<UISprite>().enabled = false;
            yield return new WaitForSeconds(0.2f);
            skinGameObject.transform.GetChild(0).GetComponent<UITexture>().enabled = true;
            skinGameObject.transform.GetChild(1).GetComponent<UISprite>().enabled = true;
        }

        /// <summary>
        /// The label always shows the single shared price, whatever the skin; skinNumber must be a
        /// valid index into _skinTextures.
        /// </summary>
        private void SetInfoSkin(int skinNumber) {
            _skinInfoProgressLabel.text = _priceForAllSkins.ToString();

            foreach (UITexture previewSprite in _previewSprites) {
                previewSprite.mainTexture = _skinTextures[skinNumber];
            }
        }




        private void StoppedMoving() {
        }


        /// <summary>
        /// Uses the centered tile's name as the index, so the tapped tile must already be centered;
        /// the handler is removed so later taps on it do not go through here again.
        /// </summary>
        public void SelectSkinFromButton() {
            SelectSkin(int.Parse(_centerOnChild.centeredObject.name));
            EventDelegate.Remove(_centerOnChild.centeredObject.GetComponent<UIButton>().onClick, SelectSkinFromButton);
        }


        public void SelectSkinFromMenuButton() {
            SelectSkin(_currentSkin);
        }

        public void SelectSkin(int number) {
            // For the random tile a real open skin is drawn, but the unresolved number is what
            // gets saved as CurrentSkin, so the random choice is kept on the next start.
            _currentSkin = _currentShareSkin = (number == _totalSkins ? getOpenRandomSkinNumber() : number);

            EncryptedPlayerPrefs.SetInt("CurrentSkin", number);

            MonoSingleton<WorldManager>.Instance.SkinName = string.Format(formatName, GetSpriteName(_currentSkin).Substring(5, 3));
            MonoSingleton<WorldManager>.Instance.SkinNumber = _currentSkin;
            MonoSingleton<WorldManager>.Instance.SetSkins();

            // Only a special skin that is still locked (number equal to the tapped index and saved
            // flag 0) opens its link. This shows _colliderPanel and returns before the last line
            // runs.
            for (int i = 0; i < _specialButtons.Length; i++) {
                if (_specialButtons[i] != null && _specialButtons[i].number == number) {
                    if (SavingData.GetData(string.Format("{0}{1}", "SpecialSkin", number), 0) == 0) {
                        _colliderPanel.alpha = 1f;
                        _numberSpecialButton = number;
                        _numberSpecialButtonInList = i;

                        // Each known key opens a native app request with a package id and a URL
                        // from URLS, and anything else is opened as a plain URL. In every case
                        // ResultUpdateSpecialButton also runs 0.3 seconds later.
                        switch (_specialButtons[i].openURL) {
                            case "facebook_pub":
                                MonoSingleton<NativeAndroid>.Instance.RequestOpenFacebook(ResultUpdateSpecialButton, "com.facebook.katana", "fb://facewebmodal/f?href=" + MonoSingleton<URLS>.Instance.PUBLISHER_FB);
                                Invoke("ResultUpdateSpecialButton", 0.3f);
                                break;
                            case "facebook_dev":
                                MonoSingleton<NativeAndroid>.Instance.RequestOpenFacebook(ResultUpdateSpecialButton, "com.facebook.katana", "fb://facewebmodal/f?href=" + MonoSingleton<URLS>.Instance.DEVELOPER_FB);
                                Invoke("ResultUpdateSpecialButton", 0.3f);
                                break;
                            case "twitter_pub":
                                MonoSingleton<NativeAndroid>.Instance.RequestOpenFacebook(ResultUpdateSpecialButton, "com.twitter.android", MonoSingleton<URLS>.Instance.PUBLISHER_TW);
                                Invoke("ResultUpdateSpecialButton", 0.3f);
                                break;
                            case "insta_pub":
                                MonoSingleton<NativeAndroid>.Instance.RequestOpenFacebook(ResultUpdateSpecialButton, "com.facebook.katana", "fb://facewebmodal/f?href=" + MonoSingleton<URLS>.Instance.PUBLISHER_FB);
                                Invoke("ResultUpdateSpecialButton", 0.3f);
                                break;
                            default:
                                Application.OpenURL(_specialButtons[i].openURL);
                                Invoke("ResultUpdateSpecialButton", 0.3f);
                                break;
                        }

                        return;
                    }
                    
                    break;
                }
            }

            // For the random tile this sets _currentSkin back to _totalSkins so the random tile
            // stays selected, while WorldManager already holds the drawn skin.
            _currentSkin = number;
        }


        /// <summary>
        /// Parameterless form used by the delayed Invoke; it forwards result = true.
        /// </summary>
        private void ResultUpdateSpecialButton() {
            ResultUpdateSpecialButton(true);
        }

        private void ResultUpdateSpecialButton(bool result = true) {
            // The native callback and the delayed Invoke may both arrive; resetting
            // _numberSpecialButton to 0 lets only the first take effect. A special skin at index 0
            // would never pass this check.
            if (result && _numberSpecialButton != 0) {
                _openSpecialSkins++;
                SavingData.SetData(string.Format("{0}{1}", "SpecialSkin", _numberSpecialButton), 1);
                // number = -1 marks the special skin as unlocked, so getOpenRandomSkinNumber can
                // draw it and ManualCenterOnChildSkin no longer shows the special button for it.
                _specialButtons[_numberSpecialButtonInList].number = -1;
                _currentSkin = _numberSpecialButton;
                StartCoroutine(UpdateSpecialButton(_transformSkins[_numberSpecialButton], _numberSpecialButton));
                _numberSpecialButton = 0;
            }
        }

        /// <summary>
        /// Stops the flicker, gives the tile the bought look, hides its overlay and shows play.
        /// After 0.4 seconds it hides _colliderPanel, which SelectSkin had shown.
        /// </summary>
        private IEnumerator UpdateSpecialButton(Transform openSkin, int number) {
            openSkin.GetChild(0).GetComponent<ColorizeObjectNGUI>().StopColorCoroutine();
            _taSpecialButton.value = 0f;
            MonoSingleton<SoundController>.Instance.PlayClip(8);

            UITexture skinSprite = openSkin.GetChild(0).GetComponent<UITexture>();
            skinSprite.color = openSkin.GetChild(0).GetComponent<ColorizeObjectNGUI>()._flicker[0];
            openSkin.localScale = Vector3.one;
            _taLockButton.value = 0f;
            _taPlayButton.PlayForward();

            skinSprite.color = MonoSingleton<ColorManager>.Instance._skinsInShop[(int)ESkinState.Buyed];
            skinSprite.GetComponent<TweenScale>().PlayForward();
            openSkin.GetChild(1).gameObject.SetActive(false);

            yield return new WaitForSeconds(0.4f);

            _colliderPanel.alpha = 0f;
        }


        public void PrepareNewSkinAfterGameOver() {

        }


        public bool CheckNewSkinAfterAddGold() {
            return CheckNewSkin();
        }


        /// <summary>
        /// Special skins are left out of the target: for example with 20 skins and 3 special ones,
        /// 17 counted open skins returns true.
        /// </summary>
        public bool OpenAllSkins() {
            return _openSkinsCounter >= _totalSkins - _specialButtonsNumber.Length;
        }

        /// <summary>
        /// True only when some non-special skin is still locked and the saved coins cover the one
        /// shared price.
        /// </summary>
        public bool CheckNewSkin() {
            if (OpenAllSkins()) {
                return false;
            }

            if (EncryptedPlayerPrefs.GetInt("Coins") >= getPriceSkin()) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Draws random indices until it finds a locked non-special skin. After 1000 draws it gives
        /// up and returns 0, so the loop always ends.
        /// </summary>
        private int getRandomSkinNumber() {
            int number = -1;
            int n;

            int i = 0;

            do {
                n = UnityEngine.Random.Range(0, _totalSkins);

                if (_openSkins[n] == 0) {
                    number = n;

                    for (int j = 0; j < _specialButtonsNumber.Length; j++) {
                        if (_specialButtonsNumber[j] == n) {
                            number = -1;
                            break;
                        }
                    }
                }

                i++;
                if (i >= 1000) {
                    number = 0;
                }
            }
            while (number == -1);

            return number;
        }


        /// <summary>
        /// Refills the empty pool with open non-special skins and unlocked special skins (number ==
        /// -1). Every SpecialButton slot must be filled. With more than one entry, the skin drawn
        /// last time is never repeated back to back; a single remaining entry is taken as it is.
        /// </summary>
        private int getOpenRandomSkinNumber() {
            int random;
            int number;

            if (_poolOpenSkins.Count == 0) {
                bool result;
                for (int i = 0; i < _openSkins.Length; i++) {
                    result = false;

                    if (_openSkins[i] > 0) {
                        for (int j = 0; j < _specialButtonsNumber.Length; j++) {
                            if (_specialButtonsNumber[j] == i) {
                                result = true;
                                break;
                            }
                        }

                        if (!result) {
                            _poolOpenSkins.Add(i);
                        }
                    }
                }

                for (int j = 0; j < _specialButtons.Length; j++) {
                    if (_specialButtons[j].number == -1) {
                        _poolOpenSkins.Add(_specialButtons[j].idSkin);
                    }
                }
            }

            if (_poolOpenSkins.Count > 1) {
                do {
                    random = UnityEngine.Random.Range(0, _poolOpenSkins.Count);
                }
                while (_lastNumberRandomSkin == _poolOpenSkins[random]);
            }
            else {
                random = UnityEngine.Random.Range(0, _poolOpenSkins.Count);
            }


            number = _lastNumberRandomSkin = _poolOpenSkins[random];

            _poolOpenSkins.RemoveAt(random);

            return number;
        }



        /// <summary>
        /// The first entry is always written as "1", so skin 0 is saved as open whatever
        /// _openSkins[0] holds; the rest follow in index order, for example "1,0,1".
        /// </summary>
        private string getFormattingOpenSkins() {
            string skins = "1";

            for (int i = 1; i < _openSkins.Length; i++) {
                skins = string.Format("{0},{1}", skins, _openSkins[i]);
            }

            return skins;
        }

        public int getPriceSkin() {
            return _priceForAllSkins;
        }

        /// <summary>
        /// Buys the last centered skin (_numberCurrentSkin) when the saved coins cover the price:
        /// coins are taken through GUIController, and the skin is saved as current and open. The
        /// open counter also goes up.
        /// </summary>
        public void OpenNewSkin() {
            _soundEnabledOnCenterOfChild = false;

            if (SavingData.GetData("Coins") >= getPriceSkin()) {

                numberOpenSkin = _currentSkin = _numberCurrentSkin;

                MonoSingleton<GUIController>.Instance.AddCoin(-getPriceSkin());
                SavingData.SetData("CurrentSkin", _currentSkin);

                _openSkins[numberOpenSkin] = 1;
                SavingData.SetData("OpenSkins", getFormattingOpenSkins());

                numberOpenSkin = -1;

                MonoSingleton<WorldManager>.Instance.SkinName = string.Format(formatName, GetSpriteName(_currentSkin).Substring(5, 3));
                MonoSingleton<WorldManager>.Instance.SkinNumber = _currentSkin;

                _openSkinsCounter++;

                StartCoroutine(AfterOpenNewSkin(_transformSkins[_currentSkin]));

                _centerOnChild.CenterOn(_transformSkins[_currentSkin]);
            }
        }

        /// <summary>
        /// Shows the bought look and the play button, and after 0.4 seconds hides _colliderPanel.
        /// If the remaining coins can't pay for another skin, it turns off GUIGameOver's new-skin
        /// flag.
        /// </summary>
        private IEnumerator AfterOpenNewSkin(Transform openSkin) {
            _taLockButton.value = 0f;
            MonoSingleton<SoundController>.Instance.PlayClip(8);

            UITexture skinSprite = openSkin.GetChild(0).GetComponent<UITexture>();
            skinSprite.color = MonoSingleton<ColorManager>.Instance._skinsInShop[(int)ESkinState.Buyed];
            skinSprite.GetComponent<TweenScale>().PlayForward();
            openSkin.GetChild(1).gameObject.SetActive(false);
            _taPlayButton.PlayForward();
            _taSpecialButton.value = 0f;
            _skinInfoProgressLabel.alpha = 0f;

            yield return new WaitForSeconds(0.4f);

            _colliderPanel.alpha = 0f;


            if (SavingData.GetData("Coins") < getPriceSkin()) {
                MonoSingleton<GUIGameOver>.Instance.NewSkinAvailable = false;
            }
        }


        /// <summary>
        /// Mutes center sounds, centers the current skin with callbacks ignored, and turns sounds
        /// back on after one second.
        /// </summary>
        public void OpenSkinsMenu() {
            _soundEnabledOnCenterOfChild = false;

            SelectOldSkin();

            StartCoroutine(AfterOpenSkinMenu());
        }


        private IEnumerator AfterOpenSkinMenu() {
            yield return new WaitForSeconds(1f);
            _soundEnabledOnCenterOfChild = true;
        }


        public void CloseSkinMenu() {
            _taPlayButton.PlayForward();
            _taSpecialButton.value = 0f;
            _taLockButton.value = 0f;
            _randomSkinLabel.alpha = 0f;
            _skinInfoProgressLabel.alpha = 0f;
            _rewardVideoButton.alpha = 0f;
            _spinnerVideoButton.alpha = 0f;
            // The random tile has no texture of its own at index _totalSkins, so the preview falls
            // back to texture 0.
            SetInfoSkin(_currentSkin == _totalSkins ? 0 : _currentSkin);
        }


        /// <summary>
        /// After 0.2 seconds this continues through CenterOnChildSkinAfterAnimation(true), which
        /// re-enables callbacks and replays the remembered tile.
        /// </summary>
        public void SelectOldSkin() {
            IgnoreSkinCenterOnChild = true;
            _centerOnChild.CenterOn(_transformSkins[_currentSkin]);
            _centerOnChild.CenterOn(_transformSkins[_currentSkin]);
            StartCoroutine(SelectOldSkinDelayer());
        }

        private IEnumerator SelectOldSkinDelayer() {
            yield return new WaitForSeconds(0.2f);
            CenterOnChildSkinAfterAnimation(true);
        }



        public void UpdateSkinOnShareTexture() {

        }



        public void SelectRandomSkin() {
            _centerOnChild.CenterOn(_transformSkins[getRandomSkinNumber()]);
        }


        /// <summary>
        /// Saves every still-locked special skin as unlocked and stops its flicker, then hides the
        /// special button and rebuilds _openSkins from saved data. The counter is reset first
        /// because GenerateListOpenSkins only adds to it.
        /// </summary>
        public void DebugOpenAllSkin() {

            foreach (SpecialButton special in _specialButtons) {
                if (special.number == -1) {
                    continue;
                }

                SavingData.SetData(string.Format("{0}{1}", "SpecialSkin", special.number), 1);

                _transformSkins[special.number].GetChild(0).GetComponent<UITexture>().mainTexture = GetSkinTexture(special.number);
                _transformSkins[special.number].GetChild(0).GetComponent<ColorizeObjectNGUI>().StopColorCoroutine();
                special.number = -1;
            }

            _taSpecialButton.gameObject.SetActive(false);
            _openSkinsCounter = 0;



            GenerateListOpenSkins();
        }


        /// <summary>
        /// Restores each SpecialButton's number from _specialButtonsNumber, saves it as locked and
        /// restarts its flicker. It shows the special button again and rebuilds _openSkins from
        /// saved data.
        /// </summary>
        public void DebugCloseAllSkins() {

            for (int i = 0; i < _specialButtons.Length; i++) {
                _specialButtons[i].number = _specialButtonsNumber[i];
                SavingData.SetData(string.Format("{0}{1}", "SpecialSkin", _specialButtons[i].number), 0);

                _transformSkins[_specialButtons[i].number].GetChild(0).GetComponent<UITexture>().mainTexture = GetSkinTexture(_specialButtons[i].number);
                _transformSkins[_specialButtons[i].number].GetChild(0).GetComponent<ColorizeObjectNGUI>().StartColorCoroutine();

            }

            _taSpecialButton.gameObject.SetActive(true);
            _openSkinsCounter = 0;

            GenerateListOpenSkins();
        }

        public Texture GetSkinTexture(int number) {
            return _skinTextures[number];
        }
    }
}
