/*
 * Gives two ways to open the share panel without a reward. Both stop the blinking share elements
 * and hide the square ad.
 */
using UnityEngine;
using System.Collections;

namespace Obnerix
{
	public class ShareSimple : MonoSingleton<ShareSimple> {	

		public override void Init()
		{
			base.Init ();
		}

		public void GetShareReward() {
			GUIController.Instance.StopBlinkShareElements ();
			AdsController.Instance.KetchappSquareHide ();
			// This is a normal share that shows the last captured image, with high scores
			// included.
			ShareController.Instance.ShowShare (RewardShare, false, true, false);
		}

		public void GetFastShareReward() {
			GUIController.Instance.StopBlinkShareElements ();
			AdsController.Instance.KetchappSquareHide ();
			// Fast share captures a new screenshot before sharing and passes hiScores as false for
			// that single share.
			ShareController.Instance.ShowShare (RewardShare, true, false, false);
		}
			
		void RewardShare(bool reward) {
		}

		IEnumerator RewardShareAction() {
			yield return new WaitForSeconds (0.25f);
		}
	}
}
