/*
 * Plays a short animated sequence whenever the object is enabled, made of moving worlds and gates,
 * timed sounds, and sprites and rings that cycle through _colors. OnEnable builds the gate
 * transform cache the first time, sets the colours back to the first one and calls
 * ResetToBeginning. ResetToBeginning recolours the rings, snaps the gates back to their start,
 * replays the tweens and starts the sound and colour coroutines. _currentColor and
 * currentRingColor carry over between calls, so each replay moves the colours forward.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class OtherGames : MonoSingleton<OtherGames> {

	[SerializeField]
	TweenPosition[] _worldsTweenPositions;
	[SerializeField]
	TweenPosition[] _gatesTweenPositions;
	/// <summary>
	/// These transforms are cached from the gate tweens in Initialize; null means the cache hasn't
	/// been built yet.
	/// </summary>
	Transform[] _gatesTransforms;
	[SerializeField]
	Color[] _colors;
	int _currentColor;
	[SerializeField]
	UISprite[] _colorizeSprites;
	[SerializeField]
	AudioSource[] _audioSources;


	int currentRingColor;
	[SerializeField]
	UISprite _ring1_1;
	[SerializeField]
	UISprite _ring1_2;
	[SerializeField]
	UISprite _ring2_1;
	[SerializeField]
	UISprite _ring2_2;
	[SerializeField]
	UISprite _ring3_1;
	[SerializeField]
	UISprite _ring3_2;
	[SerializeField]
	UISprite _ring4_1;
	[SerializeField]
	UISprite _ring4_2;
	[SerializeField]
	UISprite _ring5_1;
	[SerializeField]
	UISprite _ring5_2;

	public override void Init()
	{
		base.Init ();
	}

	void Initialize() {
		_gatesTransforms = new Transform[_gatesTweenPositions.Length];
		for (int i = 0; i < _gatesTweenPositions.Length; i++) {
			_gatesTransforms [i] = _gatesTweenPositions [i].transform;
		}
	}

	void OnEnable() {
		currentRingColor = 0;
		if (_gatesTransforms == null) {
			Initialize ();
		}
			
		foreach (TweenPosition tweenPosition in _worldsTweenPositions) {
			tweenPosition.ResetToBeginning ();
			tweenPosition.PlayForward ();
		}

		_audioSources [0].Play ();

		_currentColor = 0;
		for (int i = 0; i < _colorizeSprites.Length; i++) {
			_colorizeSprites [i].color = _colors [_currentColor];

			// Sprites 4 to 11 are drawn at 30% alpha, so each time the colour is set their alpha
			// has to be set again.
			if (i >= 4 && i < 12) {
				_colorizeSprites [i].alpha = 0.3f;
			}
		}

		ResetToBeginning ();
	}

	public void ResetToBeginning () {

		RingColorize ();

		for (int i = 0; i < _gatesTweenPositions.Length; i++) {
			// The position is set straight to the tween's start so a replay doesn't begin from
			// where the last run stopped.
			_gatesTransforms [i].localPosition = _gatesTweenPositions [i].from;
			_gatesTweenPositions [i].ResetToBeginning ();
			_gatesTweenPositions [i].PlayForward ();
		}

		foreach (TweenPosition tweenPosition in _worldsTweenPositions) {
			tweenPosition.ResetToBeginning ();
			tweenPosition.PlayForward ();
		}
		StartCoroutine (PlaySounds ());
		StartCoroutine (ChangeColor ());
	}

	IEnumerator ChangeColor(){ 
		yield return new WaitForSeconds (0.59f);


		for (int i = 0; i < _colorizeSprites.Length; i++) {
			_colorizeSprites [i].color = _colors [_currentColor];

			if (i >= 4 && i < 12) {
				_colorizeSprites [i].alpha = 0.3f;
			}
		}

		yield return new WaitForSeconds (1.67f);

		// Each run moves the colour index forward twice and wraps it to 0. With three colours it
		// shows 0, then 1, and ends on 2.
		_currentColor++;

		if (_currentColor >= _colors.Length) _currentColor = 0;

		for (int i = 0; i < _colorizeSprites.Length; i++) {
			_colorizeSprites [i].color = _colors [_currentColor];

			if (i >= 4 && i < 12) {
				_colorizeSprites [i].alpha = 0.3f;
			}
		}

		_currentColor++;

		if (_currentColor >= _colors.Length) _currentColor = 0;
	}


	IEnumerator PlaySounds(){
		// Sound cues follow each other with fixed gaps, about 3.3 seconds in total. _audioSources
		// needs at least five entries because index 4 is used.
		yield return new WaitForSeconds (0.43f);
		_audioSources [1].Play ();
		yield return new WaitForSeconds (0.08f);
		_audioSources [2].Play ();
		yield return new WaitForSeconds (0.03f);
		_audioSources [4].Play ();
		yield return new WaitForSeconds (0.76f);
		_audioSources [1].Play ();
		yield return new WaitForSeconds (0.43f);
		_audioSources [1].Play ();
		yield return new WaitForSeconds (0.51f);
		_audioSources [2].Play ();
		yield return new WaitForSeconds (0.03f);
		_audioSources [3].Play ();
		yield return new WaitForSeconds (0.26f);

		_audioSources [1].Play ();
		yield return new WaitForSeconds (0.4f);
		_audioSources [1].Play ();
		yield return new WaitForSeconds (0.4f);
		_audioSources [1].Play ();
	}

	void RingColorize() {
		_ring1_2.color = _ring1_1.color = _colors[currentRingColor];
		// The wrap works by subtracting the length once, which covers offsets up to 3 as long as
		// _colors has at least 3 entries. For example, with 4 colours and index 2, the rings get
		// colours 2, 3, 0 and 1.
		_ring2_2.color = _ring2_1.color = _colors[currentRingColor + 1 <_colors.Length? currentRingColor + 1: currentRingColor + 1 - _colors.Length];
		_ring3_2.color = _ring3_1.color = _colors[currentRingColor + 2 <_colors.Length? currentRingColor + 2: currentRingColor + 2 - _colors.Length];
		_ring5_2.color = _ring5_1.color = _ring4_2.color = _ring4_1.color = _colors[currentRingColor + 3 <_colors.Length? currentRingColor + 3: currentRingColor + 3 - _colors.Length];
		// Each call moves the ring colours two steps forward. When the index passes the end it
		// goes back to 0 rather than wrapping, so with 5 colours it runs 0, 2, 4, 0.
		currentRingColor += 2;
		if (currentRingColor >= _colors.Length) currentRingColor = 0;
	}
}
