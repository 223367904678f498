/*
 * At Start, sets the label on the same object to two localized strings from the inspector keys,
 * with an empty line between them.
 */
using UnityEngine;

public class TutorialLocalize : MonoBehaviour
{
	[SerializeField]
	private string _keyLocalize1;

	[SerializeField]
	private string _keyLocalize2;

	void Start()										
		{
		this.GetComponent<UILabel>().text = string.Format("{0}\n\n{1}", 
		                                                I2.Loc.ScriptLocalization.Get(_keyLocalize1), 
		                                                I2.Loc.ScriptLocalization.Get(_keyLocalize2)
		                                                );
		}
}
