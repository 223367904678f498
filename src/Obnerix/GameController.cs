/*
 * Bootstraps the game. It sets a 60 fps target and gives EncryptedPlayerPrefs its private key and
 * key list. It can optionally wipe all PlayerPrefs. When no GameVersion is saved, it seeds every
 * default value, including the skin and pattern lists.
 */
using UnityEngine;
using HeavyDutyInspector;


namespace Obnerix
{
	public class GameController : MonoSingleton<GameController>
	{
		public static bool _gameIsRun;

		[Comment ("Сборка с тестовыми данными (хейзапа, геймцентра, инапов)", CommentType.Warning)]
		public bool _testBuild;

		[Comment("Сбросить все данные при следующем запуске", CommentType.Warning)]
		public bool 	_resetAllData;

		[Comment("Генерировать монеты во время игры", CommentType.Warning)]
		public bool 	_coinsEnabled;

		[SerializeField]
		int _currentVersion = 1;

		[SerializeField]
		string _playerPrefsPrivatKey;
		[SerializeField]
		string[] _playerPrefsKeys;

		[SerializeField]
		int 	_totalSkins = 10;

		public EGameState GameState { get; set; }

		public override void Init ()
		{
			base.Init();
			Application.targetFrameRate = 60;         
			CheckSaveData();
		}


		void Start ()
		{
			_gameIsRun = true;
			Invoke( "PostInitialize", 0.1f );
		}


		void PostInitialize ()
		{
		}


		void CheckSaveData ()
		{			
			// Set before the HasKey and GetInt calls below, which read through
			// EncryptedPlayerPrefs.
			EncryptedPlayerPrefs.SetPrivatKey = _playerPrefsPrivatKey;
			EncryptedPlayerPrefs.keys = new string [_playerPrefsKeys.Length];
			for ( int a = 0; a < _playerPrefsKeys.Length; a++ ) {
				EncryptedPlayerPrefs.keys[a] = _playerPrefsKeys[a];
			}

			// While this flag is set, every launch wipes all data, so the first-run branch below
			// runs again.
			if ( _resetAllData ) {
				PlayerPrefs.DeleteAll();
			}

			if ( EncryptedPlayerPrefs.HasKey( "GameVersion" ) ) {
				// The stored version is only ever raised, never lowered.
				if ( _currentVersion > EncryptedPlayerPrefs.GetInt( "GameVersion" ) ) {
					EncryptedPlayerPrefs.SetInt( "GameVersion", _currentVersion );
				}
			} else {
				SavingData.SetData( "CounterSteps", 4321 );
				SavingData.SetData( "GameVersion", _currentVersion );
				SavingData.SetData( "FirstRun", 1 );
				SavingData.SetData( "SoundEnable", 1 );
				SavingData.SetData( "MusicEnable", 1 );
				SavingData.SetData( "EnvironmentColor", 0 );
				SavingData.SetData( "BestScore", 0 );
				SavingData.SetData( "Coins", 0 );
				SavingData.SetData( "TotalSkins", _totalSkins );
				SavingData.SetData( "OpenSkins", generateEmptySkinsList() );
				SavingData.SetData( "TotalPatterns", _totalSkins );
				SavingData.SetData( "OpenPatterns", generateEmptySkinsList() );
				SavingData.SetData( "SpinnerIsUse", 0 );
				SavingData.SetData( "NightMode", 0 );
			}
		}

		/// <summary>
		/// Builds "1" followed by _totalSkins-1 zeros. For 4 skins it returns "1,0,0,0", and for 1
		/// or fewer it returns just "1". The same list seeds both skins and patterns.
		/// </summary>
		string generateEmptySkinsList ()
		{
			string skins = "1";
			for ( int a = 1; a < _totalSkins; a++ ) {
				skins = string.Format( "{0},0", skins );
			}
			return skins;
		}
	}
}
