/*
 * Writes numbers into a UILabel through a composite format string. The format can be replaced by a
 * localized string looked up by key. The int overloads repeat the lookup on every call, so a
 * format set through SetFormat is overwritten whenever the key is neither empty nor "EMPTY".
 * Example: "{0} / {1}" with 3 and 7 gives "3 / 7". Every setter needs Awake to have cached the
 * label.
 */
using UnityEngine;

namespace Obnerix
{
	public class GUICounter : MonoBehaviour
	{
	private UILabel _label;
	[SerializeField]
	private string _format = "{0}";
	[SerializeField]
	private string _localizationKey = "EMPTY";

		public string SetFormat
		{
			set
			{
			_format = value;
			}
		}

	void Awake()
		{
		_label = GetComponent<UILabel>();
		// An empty key and the placeholder "EMPTY" skip the lookup and keep the format.
		if (_localizationKey != string.Empty)
		{
			Localization();
		}
		}

	void Localization()
		{
		if (_localizationKey != "EMPTY")
			{
			_format = I2.Loc.ScriptLocalization.Get(_localizationKey);
			}
		}

	// Присоединяем текст
	public void SetText(int value)
		{
		if (_localizationKey != string.Empty)
		{
			Localization();
		}
		_label.text = string.Format(_format, value);
		}

		
	public void SetText(int value1, int value2)
		{
		if (_localizationKey != string.Empty)
		{
			Localization();
		}
		_label.text = string.Format(_format, value1, value2);
		}
		
	// Присоединяем текст
	public void SetText(string value)
		{
		_label.text = value;
		}

	// Присоединяем цвет
	public void SetColor(Color value)
		{
		_label.color = value;
		}
	}
}
