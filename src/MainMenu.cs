/*
 * Main menu that restores the fullscreen preference and starts scene 1, setting
 * GameManager.shouldLoadGame so the run either loads the save file or starts fresh.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    [SerializeField] private GameObject continueButton;
    [SerializeField] private GameObject overlay;

    private void Start()
    {
        // With no stored preference the default of 0 means windowed.
        Screen.fullScreen = PlayerPrefs.GetInt("Fullscreen", 0) != 0;
        continueButton.SetActive(File.Exists(SaveData.filePath));
    }

    public void TryStartNewGame()
    {
        // When a save exists, the overlay asks first instead of starting over it.
        if (File.Exists(SaveData.filePath))
            overlay.SetActive(true);
        else
            StartNewGame();
    }

    public void StartNewGame()
    {
        GameManager.shouldLoadGame = false;
        SceneManager.LoadScene(1);
    }

    public void ContinueGame()
    {
        GameManager.shouldLoadGame = true;
        SceneManager.LoadScene(1);
    }

    public void Quit()
    {
        Application.Quit();
    }
}
