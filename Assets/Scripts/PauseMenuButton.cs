/*
 * Opens the pause menu from its icon button or the Escape key; PauseMenuHandler's OnEnable then
 * stops time.
 */
using UnityEngine;

public class PauseMenuButton : MonoBehaviour {

    public PauseMenuHandler pauseMenuHandler;

    void OnGUI() {
        if (Input.GetKey(KeyCode.Escape))
            OnIconButtonClicked(null);
    }

    void OnIconButtonClicked(IconButton ib) {

        // Ignored while already paused, so holding Escape does nothing more.
        if (Time.timeScale == 0)
            return;

        pauseMenuHandler.gameObject.SetActive(true);
    }
}
