/*
 * Handles the menu buttons: starting or continuing a game in scene index 1, quitting, showing the
 * pause panel or the button-settings panel, and returning to scene index 0. Pausing sets the time
 * scale to 0 and disables the player's controls through PausedPlayer. Resuming and returning to
 * scene 0 reset both.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Menu : MonoBehaviour
{
    public GameObject ui;
    /// <summary>
    /// Static, so it survives the scene load started by ContinuePlayGame.
    /// </summary>
    public static bool isContinue;
    public GameObject buttonSet;

    private GameObject failLoadHint;

    public void PlayGame()
    {
        SceneManager.LoadScene(1);
    }

    private void Start()
    {
        // The hint is optional, so a menu without it still starts.
        if (transform.Find("FailLoadHint") != null)
        {
            failLoadHint = transform.Find("FailLoadHint").gameObject;
        }
    }

    public void ContinuePlayGame()
    {
        // A continue starts only when the save file exists in the game's data folder; otherwise
        // the failure hint shows.
        if (File.Exists(Application.dataPath + "/saveGame.txt"))
        {
            isContinue = true;
            SceneManager.LoadScene(1);
        }
        else
        {
            failLoadHint.SetActive(true);
        }
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void StartUi()
    {
        ui.SetActive(true);
    }

    public void PauseManu()
    {
        ui.SetActive(true);
        Time.timeScale = 0;
        PausedPlayer.intance.PausedPlayerContoller();
    }

    public void RetrunGame()
    {
        ui.SetActive(false);
        Time.timeScale = 1;
        PausedPlayer.intance.OpenPlayerContoller();
    }

    public void OpenBunttonSet()
    {
        ui.SetActive(false);
        buttonSet.SetActive(true);
    }

    public void CloseBunttonSet()
    {
        ui.SetActive(true);
        buttonSet.SetActive(false);
    }

    public void RetrunMainManu()
    {
        // The time scale is global and persists across scene loads, so it is reset before loading.
        Time.timeScale=1;
        PausedPlayer.intance.OpenPlayerContoller();
        SceneManager.LoadScene(0);
    }
}
