/*
 * Shows an integer counter on a UILabel in one of two forms: a plain prefix followed by the
 * number, or a record string shown without the number. Both strings come from the inspector, and
 * the first call to any SetText overwrites them once with localized text. When both localization
 * keys are set and the current language is Russian, the label also switches to the alternate font.
 * The last number passed in is kept, so Reset can redraw the plain form.
 */
using UnityEngine;

public class GUICounterRecord : MonoBehaviour
{
	[SerializeField]
	private UIFont _fontDifferent;
	
	private UIFont _fontOriginal;
	
	[SerializeField]
	private string _simpleFormat;

	[SerializeField]
	private string _recordFormat;

	[SerializeField]
	private string _localizationKeySimple;

	[SerializeField]
	private string _localizationKeyRecord;
	
	private UILabel _label;

	/// <summary>
	/// Last value passed to SetText(int, bool), kept even when the record form hides it.
	/// </summary>
	private int _buffer;

	/// <summary>
	/// Set on the first Localize call whether or not the lookup happened, so localization and the
	/// font switch run at most once per component.
	/// </summary>
	private bool _isLocalized;
	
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

	void Awake()
	{
		Initialize();
	}

	void Initialize()
	{
		_label = GetComponent<UILabel>();
	}

	/// <summary>
	/// Example: a plain format "Score: " and value 42 give "Score: 42". With record true the label
	/// shows only the record string, but 42 is still stored for Reset.
	/// </summary>
	public void SetText(int value, bool record = false)
	{
		if (_label == null)
		{
			Initialize();
		}

		Localize();

		if (!record)
		{
			_label.text = string.Format("{0}{1}", _simpleFormat, value);
		}
		else
		{
			_label.text = string.Format("{0}", _recordFormat);
		}
		_buffer = value;
	}

	// Присоединяем текст
	public void SetText(string value)
	{
		if (_label == null)
		{
			Initialize();
		}

		Localize();

		_label.text = string.Format("{0}", value);
	}

	public void SetText(bool record)
	{
		if (_label == null)
		{
			Initialize();
		}
		
		Localize();
		
		_label.text = string.Format("{0}", !record ? _simpleFormat : _recordFormat);
	}

	void Localize()
	{
		if (!_isLocalized)
		{
			// If either key is empty, the inspector strings stay as they are and the flag is still
			// set, so the lookup is never retried.
			if (_localizationKeySimple != string.Empty && _localizationKeyRecord != string.Empty)
			{
				_simpleFormat = I2.Loc.ScriptLocalization.Get(_localizationKeySimple);
				_recordFormat = I2.Loc.ScriptLocalization.Get(_localizationKeyRecord);
				if(I2.Loc.LocalizationManager.CurrentLanguage == "Russian")
				{
					SwitchFont(true);
				}
			}
			_isLocalized = true;
		}
	}

	/// <summary>
	/// Does not call Localize, so before any SetText it shows the inspector prefix with the stored
	/// value, which is 0 until a number is set.
	/// </summary>
	public void Reset()
	{
		if (_label == null)
		{
			Initialize();
		}
		
		_label.text = string.Format("{0}{1}", _simpleFormat, _buffer);
	}

	/// <summary>
	/// True puts the serialized alternate font on the label; false puts back the font returned by
	/// cachedFont.
	/// </summary>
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
