/*
 * Turns one press-and-drag into moves. Update measures the drag from _startPosition, calls Turn
 * once per _swipeDeltaPosition of sideways travel, and calls Drop once per press when the drag
 * goes that far down. Turn and Drop forward to WorldManager in the Game state and to Tutorial in
 * the Tutorial state; in any other state they do nothing.
 */
using UnityEngine;

namespace Obnerix
{
    /// <summary>
    /// Управление свайпами. A sideways swipe of SwipeDeltaPosition pixels turns the block one
    /// column (a long swipe several), a downward one drops it. Only the game and the tutorial
    /// listen.
    /// </summary>
    public class InputController : MonoSingleton<InputController>
    {
        /// <summary>
        /// Pixels of travel per step; zero or less switches swipes off entirely.
        /// </summary>
        [SerializeField] private float _swipeDeltaPosition = 100f;

        private Vector3 _startPosition;
        private bool _isSwipe;

        public float SwipeDeltaPosition
        {
            get { return _swipeDeltaPosition; }
            set { _swipeDeltaPosition = value; }
        }

        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                _startPosition = Input.mousePosition;
                _isSwipe = true;
            }
            else if (!Input.GetMouseButton(0))
            {
                // Releasing ends the swipe; while the button is held, the measuring goes on from
                // the same press.
                _isSwipe = false;
            }
            if (!_isSwipe || _swipeDeltaPosition <= 0f)
            {
                return;
            }

            Vector3 position = Input.mousePosition;
            // The start follows each turn, so the rest of a long swipe turns the block further.
            while (position.x - _startPosition.x >= _swipeDeltaPosition)
            {
                _startPosition.x += _swipeDeltaPosition;
                Turn(1);
            }
            while (_startPosition.x - position.x >= _swipeDeltaPosition)
            {
                _startPosition.x -= _swipeDeltaPosition;
                Turn(-1);
            }
            // The start's y never moves, so the drop is measured from where the press began;
            // clearing _isSwipe keeps one press from dropping twice.
            if (_startPosition.y - position.y >= _swipeDeltaPosition)
            {
                _isSwipe = false;
                Drop();
            }
        }

        private void Turn(int direction)
        {
            switch (MonoSingleton<GameController>.Instance.GameState)
            {
                case EGameState.Game:
                    MonoSingleton<WorldManager>.Instance.TurnMainBlock(direction);
                    break;
                case EGameState.Tutorial:
                    MonoSingleton<Tutorial>.Instance.TurnMainBlock(direction);
                    // The tutorial gets both the turn and the step, with the direction as the
                    // step's argument; a drop reaches it only as step 0.
                    MonoSingleton<Tutorial>.Instance.NextStep(direction);
                    break;
            }
        }

        private void Drop()
        {
            switch (MonoSingleton<GameController>.Instance.GameState)
            {
                case EGameState.Game:
                    MonoSingleton<WorldManager>.Instance.DropDownMainBlock();
                    break;
                case EGameState.Tutorial:
                    MonoSingleton<Tutorial>.Instance.NextStep(0);
                    break;
            }
        }
    }
}
