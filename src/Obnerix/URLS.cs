namespace Obnerix
{
    /// <summary>
    /// Page addresses and leaderboard ids, set in the scene.
    /// </summary>
    public class URLS : MonoSingleton<URLS>
    {
        public string PUBLISHER_FB;
        public string DEVELOPER_FB;
        public string PUBLISHER_TW;
        public string GOOPLEPLAY_LEADERBOARD;
        public string GOOPLEPLAY_LEADERBOARD_TEST;
        /// <summary>
        /// The game's store page, opened to rate it.
        /// </summary>
        public string STORE_PAGE;
        public string OTHER_APPS_HOP;
        public string OTHER_APPS_TURN;
    }
}
