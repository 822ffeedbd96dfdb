/*
 * Runs the main menu: it starts the theme if one is set, swaps the title and credits panels, and
 * loads the game scene or quits from the buttons.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuManager : MonoBehaviour {

    public AudioSource MainTheme;

    public GameObject Title;

    public GameObject Credits;
    // Use this for initialization
    void Start ()
    {
        if (MainTheme != null)
        {
            MainTheme.Play();
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void Toggle()
    {
        Title.SetActive(!Title.active);
        Credits.SetActive(!Credits.active);
    }

    public void LoadGame()
    {
        SceneManager.LoadScene(1);
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
