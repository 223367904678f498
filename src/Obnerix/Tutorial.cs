/*
 * Runs a scripted two-move tutorial as a step machine driven by NextStep, with _currentStep
 * selecting the handler. Cases 1 and 4 proceed only when the main block has been moved to the left
 * or right edge, and cases 2 and 5 only on direction 0, which starts a drop. The coroutine steps
 * set _stepInProgress while they animate, so NextStep ignores input until they finish. Each step
 * marks one check sprite and advances _currentStep. Initialize, run half a second after Init, must
 * finish before StartTutorial or any step uses the sprites and tweens it caches.
 */
using System.Collections;
using HeavyDutyInspector;
using I2.Loc;
using UnityEngine;

namespace Obnerix
{
    public class Tutorial : MonoSingleton<Tutorial>
    {
        [SerializeField][Comment("Главный блок", CommentType.Info)] private WorldManager.Block _mainBlock;
        [Comment("Прозрачный блок", CommentType.Info)] [SerializeField] private WorldManager.Block _ghostBlock;
        [SerializeField][Comment("Контейнер галочек", CommentType.Info)] private Transform _checksParent;
        /// <summary>
        /// Filled by Initialize from the children of _checksParent; the steps use indices 0 to 3,
        /// so at least four children are needed.
        /// </summary>
        private UISprite[] _checkSprites;
        [Comment("Контейнер пальца", CommentType.Info)] [SerializeField] private UIWidget _fingerContainer;
        private TweenPosition _fingerTweenPosition;
        private TweenScale _fingerTweenScale;
        private TweenAlpha _fingerTweenAlpha;
        [SerializeField][Comment("лоейбл подсказки", CommentType.Info)] private UILabel _descriptionLabel;
        
        [SerializeField][ComplexHeader("Настройки первого шага", Style.Box, Alignment.Center, ColorEnum.White, ColorEnum.Magenta)]
        [Comment("Позиция движения пальца от и до", CommentType.Info)] private Vector3 _step1From;
        [SerializeField] private Vector3 _step1To;

        [ComplexHeader("Настройки четвёртого шага", Style.Box, Alignment.Center, ColorEnum.White, ColorEnum.Magenta)]
        [Comment("Позиция движения пальца от и до", CommentType.Info)] [SerializeField] private Vector3 _step4From;
        [SerializeField] private Vector3 _step4To;

        /// <summary>
        /// Index of the next step NextStep runs, 0 through 7; Step8 leaves it at 7.
        /// </summary>
        [SerializeField] private int _currentStep;
        private int _subStep;
        
        /// <summary>
        /// True while a coroutine step animates; NextStep returns early, so input during the
        /// animation is ignored.
        /// </summary>
        public bool _stepInProgress { get; private set; }

        [Comment("Ключи локализации для подсказки", CommentType.Info)]
        [SerializeField] private string _localizeStep1 = "EMPTY";
        [SerializeField] private string _localizeStep2 = "EMPTY";
        [SerializeField] private string _localizeStep3 = "EMPTY";

        public override void Init()
        {
            base.Init();
            
            // Delayed by 0.5 s; StartTutorial and the steps rely on the references Initialize
            // caches, so they must not run earlier.
            Invoke(nameof(Initialize), .5f);
        }

        private void Initialize()
        {
            _checkSprites = new UISprite[_checksParent.childCount];
            for (int i = 0, n = _checksParent.childCount; i < n; i++)
            {
                _checkSprites[i] = _checksParent.GetChild(i).GetComponent<UISprite>();
            }
            
            _fingerTweenPosition = _fingerContainer.GetComponent<TweenPosition>();
            // Expects the finger container's first child to carry a TweenScale and its second
            // child a TweenAlpha.
            _fingerTweenScale = _fingerContainer.transform.GetChild(0).GetComponent<TweenScale>();
            _fingerTweenAlpha = _fingerContainer.transform.GetChild(1).GetComponent<TweenAlpha>();
            
            // Replaces any serialized _mainBlock with the WorldManager's current main block.
            _mainBlock = MonoSingleton<WorldManager>.Instance.MainBlock;
        }

