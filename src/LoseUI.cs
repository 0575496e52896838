/*
 * Returns to the main menu scene when LoadMainMenu is called, for example from a button, or when
 * Escape is pressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public sealed class LoseUI : MonoBehaviour
{
    [SerializeField]
    private string mainMenuScene = "MainMenu";

    public void LoadMainMenu()
    {
        SceneManager.LoadScene(mainMenuScene);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SceneManager.LoadScene(mainMenuScene);    
        }
    }
}
