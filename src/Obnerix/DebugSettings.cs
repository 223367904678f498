/*
 * Debug panel for WorldManager's field size and speed parameters. Init records WorldManager's
 * current values as defaults. When the FieldColumns key is missing, it seeds the save store with
 * those defaults. Then LoadAllData pushes the saved values into both the input fields and
 * WorldManager. Each On* handler parses the current input, saves it and applies it, ignoring text
 * that fails to parse. OnOpenSettings counts taps that reset three seconds after the last one. At
 * five taps, a test build opens the panel, while any other build runs the mediation test once and
 * persists that it did.
 */
using UnityEngine;

namespace Obnerix
{
	public class DebugSettings : MonoSingleton<DebugSettings>
	{

		[SerializeField]
		UIInput _fieldColumnsInput;

		[SerializeField]
		UIInput _fieldRowsInput;

		[SerializeField]
		UIInput _speedInitialInput;

		[SerializeField]
		UIInput _speedIncreaseStartInput;

		[SerializeField]
		UIInput _speedIncreseStepsInput;

		[SerializeField]
		UIInput _speedMaxInput;

		[SerializeField]
		UIInput _speedAdditionValueInput;

		public const string FIELD_COLUMNS = "FieldColumns";
		public const string FIELD_ROWS = "FieldROWS";
		public const string SPEED_INITIAL = "SpeedInitial";
		public const string SPEED_INCREASE_START = "SpeedIncreaseStart";
		public const string SPEED_INCREASE_STEPS = "SpeedIncreaseSteps";
		public const string SPEED_MAX = "SpeedMax";
		public const string SPEED_ADDITION_VALUE = "SpeedAdditionValue";
		public const string RELEASE_BUILD = "ReleaseBuild";

		int _fieldColumns;
		int _fieldRows;
		float _speedInitial;
		int _speedIncreaseStart;
		int _speedIncreseSteps;
		float _speedMax;
		float _speedAdditionValue;
		GameObject _mainPanel;
		bool _isReleaseBuildMediationtest;

		int _counterOpenSettings;

		public override void Init ()
		{
			base.Init();
			// These are the values WorldManager holds at this point, before any saved value is
			// applied. ResetToDefault restores them.
			InitialVariables._fieldColumns = MonoSingleton<WorldManager>.Instance.FieldColumns;
			InitialVariables._fieldRows = MonoSingleton<WorldManager>.Instance.FieldRows;
			InitialVariables._speedInitial = MonoSingleton<WorldManager>.Instance.SpeedInitial;
			InitialVariables._speedIncreaseStart = MonoSingleton<WorldManager>.Instance.SpeedIncreaseStart;
			InitialVariables._speedIncreseSteps = MonoSingleton<WorldManager>.Instance.SpeedIncreseSteps;
			InitialVariables._speedMax = MonoSingleton<WorldManager>.Instance.SpeedMax;
			InitialVariables._speedAdditionValue = MonoSingleton<WorldManager>.Instance.SpeedAdditionValue;
			// Only the FieldColumns key serves as the marker that defaults were already saved.
			if ( !EncryptedPlayerPrefs.HasKey( FIELD_COLUMNS ) ) {
				InitialiseAllData();
			}
			_mainPanel = _fieldColumnsInput.transform.parent.gameObject;
			LoadAllData();
		}

		void InitialiseAllData ()
		{
			_fieldColumns = InitialVariables._fieldColumns;
			SavingData.SetData( FIELD_COLUMNS, _fieldColumns );
			_fieldRows = InitialVariables._fieldRows;
			SavingData.SetData( FIELD_ROWS, _fieldRows );
			_speedInitial = InitialVariables._speedInitial;
			SavingData.SetData( SPEED_INITIAL, _speedInitial );
			_speedIncreaseStart = InitialVariables._speedIncreaseStart;
			SavingData.SetData( SPEED_INCREASE_START, _speedIncreaseStart );
			_speedIncreseSteps = InitialVariables._speedIncreseSteps;
			SavingData.SetData( SPEED_INCREASE_STEPS, _speedIncreseSteps );
			_speedMax = InitialVariables._speedMax;
			SavingData.SetData( SPEED_MAX, _speedMax );
			_speedAdditionValue = InitialVariables._speedAdditionValue;
			SavingData.SetData( SPEED_ADDITION_VALUE, _speedAdditionValue );
			// Also resets the ReleaseBuild flag, so ResetToDefault re-arms the one-time mediation
			// test.
			SavingData.SetData( RELEASE_BUILD, 0 );
		}

