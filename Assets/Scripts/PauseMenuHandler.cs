/*
 * Pause menu that freezes time while active. Resume hides it and restarts time, while Quit
 * restarts time, records the level end with -1 and loads the OutOfGame scene.
 */
using UnityEngine;

public class PauseMenuHandler : MonoBehaviour {

    void OnEnable() {
        Time.timeScale = 0;
    }

    void OnIconButtonClicked(IconButton ib) {

        if (ib.gameObject.name == "ResumeButton") {
            gameObject.SetActive(false);
            Time.timeScale = 1;
        }

        if (ib.gameObject.name == "QuitButton") {
            // Time.timeScale is global and survives a scene load, so it is reset before leaving.
            Time.timeScale = 1;
            GameGlobal.RegisterLevelEnd(-1);
            Application.LoadLevel("OutOfGame");
        }
    }
}
