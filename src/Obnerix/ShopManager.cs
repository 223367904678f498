/*
 * Singleton that switches the shop's play, random, special and lock buttons between shown and
 * hidden states by setting or tweening their alpha. SelectSkin and SelectPattern each store
 * whether the current pick is open or special, refresh the special button's icon and label, then
 * call UpdateButtonsState, which combines both categories' flags. Init must run before either
 * select method, since it finds the sprite and label they write to. The remaining public methods
 * change buttons directly without touching the stored flags.
 */
using UnityEngine;
using HeavyDutyInspector;

namespace Obnerix
{
    public class ShopManager : MonoSingleton<ShopManager>
    {
        #region Serialize Declarations
        [SerializeField]
        [Comment("Префабы и объекты", CommentType.Info)]

        TweenAlpha
        _taPlayButton;

        [SerializeField]
        TweenAlpha
        _taRandomButton,
        _taSpecialButton;

        /// <summary>
        /// Not serialized; Init fills this and the label below from the special button's hierarchy.
        /// </summary>
        UISprite
        _spriteSpecialButton;

        UILabel
        _localizeSpecialButton;

        [SerializeField]
        TweenAlpha
        _taLockButton;

        /// <summary>
        /// Latest open and special state of each category; UpdateButtonsState reads all four.
        /// </summary>
        bool
        _skinOpenButton, _skinSpecialButton, _patternOpenButton, _patternSpecialButton;

        /// <summary>
        /// Each category caches its special icon and text so that a non-special pick in the other
        /// category can show them again.
        /// </summary>
        string
        _skinSpecialSprite, _skinSpecialLocalize, _patternSpecialSprite, _patternSpecialLocalize;
        #endregion

        public override void Init()
        {
            base.Init();

            // Expects the icon at the first child of the special button's first child, and the
            // label at that child's second child.
            _spriteSpecialButton = _taSpecialButton.transform.GetChild(0).GetChild(0).GetComponent<UISprite>();
            _localizeSpecialButton = _taSpecialButton.transform.GetChild(0).GetChild(1).GetComponent<UILabel>();
        }

        public void SelectSkin(bool isOpen, bool isSpecial = false, string specialSprite = "", string specialLocalize = "")
        {
            _skinOpenButton = isOpen;
            _skinSpecialButton = isSpecial;
            // A special pick shows its icon and text; a non-special one shows the pattern's again
            // when the pattern is special.
            if (isSpecial)
            {
                // The chained assignment both displays the values and caches them for
                // SelectPattern to restore.
                _spriteSpecialButton.spriteName = _skinSpecialSprite = specialSprite;
                _localizeSpecialButton.text = _skinSpecialLocalize = specialLocalize;
            }
            else if (_patternSpecialButton)
            {
                _spriteSpecialButton.spriteName = _patternSpecialSprite;
                _localizeSpecialButton.text = _patternSpecialLocalize;
            }

            UpdateButtonsState();
        }

        public void SelectPattern(bool isOpen, bool isSpecial = false, string specialSprite = "", string specialLocalize = "")
        {
            _patternOpenButton = isOpen;
            _patternSpecialButton = isSpecial;
            if (isSpecial)
            {
                _spriteSpecialButton.spriteName = _patternSpecialSprite = specialSprite;
                _localizeSpecialButton.text = _patternSpecialLocalize = specialLocalize;
            }
            else if (_skinSpecialButton)
            {
                _spriteSpecialButton.spriteName = _skinSpecialSprite;
                _localizeSpecialButton.text = _skinSpecialLocalize;
            }

            UpdateButtonsState();
        }

        /// <summary>
        /// A special pick wins over open state. For example, an open skin with a locked pattern and
        /// nothing special reaches the last branch: play fades out, random fades in, and lock
        /// shows.
        /// </summary>
        void UpdateButtonsState()
        {
            // Checking for special button
            if (_skinSpecialButton || _patternSpecialButton)
            {
                _taPlayButton.PlayReverse();
                _taRandomButton.PlayReverse();
                _taSpecialButton.value = 1f;
                _taLockButton.value = 0f;
            }
            // Checking for open buttons
            else if (_skinOpenButton && _patternOpenButton)
            {
                _taPlayButton.PlayForward();
                _taRandomButton.PlayForward();
                _taSpecialButton.value = 0f;
                _taLockButton.value = 0f;
            }
            else
            {
                _taPlayButton.PlayReverse();
                _taRandomButton.PlayForward();
                _taSpecialButton.value = 0f;
                _taLockButton.value = 1f;
            }
        }

        /// <summary>
        /// Leaves the stored flags unchanged, so the next select call can hide the play button
        /// again.
        /// </summary>
        public void ShowPlayButton()
        {
            _taLockButton.value = 0f;
            _taPlayButton.PlayForward();
            _taRandomButton.PlayForward();
        }

        public void HideSpecialButton()
        {
            _taSpecialButton.value = 0f;
        }

        public void SpecialButtonSetActive(bool state)
        {
            _taSpecialButton.gameObject.SetActive(state);
        }
    }
}
