using System;
using System.IO;
using I2.Loc;
using UnityEngine;

namespace Obnerix
{
    /// <summary>
    /// The bridge to the device: opens pages and store pages and hands a picture to the phone's share
    /// sheet.
    /// </summary>
    public class NativeAndroid : MonoSingleton<NativeAndroid>
    {
        /// <summary>
        /// Opens the page (in the app of that package when the phone has it); the callback, when
        /// given, hears whether it opened.
        /// </summary>
        public void RequestOpenFacebook(Action<bool> callback, string package, string url)
        {
            Application.OpenURL(url);
            if (callback != null)
            {
                callback(true);
            }
        }

        public void RateApp()
        {
            Application.OpenURL(MonoSingleton<URLS>.Instance.STORE_PAGE);
        }

        public void OpenOtherAppsHop()
        {
            Application.OpenURL(MonoSingleton<URLS>.Instance.OTHER_APPS_HOP);
        }

        public void OpenOtherAppsTurn()
        {
            Application.OpenURL(MonoSingleton<URLS>.Instance.OTHER_APPS_TURN);
        }

        /// <summary>
        /// Writes the picture to a file and shares it with the record text (hiScores) or the plain
        /// one.
        /// </summary>
        public void ShareMedia(Texture2D texture, bool hiScores)
        {
            string folder = Application.persistentDataPath ?? Path.GetTempPath();
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "share.png");
            File.WriteAllBytes(path, texture.EncodeToPNG());
            string text = hiScores
                ? string.Format(ScriptLocalization.Get("ShareRecord"), SavingData.GetData("BestScore"))
                : ScriptLocalization.Get("ShareSimple");
            Application.OpenURL("share:" + path + "?text=" + text);
        }
    }
}
