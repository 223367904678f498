/*
 * Runs the continue countdown shown after a game over. ShowPanel starts the countdown, and
 * HidePanel or StopCounter cancel it. When the countdown runs out, or when the rewarded video
 * can't be shown or finishes without a reward, CloseNoContinue ends the game. A completed video
 * resumes the game through WorldManager and hides the panel. The countdown is started and stopped
 * by its string name, so the two calls must keep using that same form.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Obnerix
{
	public class ContinueGame : MonoSingleton<ContinueGame> {

		[SerializeField]
		int _cycles = 3;
		[SerializeField]
		float _duration = 2f;
		[SerializeField]
		UIPanel _mainPanel;
		[SerializeField]
		TweenAlpha _widgetNoResult;
		[SerializeField]
		TweenAlpha _videoNotReady;
		[SerializeField]
		UILabel _counterLabel;
		[SerializeField]
		TweenFill _counterSprite;

		int _cyclesCounter;
		bool _videoInView;

		public override void Init()
		{
			base.Init ();
		}

		public bool CheckContinue() {
			return AdsController.Instance.CheckVideoReward();
		}


		public void ShowPanel() {
			// Starting by string name is what lets StopCoroutine("RunCounterCoroutine") find and
			// cancel this countdown; an IEnumerator-started copy would not be stopped that way.
			StartCoroutine("RunCounterCoroutine");
		}

		public void HidePanel() {
			StopCounter ();
			// Hiding is done through panel alpha alone; the panel object stays active.
			_mainPanel.alpha = 0f;
		}

		public void CloseNoContinue() {
			HidePanel ();
			GameController.Instance.GameState = EGameState.Game;
			WorldManager.Instance.GameOver ();
		}

		IEnumerator RunCounterCoroutine() {
			yield return new WaitForSeconds (0.01f);
			GUIAnimator.Instance.GameOverContinue ();
			_cyclesCounter = _cycles;
			_counterLabel.text = _cyclesCounter.ToString ();
			// The panel stays hidden and the countdown waits until the game-over-continue
			// animation clip has finished playing.
			yield return new WaitForSeconds (GUIAnimator.Instance.ClipLength("05_GameOverContinue"));

			_mainPanel.alpha = 1f;

			// The fill tween spans the whole countdown: with 3 cycles of 2 seconds it runs for 6
			// seconds.
			_counterSprite.duration = _duration * _cyclesCounter;
			_counterSprite.ResetToBeginning ();
			_counterSprite.PlayForward ();

			while (_cyclesCounter > 0) {
				_counterLabel.text = _cyclesCounter.ToString ();
				// Each step waits slightly longer than _duration, so with the defaults the label
				// shows 3, 2 and 1, and the loop ends after about 6.15 seconds, just after the
				// fill completes.
				yield return new WaitForSeconds (_duration + 0.05f);
				_cyclesCounter--;
			}
			_counterLabel.text = string.Empty;
			CloseNoContinue ();
		}

		public void StopCounter() {
			StopCoroutine ("RunCounterCoroutine");
		}

		public void ShowVideoReward() {
			// The counter is stopped first so it can't close the game while the video is playing.
			StopCounter ();

			
			if (AdsController.Instance.CheckVideoReward()) {
				AdsController.Instance.ShowVideoReward (AfterShowVideo);
			} else {
				_videoNotReady.ResetToBeginning ();
				_videoNotReady.PlayForward ();
				CloseNoContinue ();
			}
		}

		public void AfterShowVideo(bool reward) {
			if (reward) {
				HidePanel ();
				WorldManager.Instance.ContinueGameAfterVideo ();
				GUIAnimator.Instance.Continue ();
				GUIGameOver.Instance.ResetInterstetialCounter ();
			} else {
				// Started from an IEnumerator, so StopCounter does not cancel this coroutine.
				StartCoroutine (AfterVideoIncomplete ());
			}
		}

		IEnumerator AfterVideoIncomplete() {
			_widgetNoResult.PlayForward ();
			yield return new WaitForSeconds (2.5f);
			_widgetNoResult.PlayReverse ();
			yield return new WaitForSeconds (0.5f);
			_videoInView = false;
			CloseNoContinue ();
		}

	}
}
