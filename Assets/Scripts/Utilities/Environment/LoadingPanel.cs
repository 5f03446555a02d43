/*
 * Shows a loading screen for the battle whose id is in LevelEngine.BattleID and loads "TestScene"
 * in the background without switching to it. The scene becomes active only when the player taps
 * this panel after the continue label has appeared. StartLoadLevel must run first, because it
 * creates the load operation that Update and the tap handler read.
 */
using UnityEngine;
using System.Collections;

public class LoadingPanel : MonoBehaviour {
	
	public UILabel 		continueLabel;
	public UILabel	 	testLabel;
	public UISprite		progressBar;
	public UILabel		storyLabel;
	public UILabel		battleTitle;	
	public UISprite		artwork;
	
	/// <summary>
	/// Stays null until StartLoadLevel starts Loading, so Update draws nothing before then.
	/// </summary>
	AsyncOperation			async;
	
	// Use this for initialization
	void Awake () {
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	/// <summary>
	/// The tap handler is subscribed only while the panel is enabled, so a disabled panel never
	/// reacts to taps.
	/// </summary>
	void OnEnable() {
		EasyTouchExt.On_TapOrDoubleTap += OnSimpleTap;
	}

	void OnDisable() {
		EasyTouchExt.On_TapOrDoubleTap -= OnSimpleTap;
	}

	public void StartLoadLevel()
	{
		CampaignBattleDef	battleDef = PlayerState.instance.FindBattleDefByID( LevelEngine.BattleID );
		storyLabel.text = battleDef.battleStory;
		battleTitle.text = battleDef.battleName;
		artwork.spriteName = battleDef.myAct.id + "Artwork";

		StartCoroutine(Loading());
	}
	
	IEnumerator Loading()
	{
		async = Application.LoadLevelAsync( "TestScene" );
		// Unity stops the load's progress at 0.9 while activation is held back, and the scene
		// switches only when this flag is set to true.
		async.allowSceneActivation = false;
		yield return async;
	}
	
	void OnSimpleTap( Gesture gest, bool isDouble )
	{
		if ( gest.pickObject != gameObject ) {
			return;
		}
	
		// The continue label is turned on only in Update once a load is under way, so this check
		// also makes sure async is set.
		if ( !continueLabel.gameObject.activeSelf ) {
			return;
		}
		
		continueLabel.text = "Starting battle...";
		progressBar.gameObject.SetActive(false);
 		TweenColor tc = continueLabel.gameObject.GetComponent<TweenColor>(); 
		if(tc != null) {
			tc.Reset();
			continueLabel.color = tc.from;
			tc.enabled = false;
		}
		
		async.allowSceneActivation = true;
	}
	
	IEnumerator StartingBattle()
	{
Debug.Log( "HUHUHU 222" );
		yield return new WaitForSeconds( 2.0f );
		async.allowSceneActivation = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if ( async != null ) {
			float val = async.progress;
			// A held-back load never reports more than 0.9, so anything above 0.85 is treated as
			// complete.
			if ( val > 0.85f ) {
				val = 1.0f;
			}
			if ( val > 0.85f && !continueLabel.gameObject.activeSelf ) {
				val = 1f;
				continueLabel.gameObject.SetActive(true);
				continueLabel.text = "Tap to continue...";
				continueLabel.text = "Click to continue...";
			}
			Transform T = progressBar.gameObject.transform;
			// The bar's x scale is the progress times 800; for example, 0.5 gives a width of 400.
			T.localScale = new Vector3( val*800, T.localScale.y, T.localScale.z );
		}
	}
}
