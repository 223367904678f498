using UnityEngine;

namespace Obnerix
{
    /// <summary>
    /// The prompt to rate the game, offered on every _period-th check until the player has rated.
    /// </summary>
    public class RateApp : MonoSingleton<RateApp>
    {
        [SerializeField] private int _period = 3;
        [SerializeField] private GameObject _panel;

        private int _counter;

        public bool CheckRateApp()
        {
            if (SavingData.GetData("RateAppDone") == 1)
            {
                return false;
            }
            _counter++;
            if (_counter < _period)
            {
                return false;
            }
            _counter = 0;
            return true;
        }

        public void ShowMenu()
        {
            _panel.SetActive(true);
        }

        /// <summary>
        /// The rate button: opens the store page and stops the prompts for good.
        /// </summary>
        public void OnRate()
        {
            MonoSingleton<NativeAndroid>.Instance.RateApp();
            SavingData.SetData("RateAppDone", 1);
            _panel.SetActive(false);
        }

        public void OnClose()
        {
            _panel.SetActive(false);
        }
    }
}
