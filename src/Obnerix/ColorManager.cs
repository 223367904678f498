using UnityEngine;

namespace Obnerix
{
    /// <summary>
    /// The game's palettes, filled in the scene.
    /// </summary>
    public class ColorManager : MonoSingleton<ColorManager>
    {
        /// <summary>
        /// Block colours by value: value v uses entry v - 1.
        /// </summary>
        public Color[] _blockColors;
        /// <summary>
        /// Interface colours; day and night mode pick from the first four.
        /// </summary>
        public Color[] _guiColors;
        public Color[] _flicker;
        /// <summary>
        /// Skin pictures in the shop, by ESkinState: 0 locked, 1 open.
        /// </summary>
        public Color[] _skinsInShop;
        /// <summary>
        /// Tutorial check marks: 0 not done, 1 done.
        /// </summary>
        public Color[] _TutorialColors;
    }
}
