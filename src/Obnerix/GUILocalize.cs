/*
 * At Start, replaces the text of the UILabel and any TextMesh on this object with the localized
 * string for one key. When the current language is Russian, it also puts the alternate font on the
 * label. The label and the original font are fetched lazily and cached.
 */
using UnityEngine;

namespace Obnerix
{
	[RequireComponent(typeof(UILabel))]
	public class GUILocalize : MonoBehaviour
	{
	[SerializeField]
	private UIFont _fontDifferent;
	
	private UIFont _fontOriginal;
	
	private UILabel _label;

	[SerializeField]
	private string _locolizedKey = "EMPTY";
	
	public UILabel cachedLabel
	{
		get
		{
			if (_label == null)
			{
				_label = GetComponent<UILabel>();
			}
			return _label;
		}
	}
	
	public UIFont cachedFont
	{
		get
		{
			if (_fontOriginal == null)
			{
				_fontOriginal = this.cachedLabel.bitmapFont;
			}
			
			return _fontOriginal;
		}
	}


	void Start()		
		{
		// RequireComponent keeps a UILabel on the object, so this branch normally runs.
		if (GetComponent<UILabel>())
			{
				GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get(_locolizedKey);
			}

		// A TextMesh on the same object gets the same text, so both can be updated at once.
		if (GetComponent<TextMesh>())
			{
				GetComponent<TextMesh>().text = I2.Loc.ScriptLocalization.Get(_locolizedKey);
			}

		// Checks the I2 current language, as the record counter does, so the font matches the text.
		if (I2.Loc.LocalizationManager.CurrentLanguage == "Russian")
			{
			SwitchFont(true);
			}
		}

	/// <summary>
	/// Reads the current language, logs it with the system language and region, and assigns the
	/// same value back, so the language ends as it began.
	/// </summary>
	public static void SetSystemLanguage()
		{
		string languageBuffer = I2.Loc.LocalizationManager.CurrentLanguage;
		Debug.Log("Turn sys language: " + Application.systemLanguage + " " + I2.Loc.LocalizationManager.CurrentLanguage + "." + I2.Loc.LocalizationManager.CurrentRegion);
		I2.Loc.LocalizationManager.CurrentLanguage = languageBuffer;
		}

	void SwitchFont(bool different)
	{
		if (different)
		{
			this.cachedLabel.bitmapFont = this._fontDifferent;
		}
		else
		{
			this.cachedLabel.bitmapFont = this.cachedFont;
		}
	}
	}
}
