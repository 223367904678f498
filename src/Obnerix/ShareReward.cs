/*
 * Gives a crystal reward for sharing, and the reward shrinks each time it is claimed.
 * GetShareReward opens the share panel in reward mode, and the panel's callback starts the reward
 * animation only if the reward path was taken. RewardShareAction then spawns the crystals and
 * lowers and saves the next value. AfterRewardShareAction refreshes the three price labels once
 * the crystals arrive.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Obnerix
{
	public class ShareReward : MonoSingleton<ShareReward> {

		[SerializeField]
		int _shareRewardMin = 5;
		[SerializeField]
		int _shareRewardMax = 40;
		[SerializeField]
		int _shareRewardStep = 5;

		[SerializeField]
		Transform _buttonTransform;
		[SerializeField]
		UILabel _labelBeforePrice;
		[SerializeField]
		UILabel _labelBeforePriceKFake;
		[SerializeField]
		UILabel _labelAfterPrice;

		int _shareRewardValue;
		bool isReward;

		Vector3 _buttonPosition;


		public override void Init()
		{
			base.Init ();
			_shareRewardValue = EncryptedPlayerPrefs.GetInt ("ShareReward", _shareRewardMax);
			_labelBeforePrice.text = _labelBeforePriceKFake.text = _labelAfterPrice.text = "+" + _shareRewardValue;
		}

		public void GetShareReward() {
			// The flag ensures that only a share started here leads to a reward.
			isReward = true;
			AdsController.Instance.KetchappSquareHide ();
			ShareController.Instance.ShowShare (AfterGetShareReward, false, true, true);
		}

		void AfterGetShareReward(bool reward) {
			if (isReward) {
				if (reward) {
					// The button position is stored so the crystals start from where the button
					// was.
					_buttonPosition = _buttonTransform.position;
					GUIGameOver.Instance.FreeSlot (0);
					GUIAnimator.Instance.ShareRewardAction ();
				} else {
					isReward = false;
				}
			}
		}

		public void RewardShareAction() {
			CrystallManager.Instance.CreateCrystalls (AfterRewardShareAction, _shareRewardValue, _buttonPosition, 15);
			// Each reward lowers the next one by one step, with a floor: 40, 35, 30, down to 5,
			// then it stays at 5.
			_shareRewardValue = Mathf.Clamp (_shareRewardValue - _shareRewardStep, _shareRewardMin, _shareRewardMax);
			SavingData.SetData ("ShareReward", _shareRewardValue);
		}

		public void AfterRewardShareAction() {
			isReward = false;
			GUIGameOver.Instance.ReplaceNewSkinButton ();
			_labelBeforePrice.text = _labelBeforePriceKFake.text = _labelAfterPrice.text = "+" + _shareRewardValue;
		}
	}
}
