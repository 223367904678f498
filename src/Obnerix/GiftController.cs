/*
 * Hands out a crystal gift whose size shrinks each time it is claimed and is kept between sessions
 * under "GiftReward". RewardVideoGift shows a rewarded video if one is ready. A completed video
 * starts the present animation, and an incomplete one shows a notice and returns to the game-over
 * state. RewardGift spawns the crystals, and RewardGiftResult runs once they have been collected,
 * so another video can then be started.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Obnerix
{
	public class GiftController : MonoSingleton<GiftController> {

		[SerializeField]
		int giftRewardMin = 10;
		[SerializeField]
		int giftRewardMax = 50;
		[SerializeField]
		int giftRewardStep = 10;
		[SerializeField]
		Transform _buttonTransform;
		[SerializeField]
		UILabel _labelAfterPrice;
		[SerializeField]
		TweenAlpha _widgetNoResult;
		[SerializeField]
		TweenAlpha _videoNotReady;

		int _giftRewardValue;
		bool _videoInView;


		public override void Init()
		{
			base.Init ();
			// Before anything is saved, the first gift is worth the maximum.
			_giftRewardValue = SavingData.GetData ("GiftReward", giftRewardMax);
		}

		public void RewardGift() {
			// RewardGiftResult is the callback that runs once the crystal effect completes.
			CrystallManager.Instance.CreateCrystalls (RewardGiftResult, _giftRewardValue, Vector2.zero, 15);
			GUIGameOver.Instance.ReplacePresentButtons ();
			// Each claim lowers the next gift by one step, but never below the minimum: 50, 40,
			// 30, 20, 10, then it stays at 10.
			_giftRewardValue = Mathf.Clamp (_giftRewardValue - giftRewardStep, giftRewardMin, giftRewardMax);
			SavingData.SetData ("GiftReward", _giftRewardValue);
		}

		public void RewardVideoGift() {
			if (AdsController.Instance.CheckVideoReward()) {
				// Stops a second tap from opening another video while one is in progress; the flag
				// is cleared in RewardGiftResult or after the incomplete-video notice.
				if (_videoInView) return;
				_videoInView = true;
				// The label shows the value before it is lowered, because RewardGift only lowers
				// it after spawning.
				_labelAfterPrice.text = "+" + _giftRewardValue;
				AdsController.Instance.ShowVideoReward (AfterVideoReward);
			} else {
				_videoNotReady.ResetToBeginning ();
				_videoNotReady.PlayForward ();
			}
		}

		public void AfterVideoReward(bool reward) {
			if (reward) {
				GUIGameOver.Instance.ResetInterstetialCounter ();
				GUIAnimator.Instance.PresentForVideo ();
			} else {
				StartCoroutine (AfterVideoIncomplete ());
			}
		}

		public void RewardGiftResult() {
			GameController.Instance.GameState = EGameState.GameOver;
			GUIGameOver.Instance.ReplaceNewSkinButton ();
			GUIAnimator.Instance.AfterPresent ();
			_videoInView = false;
		}

		IEnumerator AfterVideoIncomplete() {
			_widgetNoResult.PlayForward ();
			yield return new WaitForSeconds (2.5f);
			_widgetNoResult.PlayReverse ();
			yield return new WaitForSeconds (0.5f);
			GameController.Instance.GameState = EGameState.GameOver;
			_videoInView = false;
		}
	}
}
