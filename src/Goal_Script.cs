/*
 * Sits on the ball and handles scoring. When the ball hits an object tagged as a goal, it plays
 * particles and sound, credits the opposite team, and sends the ball back to the origin at rest.
 * It also gives every listed player of the conceding team an ultimate. ScoresDisplay reads the
 * scores every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class Goal_Script : MonoBehaviour {
    public int ScoreTeamRed, ScoreTeamGreen;
    public AudioSource Goal;
    public GameObject goalParticles;

    //false = nobody score / true = one team score
    public bool GoalRed = false, GoalGreen = false;
    public string LastBall;

    public List<GameObject> Players;

    Rigidbody2D ball;
    // Use this for initialization
    void Start ()
    {
        ball = GetComponent<Rigidbody2D>();
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    void OnCollisionEnter2D(Collision2D collision)
    {
        Vector2 pos = new Vector2(0, 0);
        // A ball in the red goal is a point for green, and the red players, who conceded, get
        // hasUlt. The green branch mirrors this.
        if (collision.gameObject.tag == "Goal_Red")
        {
            GameObject particles = GameObject.Instantiate(goalParticles);
            particles.transform.position = collision.contacts[0].point;
            particles.transform.position += new Vector3(0, 0, -9);
            particles.GetComponent<ParticleSystem>().Play();
            if (Goal != null){
                Goal.Play();
            }
            ScoreTeamGreen++;
            GoalRed = true;
            // pos is the zero vector, used both to stop the ball and to place it at the world
            // origin. Clearing the angular velocity keeps the ball from spinning on.
            ball.velocity = pos;
            ball.angularVelocity = 0f;
            ball.transform.position = pos;
            foreach (var player in Players)
            {
                if(player.tag == "Player_Team_Red"){
                    player.GetComponent<Controls>().hasUlt = true;
                }
            }
        }
        else if (collision.gameObject.tag == "Goal_Green")
        {
            GameObject particles = GameObject.Instantiate(goalParticles);
            particles.transform.position = collision.contacts[0].point;
            particles.transform.position += new Vector3(0, 0, -9);
            particles.GetComponent<ParticleSystem>().Play();
            if (Goal != null){
                Goal.Play();
            }
            ScoreTeamRed++;
            GoalGreen = true;
            ball.velocity = pos;
            ball.angularVelocity = 0f;
            ball.transform.position = pos;
            foreach (var player in Players)
            {
                if(player.tag == "Player_Team_Green"){
                    Debug.Log("Found players");
                    player.GetComponent<Controls>().hasUlt = true;
                }
            }
        }
    }
}
