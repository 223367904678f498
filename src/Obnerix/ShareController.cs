/*
 * Builds a screenshot of the GUI and shows it in a share panel, then hands the image to the native
 * Android share. ShowShare saves the game state, pauses a running game and stores the caller's
 * callback. It then either captures a fresh image first (fast share), shows the plain share
 * animation, or shows the reward variant. The capture points the GUI camera at a render texture
 * for one frame and copies the pixels into shareTexture. HideShare and HideShareReward put back
 * the saved state and call the callback once, passing false or true.
 */
using UnityEngine;
using System.Collections;

namespace Obnerix
{
	public class ShareController : MonoSingleton<ShareController> {

		[SerializeField]
		UIPanel _sharePanel;
		TweenScale _closeButtonTweenScale;
		TweenScale _shareButtonTweenScale;
		TweenScale _shareRewardButtonTweenScale;
		TweenScale _shareTextureTweenScale;
		UIWidget _spinnerWidget;

		[SerializeField]
		UITexture _shareTexture;

		[SerializeField]
		GameObject[] _showObjects;
		[SerializeField]
		GameObject[] _hiddenObjects;
		[SerializeField]
		GameObject[] _hiScoresObjects;

		[SerializeField]
		Camera _guiCamera;
		[SerializeField]
		RenderTexture _renderTexture;
		[SerializeField]
		Texture2D shareTexture;

		/// <summary>
		/// This is the full-viewport rect the camera is switched to during a capture, so the image
		/// covers the whole render texture.
		/// </summary>
		Rect _guiCameraRect = new Rect (0f, 0f, 1f, 1f);
		Rect _guiCameraOriginal;

		bool _shareIsOn;

		Callback _callback;

		bool _hiScores;

		EGameState _lastGameState;

		public override void Init()
		{
			base.Init ();
			_guiCameraRect = new Rect (0f, 0f, 1f, 1f);


			// These tweens are found by child index, so the order of children under the share
			// panel has to stay the same: close button under child 1, texture 2, share button 3,
			// reward button 4, spinner 5.
			_closeButtonTweenScale = _sharePanel.transform.GetChild (1).GetChild(0).GetComponent<TweenScale> ();
			_shareTextureTweenScale = _sharePanel.transform.GetChild (2).GetComponent<TweenScale> ();
			_shareButtonTweenScale = _sharePanel.transform.GetChild (3).GetComponent<TweenScale> ();
			_shareRewardButtonTweenScale = _sharePanel.transform.GetChild (4).GetComponent<TweenScale> ();
			_spinnerWidget = _sharePanel.transform.GetChild (5).GetComponent<UISprite> ();

			StartCoroutine (PostInitialize ());
		}

		IEnumerator PostInitialize() {
			// The short delay gives the camera time to settle before its rect and pixel size are
			// read.
			yield return new WaitForSeconds (0.5f);
			_guiCameraOriginal = _guiCamera.rect;
			_renderTexture = new RenderTexture (_guiCamera.pixelWidth, _guiCamera.pixelHeight, 24);
			shareTexture = new Texture2D (_guiCamera.pixelWidth, _guiCamera.pixelHeight, TextureFormat.RGB24, false);
			_shareTexture.mainTexture = shareTexture;

			// Keeps the preview's aspect ratio at the camera's: with a height of 400 and a
			// 1920x1080 camera, the width becomes 711.
			_shareTexture.width = (int) (_shareTexture.height * ((float)shareTexture.width / shareTexture.height));


			foreach (GameObject go in _showObjects) {
				go.SetActive (true);
			}
			// The share-only objects are switched on for a single frame and then off again.
			yield return new WaitForEndOfFrame ();
			foreach (GameObject go in _showObjects) {
				go.SetActive (false);
			}
		}

		public void ShowShare(Callback callback, bool fastShare = false, bool hiScores = true, bool reward = false) {

			_lastGameState = GameController.Instance.GameState;

			// Only a running game is paused and saved; whatever state was current is put back by
			// HideShare or HideShareReward.
			if (GameController.Instance.GameState == EGameState.Game) {
				GameController.Instance.GameState = EGameState.Pause;
				WorldManager.Instance.SaveField ();
			}

			_hiScores = hiScores;
			_callback = callback;
			// Fast share captures a new image and shares it immediately. The other two modes show
			// the image that was captured last.
			if (fastShare) {
				StartCoroutine (ChangeTextureDataCoroutine (true));
			} else if(!reward){
				StartCoroutine (ShowShareAction ());
			} else {
				StartCoroutine (ShowShareReward ());
			}
		}

		IEnumerator ChangeTextureDataCoroutine(bool shareImmediately = false) {

			_guiCamera.targetTexture = _renderTexture;


			foreach (GameObject go in _hiddenObjects) {
				go.SetActive (false);
			}
			foreach (GameObject go in _showObjects) {
				go.SetActive (true);
			}

			// Only one of the two score badges appears in the screenshot: index 0 for a new
			// record, index 1 otherwise.
			if (GUIController.Instance.IsRecord) {
				_hiScoresObjects [0].SetActive (true);
				_hiScoresObjects [1].SetActive (false);
			} else {
				_hiScoresObjects [1].SetActive (true);
				_hiScoresObjects [0].SetActive (false);
			}

			// The current rect is stored before the switch so it can be put back after the
			// capture.
			if (_guiCamera.rect != _guiCameraRect) {
				_guiCameraOriginal = _guiCamera.rect;
				_guiCamera.rect = _guiCameraRect;
			}

			// Capturing at end of frame means the camera has already rendered the toggled objects
			// into the render texture.
			yield return new WaitForEndOfFrame ();

			// ReadPixels copies from the active render texture, so the texture is made active
			// first, and Apply uploads the copied pixels.
			RenderTexture.active = _renderTexture;
			shareTexture.ReadPixels(new Rect (0, 0,_renderTexture.width, _renderTexture.height), 0, 0);
			shareTexture.Apply();
			RenderTexture.active = null;
			_guiCamera.targetTexture = null;
			_guiCamera.rect = _guiCameraOriginal;

			foreach (GameObject go in _hiddenObjects) {
				go.SetActive (true);
			}

			foreach (GameObject go in _showObjects) {
				go.SetActive (false);
			}

			if (shareImmediately) {
				StartCoroutine (ShowShareAction ());
			}
		}

