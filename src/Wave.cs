using System.Linq;
using UnityEngine;

/// <summary>
/// Pushes the ball away from this object once per activation, harder the closer the ball is.
/// </summary>
public class Wave : MonoBehaviour
{
    public GameObject Ball;
    public GameObject WaveSprite;

    [Header("Settings")]
    public float Range;
    public float Force;
    public float ActivityTime;

    public bool IsActive;

    private float _currentActivityTime;

    // Use this for initialization
    void Start ()
    {
        if (Ball == null) {
            Debug.LogError("Ball not found");
        }
    }
	
	// Update is called once per frame
	void Update ()
	{
	    if (IsActive)
	    {
	        GetComponent<Animator>().SetTrigger("Wave");
	        if (Ball == null)
	        {
	            return;
	        }

	        Vector3 posBall = Ball.transform.position;
	        Vector3 posWave = this.gameObject.transform.position;

            float distance = Vector2.Distance(posBall, posWave);
	        if (distance <= Range)
	        {
                Rigidbody2D rgdBall = Ball.GetComponent<Rigidbody2D>();
                Vector3 forceVector = posBall - posWave;
                // Falloff from 1 at distance 0 to 0 at Range, e.g. distance 2 of Range 4 gives
                // 0.5; the clamp is only reached at exactly Range since farther balls are skipped.
                float hitpercent = 1f - forceVector.magnitude/Range;
                if (hitpercent <= 0f)
                {
                    hitpercent = 0f;
                }
                rgdBall.AddForce(forceVector.normalized * Force * hitpercent);
	        }
	        // Cleared whether or not the ball was in range, so one press is one pulse.
	        IsActive = false;
        }
    }

    public void Activate()
    {
        IsActive = true;
    }


    public float GetAngleDirection(Vector2 from, Vector2 to)
    {
        float dx = to.x - from.x;
        float dy = to.y - from.y;
        
        float angle = Mathf.Atan(dy / dx) * 180 / Mathf.PI;
        if (dx < 0) angle += 180;
        if (angle < 0) angle += 360;
        return angle;
    }
}
