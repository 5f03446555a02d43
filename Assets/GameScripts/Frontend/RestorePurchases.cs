/*
 * Hides its own GameObject, and any children with it, as soon as it wakes.
 */
using UnityEngine;

public class RestorePurchases : MonoBehaviour
{
	void Awake()
	{
		gameObject.SetActive(false);
	}
}
