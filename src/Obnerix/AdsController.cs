/*
 * Wraps the Heyzap banner, interstitial and rewarded-video calls, plus the KetchappPromo square.
 * Start delays Heyzap setup by 0.5 s and the promo request by 1.5 s. Two display listeners mute
 * sound while an ad plays, then turn it back on only if the saved SoundEnable value is 1, and
 * fetch the next ad. ShowVideoReward stores a callback; the incentivized listener reports through
 * ResultVideoReward, which fires that callback once and clears it. Banner, interstitial and promo
 * calls are skipped when IAPController.NoAdsPurchased is set.
 */
using HeavyDutyInspector;
using Heyzap;
using UnityEngine;

namespace Obnerix
{
	public class AdsController : MonoSingleton<AdsController>
	{

		/// <summary>
		/// Receives true only when the rewarded video reports a complete result.
		/// </summary>
		public delegate void Callback (bool reward);

		[SerializeField]
		[Comment ("Релизный пабликИД хейзапа", CommentType.Info)]
		string _publisherIDRelease = "EMPTY";

		[SerializeField]
		[Comment ("Тестовый пабликИД хейзапа", CommentType.Info)]
		string _publisherIDTest = "EMPTY";

		string _publisherID;

		Callback _callback;

		string _titleAdsNoAvailable;
		string _messageAdsNoAvailable;


		HZBannerShowOptions _showOptions;

		float xPosKetchappSquare;
		float yPosKetchappSquare;


		HZInterstitialAd.AdDisplayListener InterstitialListener = new HZInterstitialAd.AdDisplayListener( delegate( string adState, string adTag ) {
			Debug.Log( "[HZInterstitialAd] adState = " + adState );
			switch ( adState ) {
			case "show":
			case "audio_starting":
				if ( MonoSingleton<SoundController>.Instance.SoundEnabled ) {
					MonoSingleton<SoundController>.Instance.SoundEnabled = false;
				}
				break;
			case "hide":
			case "audio_finished":
			case "failed":
				// Sound comes back only if the player's saved setting has it on, so an ad never
				// re-enables sound the player switched off.
				if ( SavingData.GetData( "SoundEnable" ) == 1 ) {
					MonoSingleton<SoundController>.Instance.SoundEnabled = true;
				}
				HZInterstitialAd.Fetch();
				break;
			default:
				break;
			}
		} );			


		/// <summary>
		/// A field initializer's anonymous method cannot reach this instance, so the listener
		/// reports through the singleton. If "hide" arrives after "incentivized_result_complete",
		/// the callback has already been cleared, and the later false result is dropped.
		/// </summary>
		HZIncentivizedAd.AdDisplayListener IncentivizedListener = new HZIncentivizedAd.AdDisplayListener( delegate( string adState, string adTag ) {
			Debug.Log( "[IncentivizedListener] adState = " + adState );
			switch ( adState ) {
			case "show":
			case "audio_starting":
				if ( MonoSingleton<SoundController>.Instance.SoundEnabled ) {				
					MonoSingleton<SoundController>.Instance.SoundEnabled = false;
				}
				break;
			case "hide":
			case "failed":
			case "incentivized_result_incomplete":
				MonoSingleton<AdsController>.Instance.ResultVideoReward( false );
				if ( SavingData.GetData( "SoundEnable" ) == 1 ) {
					MonoSingleton<SoundController>.Instance.SoundEnabled = true;
				}
				HZIncentivizedAd.Fetch();
				break;
			case "incentivized_result_complete":
				MonoSingleton<AdsController>.Instance.ResultVideoReward( true );
				if ( SavingData.GetData( "SoundEnable" ) == 1 ) {
					MonoSingleton<SoundController>.Instance.SoundEnabled = true;
				}
				HZIncentivizedAd.Fetch();
				break;
			default:
				break;
			}
		} );


