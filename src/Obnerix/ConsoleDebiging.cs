/*
 * Registers static console command handlers for debugging: wiping data, time scale, swipe delta,
 * adding coins, setting how many skins are open, promo square calls and skin label tweaks. Init
 * copies the serialized label into a static field that the static handlers can reach. It then
 * builds the skin element array two seconds later from the children of _skinParent. SetOpenSkin
 * depends on that array and on the saved TotalSkins value, so the array must exist and hold at
 * least TotalSkins entries.
 */
using UnityEngine;
using Opencoding.CommandHandlerSystem;

namespace Obnerix
{
	public class ConsoleDebiging : MonoSingleton<ConsoleDebiging>
	{

		/// <summary>
		/// One entry per shop skin child: the child's button and the UITexture on its first child.
		/// </summary>
		[System.Serializable]
		struct SkinElement
		{
			public UIButton button;
			public UITexture sprite;
		}

		[SerializeField]
		UILabel _skinLabel;
		/// <summary>
		/// The handlers are static, so they reach the serialized label through this static copy.
		/// </summary>
		static UILabel _skinLabelLink;

		[SerializeField]
		Transform _skinParent;
		static SkinElement[] _skinElements;

		public override void Init ()
		{
			base.Init();
			CommandHandlers.RegisterCommandHandlers( typeof ( ConsoleDebiging ) );
			_skinLabelLink = _skinLabel;
			// Until this runs, _skinElements is null, and SetOpenSkin would fail on it.
			Invoke( "GenerateListSkins", 2f );
		}

		void GenerateListSkins ()
		{
			_skinElements = new SkinElement [_skinParent.childCount];
			Transform tmpTransform;			
			for ( int a = 0, childCount = _skinParent.childCount; a < childCount; a++ ) {
				tmpTransform = _skinParent.GetChild( a );
				_skinElements[a].button = tmpTransform.GetComponent<UIButton>();
				_skinElements[a].sprite = tmpTransform.GetChild( 0 ).GetComponent<UITexture>();
			}
		}



		[CommandHandler(Description = "Сброс всех данных")]
		static void ResetAllData ()
		{
			// Clears every PlayerPrefs key, then reloads the first scene so startup code runs
			// again on empty data.
			PlayerPrefs.DeleteAll();
			UnityEngine.SceneManagement.SceneManager.LoadScene( 0 );
		}



		[CommandHandler(Description = "Проверка рекламы Heyzap")]
		static void MediationTest ()
		{
			MonoSingleton<AdsController>.Instance.MediationTest();
		}


		[CommandHandler(Description = "Установить скорость вигре")]
		static void SetTimeScale( float value )
		{
			Time.timeScale = value;
		}


		[CommandHandler(Description = "Установить дельту свайпа для перемещения кубика")]
		static void SetSwipeDeltaPosition( float value )
		{
			MonoSingleton<InputController>.Instance.SwipeDeltaPosition = value;
		}


		[CommandHandler(Description = "Установить дельту свайпа для перемещения кубика")]
		static void AddCrystalls( int value )
		{
			MonoSingleton<GUIController>.Instance.AddCoin( value );
		}

		[CommandHandler(Description = "Количество открытых скинов")]
		public static void SetOpenSkin ( int count )
		{
			// Clamps count to the range 0 to TotalSkins. For example, 15 with 10 total skins
			// becomes 10.
			if ( count > SavingData.GetData( "TotalSkins" ) ) {
				count = SavingData.GetData( "TotalSkins" );
			}
			if ( count < 0 ) {
				count = 0;
			}
			for ( int a = 0; a < count; a++ ) {
				_skinElements[a].sprite.color = MonoSingleton<ColorManager>.Instance._skinsInShop[(int)ESkinState.Buyed];
				// Child 1 of each skin entry is hidden for open skins and shown for closed ones.
				_skinElements[a].sprite.transform.parent.GetChild( 1 ).gameObject.SetActive( false );
			}
			for ( int a = count, total = SavingData.GetData( "TotalSkins" ); a < total; a++ ) {
				_skinElements[a].sprite.color = MonoSingleton<ColorManager>.Instance._skinsInShop[(int)ESkinState.Disable];
				_skinElements[a].sprite.transform.parent.GetChild( 1 ).gameObject.SetActive( true );
			}
			EncryptedPlayerPrefs.SetString( "OpenSkins", regenerateEmptySkinsList( count, SavingData.GetData( "TotalSkins" ) ) );
			// A count of exactly 1 closes all skins in SkinManagerNGUI. Any other count, including
			// 0, opens them all there.
			if ( count == 1 ) {
				MonoSingleton<SkinManagerNGUI>.Instance.DebugCloseAllSkins();
			} else {
				MonoSingleton<SkinManagerNGUI>.Instance.DebugOpenAllSkin();
			}
		}

		/// <summary>
		/// The first skin is always "1", even when openSkin is 0. For openSkin 3 and totalSkins 5:
		/// a=1 and a=2 append ",1", and a=3 and a=4 append ",0", giving "1,1,1,0,0".
		/// </summary>
		static string regenerateEmptySkinsList ( int openSkin, int totalSkins )
		{
			string skins = "1";
			for ( int a = 1; a < totalSkins; a++ ) {
				if ( a < openSkin ) {
					skins = string.Format( "{0},1", skins );
				} else {
					skins = string.Format( "{0},0", skins );
				}
			}
			Debug.Log( skins );
			return skins;
		}

		[CommandHandler(Description = "Показать кетчап промо (позиция по Х, позиция по У)")]
		static void KetchappSquareShow( float xPos, float yPos )
		{
			KetchappPromo.ShowKetchappSquare( xPos, yPos );
		}


		[CommandHandler(Description = "Показать кетчап промо")]
		static void KetchappSquareShowWOPosition ( )
		{
			MonoSingleton<AdsController>.Instance.KetchappSquareShow();
		}


		[CommandHandler(Description = "Убрать кетчап промо")]
		static void KetchappSquareHide( )
		{
			KetchappPromo.RemoveKetchappSquare();
			KetchappPromo.FetchKetchappSquare();
		}


		[CommandHandler(Description = "Сделать у скинов значение в 4 знака")]
		static void SetDigitOnSkin ()
		{
			_skinLabelLink.text = "1024";
			_skinLabelLink.fontSize = 80;
		}


		public void SetDigitNormalOnSkin ()
		{
			_skinLabelLink.text = "8";
			_skinLabelLink.fontSize = 120;
		}


		[CommandHandler(Description = "Установить значения блоков на 8192")]
		static void SetValueBlocksOnField ()
		{
			MonoSingleton<WorldManager>.Instance.DebugSetValueBlockOnField();
		}


		[CommandHandler(Description = "Показать разрешение экрана")]
		static void GetScreenResolution ()
		{
			// Logs the height first, then the width.
			Debug.Log( string.Format( "Screen resolution {0} * {1}", Screen.height, Screen.width ) );
		}
	}
}
