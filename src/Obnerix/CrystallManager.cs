/*
 * Plays the coin reward sequence. CreateCrystalls takes count crystals from the pool and spawns
 * each toward a random offset within ±_range. CollectCrystalls then pulses the counter, sends the
 * crystals one by one to the collector, highest first, and starts AddCoins to credit coins in step
 * with them. After a final wait it clears the list, hides the panel and fade background, and
 * invokes the stored callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Obnerix
{
	public class CrystallManager : MonoSingleton<CrystallManager>
	{

		public delegate void Callback ();

		[SerializeField]
		float _range = 500f;

		[SerializeField]
		float _spawnDurationMin = 0.2f;

		[SerializeField]
		float _spawnDurationMax = 0.7f;

		[SerializeField]
		float _timerBetweenCollect = 0.1f;

		Callback _callback;

		[SerializeField]
		Transform _crystallsParent;

		UIPanel _crystallsPanel;

		[SerializeField]
		Transform _crystallsCollector;

		[SerializeField]
		UILabel _counterLabel;

		TweenAlpha _counterTweenAlpha;

		TweenScale _counterTweenScale;

		float _rangeX;

		float _rangeY;

		[SerializeField]
		AnimationCurve _curveSpawn;
		[SerializeField]
		AnimationCurve _curveCollect;

		[SerializeField]
		List <Crystall> _crystallsOnField;

		Crystall _tmpCrystall;

		int _coinsPerCrystall;

		int _endCoinsPerCrystall;


		GameObject _fadeBackground;


		public override void Init ()
		{
			base.Init();
			_crystallsPanel = _crystallsParent.parent.GetComponent<UIPanel>();
			_counterTweenAlpha = _counterLabel.GetComponent<TweenAlpha>();
			_counterTweenScale = _counterLabel.GetComponent<TweenScale>();
			_fadeBackground = _crystallsPanel.transform.GetChild( 0 ).gameObject;
		}


		public void CreateCrystalls ( Callback callback, int value, Vector2 startPosition, int count )
		{
			_callback = callback;
			_crystallsPanel.alpha = 1f;
			_counterLabel.text = value.ToString();
			_counterTweenAlpha.value = 1f;
			// Splits value evenly, and the leftover goes in one final AddCoin. For example, 23
			// over 5 gives 4 per crystal plus 3 at the end. A count of 0 throws
			// DivideByZeroException here.
			_coinsPerCrystall = value / count;
			_endCoinsPerCrystall = value - ( _coinsPerCrystall * count );
			_crystallsParent.position = startPosition;
			for ( int a = 0; a < count; a++ ) {
				_tmpCrystall = ( Crystall )( PoolCollection.GetPool( EPoolType.Crystalls ).GetElement()._script );
				_rangeX = _crystallsParent.position.x + UnityEngine.Random.Range( -_range, _range );
				_rangeY = _crystallsParent.position.y + UnityEngine.Random.Range( -_range, _range );
				_tmpCrystall.Spawn( _crystallsParent, new Vector2( _rangeX, _rangeY ), UnityEngine.Random.Range( _spawnDurationMin, _spawnDurationMax ), _curveSpawn );
				_crystallsOnField.Add( _tmpCrystall );
			}
			StartCoroutine( CollectCrystalls() );
		}


		IEnumerator CollectCrystalls ()
		{
			_counterTweenScale.ResetToBeginning();
			_counterTweenScale.PlayForward();
			yield return new WaitForSeconds (0.6f);    
			_counterTweenAlpha.duration = _spawnDurationMax + 0.5f;
			_counterTweenAlpha.ResetToBeginning();
			_counterTweenAlpha.PlayForward();
			yield return new WaitForSeconds (_spawnDurationMax);
			_tmpCrystall = null;
			// AddCoins runs alongside the loop below. It first waits _spawnDurationMax, the same
			// as a crystal's flight time, and then steps by _timerBetweenCollect, so each coin
			// credit lines up with a crystal's arrival.
			StartCoroutine( AddCoins( _crystallsOnField.Count ) );
			// Each inner pass, for every crystal not yet collected, collects the highest
			// uncollected one by local y, so crystals leave top-down. Collect sets IsCollect and
			// does not change the list, so the foreach stays valid. Outer passes repeat until all
			// are taken.
			for ( int a = 0; a < _crystallsOnField.Count; a++ ) {
				foreach ( Crystall crystall in _crystallsOnField ) {
					if ( crystall.IsCollect ) {
						continue;
					}
					_tmpCrystall = crystall;
					foreach ( Crystall tmpCrystall in _crystallsOnField ) {
						if ( tmpCrystall.IsCollect ) {
							continue;
						}
						if ( tmpCrystall.GetPosition.y > _tmpCrystall.GetPosition.y ) {
							_tmpCrystall = tmpCrystall;
						}
					}
					yield return new WaitForSeconds (_timerBetweenCollect);
					_tmpCrystall.Collect( _crystallsCollector, _spawnDurationMax, _curveCollect );
				}
			}
			yield return new WaitForSeconds (_spawnDurationMax + 0.5f);
			_crystallsOnField.Clear();
			_fadeBackground.SetActive( false );
			_crystallsPanel.alpha = 0f;
			// Called without a null check, so CreateCrystalls needs a non-null callback.
			_callback();
		}


		IEnumerator AddCoins ( int count )
		{
			yield return new WaitForSeconds (_spawnDurationMax);
			for ( int a = count; a > 0; a-- ) {
				MonoSingleton<SoundController>.Instance.PlayOneShotClip( SoundController.SoundChannel.Crystall, (int)ESounds.Crystall );
				MonoSingleton<GUIController>.Instance.AddCoin( _coinsPerCrystall );
				yield return new WaitForSeconds (_timerBetweenCollect);
			}
			MonoSingleton<GUIController>.Instance.AddCoin( _endCoinsPerCrystall );
		}
	}
}
