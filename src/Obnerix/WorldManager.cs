/*
 * Runs the falling-block merge game on a grid of pooled cells whose values are exponents of two: a
 * main block appears at the top of the centre column, falls one row per delay, can be shifted
 * sideways or dropped fast, and then lands into the grid. Landing starts SpawnBlockOnField, which
 * alternates merging (CompareTrippleBlocks, then CompareNearBlocks, both through MarkBlock) with
 * gravity (MoveDownAfterCompare) until a pass merges nothing, then may spawn a coin and calls
 * GenerateMainBlock again. GenerateMainBlock ends the game when the top centre cell is taken,
 * which leads to a one-time continue offer, the end form and AfterReset. Grid state lives in
 * _blocks together with each cell's _inMove and isDirt flags, and the fall coroutine is started
 * and stopped by the name "MoveDownMainBlock". Init must run first, and GenerateField, invoked 0.1
 * s later, must have built _blocks before StartGame, PlayGame or any other method that indexes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Obnerix
{
    /// <summary>
    /// Мир.
    /// Генератор поля. Менеджер блоков.
    /// </summary>
    public class WorldManager : MonoSingleton<WorldManager>
    {
        // Свойства
        public string SkinName { get; set; } // Путь к текстуре
        /// <summary>
        /// Index passed to the skin manager by SetSkins; changing it does not alter blocks already
        /// on screen until SetSkins runs again.
        /// </summary>
        public int SkinNumber { get; set; } // Номер скина (путь к текстуре)
        /// <summary>
        /// FieldColumns and FieldRows read and write the same fields as the inspector width and
        /// height; _blocks keeps its old size until RegenerateField builds a new array.
        /// </summary>
        public int FieldColumns
        {
            get
            {
                return _fieldWidth;
            }
            set
            {
                _fieldWidth = value;
            }
        }
        public int FieldRows
        {
            get
            {
                return _fieldHeight;
            }
            set
            {
                _fieldHeight = value;
            }
        }
        /// <summary>
        /// A delay in seconds between fall steps, not a rate: StartGame copies it into
        /// _currentSpeed, which UpdateSpeed then lowers.
        /// </summary>
        public float SpeedInitial
        {
            get
            {
                return _startingSpeedGame;
            }
            set
            {
                _startingSpeedGame = value;
            }
        }
        /// <summary>
        /// Number of landings before the first delay reduction; SpeedIncreseSteps is the number of
        /// landings between later reductions.
        /// </summary>
        public int SpeedIncreaseStart
        {
            get
            {
                return _increaseSpeedOnStart;
            }
            set
            {
                _increaseSpeedOnStart = value;
            }
        }
        public int SpeedIncreseSteps
        {
            get
            {
                return _increaseSpeedEverySteps;
            }
            set
            {
                _increaseSpeedEverySteps = value;
            }
        }
        /// <summary>
        /// The smallest delay UpdateSpeed allows; it has to be below SpeedInitial, otherwise the
        /// first reduction clamps the delay up to it. SpeedAdditionValue is the amount subtracted
        /// per reduction.
        /// </summary>
        public float SpeedMax
        {
            get
            {
                return _speedGameMax;
            }
            set
            {
                _speedGameMax = value;
            }
        }
        public float SpeedAdditionValue
        {
            get
            {
                return _increaseSpeedGame;
            }
            set
            {
                _increaseSpeedGame = value;
            }
        }
        /// <summary>
        /// The single falling block, reused for every drop; between drops it is parked off-screen
        /// at (10000, 10000, 10000) instead of being destroyed.
        /// </summary>
        public Block MainBlock
        {
            get
            {
                return _mainBlock;
            }
        }
        /// <summary>
        /// True while the continue offer is still available in this game: StartGame sets it, the
        /// first GameOver clears it, and LoadField keeps the value it had before its own StartGame
        /// call.
        /// </summary>
        public bool _continueGame { get; set; }

        // Поле
        [HeavyDutyInspector.Comment("Панель поля", HeavyDutyInspector.CommentType.Info)]
        [HeavyDutyInspector.ComplexHeader("Префабы, трансформы, объекты", HeavyDutyInspector.Style.Box, HeavyDutyInspector.Alignment.Center,
           HeavyDutyInspector.ColorEnum.White, HeavyDutyInspector.ColorEnum.Blue)]
        [SerializeField] private UIPanel _boarPanel;
        [HeavyDutyInspector.Comment("Префаб главного блока", HeavyDutyInspector.CommentType.Info)]
        [SerializeField] private Block _mainBlock; // Префаб главно блока, который будем двигать
        /// <summary>
        /// Preview only: its colour and label show _mainBlockValue, the exponent the next
        /// GenerateMainBlock gives the main block.
        /// </summary>
        [HeavyDutyInspector.Comment("Префаб следующего блока", HeavyDutyInspector.CommentType.Info)]
        [SerializeField] private Block _nextBlock; // Префаб следующего блока
        private Vector3 _nextBlockInitPosition; // Исходная позиция следующего блока
        [HeavyDutyInspector.Comment("Рутовый трансформ всех блоков", HeavyDutyInspector.CommentType.Info)]
        [SerializeField] private Transform _parentBlocks; // Рутовый трансформ блоков
        /// <summary>
        /// Parent widget of _parentBlocks, resized by StartGame to fit the field.
        /// </summary>
        private UIWidget _containerBoardWidget; // Конейнер поля
        /// <summary>
        /// Column where each main block appears: (width − 1) / 2 with integer division, so 5
        /// columns give 2 and 4 columns give 1.
        /// </summary>
        private int _fieldCenter; // Цетр поля
        /// <summary>
        /// Скорость игры. 
        /// Это задержка между шагами падения главного блока, поэтому чтобы ускорить игру, её уменьшаем.
        /// </summary>
        [SerializeField] private float _currentSpeed; // текущая скорость
        /// <summary>
        /// Counts landings down to the next speed change; StartGame sets it to
        /// _increaseSpeedOnStart and UpdateSpeed refills it with _increaseSpeedEverySteps.
        /// </summary>
        private int _counterSteps; // счетчик для разгона.
        /// <summary>
        /// Indexed [row, column], with row 0 at the bottom (cell y is row * 200) and row
        /// _fieldHeight − 1 as the top row, where the main block appears.
        /// </summary>
        [SerializeField] private Block[,] _blocks; // Поле
        /// <summary>
        /// The grid cell currently being filled by SpawnBlockOnField or ManualSpawnBlockOnField;
        /// SpawnBlockOnField also reads its tween durations for its waits.
        /// </summary>
        private Block _temporaryBlock; // блок, временной переменной
        /// <summary>
        /// Exponent of the next main block (the label shows 2 to this power); GenerateMainBlock
        /// consumes it and rolls the following one.
        /// </summary>
        private int _mainBlockValue; // значение главного блока
        /// <summary>
        /// Number of neighbours absorbed in one merge; each compare method resets it and then adds
        /// it to the centre block's exponent.
        /// </summary>
        private int _multiplier; // значение множителя             
        /// <summary>
        /// Set when a pass of MoveDownAfterCompare moved any block, which both counts that pass and
        /// repeats the loop.
        /// </summary>
        private bool _fieldInMove; // если в движении поля, то опускаем все вниз
        // Менеджеры
        private GameController _gameController;
        private GUIController _guiController;
        private SoundController _soundController;
        private GUIAnimator _guiAnimator;        
        private GUIGameOver _guiGameOver;
        // Настройки
        private Vector3 _scaleBlockDrop; // базовый скейл блока при падении
        private Vector3 _scaleBlockCollect; // блока при слиянии   
        /// <summary>
        /// Gates TurnMainBlock and DropDownMainBlock: AfterGenerateMainBlock sets it once twice the
        /// appear tween's duration has passed, and landing or a drop clears it.
        /// </summary>
        private bool _mainBlockIsReady; // главный блок готов к управлению

        #region Debug        
        [HeavyDutyInspector.ComplexHeader("Дебажные данные", HeavyDutyInspector.Style.Box, HeavyDutyInspector.Alignment.Center,
           HeavyDutyInspector.ColorEnum.White, HeavyDutyInspector.ColorEnum.Red)]
        [SerializeField] private TextMesh _text;
        #endregion

        #region Настройки игры                       
        /// <summary>
        /// Grid size in cells; each cell is 200 × 200 units in local space.
        /// </summary>
        [SerializeField] [HeavyDutyInspector.ComplexHeader("Настройки игры", HeavyDutyInspector.Style.Box, HeavyDutyInspector.Alignment.Center,
           HeavyDutyInspector.ColorEnum.White, HeavyDutyInspector.ColorEnum.Green)]
        [HeavyDutyInspector.Comment("Размеры поля", HeavyDutyInspector.CommentType.Info)]
        private int _fieldHeight = 7;
        [SerializeField] private int _fieldWidth = 5;
        [SerializeField]
        [HeavyDutyInspector.ComplexHeader("Скорость игры", HeavyDutyInspector.Style.Line, HeavyDutyInspector.Alignment.Center,
           HeavyDutyInspector.ColorEnum.Green, HeavyDutyInspector.ColorEnum.Green)]
        [HeavyDutyInspector.Comment("Скорость игры на старте", HeavyDutyInspector.CommentType.Info)]
        private float _startingSpeedGame = 1.0f;
        /// <summary>
        /// Subtracted from the fall delay at each speed step, so with the defaults the delay goes
        /// 1.0 → 0.98 → 0.96 and reaches the 0.5 floor after 25 steps.
        /// </summary>
        [SerializeField]
        [HeavyDutyInspector.Comment("Значение на которое скорость увеличивается", HeavyDutyInspector.CommentType.Info)]
        private float _increaseSpeedGame = 0.02f;
        [SerializeField]
        [HeavyDutyInspector.Comment("Максимальная скорость", HeavyDutyInspector.CommentType.Info)]
        private float _speedGameMax = 0.5f;
        [SerializeField]
        [HeavyDutyInspector.Comment("Увеличивать скорость на старте, после количаства ходов", HeavyDutyInspector.CommentType.Info)]
        private int _increaseSpeedOnStart = 5;
        [SerializeField]
        [HeavyDutyInspector.Comment("Увеличивать скорость полсе количества ходов", HeavyDutyInspector.CommentType.Info)]
        private int _increaseSpeedEverySteps = 5;
        /// <summary>
        /// Exponents passed to the integer Random.Range, whose upper bound is exclusive: defaults 1
        /// and 7 give new blocks from 2 up to 64, never 128. Each exponent also needs a colour at
        /// index exponent − 1.
        /// </summary>
        [SerializeField]
        [HeavyDutyInspector.Comment("Минимальное и максимальное значения нового блока", HeavyDutyInspector.CommentType.Info)]
        [HeavyDutyInspector.ComplexHeader("Поведение блоков", HeavyDutyInspector.Style.Line, HeavyDutyInspector.Alignment.Center,
           HeavyDutyInspector.ColorEnum.Green, HeavyDutyInspector.ColorEnum.Green)]
        private int _startingBlockValueMin = 1;
        [SerializeField] private int _startingBlockValueMax = 7;
        [SerializeField]
        [HeavyDutyInspector.Comment("Время мерцания блоков перед схлопыванием", HeavyDutyInspector.CommentType.Info)]
        private float _blinkTime = 0.2f;
        [SerializeField]
        [HeavyDutyInspector.Comment("Питч звука падения блока", HeavyDutyInspector.CommentType.Info)]
        private float _hitBlocksPitchMin = 0.8f;
        [SerializeField] private float _hitBlocksPitchMax = 1.2f;
        [SerializeField]
        [HeavyDutyInspector.Comment("Питч звука схлопывания блоков", HeavyDutyInspector.CommentType.Info)]
        private float _connectBlocksPitchMin = 0.8f;
        [SerializeField] private float _connectBlocksPitchMax = 1.2f;
        #endregion

        #region Monets
        /// <summary>
        /// Inclusive bounds for how many merging landings pass between coin spawns;
        /// SpawnBlockOnField adds 1 to the max because the integer Random.Range excludes its upper
        /// bound.
        /// </summary>
        [HeavyDutyInspector.Comment("Период появления монет после удачных ходов", HeavyDutyInspector.CommentType.Info)]
        [HeavyDutyInspector.ComplexHeader("Монеты", HeavyDutyInspector.Style.Box, HeavyDutyInspector.Alignment.Center,
           HeavyDutyInspector.ColorEnum.White, HeavyDutyInspector.ColorEnum.Yellow)]
        [SerializeField] private int _coindSpawnPeriodMin = 2;
        [SerializeField] private int _coindSpawnPeriodMax = 3;
        /// <summary>
        /// Counts merging landings down to the next coin; StartGame starts it at 5 instead of a
        /// random period.
        /// </summary>
        [SerializeField] private int _coinSpawnCounter;
        /// <summary>
        /// True between Coin.Spawn and DragCoin or AfterReset; while it is set, _coinPosition
        /// follows the coin instead of the latest merge.
        /// </summary>
        [SerializeField] private bool _coinOnField;
        /// <summary>
        /// A cell's local position: without a coin it records the last merge or move target, where
        /// the next coin appears; with a coin it is the coin's cell, compared by exact Vector3
        /// equality with cell positions.
        /// </summary>
        [SerializeField] private Vector3 _coinPosition;
        #endregion

        // Цвета
        private Color _guiColor1;
        private Color _guiColor2;
        /// <summary>
        /// Set by StartGame on first run and cleared by the first landing in Game state or by a
        /// game over, each of which advances the tutorial once.
        /// </summary>
        private bool _isTutorialGame; // проерка, что игра туториал
        /// <summary>
        /// Per-row slide time: absorbed blocks slide into the merge target this long, and
        /// MoveDownAfterCompare multiplies it by the pass number.
        /// </summary>
        private float _blockTweenPositionDuration = 0.1f; // длительность твина позиции блока
        /// <summary>
        /// Counts main-block starts and landings for the banner trigger in StartShowAdsBanners.
        /// </summary>
        private int _counterDropBlocks; // внутренняя переменная - для рекламного баннера

        // Отдельные проверки
        private bool _gameAfterContinue; // продолжение игры, для итоговой формы и сохранения результата
        /// <summary>
        /// Whether the current pass of SpawnBlockOnField merged anything; it keeps the do-while
        /// running, because a merge or the fall after it can create new matches.
        /// </summary>
        private bool _ReMoveDownAfterCompare;
        /// <summary>
        /// True when the previous pass already waited for falling blocks, so the next pass skips
        /// its first wait for the landing animation.
        /// </summary>
        private bool _fieldIsShifted;
        /// <summary>
        /// The landing block's scale plus position tween durations, the base unit for the waits
        /// after merges and falls.
        /// </summary>
        private float _mainDelayer;
        /// <summary>
        /// Marks that this landing produced at least one merge; only such landings count toward a
        /// coin spawn.
        /// </summary>
        private bool _coinApproved;
        /// <summary>
        /// Limits MoveDownAfterCompare to one fall sound per call.
        /// </summary>
        private bool _soundDownIsPlay;


        private void Update()
        {
            // DEBUG
            if (Input.GetKeyDown(KeyCode.Space) && _blocks != null)
            {
                // Debug key: Space sets only the value of the top centre cell to 1, without
                // showing it, so the next GenerateMainBlock finds the spawn cell taken and ends
                // the game.
                _blocks[_fieldHeight - 1, _fieldCenter]._value = 1;
            }
        }

        #region Lifecycle
        /// <summary>
        /// Init.
        /// </summary>
        public override void Init()
        {
            // Caches the other singletons and computes the centre column; the grid itself is built
            // 0.1 s later through Invoke, so anything that touches _blocks before then meets a
            // null array.
            base.Init();
            // _parentBlocks must have a parent carrying a UIWidget; it becomes the board container
            // that StartGame resizes.
            _containerBoardWidget = _parentBlocks.parent.GetComponent<UIWidget>();
            _gameController = MonoSingleton<GameController>.Instance;
            _guiController = MonoSingleton<GUIController>.Instance;
            _soundController = MonoSingleton<SoundController>.Instance;
            _guiAnimator = MonoSingleton<GUIAnimator>.Instance;
            _guiGameOver = MonoSingleton<GUIGameOver>.Instance;

            _fieldCenter = (_fieldWidth - 1) / 2;
            // Zero only on Y, so landing blocks grow in height alone.
            _scaleBlockDrop = new Vector3(1.0f, 0.0f, 1.0f);
            _scaleBlockCollect = Vector3.zero;

            // Invoke by name needs this string to match the GenerateField method name.
            Invoke("GenerateField", 0.1f);
        }
        #endregion

        #region GenerateField
        /// <summary>
        /// Перегенератор, для скинов.
        /// </summary>
        public void RegenerateField()
        {
            // Builds a completely new grid through GenerateField, so block values on the previous
            // grid are not carried over.
            GenerateField();
        }

        private void GenerateField()
        {
            // Each cell gets a pooled Cells element placed at (column * 200, row * 200) under
            // _parentBlocks, starting invisible with value 0; the prefab must have the background
            // sprite as child 0 and the label as child 1.
            _blocks = new Block[_fieldHeight, _fieldWidth];

            for (int row = 0; row < _fieldHeight; row++)
            {
                for (int column = 0; column < _fieldWidth; column++)
                {
                    _blocks[row, column] = new Block();
                    _blocks[row, column]._value = 0;
                    _blocks[row, column]._xPos = column;
                    _blocks[row, column]._yPos = row;
                    _blocks[row, column]._transform = PoolCollection.GetPool(EPoolType.Cells).GetElement()._transform;
                    _blocks[row, column]._transform.parent = _parentBlocks;
                    _blocks[row, column]._transform.localScale = Vector3.one;
                    _blocks[row, column]._transform.localPosition = new Vector3(column * 200.0f, row * 200.0f, 0.0f);
                    // Home slot of the cell; HideBlock, MoveDownAfterCompare and the coin logic
                    // all return to it or compare against it.
                    _blocks[row, column]._initialPosition = _blocks[row, column]._transform.localPosition;
                    _blocks[row, column]._sprite = _blocks[row, column]._transform.GetComponent<UITexture>();
                    _blocks[row, column]._sprite.ParentHasChanged();
                    _blocks[row, column]._sprite.alpha = 0.0f;
                    _blocks[row, column]._spriteBackground = _blocks[row, column]._transform.GetChild(0).GetComponent<UISprite>();
                    _blocks[row, column]._spriteBackground.ParentHasChanged();
                    _blocks[row, column]._label = _blocks[row, column]._transform.GetChild(1).GetComponent<UILabel>();
                    _blocks[row, column]._label.ParentHasChanged();

                    _blocks[row, column]._tweenScale = _blocks[row, column]._transform.GetComponent<TweenScale>();
                    _blocks[row, column]._tweenPosition = _blocks[row, column]._transform.GetComponent<TweenPosition>();
                    _blocks[row, column]._tweenPosition.from = _blocks[row, column]._initialPosition;
                }
            }
            _boarPanel.Refresh();
        }

        private void ClearField()
        {
            // Empties every cell's value, sprite alpha and label but leaves tweens, flags and
            // positions as they are; AfterReset calls it as its last step.
            for (int row = 0; row < _fieldHeight; row++)
            {
                for (int column = 0; column < _fieldWidth; column++)
                {
                    _blocks[row, column]._value = 0;
                    _blocks[row, column]._sprite.alpha = 0.0f;
                    _blocks[row, column]._label.text = string.Empty;
                }
            }
        }
        #endregion
        #region Start
        /// <summary>
        /// Старт мира и игры.
        /// </summary>
        public void StartGame()
        {
            // Resets per-game state: the continue offer becomes available, speed and step counter
            // restart, the board container is resized and the first preview value is rolled.
            // SetSkins indexes _blocks, so GenerateField must have run before this.
            _continueGame = true;
            _gameAfterContinue = false;
            SetSkins();
            _currentSpeed = _startingSpeedGame;
            _counterSteps = _increaseSpeedOnStart;


            _fieldCenter = (_fieldWidth - 1) / 2;
            // With 5 × 7 cells the container becomes 800 × 1400.
            _containerBoardWidget.width = (_fieldWidth - 1) * 200;
            _containerBoardWidget.height = _fieldHeight * 200;

            // The first coin comes after 5 merging landings.
            _coinSpawnCounter = 5;

            // Random.Range(1, 4) yields 1, 2 or 3, so the first block shows 2, 4 or 8.
            _mainBlockValue = Random.Range(1, 4); // устанавливаем для старта всегда одинаково.
            // _blockColors is indexed by exponent − 1, so exponent 1 uses entry 0.
            _nextBlock._sprite.color = MonoSingleton<ColorManager>.Instance._blockColors[_mainBlockValue - 1];
            _nextBlock._label.text = ((int)Mathf.Pow(2.0f, _mainBlockValue)).ToString();
            // Exponents 1 and 2 (labels 2 and 4) take the second GUI colour; higher exponents use
            // white.
            _nextBlock._label.color = _mainBlockValue < 3 ?
                                        MonoSingleton<ColorManager>.Instance._guiColors[1] :
                                        Color.white;

            // When the saved FirstRun flag equals 1 the game runs as a tutorial and the field is
            // pre-filled with a fixed layout.
            if (SavingData.GetData("FirstRun") == 1)
            {
                _isTutorialGame = true;
                TutorialField();
            }
        }
        #endregion
        #region Play
        /// <summary>
        /// Нажатие на кнопку play.
        /// </summary>
        public void PlayGame()
        {
            // GenerateMainBlock may itself end the game when the spawn cell is taken; both
            // branches below are then skipped because the state is GameOver.
            GenerateMainBlock();

            if (_gameController.GameState == EGameState.Game)
            {
                StartShowAdsBanners();
                // The preview pops in after twice the main block's appear duration, the same span
                // AfterGenerateMainBlock waits before allowing control.
                Invoke("ShowNextBlock", _mainBlock._tweenScale.duration * 2.0f);
            }
            else
            {
                if (_gameController.GameState == EGameState.Tutorial)
                {
                    // In the tutorial no fall starts; Tutorial drives the next step and
                    // EndTutorial later starts real play.
                    MonoSingleton<Tutorial>.Instance.NextStep(0);
                }
            }
        }

        public void ShowNextBlock()
        {
            // The preview's parent tween is rewound and replayed, so calling this again restarts
            // the pop-in.
            _nextBlock._transform.parent.GetComponent<TweenScale>().ResetToBeginning();
            _nextBlock._transform.parent.GetComponent<TweenScale>().PlayForward();
        }
        #endregion

        #region GameOver + Reset
        /// <summary>
        /// Игра окончена? Блок найден в верхнем ряде? Декларируем эвент Game Over.
        /// </summary>
        public void GameOver()
        {
            // A second call while already in GameOver does nothing, so the save wipe, sounds and
            // AfterReset run once per game over.
            if (_gameController.GameState == EGameState.GameOver)
            {
                return;
            }
            if (_isTutorialGame)
            {
                MonoSingleton<Tutorial>.Instance.NextStep(0);
                _isTutorialGame = false;
            }
            // The saved field is wiped first, so a later load cannot restore this board.
            MonoSingleton<SaveGameProcess>.Instance.WipeSaveData();
            _gameController.GameState = EGameState.GameOver;

            // Stopping by name works because MoveDownMainBlock is only ever started with the
            // string overload.
            StopCoroutine("MoveDownMainBlock");

            _guiController.GameOver();

            // First game over while the offer is open: the offer is consumed; if ContinueGame
            // allows it the panel is shown and the field kept for ContinueGameAfterVideo,
            // otherwise the end form appears and the field resets. A later game over takes the
            // else branch, passing _gameAfterContinue to the form and playing the sound only for a
            // continued game.
            if (_continueGame)
            {
                _continueGame = false;
                if (MonoSingleton<ContinueGame>.Instance.CheckContinue())
                {
                    MonoSingleton<ContinueGame>.Instance.ShowPanel();
                    _soundController.PlayClip(ESounds.GameOver);
                }
                else
                {
                    _guiGameOver.GameOver(true, true);
                    _soundController.PlayClip(ESounds.GameOver);
                    StartCoroutine(AfterReset());
                }
            }
            else
            {
                _guiGameOver.GameOver(_gameAfterContinue, true);
                if (_gameAfterContinue)
                {
                    _soundController.PlayClip(ESounds.GameOver);
                }
                StartCoroutine(AfterReset());
            }
        }
        /// <summary>
        /// Игра окончена отдельной кнопкой. Состояние после рестарта.        
        /// </summary>
        public IEnumerator GameOverFromGUI(float delay)
        {
            // The state is set to GameOver before the delay, so GameOver or another call during
            // the wait returns early; the fall coroutine is only stopped once the delay has
            // passed.
            if (_gameController.GameState == EGameState.GameOver)
            {
                yield break;
            }
            _gameController.GameState = EGameState.GameOver;

            if (_isTutorialGame)
            {
                MonoSingleton<Tutorial>.Instance.NextStep(0);
                _isTutorialGame = false;
            }
            MonoSingleton<SaveGameProcess>.Instance.WipeSaveData();

            yield return new WaitForSeconds(delay);
            StopCoroutine("MoveDownMainBlock");

            _guiController.GameOver();
            _guiGameOver.GameOver(true, false);
            _soundController.PlayClip(ESounds.GameOver);
            StartCoroutine(AfterReset());
        }
        /// <summary>
        /// Зарезетили игру.        
        /// </summary>
        public void Reset()
        {
            // Same reset sequence as after a game over, without touching game state.
            StartCoroutine(AfterReset());
        }

        private IEnumerator AfterReset()
        {
            // Shrinks the main block away; after 1 s it is parked off-screen and the GUI reset,
            // and after another 0.35 s any coin is removed and the field emptied. The whole
            // sequence takes about 1.35 s, and a game started earlier would have its field
            // cleared.
            StartCoroutine(SetPivotOnBlock(_mainBlock));
            _mainBlock._tweenScale.PlayReverse();
            yield return new WaitForSeconds(1.0f);
            _mainBlock._transform.localPosition = new Vector3(10000.0f, 10000.0f, 10000.0f);
            _guiController.Reset();
            yield return new WaitForSeconds(0.35f);
            MonoSingleton<Coin>.Instance.Despawn();
            _coinOnField = false;
            ClearField();
        }
        #endregion
        #region BuildNewBlock
        /// <summary>
        /// Генерируем новый блок и выбрасываем за экран.
        /// </summary>
        public void GenerateMainBlock()
        {
            // Не появился ли в верхнем ряду мешающий блок?
            if (_blocks[_fieldHeight - 1, _fieldCenter]._value > 0)
            {
                // GameOver!
                MonoSingleton<ShareController>.Instance.ChangeTextureData();
                // The spawn cell is the top row's centre column; if it is taken, ShareController
                // is updated and the game ends through GameOver instead of spawning.
                GameOver();
                return;
            }

            // сативим главный блок
            StartCoroutine(SetPivotOnBlock(_mainBlock));
            // Logically in the top row but drawn half a cell (100 units) above it; the first fall
            // step moves it straight to the row below, or it lands at once if that cell is taken.
            _mainBlock._xPos = _fieldCenter;
            _mainBlock._yPos = _fieldHeight - 1;
            _mainBlock._transform.localPosition = new Vector3(_mainBlock._xPos * 200.0f, _mainBlock._yPos * 200.0f + 100.0f, 0.0f);
            _mainBlock._value = _mainBlockValue;
            _mainBlock._sprite.color = MonoSingleton<ColorManager>.Instance._blockColors[_mainBlockValue - 1];
            _mainBlock._label.text = ((int)Mathf.Pow(2.0f, _mainBlock._value)).ToString();
            _mainBlock._label.color = _mainBlockValue < 3 ?
                                        MonoSingleton<ColorManager>.Instance._guiColors[1] :
                                        Color.white;

            // двигаем вперед
            if (_mainBlock._tweenScale.value != Vector3.zero)
            {
                // If the scale tween left the block at zero (as after AfterReset's PlayReverse),
                // the value is set straight to the tween start instead of rewinding; either way
                // the appear tween then plays forward.
                _mainBlock._tweenScale.ResetToBeginning();
            }
            else
            {
                _mainBlock._tweenScale.value = _mainBlock._tweenScale.from;
            }
            _mainBlock._tweenScale.PlayForward();

            // если тутор - не двигаем, ждем инструкций.
            if (_gameController.GameState != EGameState.Tutorial)
            {
                // запускаем движение блока
                StartCoroutine("MoveDownMainBlock", _currentSpeed);

                // генерируем значение нового блока
                _mainBlockValue = Random.Range(_startingBlockValueMin, _startingBlockValueMax);
                // In the tutorial this block is skipped, so no fall starts and _mainBlockValue is
                // reused by the next call.
                _nextBlock._sprite.color = MonoSingleton<ColorManager>.Instance._blockColors[_mainBlockValue - 1];
                _nextBlock._label.text = ((int)Mathf.Pow(2.0f, _mainBlockValue)).ToString();
                _nextBlock._label.color = _mainBlockValue < 3 ?
                                            MonoSingleton<ColorManager>.Instance._guiColors[1] :
                                            Color.white;
            }
            // Runs in the tutorial too, so the block becomes controllable there as well.
            StartCoroutine(AfterGenerateMainBlock());

        }

        private IEnumerator AfterGenerateMainBlock()
        {
            yield return new WaitForSeconds(_mainBlock._tweenScale.duration * 2.0f);
            _mainBlockIsReady = true;
        }
        #endregion
        #region MoveDownMainBlock
        /// <summary>
        /// С заданной задержкой опускаем главный блок, пока он не достигнет дна поля или другого блока.
        /// </summary>
        private IEnumerator MoveDownMainBlock(float delay)
        {
            // Loops until landing; while paused each tick just waits again, so no step is taken.
            while (true)
            {
                // delay is fixed for this run of the coroutine, so UpdateSpeed's changes apply
                // from the next block onward.
                yield return new WaitForSeconds(delay);
                if (_gameController.GameState == EGameState.Pause)
                {
                    continue;
                }
                // есть столкноение с полом или впереди блок - спавним блок.
                if (_mainBlock._yPos == 0 || CheckFreeDownBlock() == true)
                {
                    // Landing happens on row 0 or when the cell below is taken; the short-circuit
                    // || keeps CheckFreeDownBlock from reading row −1.
                    _mainBlockIsReady = false;

                    // The first landing of a real game that began as a tutorial advances the
                    // tutorial once and clears the tutorial flag.
                    if (_gameController.GameState == EGameState.Game && _isTutorialGame)
                    {
                        MonoSingleton<Tutorial>.Instance.NextStep(0);
                        _isTutorialGame = false;
                    }

                    // SpawnBlockOnField runs as its own coroutine and this loop then breaks, so
                    // stopping MoveDownMainBlock by name afterwards does not stop the settle
                    // sequence.
                    StartCoroutine(SpawnBlockOnField());
                    break;
                }

                // One row per tick, shown as a jump of 200 units without a tween.
                _mainBlock._yPos--;
                _mainBlock._transform.localPosition = new Vector3(_mainBlock._xPos * 200.0f, _mainBlock._yPos * 200.0f, 0.0f);
            }
        }
        #endregion
        #region Actions        
        /// <summary>
        /// Сдвиг основного блока влево/вправо по команде менеджера GameController.
        /// </summary>
        public void TurnMainBlock(int direction)
        {
            // Ignored until the appear animation has finished, and again after landing or a drop.
            if (_mainBlockIsReady == false)
            {
                return;
            }

            // The move is allowed only inside the field and into an empty cell of the block's
            // current row: at column 0 a move left is refused, and at column 2 a move right needs
            // _blocks[row, 3] to be empty.
            if ((direction < 0 && _mainBlock._xPos > 0 && _blocks[_mainBlock._yPos, _mainBlock._xPos + direction]._value == 0) ||
                (direction > 0 && _mainBlock._xPos < _fieldWidth - 1 && _blocks[_mainBlock._yPos, _mainBlock._xPos + direction]._value == 0))
            {
                _mainBlock._xPos += direction;
                _mainBlock._transform.localPosition = new Vector3(_mainBlock._xPos * 200.0f, _mainBlock._yPos * 200.0f, 0.0f);

                _soundController.PlayClip(ESounds.BlockMove);
            }

        }
        /// <summary>
        /// Сбрасываем блок вниз. 
        /// </summary>
        public void DropDownMainBlock()
        {
            // Clearing readiness stops further sideways moves and repeated drops; the fall is
            // restarted under the same name with a 0.02 s step, so GameOver can still stop it.
            if (_mainBlockIsReady == false)
            {
                return;
            }
            _mainBlockIsReady = false;

            _soundController.PlayClip(ESounds.BlockFall);
            StopCoroutine("MoveDownMainBlock");
            StartCoroutine("MoveDownMainBlock", 0.02f);
        }
        /// <summary>
        /// Занята ли ячейка под главным блоком.
        /// </summary>
        private bool CheckFreeDownBlock()
        {
            // Returns true when the cell under the main block is occupied; callers must make sure
            // _yPos is above 0.
            return _blocks[_mainBlock._yPos - 1, _mainBlock._xPos]._value != 0;
        }
        /// <summary>
        /// Спавним блок на поле.
        /// </summary>
        private IEnumerator SpawnBlockOnField()
        {
            // убираем помощь
            _guiController.HideHelp();
            // ставими блок на поле
            StartShowAdsBanners();
            // Each landing counts toward speed-up and banners.
            UpdateSpeed();
            _soundController.PlayClip(ESounds.BlockHit);

            // Copies the main block's exponent, colour and label into the cell where it stopped,
            // sets the font (120 up to exponent 6, i.e. 64, and 80 above) and replays the landing
            // scale tween.
            _temporaryBlock = _blocks[_mainBlock._yPos, _mainBlock._xPos];
            _temporaryBlock._value = _mainBlock._value;
            _temporaryBlock._sprite.color = _mainBlock._sprite.color;
            _temporaryBlock._label.text = _mainBlock._label.text;
            _temporaryBlock._label.color = _mainBlock._label.color;
            _temporaryBlock._label.fontSize = _temporaryBlock._value <= 6 ? 120 : 80;
            _temporaryBlock._tweenScale.delay = 0.0f;
            _temporaryBlock._tweenScale.from = _scaleBlockDrop;
            _temporaryBlock._tweenScale.ResetToBeginning();
            _temporaryBlock._tweenScale.PlayForward();
            _temporaryBlock._tweenPosition.ResetToBeginning();
            _temporaryBlock._transform.localPosition = _temporaryBlock._initialPosition;
            // Flagged as a merge centre, since the scan below checks only flagged cells.
            _temporaryBlock._inMove = true;

            // The main block is parked off-screen until GenerateMainBlock brings it back.
            _mainBlock._transform.localPosition = new Vector3(10000.0f, 10000.0f, 10000.0f);

            // Coin pickup: the coin sits in the same column one row below the cell where the block
            // landed.
            if (_coinOnField && _coinPosition.x == _mainBlock._xPos * 200.0f
                             && _coinPosition.y == _mainBlock._yPos * 200.0f - 200.0f)
            {
                DragCoin();
            }

            // For example, with a 0.2 s scale tween and a 0.1 s position tween, _mainDelayer is
            // 0.3 s.
            _mainDelayer = _temporaryBlock._tweenScale.duration + _temporaryBlock._tweenPosition.duration;

            _fieldIsShifted = false;
            _coinApproved = false;

            // Each pass waits for the landing animation (unless the previous pass already waited
            // for a fall), scans flagged cells for merges, waits for the merge animations, applies
            // gravity and clears isDirt; it repeats while a pass merged anything.
            do
            {
                if (_fieldIsShifted == false)
                {
                    yield return new WaitForSeconds(_temporaryBlock._tweenScale.duration);
                }

                // // ЯЧЕЙКИ ПОИСКА ИДЕНТИЧНЫХ БЛОКОВ // //
                _ReMoveDownAfterCompare = false;
                // Scans from the bottom row up, left to right; merged centres are flagged again,
                // so the next pass rechecks them with their new value.
                for (int row = 0; row < _fieldHeight; row++)
                {
                    for (int column = 0; column < _fieldWidth; column++)
                    {
                        // Поиска однакового пола по углам ячейки, только проверив что ячейка не находиться в движении
                        if (_blocks[row, column]._inMove == false)
                        {
                            continue;
                        }
                        // The flag is cleared before comparing, so a cell that finds no match
                        // leaves the scan set.
                        _blocks[row, column]._inMove = false;
                        // Сверху и снизу, либо справа и слева.
                        if (CompareTrippleBlocks(row, column) == true)
                        {
                            // A match with neighbours on opposite sides takes precedence;
                            // CompareNearBlocks runs only when no such match was found.
                            _ReMoveDownAfterCompare = true;
                            _coinApproved = true;
                            continue;
                        }

                        // Сверху/снизу/справа/слевы (если повезло)
                        if (CompareNearBlocks(row, column) == true)
                        {
                            _ReMoveDownAfterCompare = true;
                            _coinApproved = true;
                        }
                    }
                }

                if (_ReMoveDownAfterCompare == true)
                {
                    // Waits for absorbed blocks to slide in and merged blocks to regrow before
                    // gravity runs.
                    yield return new WaitForSeconds(_mainDelayer + 0.08f);
                }

                _fieldIsShifted = false;
                // counterMove is the number of one-row gravity passes; the slide time grew with
                // each pass.
                int counterMove = MoveDownAfterCompare();
                if (counterMove > 0)
                {
                    _fieldIsShifted = true;
                    // The wait covers the longest fall, _mainDelayer * n − scale * (n − 1) + 0.05:
                    // with a 0.2 s scale and a 0.3 s _mainDelayer, n = 2 gives 0.6 − 0.2 + 0.05 =
                    // 0.45 s.
                    yield return new WaitForSeconds(_mainDelayer * counterMove - _temporaryBlock._tweenScale.duration * (counterMove - 1.0f) + 0.05f);
                }

                // убираем все грязные блоки, чтобы не было коллизии в столкнавении с новым
                foreach (Block item in _blocks)
                {
                    // isDirt only blocks reuse within one pass, so it is cleared on every cell
                    // before the next one.
                    item.isDirt = false;
                }
            }
            while (_ReMoveDownAfterCompare == true);

            // спавним монету
            if (_gameController._coinsEnabled && !_coinOnField && _coinApproved)
            {
                // Counts only landings with a merge, and only while coins are enabled and no coin
                // is out.
                _coinSpawnCounter--;
                if (_coinSpawnCounter == 0)
                {
                    // The next period is drawn inclusively between min and max, 2 or 3 with the
                    // defaults.
                    _coinSpawnCounter = Random.Range(_coindSpawnPeriodMin, _coindSpawnPeriodMax + 1);
                    // Spawns only if the recorded cell lies below the second row from the top;
                    // with 7 rows that means y < 1000, rows 0 to 4. Otherwise the counter is still
                    // refilled and no coin appears this time.
                    if (_coinPosition.y < (_fieldHeight - 2) * 200)
                    {
                        MonoSingleton<Coin>.Instance.Spawn(_coinPosition);
                        _coinOnField = true;
                    }
                }
            }

            // Генерируем новый блок, если игра идёт (не туториал и не закончена кнопкой)
            if (_gameController.GameState == EGameState.Game || _gameController.GameState == EGameState.Pause)
            {
                // Game and Pause continue with a new main block; GameOver or Tutorial ends the
                // chain here.
                GenerateMainBlock();
            }
        }
        #region Auxiliary
        /// <summary>
        /// Сопоставление тех блоков, что сверху/снизу находять... Назвал Tripple Blocks потому, что надо искать два блока,
        /// находящиеся сверху и снизу. Методы, различаються только в проверке координат. 
        /// </summary>
        private bool CompareTrippleBlocks(int row, int column)
        {
            // Merges around (row, column) when two matching neighbours not yet merged lie on
            // opposite sides: the vertical pair is tried first and also takes matching left and
            // right neighbours; otherwise the horizontal pair also takes matching ones above and
            // below. The four corner checks then take any remaining pair of one vertical and one
            // horizontal match.
            _multiplier = 0;

            // Вверх и вниз
            if ((row > 0 && _blocks[row - 1, column].isDirt == false && _blocks[row, column]._value == _blocks[row - 1, column]._value)
             && (row < _fieldHeight - 1 && _blocks[row + 1, column].isDirt == false && _blocks[row, column]._value == _blocks[row + 1, column]._value))
            {
                _multiplier++;
                // Absorbed neighbours get value 0 in MarkBlock, so later checks in this call do
                // not match them again while the centre's value is above zero; the centre is
                // raised only at the end.
                MarkBlock(row - 1, column, 0, _blocks[row, column]._transform.localPosition);

                _multiplier++;
                MarkBlock(row + 1, column, 0, _blocks[row, column]._transform.localPosition);

                if (column > 0 && _blocks[row, column - 1].isDirt == false && _blocks[row, column]._value == _blocks[row, column - 1]._value)
                {
                    _multiplier++;
                    MarkBlock(row, column - 1, 0, _blocks[row, column]._transform.localPosition);
                }

                if (column < _fieldWidth - 1 && _blocks[row, column + 1].isDirt == false && _blocks[row, column]._value == _blocks[row, column + 1]._value)
                {
                    _multiplier++;
                    MarkBlock(row, column + 1, 0, _blocks[row, column]._transform.localPosition);
                }
            }

            // Вправо и влево
            else if ((column > 0 && _blocks[row, column - 1].isDirt == false && _blocks[row, column]._value == _blocks[row, column - 1]._value)
                  && (column < _fieldWidth - 1 && _blocks[row, column + 1].isDirt == false && _blocks[row, column]._value == _blocks[row, column + 1]._value))
            {
                _multiplier++;
                MarkBlock(row, column - 1, 0, _blocks[row, column]._transform.localPosition);

                _multiplier++;
                MarkBlock(row, column + 1, 0, _blocks[row, column]._transform.localPosition);

                if (row > 0 && _blocks[row - 1, column].isDirt == false && _blocks[row, column]._value == _blocks[row - 1, column]._value)
                {
                    _multiplier++;
                    MarkBlock(row - 1, column, 0, _blocks[row, column]._transform.localPosition);
                }

                if (row < _fieldHeight - 1 && _blocks[row + 1, column].isDirt == false && _blocks[row, column]._value == _blocks[row + 1, column]._value)
                {
                    _multiplier++;
                    MarkBlock(row + 1, column, 0, _blocks[row, column]._transform.localPosition);
                }
            }


            // проверяем ситуации, где 4 блока.
            if (row > 0 && _blocks[row - 1, column].isDirt == false && _blocks[row, column]._value == _blocks[row - 1, column]._value &&
                column > 0 && _blocks[row, column - 1].isDirt == false && _blocks[row, column]._value == _blocks[row, column - 1]._value)
            {
                // Example of an L shape with matches only above and to the left: the opposite-side
                // checks fail, this check takes both, and the centre's exponent rises by 2.
                _multiplier++;
                MarkBlock(row - 1, column, 0, _blocks[row, column]._transform.localPosition);
                _multiplier++;
                MarkBlock(row, column - 1, 0, _blocks[row, column]._transform.localPosition);
            }
            if (row > 0 && _blocks[row - 1, column].isDirt == false && _blocks[row, column]._value == _blocks[row - 1, column]._value &&
                column < _fieldWidth - 1 && _blocks[row, column + 1].isDirt == false && _blocks[row, column]._value == _blocks[row, column + 1]._value)
            {
                _multiplier++;
                MarkBlock(row - 1, column, 0, _blocks[row, column]._transform.localPosition);
                _multiplier++;
                MarkBlock(row, column + 1, 0, _blocks[row, column]._transform.localPosition);
            }
            if (row < _fieldHeight - 1 && _blocks[row + 1, column].isDirt == false && _blocks[row, column]._value == _blocks[row + 1, column]._value &&
                column > 0 && _blocks[row, column - 1].isDirt == false && _blocks[row, column]._value == _blocks[row, column - 1]._value)
            {
                _multiplier++;
                MarkBlock(row + 1, column, 0, _blocks[row, column]._transform.localPosition);
                _multiplier++;
                MarkBlock(row, column - 1, 0, _blocks[row, column]._transform.localPosition);
            }
            if (row < _fieldHeight - 1 && _blocks[row + 1, column].isDirt == false && _blocks[row, column]._value == _blocks[row + 1, column]._value &&
                column < _fieldWidth - 1 && _blocks[row, column + 1].isDirt == false && _blocks[row, column]._value == _blocks[row, column + 1]._value)
            {
                _multiplier++;
                MarkBlock(row + 1, column, 0, _blocks[row, column]._transform.localPosition);
                _multiplier++;
                MarkBlock(row, column + 1, 0, _blocks[row, column]._transform.localPosition);
            }


            if (_multiplier > 0)
            {
                _soundController.PlayClip(ESounds.BlocksConnect);
                // Example: exponent 3 (label 8) with matches above, below and to the left gives
                // _multiplier 3 and exponent 6 (label 64).
                _blocks[row, column]._value += _multiplier;
                MarkBlock(row, column, _blocks[row, column]._value);

                if (_coinOnField == false)
                {
                    // Without a coin out, the merge cell becomes the next coin spawn position.
                    _coinPosition = _blocks[row, column]._initialPosition;
                }

                // The pivot is centred during the regrow so the block scales about its middle;
                // SetPivotOnBlock restores the bottom pivot afterwards.
                StartCoroutine(SetPivotOnBlock(_blocks[row, column]));

                // The merged block restarts from zero scale and regrows after a delay equal to the
                // neighbours' slide-in time.
                _blocks[row, column]._tweenScale.from = _scaleBlockCollect;
                _blocks[row, column]._tweenPosition.duration = _blockTweenPositionDuration;
                _blocks[row, column]._tweenScale.delay = _blocks[row, column]._tweenPosition.duration;
                _blocks[row, column]._tweenScale.ResetToBeginning();
                _blocks[row, column]._tweenScale.PlayForward();
                _blocks[row, column]._inMove = true;
                // isDirt keeps this block from being absorbed by another centre in the same pass,
                // and _inMove makes it a centre again on the next pass.
                _blocks[row, column].isDirt = true;

                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Сопоставляем соседние блоки
        /// </summary>
        private bool CompareNearBlocks(int row, int column)
        {
            // Fallback for single neighbours: every direct neighbour with the same exponent is
            // absorbed, skipping neighbours above, left and right that are flagged as moving,
            // while the one below is compared by value alone. Example: exponent 2 with one match
            // to the right becomes 3 (4 → 8).
            _multiplier = 0;

            if (row > 0 && _blocks[row - 1, column]._inMove == false && _blocks[row, column]._value == _blocks[row - 1, column]._value)
            {
                _multiplier++;
                MarkBlock(row - 1, column, 0, _blocks[row, column]._transform.localPosition);
            }
            if (row < _fieldHeight - 1 && _blocks[row, column]._value == _blocks[row + 1, column]._value)
            {
                _multiplier++;
                MarkBlock(row + 1, column, 0, _blocks[row, column]._transform.localPosition);
            }
            if (column > 0 && _blocks[row, column - 1]._inMove == false && _blocks[row, column]._value == _blocks[row, column - 1]._value)
            {
                _multiplier++;
                MarkBlock(row, column - 1, 0, _blocks[row, column]._transform.localPosition);
            }
            if (column < _fieldWidth - 1 && _blocks[row, column + 1]._inMove == false && _blocks[row, column]._value == _blocks[row, column + 1]._value)
            {
                _multiplier++;
                MarkBlock(row, column + 1, 0, _blocks[row, column]._transform.localPosition);
            }

            if (_multiplier > 0)
            {
                _soundController.PlayClip(ESounds.BlocksConnect);
                _blocks[row, column]._value += _multiplier;
                MarkBlock(row, column, _blocks[row, column]._value);

                if (_coinOnField == false)
                {
                    _coinPosition = _blocks[row, column]._initialPosition;
                }

                StartCoroutine(SetPivotOnBlock(_blocks[row, column]));

                _blocks[row, column]._tweenScale.from = _scaleBlockCollect;
                _blocks[row, column]._tweenPosition.duration = _blockTweenPositionDuration;
                _blocks[row, column]._tweenScale.delay = _blocks[row, column]._tweenPosition.duration;
                _blocks[row, column]._tweenScale.ResetToBeginning();
                _blocks[row, column]._tweenScale.PlayForward();
                _blocks[row, column]._inMove = true;
                _blocks[row, column].isDirt = true;

                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Ставим ячейку для схлопывания с блоком
        /// </summary>
        private void MarkBlock(int row, int column, int value = 0, Vector3 endPosition = new Vector3())
        {
            // Two modes: value 0 absorbs the cell (slides it to endPosition, hides it and flags
            // the blocks above), any other value is a merge result whose look is updated after a
            // delay. The value is stored at once, so later compares and gravity already see it.
            _blocks[row, column]._value = value;
            if (value == 0)
            {
                // Absorbed cells stop being merge centres.
                _blocks[row, column]._inMove = false;
                _blocks[row, column]._tweenPosition.duration = _blockTweenPositionDuration;
                _blocks[row, column]._tweenPosition.from = _blocks[row, column]._initialPosition;
                _blocks[row, column]._tweenPosition.to = endPosition;
                StartCoroutine(HideBlock(_blocks[row, column]));

                // Blocks above the emptied cell in this column are flagged so they are checked
                // again after falling; the loop stops below the top row, so a block there is not
                // flagged.
                for (int i = row + 1; i < _fieldHeight - 1; i++)
                {
                    if (_blocks[i, column]._value > 0)
                    {
                        _blocks[i, column]._inMove = true;
                    }
                }

                // A coin on the absorbed cell moves down one row (200 units) and the coin object
                // is repositioned.
                if (_coinOnField && _coinPosition == _blocks[row, column]._initialPosition)
                {
                    _coinPosition -= new Vector3(0, 200, 0);
                    MonoSingleton<Coin>.Instance.Reposition(_coinPosition);
                }
            }
            else
            {
                StartCoroutine(ChangeValueOnMarkBlock(_blocks[row, column], value));
            }
        }
        /// <summary>
        /// Смена значения блока после слияния
        /// </summary>
        private IEnumerator ChangeValueOnMarkBlock(Block block, int value)
        {
            // Updates the look two thirds into the regrow tween; block._value already holds the
            // new exponent here, so 2 to that power is shown as a score popup and added to the
            // score. Exponents beyond the palette use its last colour.
            yield return new WaitForSeconds(block._tweenScale.duration * 0.666f);
            VisualizeScore vs = (VisualizeScore)PoolCollection.GetPool(EPoolType.VisualizeScore).GetElement()._script;
            vs.Show(block._transform.localPosition, (int)Mathf.Pow(2.0f, block._value));
            _guiController.AddScore((int)Mathf.Pow(2.0f, block._value));
            if (value - 1 < MonoSingleton<ColorManager>.Instance._blockColors.Length)
            {
                block._sprite.color = MonoSingleton<ColorManager>.Instance._blockColors[value - 1];
            }
            else
            {
                block._sprite.color = MonoSingleton<ColorManager>.Instance._blockColors[MonoSingleton<ColorManager>.Instance._blockColors.Length - 1];
            }
            block._label.fontSize = value <= 6 ? 120 : 80;
            block._label.text = ((int)Mathf.Pow(2.0f, value)).ToString();
            block._label.color = value < 3 ?
                                 MonoSingleton<ColorManager>.Instance._guiColors[1] :
                                 Color.white;

            // The merge sound plays after the remaining third of the tween.
            yield return new WaitForSeconds(block._tweenScale.duration * 0.333f);
            _soundController.PlayClip(ESounds.BlocksMerge);
        }
        /// <summary>
        /// Рендерим блок позади других и убираем его за пределы поля.
        /// </summary>
        private IEnumerator HideBlock(Block block)
        {
            // Drawn two depth steps lower while sliding, so it passes under the merge target; then
            // depth is restored, the block made invisible and, 0.1 s later, snapped back to its
            // home slot for reuse.
            block._tweenPosition.ResetToBeginning();
            block._tweenPosition.PlayForward();
            block._sprite.depth -= 2;
            block._spriteBackground.depth -= 2;
            block._label.depth -= 2;
            yield return new WaitForSeconds(block._tweenPosition.duration);
            block._sprite.depth += 2;
            block._spriteBackground.depth += 2;
            block._label.depth += 2;
            block._sprite.alpha = 0.0f;
            block._label.text = string.Empty;
            yield return new WaitForSeconds(0.1f);
            block._transform.localPosition = block._initialPosition;
        }
        /// <summary>
        /// Сдвиг блоков вниз
        /// </summary>
        private int MoveDownAfterCompare()
        {
            // Gravity in passes: each pass scans rows bottom-up and moves every block with an
            // empty cell directly below down by one row, so a two-cell gap takes two passes.
            // counterMove counts the passes that moved something, and the loop ends after a pass
            // with no moves.
            int counterMove = 0;
            _soundDownIsPlay = false;
            do
            {
                _fieldInMove = false;

                for (int row = 0; row < _fieldHeight; row++)
                {
                    for (int column = 0; column < _fieldWidth; column++)
                    {
                        // идем по полю, ищем пустую ячейку и непустую выше
                        if (_blocks[row, column]._value == 0 && row < _fieldHeight - 1 && _blocks[row + 1, column]._value > 0)
                        {
                            if (_fieldInMove == false)
                            {
                                // Counted once per pass, not once per block.
                                counterMove++;
                                _fieldInMove = true;
                            }

                            // The lower cell takes the value and look of the one above; the upper
                            // cell is emptied at the end of this step.
                            _blocks[row, column]._value = _blocks[row + 1, column]._value;

                            _blocks[row, column]._tweenPosition.ResetToBeginning();
                            _blocks[row, column]._transform.localPosition = _blocks[row, column]._tweenPosition.from;
                            if (_blocks[row + 1, column]._value - 1 < MonoSingleton<ColorManager>.Instance._blockColors.Length)
                            {
                                _blocks[row, column]._sprite.color = MonoSingleton<ColorManager>.Instance._blockColors[_blocks[row + 1, column]._value - 1];
                            }
                            else
                            {
                                _blocks[row, column]._sprite.color = MonoSingleton<ColorManager>.Instance._blockColors[MonoSingleton<ColorManager>.Instance._blockColors.Length - 1];
                            }

                            _blocks[row, column]._label.fontSize = _blocks[row + 1, column]._value <= 6 ? 120 : 80;
                            _blocks[row, column]._label.text = ((int)Mathf.Pow(2.0f, _blocks[row + 1, column]._value)).ToString();
                            _blocks[row, column]._label.color = _blocks[row + 1, column]._value < 3 ?
                                                                MonoSingleton<ColorManager>.Instance._guiColors[1] :
                                                                Color.white;
                            _blocks[row, column]._inMove = true;
                            _blocks[row, column]._tweenPosition.to = _blocks[row, column]._initialPosition;
                            // Slides from where the upper cell currently is to this cell's home
                            // slot.
                            _blocks[row, column]._tweenPosition.from = _blocks[row + 1, column]._transform.localPosition;
                            _blocks[row, column]._tweenPosition.PlayForward();
                            // Slide time is 0.1 s times the pass number, e.g. 0.2 s on the second
                            // pass.
                            _blocks[row, column]._tweenPosition.duration = _blockTweenPositionDuration * counterMove;

                            if (_soundDownIsPlay == false)
                            {
                                _soundController.PlayClip(ESounds.BlockHit, _blocks[row, column]._tweenPosition.duration, 0.6f);
                                _soundDownIsPlay = true;
                            }

                            // The landing squash from flat starts when the slide ends.
                            _blocks[row, column]._tweenScale.delay = _blocks[row, column]._tweenPosition.duration;
                            _blocks[row, column]._tweenScale.from = _scaleBlockDrop;
                            _blocks[row, column]._tweenScale.ResetToBeginning();
                            _blocks[row, column]._tweenScale.PlayForward();

                            // Without a coin, the last moved-to cell becomes the coin spawn spot;
                            // with a coin resting on the cell that just fell, the coin moves down
                            // with it.
                            if (_coinOnField == false)
                            {
                                _coinPosition = _blocks[row, column]._initialPosition;
                            }
                            else if (_coinPosition == _blocks[row + 1, column]._initialPosition)
                            {
                                _coinPosition = _blocks[row, column]._initialPosition;
                                MonoSingleton<Coin>.Instance.Reposition(_coinPosition);
                            }

                            // The vacated cell is emptied and unflagged so it is not a merge
                            // centre.
                            _blocks[row + 1, column]._value = 0;
                            _blocks[row + 1, column]._sprite.alpha = 0.0f;
                            _blocks[row + 1, column]._label.text = string.Empty;
                            _blocks[row + 1, column]._inMove = false;
                        }
                    }
                }
            }
            while (_fieldInMove);
            Debug.Log(" MoveDownAfterCompare " + counterMove);
            return counterMove;
        }
        /// <summary>
        /// Драгнули монету.
        /// </summary>
        public void DragCoin()
        {
            // Clearing the flag makes _coinPosition go back to tracking merges.
            MonoSingleton<Coin>.Instance.Drag();
            _coinOnField = false;
        }
        /// <summary>
        /// Raises the block two depth steps and centres the sprite pivot, re-anchoring background
        /// and label, for the length of its scale tween plus 0.1 s, then lowers it and returns the
        /// pivot to Bottom. Overlapping calls on one block each add and remove their own 2, so
        /// depths balance once all have finished.
        /// </summary>
        private IEnumerator SetPivotOnBlock(Block block)
        {
            block._sprite.depth += 2;
            block._sprite.pivot = UIWidget.Pivot.Center;
            block._spriteBackground.depth += 2;
            block._spriteBackground.ResetAndUpdateAnchors();
            block._label.depth += 2;
            block._label.ResetAndUpdateAnchors();

            yield return new WaitForSeconds(block._tweenScale.duration + 0.1f);

            block._sprite.depth -= 2;
            block._sprite.pivot = UIWidget.Pivot.Bottom;
            block._spriteBackground.depth -= 2;
            block._spriteBackground.ResetAndUpdateAnchors();
            block._label.depth -= 2;
            block._label.ResetAndUpdateAnchors();
        }
        /// <summary>
        /// По условию увеличиваем скорость.
        /// </summary>
        private void UpdateSpeed()
        {
            // With the defaults the counter starts at 5, so the 5th landing lowers the delay from
            // 1.0 to 0.98 and refills the counter to 5; the 10th gives 0.96, and the 0.5 floor is
            // reached at about the 125th landing.
            _counterSteps--;

            if (_counterSteps <= 0)
            {
                _counterSteps = _increaseSpeedEverySteps;
                _currentSpeed -= _increaseSpeedGame; // уменьшаем, так как это задержка между шагами
                if (_currentSpeed < _speedGameMax)
                {
                    _currentSpeed = _speedGameMax;
                }
            }
        }

        public void SetSkins()
        {
            // Applies the same skin texture to the main block, the preview and every grid cell; it
            // indexes _blocks, so the grid must already exist.
            _mainBlock._sprite.mainTexture = MonoSingleton<SkinManagerNGUI>.Instance.GetSkinTexture(SkinNumber);
            _nextBlock._sprite.mainTexture = MonoSingleton<SkinManagerNGUI>.Instance.GetSkinTexture(SkinNumber);
            for (int row = 0; row < _fieldHeight; row++)
            {
                for (int column = 0; column < _fieldWidth; column++)
                {
                    _blocks[row, column]._sprite.mainTexture = MonoSingleton<SkinManagerNGUI>.Instance.GetSkinTexture(SkinNumber);
                }
            }
        }
        #endregion
        #endregion


        #region Tutorial Staff
        /// <summary>
        /// Туториал для генерации поля
        /// </summary>
        private void TutorialField()
        {
            // Fixed starting layout. ManualSpawnBlockOnField takes (row, column, exponent), so
            // bottom-row columns 0, 2, 3 and 4 get 2, 8, 4 and 8, and row 1 columns 2 and 3 get 4
            // and 2.
            ManualSpawnBlockOnField(0, 0, 1);
            ManualSpawnBlockOnField(0, 2, 3);
            ManualSpawnBlockOnField(0, 3, 2);
            ManualSpawnBlockOnField(0, 4, 3);
            ManualSpawnBlockOnField(1, 2, 2);
            ManualSpawnBlockOnField(1, 3, 1);
        }

        private void ManualSpawnBlockOnField(int x, int y, int value)
        {
            // Exponent 0 is skipped, leaving the cell as it was.
            if (value == 0)
            {
                return;
            }
            // x is the row and y the column of _blocks.
            _temporaryBlock = _blocks[x, y];
            _temporaryBlock._value = value;
            if (value - 1 < MonoSingleton<ColorManager>.Instance._blockColors.Length)
            {
                _temporaryBlock._sprite.color = MonoSingleton<ColorManager>.Instance._blockColors[value - 1];
            }
            else
            {
                _temporaryBlock._sprite.color = MonoSingleton<ColorManager>.Instance._blockColors[MonoSingleton<ColorManager>.Instance._blockColors.Length - 1];
            }

            _temporaryBlock._label.text = ((int)Mathf.Pow(2.0f, value)).ToString();
            _temporaryBlock._label.color = value < 3 ?
                                           MonoSingleton<ColorManager>.Instance._guiColors[1] :
                                           Color.white;
            _temporaryBlock._label.fontSize = value <= 6 ? 120 : 80;
            _temporaryBlock._tweenScale.delay = 0.0f;
            _temporaryBlock._tweenScale.from = _scaleBlockDrop;
            _temporaryBlock._tweenScale.ResetToBeginning();
            // Scale is set straight to one, so the block appears at full size without animating.
            _temporaryBlock._tweenScale.value = Vector3.one;
            _temporaryBlock._tweenPosition.ResetToBeginning();
            _temporaryBlock._transform.localPosition = _temporaryBlock._initialPosition;
            // Not flagged, so a preset block only becomes a merge centre when a later merge or
            // fall flags it.
            _temporaryBlock._inMove = false;
        }

        public void EndTutorial()
        {
            // Moves from the tutorial's idle block to play: the fall is stopped and a fresh main
            // block generated, whose fall starts only if the state is no longer Tutorial by then;
            // the preview pops in after 0.5 s.
            Invoke("ShowNextBlock", 0.5f);
            StopCoroutine("MoveDownMainBlock");
            GenerateMainBlock();
        }
        #endregion


        #region Ads
        /// <summary>
        /// Следим, чтобы количество дропнутых блоков выпадало на показ баннеров.
        /// </summary>
        public void StartShowAdsBanners()
        {
            // Called on each PlayGame in Game state and on each landing; the reload fires only on
            // the call that makes the count exactly 3 outside the tutorial.
            _counterDropBlocks++;

            if (_isTutorialGame == false && _counterDropBlocks == 3)
            {
                MonoSingleton<AdsController>.Instance.ReloadBanners();
            }
        }
        #endregion


        #region SaveGame
        /// <summary>
        /// Сохраняем конец игры.
        /// </summary>
        public void SaveField()
        {
            // Hands the live grid to SaveGameProcess.
            MonoSingleton<SaveGameProcess>.Instance.SaveGame(_blocks);
        }
        /// <summary>
        /// Загружаем конец игры.
        /// </summary>
        public void LoadField(int[,] blocksValue)
        {
            // blocksValue is indexed [row, column] like _blocks and must be at least FieldRows ×
            // FieldColumns; zero entries are skipped.
            int rows = FieldRows;
            int columns = FieldColumns;

            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    if (blocksValue[row, column] > 0)
                    {
                        ManualSpawnBlockOnField(row, column, blocksValue[row, column]);
                    }
                }
            }

            // StartGame would reopen the continue offer, so its value is kept across the call; a
            // restored game whose offer was already used counts as a continued game for the end
            // form.
            bool continueGame = _continueGame;
            MonoSingleton<GUIController>.Instance.HideHelp();
            StartGame();
            _continueGame = continueGame;
            _gameAfterContinue = !_continueGame;
            GenerateMainBlock();

            _mainBlock._transform.localPosition = new Vector3(_mainBlock._xPos * 200.0f, _mainBlock._yPos * 200.0f + 100.0f, 0.0f);
        }
        #endregion
        #region Video
        /// <summary>
        /// Продолжаем игру с Continue popup'а
        /// </summary>
        public void ContinueGameAfterVideo()
        {
            // Удаляем три верхние строки
            for (int row = _fieldHeight - 3; row < _fieldHeight; row++)
            {
                // Empties the top three rows (rows 4 to 6 with 7 rows), including the blocked
                // spawn cell, then resumes in Game state with a new main block. _continueGame is
                // already false, so the next game over takes the continued-game path.
                for (int column = 0; column < _fieldWidth; column++)
                {
                    if (_blocks[row, column]._value != 0)
                    {
                        _blocks[row, column]._value = 0;
                        _blocks[row, column]._sprite.alpha = 0.0f;
                        _blocks[row, column]._label.text = string.Empty;
                        _blocks[row, column]._inMove = false;
                    }
                }
            }

            _gameAfterContinue = true;
            _gameController.GameState = EGameState.Game;
            GenerateMainBlock();
        }
        #endregion

        /// <summary>
        /// Debug method
        /// </summary>
        private void ShowField()
        {
            // Writes one text line per row, bottom row first, with each cell as " : value".
            _text.text = string.Empty;
            for (int i = 0; i < _fieldHeight; i++)
            {
                for (int j = 0; j < _fieldWidth; j++)
                {
                    _text.text += string.Format(" : {0}", _blocks[i, j]._value);
                }
                _text.text += "\n";
            }
        }

        public void DebugSetValueBlockOnField()
        {
            // Sets every occupied cell to exponent 13 (label 8192) and flags it, so all of them
            // are merge centres at the next settle pass; the colour changes only when the palette
            // has at least 13 entries.
            for (int i = 0; i < _fieldHeight; i++)
            {
                for (int j = 0; j < _fieldWidth; j++)
                {
                    if (_blocks[i, j]._value != 0)
                    {
                        _blocks[i, j]._value = 13;
                        if (_blocks[i, j]._value - 1 < MonoSingleton<ColorManager>.Instance._blockColors.Length)
                        {
                            _blocks[i, j]._sprite.color = MonoSingleton<ColorManager>.Instance._blockColors[_blocks[i, j]._value - 1];
                        }
                        _blocks[i, j]._label.text = ((int)Mathf.Pow(2.0f, _blocks[i, j]._value)).ToString();
                        _blocks[i, j]._label.color = _blocks[i, j]._value < 3 ?
                                                     MonoSingleton<ColorManager>.Instance._guiColors[1] :
                                                     Color.white;
                        _blocks[i, j]._inMove = true;
                    }
                }
            }
        }


        private void DebugLoadField()
        {
            // Fills rows 0 to 4 completely, plus columns 1 and 2 of row 5, with fixed exponents;
            // zero entries return before indexing, so the field needs at least 6 rows and 5
            // columns.
            ManualSpawnBlockOnField(0, 0, 1);
            ManualSpawnBlockOnField(0, 1, 3);
            ManualSpawnBlockOnField(0, 2, 7);
            ManualSpawnBlockOnField(0, 3, 2);
            ManualSpawnBlockOnField(0, 4, 5);

            ManualSpawnBlockOnField(1, 0, 2);
            ManualSpawnBlockOnField(1, 1, 6);
            ManualSpawnBlockOnField(1, 2, 5);
            ManualSpawnBlockOnField(1, 3, 6);
            ManualSpawnBlockOnField(1, 4, 4);

            ManualSpawnBlockOnField(2, 0, 1);
            ManualSpawnBlockOnField(2, 1, 3);
            ManualSpawnBlockOnField(2, 2, 4);
            ManualSpawnBlockOnField(2, 3, 1);
            ManualSpawnBlockOnField(2, 4, 2);

            ManualSpawnBlockOnField(3, 0, 5);
            ManualSpawnBlockOnField(3, 1, 7);
            ManualSpawnBlockOnField(3, 2, 6);
            ManualSpawnBlockOnField(3, 3, 5);
            ManualSpawnBlockOnField(3, 4, 4);

            ManualSpawnBlockOnField(4, 0, 6);
            ManualSpawnBlockOnField(4, 1, 5);
            ManualSpawnBlockOnField(4, 2, 2);
            ManualSpawnBlockOnField(4, 3, 6);
            ManualSpawnBlockOnField(4, 4, 3);

            ManualSpawnBlockOnField(5, 0, 0);
            ManualSpawnBlockOnField(5, 1, 6);
            ManualSpawnBlockOnField(5, 2, 7);
            ManualSpawnBlockOnField(5, 3, 0);
            ManualSpawnBlockOnField(5, 4, 0);

            ManualSpawnBlockOnField(6, 0, 0);
            ManualSpawnBlockOnField(6, 1, 0);
            ManualSpawnBlockOnField(6, 2, 0);
            ManualSpawnBlockOnField(6, 3, 0);
            ManualSpawnBlockOnField(6, 4, 0);
        }

        /// <summary>
        /// Данные о ячейке
        /// </summary>
        [System.Serializable]
        public class Block
        {
            /// <summary>
            /// Exponent of the cell, 0 meaning empty; the label shows 2 to this power.
            /// </summary>
            public int _value;
            /// <summary>
            /// Column and row; GenerateField sets them for grid cells, while for the main block
            /// they track its current cell during the fall.
            /// </summary>
            public int _xPos;
            public int _yPos;
            public Transform _transform;
            /// <summary>
            /// Holds the cell's UITexture, typed as UIWidget.
            /// </summary>
            public UIWidget _sprite;
            public UISprite _spriteBackground;
            public UILabel _label;
            public TweenScale _tweenScale;
            public TweenPosition _tweenPosition;
            /// <summary>
            /// Home slot in the board's local space, (column * 200, row * 200) for grid cells.
            /// </summary>
            public Vector3 _initialPosition;
            /// <summary>
            /// Marks the cell as a merge centre for the next scan of SpawnBlockOnField.
            /// </summary>
            public bool _inMove; // находиться ли поле в движении
            /// <summary>
            /// Cleared on every cell at the end of each settle pass; CompareTrippleBlocks refuses
            /// dirty neighbours.
            /// </summary>
            public bool isDirt; // блок уже участвовал в слиянии на этом шаге
        }
    }
}
