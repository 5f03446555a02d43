/*
 * Waits four seconds after the scene starts, then loads the scene at build index 1.
 */
using UnityEngine;
using System.Collections;



public class MainSceneLoader : MonoBehaviour
{
	private string expPath;
	private string mainObb;
	private string errorString = string.Empty;
	private bool downloading;
	
	private void Start()
	{
		StartCoroutine(LoadDelayed());
	}
	
	private IEnumerator LoadDelayed()
	{
		yield return new WaitForSeconds(4.0f);
		Application.LoadLevel(1);
		
	}
	
}