		void LoadAllData ()
		{
			_fieldColumns = SavingData.GetData( FIELD_COLUMNS );
			_fieldColumnsInput.value = _fieldColumns.ToString();
			MonoSingleton<WorldManager>.Instance.FieldColumns = _fieldColumns;
			_fieldRows = SavingData.GetData( FIELD_ROWS );
			_fieldRowsInput.value = _fieldRows.ToString();
			MonoSingleton<WorldManager>.Instance.FieldRows = _fieldRows;
			// Float settings are read with GetFloatData; the rest use GetData.
			_speedInitial = SavingData.GetFloatData( SPEED_INITIAL );
			_speedInitialInput.value = _speedInitial.ToString();
			MonoSingleton<WorldManager>.Instance.SpeedInitial = _speedInitial;
			_speedIncreaseStart = SavingData.GetData( SPEED_INCREASE_START );
			_speedIncreaseStartInput.value = _speedIncreaseStart.ToString();
			MonoSingleton<WorldManager>.Instance.SpeedIncreaseStart = _speedIncreaseStart;
			_speedIncreseSteps = SavingData.GetData( SPEED_INCREASE_STEPS );
			_speedIncreseStepsInput.value = _speedIncreseSteps.ToString();
			MonoSingleton<WorldManager>.Instance.SpeedIncreseSteps = _speedIncreseSteps;
			_speedMax = SavingData.GetFloatData( SPEED_MAX );
			_speedMaxInput.value = _speedMax.ToString();
			MonoSingleton<WorldManager>.Instance.SpeedMax = _speedMax;
			_speedAdditionValue = SavingData.GetFloatData( SPEED_ADDITION_VALUE );
			_speedAdditionValueInput.value = _speedAdditionValue.ToString();
			MonoSingleton<WorldManager>.Instance.SpeedAdditionValue = _speedAdditionValue;
			_isReleaseBuildMediationtest = SavingData.GetData( RELEASE_BUILD ) == 1;
		}


		public void ResetToDefault ()
		{
			InitialiseAllData();
			LoadAllData();
		}


		public void OnCollumns ()
		{
			// If parsing throws, the method returns before the assignment, so the field, the saved
			// value and WorldManager all keep their previous value.
			try {
				_fieldColumns = int.Parse( UIInput.current.value );
			} catch ( System.Exception ) {
				return;
			}
			SavingData.SetData( FIELD_COLUMNS, _fieldColumns );
			MonoSingleton<WorldManager>.Instance.FieldColumns = _fieldColumns;
		}


		public void OnRows ()
		{
			try {
				_fieldRows = int.Parse( UIInput.current.value );
			} catch ( System.Exception ) {
				return;
			}
			SavingData.SetData( FIELD_ROWS, _fieldRows );
			MonoSingleton<WorldManager>.Instance.FieldRows = _fieldRows;
		}


		public void OnInitialSpeed ()
		{
			try {
				_speedInitial = float.Parse( UIInput.current.value );
			} catch ( System.Exception ) {
				return;
			}
			SavingData.SetData( SPEED_INITIAL, _speedInitial );
			MonoSingleton<WorldManager>.Instance.SpeedInitial = _speedInitial;
		}


		public void OnSpeedIncreaseStart ()
		{
			try {
				_speedIncreaseStart = int.Parse( UIInput.current.value );
			} catch ( System.Exception ) {
				return;
			}
			SavingData.SetData( SPEED_INCREASE_START, _speedIncreaseStart );
			MonoSingleton<WorldManager>.Instance.SpeedIncreaseStart = _speedIncreaseStart;
		}


		public void OnSpeedIncreseSteps ()
		{
			try {
				_speedIncreseSteps = int.Parse( UIInput.current.value );
			} catch ( System.Exception ) {
				return;
			}
			SavingData.SetData( SPEED_INCREASE_STEPS, _speedIncreseSteps );
			MonoSingleton<WorldManager>.Instance.SpeedIncreseSteps = _speedIncreseSteps;
		}


		public void OnSpeedMax ()
		{
			try {
				_speedMax = float.Parse( UIInput.current.value );
			} catch ( System.Exception ) {
				return;
			}
			SavingData.SetData( SPEED_MAX, _speedMax );
			MonoSingleton<WorldManager>.Instance.SpeedMax = _speedMax;
		}


		public void OnSpeedAdditionValue ()
		{
			try {
				_speedAdditionValue = float.Parse( UIInput.current.value );
			} catch ( System.Exception ) {
				return;
			}
			SavingData.SetData( SPEED_ADDITION_VALUE, _speedAdditionValue );
			MonoSingleton<WorldManager>.Instance.SpeedAdditionValue = _speedAdditionValue;
		}


		public void OnOpenSettings ()
		{
			// The gesture does nothing while FirstRun is still 1.
			if ( SavingData.GetData( "FirstRun" ) == 1 ) {
				return;
			}
			// Restarting the coroutine on each tap means the counter clears three seconds after
			// the last tap. Five taps, each within three seconds of the one before, reach the
			// threshold.
			StopCoroutine( "OpenSettingsCoroutine" );
			StartCoroutine( "OpenSettingsCoroutine" );
			_counterOpenSettings ++;
			if ( _counterOpenSettings >= 5 ) {
				// In a non-test build the mediation test opens only once, since the saved flag
				// blocks it afterwards. A test build opens the panel every time and restarts the
				// count.
				if ( ( !MonoSingleton<GameController>.Instance._testBuild ) && ( !_isReleaseBuildMediationtest ) ) {
					MonoSingleton<AdsController>.Instance.MediationTest();
					_isReleaseBuildMediationtest = true;
					SavingData.SetData( RELEASE_BUILD, 1 );
				} else if ( MonoSingleton<GameController>.Instance._testBuild ) {
					_mainPanel.SetActive( true );
					_counterOpenSettings = 0;
				}
				StopCoroutine( "OpenSettingsCoroutine" );
			}
		}


		System.Collections.IEnumerator OpenSettingsCoroutine ()
		{
			yield return new WaitForSeconds (3f);
			_counterOpenSettings = 0;
		}

		public void OnCloseSettings ()
		{
			// The field is rebuilt on close so that changed columns and rows take effect.
			MonoSingleton<WorldManager>.Instance.RegenerateField();
			_mainPanel.SetActive( false );
		}
	}
}
