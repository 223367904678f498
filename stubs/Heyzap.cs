// Stand-in for the Heyzap ad SDK: interstitial, rewarded video and banner ads that print what the
// phone would show and report their states to the game's listeners in engine time.
using System;
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        internal static bool started;

        static HeyzapAds()
        {
            Engine.Restarting += () => started = false;
        }

        /// <summary>
        /// Without flags in the options the SDK fetches interstitials by itself.
        /// </summary>
        public static void Start(string publisherId, int options)
        {
            started = true;
            Console.WriteLine("[ads] SDK started (publisher " + publisherId + ")");
            if (options == 0)
            {
                HZInterstitialAd.Fetch();
            }
        }

        public static void ShowMediationTestSuite()
        {
            Console.WriteLine("[ads] mediation test suite opened");
        }
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static AdDisplayListener _listener;
        static bool _available;

        static HZInterstitialAd()
        {
            Engine.Restarting += () =>
            {
                _listener = null;
                _available = false;
            };
        }

        public static void SetDisplayListener(AdDisplayListener listener)
        {
            _listener = listener;
        }

        public static void Fetch()
        {
            _available |= HeyzapAds.started;
        }

        public static bool IsAvailable()
        {
            return _available;
        }

        /// <summary>
        /// Reports "show" on the next frame and "hide" when the ad is closed 3 s later.
        /// </summary>
        public static void Show()
        {
            if (!_available)
            {
                return;
            }
            _available = false;
            Console.WriteLine("[ads] interstitial shown");
            Later.Run(0f, () => _listener?.Invoke("show", ""));
            Later.Run(3f, () =>
            {
                Console.WriteLine("[ads] interstitial closed");
                _listener?.Invoke("hide", "");
            });
        }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static AdDisplayListener _listener;
        static bool _available;

        /// <summary>
        /// Test hook: videos shown from now on end with "incentivized_result_incomplete".
        /// </summary>
        public static bool TestIncomplete;

        /// <summary>
        /// Test hook: Fetch finds no video and IsAvailable is false.
        /// </summary>
        public static bool TestUnavailable;

        static HZIncentivizedAd()
        {
            Engine.Restarting += () =>
            {
                _listener = null;
                _available = false;
                TestIncomplete = false;
                TestUnavailable = false;
            };
        }

        public static void SetDisplayListener(AdDisplayListener listener)
        {
            _listener = listener;
        }

        public static void Fetch()
        {
            _available |= HeyzapAds.started && !TestUnavailable;
        }

        public static bool IsAvailable()
        {
            return _available && !TestUnavailable;
        }

        /// <summary>
        /// Reports "show" on the next frame; 4 s later the result
        /// ("incentivized_result_complete" or "incentivized_result_incomplete") and "hide".
        /// </summary>
        public static void Show()
        {
            if (!IsAvailable())
            {
                return;
            }
            _available = false;
            bool complete = !TestIncomplete;
            Console.WriteLine("[ads] rewarded video playing");
            Later.Run(0f, () => _listener?.Invoke("show", ""));
            Later.Run(4f, () =>
            {
                Console.WriteLine(complete ? "[ads] rewarded video finished" : "[ads] rewarded video closed before the end");
                _listener?.Invoke(complete ? "incentivized_result_complete" : "incentivized_result_incomplete", "");
            });
            Later.Run(4f, () => _listener?.Invoke("hide", ""));
        }
    }

    public class HZBannerShowOptions
    {
        public string Position;
    }

    public static class HZBannerAd
    {
        static HZBannerAd()
        {
            Engine.Restarting += () => IsShowing = false;
        }

        /// <summary>
        /// Whether a banner is on the screen.
        /// </summary>
        public static bool IsShowing { get; private set; }

        public static void ShowWithOptions(HZBannerShowOptions options)
        {
            IsShowing = true;
            Console.WriteLine("[ads] banner shown at " + (options?.Position ?? "bottom"));
        }

        public static void Destroy()
        {
            if (IsShowing)
            {
                IsShowing = false;
                Console.WriteLine("[ads] banner removed");
            }
        }
    }
}