		IEnumerator ShowShareAction() {
			_sharePanel.alpha = 1f;
			_shareRewardButtonTweenScale.value = Vector3.zero;
			_closeButtonTweenScale.value = Vector3.zero;
			// The close button appears only after a 1.9 second delay, once the share has been
			// handed off.
			_closeButtonTweenScale.delay = 1.9f;
			_closeButtonTweenScale.ResetToBeginning ();
			_closeButtonTweenScale.PlayForward ();

			_shareButtonTweenScale.value = Vector3.zero;
			_shareButtonTweenScale.ResetToBeginning ();
			_shareButtonTweenScale.PlayForward ();

			_shareTextureTweenScale.value = Vector3.zero;
			yield return new WaitForSeconds (0.5f);
			_shareTextureTweenScale.ResetToBeginning ();
			_shareTextureTweenScale.PlayForward ();

			//New Sound
			SoundController.Instance.PlayOneShotClip (SoundController.SoundChannel.other1, 4);

			yield return new WaitForSeconds (_shareTextureTweenScale.duration + 0.1f);


			NativeShare ();

			_spinnerWidget.alpha = 1f;
			// The spinner stays up for the share button's delay minus the texture tween and 0.6
			// seconds; for example, a 2.0 second delay and a 0.5 second tween give 0.9 seconds.
			yield return new WaitForSeconds (_shareButtonTweenScale.delay - _shareTextureTweenScale.duration - 0.6f);
			_spinnerWidget.alpha = 0f;
		}

		IEnumerator ShowShareReward() {
			_sharePanel.alpha = 1f;

			_closeButtonTweenScale.value = Vector3.zero;
			_closeButtonTweenScale.delay = 0.5f;
			_closeButtonTweenScale.ResetToBeginning ();
			_closeButtonTweenScale.PlayForward ();

			_shareButtonTweenScale.value = Vector3.zero;
			_shareTextureTweenScale.value = Vector3.zero;
			_shareRewardButtonTweenScale.value = Vector3.zero;

			// The reward button shows its first child before sharing and switches to its second
			// child in ShowShareRewardAction.
			_shareRewardButtonTweenScale.transform.GetChild (0).gameObject.SetActive(true);
			_shareRewardButtonTweenScale.transform.GetChild (1).gameObject.SetActive(false);

			_shareTextureTweenScale.ResetToBeginning ();
			_shareTextureTweenScale.PlayForward ();

			//New Sound
			SoundController.Instance.PlayOneShotClip (SoundController.SoundChannel.other1, 4);

			yield return new WaitForSeconds (_shareTextureTweenScale.duration + 0.1f);

			// The reward button only pops in after the texture tween has finished, and the native
			// share waits until it is pressed.
			_shareRewardButtonTweenScale.ResetToBeginning ();
			_shareRewardButtonTweenScale.PlayForward ();
		}

		public void RunNativeShareReward() {
			StartCoroutine (ShowShareRewardAction());
		}

		IEnumerator ShowShareRewardAction() {
			_closeButtonTweenScale.value = Vector3.zero;
			_shareRewardButtonTweenScale.value = Vector3.zero;

			_shareRewardButtonTweenScale.transform.GetChild (0).gameObject.SetActive(false);
			_shareRewardButtonTweenScale.transform.GetChild (1).gameObject.SetActive(true);
			NativeShare ();

			_spinnerWidget.alpha = 1f;
			yield return new WaitForSeconds (_shareButtonTweenScale.delay - _shareTextureTweenScale.duration - 0.6f);
			_closeButtonTweenScale.value = Vector3.zero;
			_shareRewardButtonTweenScale.ResetToBeginning ();
			_shareRewardButtonTweenScale.PlayForward ();
			_spinnerWidget.alpha = 0f;
		}



		public void HideShare() {			
			HideShareMenu ();

			GameController.Instance.GameState = _lastGameState;

			// The callback is cleared after use, so one ShowShare leads to at most one callback
			// call.
			if (_callback != null) {
				_callback (false);
				_callback = null;
			}
		}

		public void HideShareReward() {			
			HideShareMenu ();

			GameController.Instance.GameState = _lastGameState;

			if (_callback != null) {
				_callback (true);
				_callback = null;
			}
		}

		public void HideShareMenu() {
			_sharePanel.alpha = 0f;
		}

		void OnApplicationPause(bool pauseStatus) {
			if (pauseStatus == false) {
				if (_shareIsOn) {
					Debug.Log ("Return from share");
				}
			}
		}

		public void RunNativeShare() {
			NativeShare ();
		}
			

		void NativeShare() {
			_shareIsOn = true;
			// The hiScores choice lasts for a single share only; after that it returns to true.
			NativeAndroid.Instance.ShareMedia (shareTexture, _hiScores);
			
			_hiScores = true;
		}

		public void ChangeTextureData() {
			StartCoroutine (ChangeTextureDataCoroutine ());
		}

		/// <summary>
		/// The bool tells the caller whether the panel was closed through the reward path.
		/// </summary>
		public delegate void Callback(bool reward);
	}
}
