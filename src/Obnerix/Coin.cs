using UnityEngine;

namespace Obnerix
{
    /// <summary>
    /// Монета на поле. One coin picture among the blocks, shown where WorldManager places it.
    /// </summary>
    public class Coin : MonoSingleton<Coin>
    {
        /// <summary>
        /// The coin picture, a child of the blocks' parent, so positions are board positions.
        /// </summary>
        [SerializeField] private UIWidget _sprite;

        public bool IsShown
        {
            get { return _sprite.alpha > 0f; }
        }

        public void Spawn(Vector3 position)
        {
            _sprite.transform.localPosition = position;
            _sprite.alpha = 1f;
        }

        public void Reposition(Vector3 position)
        {
            _sprite.transform.localPosition = position;
        }

        /// <summary>
        /// Collected: one coin is paid.
        /// </summary>
        public void Drag()
        {
            MonoSingleton<GUIController>.Instance.AddCoin(1);
            _sprite.alpha = 0f;
        }

        public void Despawn()
        {
            _sprite.alpha = 0f;
        }
    }
}
