/*
 * Mirrors game state onto the HUD every frame. It shows both team scores from the goal script, and
 * for two players it shows or hides the shield and ultimate icons to match their hasShield and
 * hasUlt flags.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public struct PlayerIcons
{
    public Controls control;
    public Image Shield;
    public Image Ulti;
}
public class ScoresDisplay : MonoBehaviour {

    public Goal_Script Goalscript;
    public AudioSource Music;

    public PlayerIcons player1;
    public PlayerIcons player2;

    // Use this for initialization

    public Text PlayerRedScoreDisplay, PlayerGreenScoreDisplay;
    void Start ()
    {
        if (Music != null)
        {
            Music.Play();
        }
        if (Goalscript == null)
        {
            Debug.LogError("Be sure that GoalScript are linked");
            return;
        }
        if(PlayerRedScoreDisplay == null || PlayerGreenScoreDisplay == null)
        {
            Debug.LogError("Be sure that ScoreDisplay texts are linked");
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Start only logs missing links, so this check is what stops Update from running without
        // the goal script or the score texts.
        if (Goalscript == null || PlayerRedScoreDisplay == null || PlayerGreenScoreDisplay == null)
        {
            return;
        }
        PlayerRedScoreDisplay.text = Goalscript.ScoreTeamRed.ToString();
        PlayerGreenScoreDisplay.text = Goalscript.ScoreTeamGreen.ToString();
        // Icons are polled rather than notified, so a flag change appears on the next frame.
        player1.Shield.gameObject.SetActive(player1.control.hasShield);
        player1.Ulti.gameObject.SetActive(player1.control.hasUlt);

        player2.Shield.gameObject.SetActive(player2.control.hasShield);
        player2.Ulti.gameObject.SetActive(player2.control.hasUlt);

    }
}
