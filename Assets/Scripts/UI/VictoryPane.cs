/*
 * Shows the end-of-battle score breakdown row by row, then reveals the continue button. Start
 * hides the button and launches ShowScoreCalculation, which reads LevelEngine.endGameScore. After
 * each 0.6 s real-time pause it adds a title and a value to scoreGrid: max score, warlord deaths,
 * time, final score, then either the earlier best or a new-high-score line. A blank spacer
 * follows, plus a crystal reward line on a first win. Integer values count up through
 * UILabelCounter; text values use the same prefab with the counter disabled.
 */
using UnityEngine;
using System.Collections;
public class VictoryPane : MonoBehaviour
{
    public UIGrid scoreGrid;

    public UILabel titlePrefab;
    public UILabelCounter valuePrefab;

    public IconButton continueButton;

    /// <summary>
    /// tnext is an absolute real-time deadline moved forward by _pause before each wait. Pauses
    /// therefore don't drift with frame timing and ignore Time.timeScale.
    /// </summary>
    private float tnext;

    /// <summary>
    /// Sequence number used to name each row object in the order it was added.
    /// </summary>
    private int addCounter = 0;

    private float _pause = 0.6f;

    // LIFECYCLE //
    private void Start()
    {
        // HIDE
        continueButton.gameObject.SetActive(false);

        // START CROUTINE
        StartCoroutine(ShowScoreCalculation());
    }

    void Update()
    {
    }

    // UTILS //
    private IEnumerator ShowScoreCalculation()
    {
        // SHORTCUT
        LevelEngine.EndGameScore egs = LevelEngine.endGameScore;

        // WAIT
        tnext = Time.realtimeSinceStartup;
        // The first wait starts from the current time; every later wait extends the same deadline.
        tnext += _pause;
        while (Time.realtimeSinceStartup < tnext) yield return null;

        // MAX SCORE
        string maxTitle = "Max Score";
        // Hardcore mode changes only the title; the value is egs.maxScore either way.
        if (LevelEngine.HardcoreMode) maxTitle += " (Hardcore)";
        AddToScore(NewTitle(maxTitle), NewValue(egs.maxScore));

        // WAIT
        tnext += _pause;
        while (Time.realtimeSinceStartup < tnext) yield return null;

        // UNITS DIED
        string deathsTitle = string.Format("{0} Warlord Deaths ({1}%)", egs.warlordDeaths, egs.warlordDeathsPenalty);
        // warlordDeathsPenalty is printed as a percentage next to the death count.
        AddToScore(NewTitle(deathsTitle), NewValue(egs.warlordDeathsScoreValue));

        // WAIT
        tnext += _pause;
        while (Time.realtimeSinceStartup < tnext) yield return null;

        // TIME
        int passed = egs.secsPassed;
        // Example: 125 seconds gives min 2 and sec 5, shown as "Time (02:05)".
        int min = Mathf.FloorToInt(passed / 60f);
        int sec = Mathf.FloorToInt(passed - (min * 60));
        string timeTitle = string.Format("Time ({0:00}:{1:00})", min, sec);
        AddToScore(NewTitle(timeTitle), NewValue(egs.timeScoreValue));

        // WAIT
        tnext += _pause;
        while (Time.realtimeSinceStartup < tnext) yield return null;

        // FINAL SCORE
        UILabelCounter final = NewValue(egs.finalScore);
        AddToScore(NewTitle("FINAL SCORE"), final);

        // WAIT
        tnext += _pause;
        while (Time.realtimeSinceStartup < tnext) yield return null;

        // BEST PREV SCORE OR NEW HIGH SCORE
        if (egs.bestScore > egs.finalScore)
        {
            // A final score equal to the best takes the else branch and counts as a new high
            // score, because only a strictly higher best lands here.
            AddToScore(NewTitle("Your High Score"), NewValue(egs.bestScore));

            // WAIT
            tnext += _pause;
            while (Time.realtimeSinceStartup < tnext) yield return null;
        }
        else
        {
            UILabel newHigh = NewTitle("NEW HIGH SCORE !!");
            newHigh.color = Color.red;
            // An empty string value gives a blank cell, so the grid keeps titles and values
            // paired.
            AddToScore(newHigh, NewValue(string.Empty));

            // WAIT
            tnext += _pause;
            while (Time.realtimeSinceStartup < tnext) yield return null;
        }

        string BLANK = string.Empty;
        // Empty row used as a spacer before the bonus line.
        AddToScore(NewTitle(BLANK), NewValue(BLANK));

        // CRYSTALS BONUS
        if (egs.firstTimeNormal || egs.firstTimeHardcore)
        {
            string firstTitle = "Battle win";
            // The hardcore suffix is added whenever firstTimeHardcore is set, even if
            // firstTimeNormal is also set.
            if (egs.firstTimeHardcore) firstTitle += " (Hardcore)";
            // The [ffffff]…[-] pair is NGUI colour markup that shows the enclosed character in
            // white.
            string firstValue = string.Format("+{0} [ffffff]\u0084[-]", egs.crystalsAwarded);
            AddToScore(NewTitle(firstTitle), NewValue(firstValue));

            // WAIT
            tnext += _pause;
            while (Time.realtimeSinceStartup < tnext) yield return null;
        }

        // SHOW CONTINUE BUTTON
        continueButton.gameObject.SetActive(true);
    }
    /// <summary>
    /// Both overloads add the title first and the value second, so the grid alternates title and
    /// value cells. repositionNow asks the grid to lay out the new children.
    /// </summary>
    private void AddToScore(UILabel title, UILabelCounter value)
    {
        AddGameObjectToGrid(title.gameObject);
        AddGameObjectToGrid(value.gameObject);
        scoreGrid.repositionNow = true;
    }
    private void AddToScore(UILabel title, UILabel value)
    {
        AddGameObjectToGrid(title.gameObject);
        AddGameObjectToGrid(value.gameObject);
        scoreGrid.repositionNow = true;
    }
    private void AddGameObjectToGrid(GameObject obj)
    {
        // OPTIONAL FOR DEBUG
        obj.name = addCounter.ToString();
        addCounter++;

        // NORMALIZE
        var scale = obj.transform.localScale;
        // The object's local scale is saved before AttachAndNormalize and restored afterwards, so
        // each row keeps its prefab scale.
        obj.AttachAndNormalize(scoreGrid.gameObject);
        obj.transform.localScale = scale;
    }
    private UILabel NewTitle(string titleText)
    {
        UILabel title = Instantiate(titlePrefab) as UILabel;
        title.text = titleText;
        return title;
    }
    private UILabelCounter NewValue(int value)
    {
        UILabelCounter counter = Instantiate(valuePrefab) as UILabelCounter;
        // The counter starts at 0 and counts up to the value once its Update runs.
        counter.value = value;
        return counter;
    }
    private UILabel NewValue(string value)
    {
        UILabelCounter counter = Instantiate(valuePrefab) as UILabelCounter;
        UILabel label = counter.gameObject.GetComponent<UILabel>();
        // Disabling the counter stops its Update, so it never overwrites the text set here.
        counter.enabled = false;
        label.text = value;
        return label;
    }

    // EVENTS //
    private void OnIconButtonClicked(IconButton btn)
    {
        // Any icon button routed to this handler hides the whole pane; btn is not checked.
        this.gameObject.SetActive(false);
    }
}