		void Start ()
		{
			_titleAdsNoAvailable = string.Empty;
			_messageAdsNoAvailable = "ADS NO AVAILABLE";
			GetSquarePosition();
			Invoke( "InitHeyzapAds", 0.5f );
			Invoke( "KetchappInitialize", 1.5f );
		}


		public void InitHeyzapAds ()
		{
			_showOptions = new HZBannerShowOptions();
			_showOptions.Position = "bottom";
			// Test builds use the test publisher ID; all other builds use the release one.
			if ( !MonoSingleton<GameController>.Instance._testBuild ) {
				_publisherID = _publisherIDRelease;
			} else {
				_publisherID = _publisherIDTest;
			}
			HeyzapAds.Start( _publisherID, 0 );
			HZInterstitialAd.SetDisplayListener( InterstitialListener );			
			// Prefetches a rewarded video so one can be available the first time the player asks
			// for it.
			HZIncentivizedAd.Fetch();
			HZIncentivizedAd.SetDisplayListener( IncentivizedListener );
		}


		public void KetchappInitialize()
		{
			if ( !IAPController.NoAdsPurchased ) {
				KetchappPromo.RequestKetchappPromo();
			}
		}


		public void MediationTest ()
		{
			HeyzapAds.ShowMediationTestSuite();
		}


		public void KetchappSquareShow ()
		{
			Debug.Log( string.Format( "[KetchappSquareShow] Pos{0}  {1}", xPosKetchappSquare, yPosKetchappSquare ) );
			KetchappPromo.ShowKetchappSquare( xPosKetchappSquare, yPosKetchappSquare );
		}		


		public void KetchappSquareHide ()
		{
			KetchappPromo.RemoveKetchappSquare();
		}


		void GetSquarePosition ()
		{
		}


		public void ReloadBanners ()
		{
			// Stopping before starting restarts the delay, so several quick calls lead to a single
			// banner show.
			StopCoroutine( "ReloadBannersCoroutine" );
			StartCoroutine( "ReloadBannersCoroutine" );
		}


		System.Collections.IEnumerator ReloadBannersCoroutine ()
		{
			HZBannerAd.Destroy();
			yield return new WaitForSeconds (1f);
			// NoAdsPurchased is checked after the one-second wait, so a purchase made during the
			// wait stops the banner from reappearing.
			if ( !IAPController.NoAdsPurchased ) {
				HZBannerAd.ShowWithOptions( _showOptions );
			}
		}


		public void OnNoAds ()
		{
			HZBannerAd.Destroy();
		}


		public void ShowInterstitial ()
		{
			if ( !IAPController.NoAdsPurchased ) {
				Debug.Log( "[HZInterstitialAd.Show()] " + HZInterstitialAd.IsAvailable() );
				if ( HZInterstitialAd.IsAvailable() ) {
					HZInterstitialAd.Show();
				} else {
					// When nothing is loaded, this call shows no ad and only requests one for a
					// later call.
					HZInterstitialAd.Fetch();
				}
			}
		}


		public bool CheckVideoReward ()
		{
			if ( !HZIncentivizedAd.IsAvailable() ) {
				HZIncentivizedAd.Fetch();
				return false;
			}
			return true;
		}


		public void ShowVideoReward ( Callback callback )
		{
			_callback = callback;
			// When no video is available, the state changes to Help and a fetch starts. The
			// callback stays stored and fires on the next result the listener reports.
			MonoSingleton<GameController>.Instance.GameState = EGameState.Ads;
			Debug.Log( "[ShowReward] :: " + HZIncentivizedAd.IsAvailable() );
			if ( HZIncentivizedAd.IsAvailable() ) {
				HZIncentivizedAd.Show();
			} else {
				MonoSingleton<GameController>.Instance.GameState = EGameState.Help;
				HZIncentivizedAd.Fetch();
			}
		}


		public void ResultVideoReward ( bool reward )
		{
			// The null check plus clearing after the call means each stored callback runs at most
			// once.
			if ( _callback == null ) {
				return;
			}
			_callback( reward );
			_callback = null;
		}
	}
}
