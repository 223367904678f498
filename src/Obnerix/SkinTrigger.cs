/*
 * Forwards trigger entry and exit of colliders tagged "Skin" to SkinManagerNGUI, which centers the
 * entering skin and unselects the leaving one.
 */
using UnityEngine;

namespace Obnerix
{
	public class SkinTrigger : MonoBehaviour
	{
	void OnTriggerEnter(Collider collider)
		{
		if (collider.gameObject.CompareTag("Skin"))
			{
			SkinManagerNGUI.Instance.ManualCenterOnChildSkin(collider.gameObject);
			}
		}

	void OnTriggerExit(Collider collider)
		{
		if (collider.gameObject.CompareTag("Skin"))
			{
			SkinManagerNGUI.Instance.ManualUnselectSkin(collider.gameObject);
			}
		}
	}
}