        public void StartTutorial()
        {
            foreach (var sprite in _checkSprites)
            {
                // Resets every check to _TutorialColors[0]; a completed step sets its check to
                // index 1.
                sprite.color = MonoSingleton<ColorManager>.Instance._TutorialColors[0];
            }

            _stepInProgress = false;
            _currentStep = 0;
        }

        public void NextStep(int direction)
        {
            if  (_stepInProgress) return;
            switch (_currentStep)
            {
                case 0:
                    Step1();
                    break;
                case 1:
                    // Proceeds only for direction -1 once TurnMainBlock has moved the block to
                    // column 0; other input is ignored and the step stays.
                    if (direction == -1 && _mainBlock._xPos == 0)
                    {
                        StartCoroutine(Step2());
                    }
                    break;
                case 2:
                    // Direction 0 starts Step3, which drops the block; other values leave the
                    // tutorial waiting.
                    if (direction == 0)
                    {
                        StartCoroutine(Step3());
                    }
                    break;
                case 3:
                    StartCoroutine(Step4());
                    break;
                case 4:
                    // Second move: from column 2 the block has to reach column 4, the right edge
                    // TurnMainBlock allows.
                    if (direction == 1 && _mainBlock._xPos == 4)
                    {
                        StartCoroutine(Step5());
                    }
                    break;
                case 5:
                    if (direction == 0)
                    {
                        StartCoroutine(Step6());
                    }
                    break;
                case 6:
                    StartCoroutine(Step7());
                    break;
                case 7:
                    Step8();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets up the first exercise synchronously: a fresh main block at column 2, row 6 with
        /// _value 1 and label "2", and a half-transparent ghost copy animating to the left as the
        /// hint.
        /// </summary>
        private void Step1()
        {
            MonoSingleton<WorldManager>.Instance.GenerateMainBlock();

            _fingerContainer.alpha = 1f;
            _fingerTweenPosition.from = _step1From;
            _fingerTweenPosition.to = _step1To;
            _ghostBlock._transform.localPosition = new Vector3(400, 440, 0);
            _ghostBlock._sprite.color = MonoSingleton<ColorManager>.Instance._blockColors[0];
            _ghostBlock._sprite.mainTexture = MonoSingleton<SkinManagerNGUI>.Instance.GetSkinTexture(MonoSingleton<WorldManager>.Instance.SkinNumber);
            _ghostBlock._sprite.alpha = .5f;
            _ghostBlock._value = 1;
            _ghostBlock._label.text = "2";
            _ghostBlock._transform.GetComponent<TutorialGhostBlock>().StartMoveLeft();
            _mainBlock._sprite.color = MonoSingleton<ColorManager>.Instance._blockColors[0];
            _mainBlock._value = 1;
            _mainBlock._label.text = "2";
            _mainBlock._label.color = MonoSingleton<ColorManager>.Instance._guiColors[1];
            // Column and row are in 200-unit cells, matching TurnMainBlock's position math.
            _mainBlock._xPos = 2;
            _mainBlock._yPos = 6;
            _descriptionLabel.text = ScriptLocalization.Get(_localizeStep1);
            _descriptionLabel.alpha = 1f;
            _subStep = 2;
            // Never sets _stepInProgress, so the step advances to 1 at once and the next NextStep
            // checks the move.
            _currentStep++;
        }
        
        private IEnumerator Step2()
        {
            _stepInProgress = true;
            
            _ghostBlock._sprite.color = Color.clear;
            _ghostBlock._transform.GetComponent<TutorialGhostBlock>().StopMove();
            _fingerContainer.alpha = 0f;
            _fingerTweenPosition.enabled = false;
            _descriptionLabel.alpha = 0f;
            
            // The waits stage the feedback: the hint hides, a sound plays and the check turns,
            // then the block jumps.
            yield return new WaitForSeconds(0.25f);
            
            MonoSingleton<SoundController>.Instance.PlayClip(8);
            _checkSprites[0].color = MonoSingleton<ColorManager>.Instance._TutorialColors[1];
            
            yield return new WaitForSeconds(0.25f);
            // (0, 1200) is column 0, row 6 at 200 units per cell, snapping the block to the target
            // column.
            _mainBlock._transform.localPosition = new Vector3(0f, 1200f, 0f);
            yield return new WaitForSeconds(0.25f);
            
            // The finger moves to a fixed spot and its scale and alpha tweens are toggled to
            // prompt the drop.
            _fingerContainer.transform.localPosition = new Vector3(150, -255, 0);
            _fingerContainer.alpha = 1f;
            _fingerTweenScale.Toggle();
            _fingerTweenAlpha.Toggle();
            _descriptionLabel.text = ScriptLocalization.Get(_localizeStep2);
            _descriptionLabel.alpha = 1f;
            _currentStep++;
            
            _stepInProgress = false;
        }
        
        private IEnumerator Step3()
        {
            _stepInProgress = true;
            
            // Stops the tweens toggled in Step2 and hides the finger and hint before the drop.
            _fingerTweenScale.enabled = false;
            _fingerTweenAlpha.enabled = false;
            _fingerTweenAlpha.value = 0f;
            _fingerContainer.alpha = 0f;
            _descriptionLabel.alpha = 0f;
            MonoSingleton<WorldManager>.Instance.DropDownMainBlock();
            // Waits 1.25 s after starting the drop before marking check 1.
            yield return new WaitForSeconds(1.25f);
            MonoSingleton<SoundController>.Instance.PlayClip(8);
            _checkSprites[1].color = MonoSingleton<ColorManager>.Instance._TutorialColors[1];
            
            yield return new WaitForSeconds(0.25f);
            _currentStep++;
            // _stepInProgress is still true here and is cleared only at the end of Step4, so input
            // stays blocked across both coroutines.
            StartCoroutine(Step4());
        }
        
        /// <summary>
        /// Second exercise: the same setup as Step1, but with _value 3, a white label "8" and the
        /// ghost moving right. In both setups the label is 2 raised to _value (2^1 = 2, 2^3 = 8).
        /// </summary>
        private IEnumerator Step4()
        {
            yield return new WaitForSeconds(0.25f);
            _fingerContainer.alpha = 1f;
            _fingerTweenPosition.from = _step4From;
            _fingerTweenPosition.to = _step4To;
            _ghostBlock._transform.localPosition = new Vector3(400f, 440f, 0f);
            _ghostBlock._sprite.color = MonoSingleton<ColorManager>.Instance._blockColors[2];
            _ghostBlock._sprite.alpha = .5f;
            _ghostBlock._value = 3;
            _ghostBlock._label.color = Color.white;
            _ghostBlock._label.text = "8";
            _ghostBlock._transform.GetComponent<TutorialGhostBlock>().StartMoveRight();
            MonoSingleton<WorldManager>.Instance.GenerateMainBlock();
            // Restarts the block's scale tween from its beginning so the new block animates in.
            _mainBlock._tweenScale.ResetToBeginning();
            _mainBlock._tweenScale.PlayForward();
            _mainBlock._sprite.color = MonoSingleton<ColorManager>.Instance._blockColors[2];
            _mainBlock._value = 3;
            _mainBlock._label.text = "8";
            _mainBlock._label.color = Color.white;
            _mainBlock._xPos = 2;
            _mainBlock._yPos = 6;
            _descriptionLabel.text = ScriptLocalization.Get(_localizeStep1);
            _descriptionLabel.alpha = 1f;
            _subStep = 2;
            
            yield return new WaitForSeconds(.5f);
            // Advances to step 4 after another 0.5 s, then reopens input.
            _currentStep++;
            _stepInProgress = false;
        }
        
        private IEnumerator Step5()
        {
            _stepInProgress = true;
            
            _ghostBlock._sprite.color = Color.clear;
            _ghostBlock._transform.GetComponent<TutorialGhostBlock>().StopMove();
            _fingerTweenPosition.enabled = false;
            _fingerContainer.alpha = 0f;
            _descriptionLabel.alpha = 0f;
            
            yield return new WaitForSeconds(0.25f);
            
            MonoSingleton<SoundController>.Instance.PlayClip(8);
            _checkSprites[2].color = MonoSingleton<ColorManager>.Instance._TutorialColors[1];
            
            yield return new WaitForSeconds(0.25f);
            // (800, 1200) is column 4, row 6, the right-edge target.
            _mainBlock._transform.localPosition = new Vector3(800f, 1200f, 0f);
            yield return new WaitForSeconds(0.25f);
            
            _fingerContainer.transform.localPosition = new Vector3(150, -255, 0);
            _fingerContainer.alpha = 1f;
            _fingerTweenScale.Toggle();
            _fingerTweenAlpha.Toggle();
            _descriptionLabel.text = ScriptLocalization.Get(_localizeStep2);
            _descriptionLabel.alpha = 1f;
            _currentStep++;
            
            _stepInProgress = false;
        }
        
        private IEnumerator Step6()
        {
            _stepInProgress = true;
            
            _fingerTweenScale.enabled = false;
            _fingerTweenAlpha.enabled = false;
            _fingerTweenAlpha.value = 0f;
            _fingerContainer.alpha = 0f;
            _descriptionLabel.alpha = 0f;
            MonoSingleton<WorldManager>.Instance.DropDownMainBlock();
            yield return new WaitForSeconds(1.25f);
            MonoSingleton<SoundController>.Instance.PlayClip(8);
            _checkSprites[3].color = MonoSingleton<ColorManager>.Instance._TutorialColors[1];
            // Increments to 6 while _stepInProgress stays true; Step7 then increments to 7 and
            // releases input.
            _currentStep++;
            
            StartCoroutine(Step7());
        }
        
        private IEnumerator Step7()
        {
            yield return new WaitForSeconds(.25f);
            _descriptionLabel.alpha = 1f;
            _descriptionLabel.text = ScriptLocalization.Get(_localizeStep3);
            yield return new WaitForSeconds(.25f);
            // Switches to normal play before the final step; the hint label stays visible until
            // Step8 hides it.
            MonoSingleton<GameController>.Instance.GameState = EGameState.Game;
            MonoSingleton<WorldManager>.Instance.EndTutorial();
            MonoSingleton<GUIAnimator>.Instance.EndTutorial();
            _currentStep++;
            _stepInProgress = false;
        }

        /// <summary>
        /// Stores FirstRun as 0 and hides the hint; _currentStep stays 7, so further NextStep calls
        /// repeat this.
        /// </summary>
        private void Step8()
        {
            SavingData.SetData("FirstRun", 0);
            _descriptionLabel.alpha = 0f;
        }

        public void TurnMainBlock(int direction)
        {
            // Moves are accepted only in the two positioning steps, 1 and 4.
            if (_currentStep == 1 || _currentStep == 4)
            {
                // Keeps _xPos within 0 to 4 for single-unit moves. For example, _xPos 2 with
                // direction -1 becomes 1, and the block goes to (200, 1200) because _yPos is 6; at
                // _xPos 4 a right move is refused.
                if ((direction < 0 && _mainBlock._xPos > 0 || direction > 0 && _mainBlock._xPos <= 3))
                {
                    _mainBlock._xPos += direction;
                    _mainBlock._transform.localPosition = new Vector3(_mainBlock._xPos * 200f, _mainBlock._yPos * 200f, 0);
                    MonoSingleton<SoundController>.Instance.PlayClip(ESounds.BlockMove);
                }
            }
        }

    }
}
