/*
 * Shows the total score with thousand separators. A static field remembers the last score shown
 * this session, with -1 meaning none yet. If the score has changed since then, the counter is
 * first snapped to the old value and then given the new one; otherwise it is snapped straight to
 * the current score.
 */
using UnityEngine;

public class ScorePane : MonoBehaviour {

	public UILabelCounter scoreValue;
	
	public static int previousScoreThisSession = -1;
	// Use this for initialization
	void Start () {
		int actualScore = MEOutOfGame.instance.playerState.CalcTotalScore(MEOutOfGame.instance.campaignManager);
		
		scoreValue.useThousandSeparator = true;
		
		if (previousScoreThisSession == -1 || actualScore == previousScoreThisSession){
			scoreValue.value = actualScore;
			scoreValue.SkipCount();
		}
		else{
			scoreValue.value = previousScoreThisSession;
			scoreValue.SkipCount();			
			scoreValue.value = actualScore;
		}
		
		previousScoreThisSession = actualScore;
	}
}
