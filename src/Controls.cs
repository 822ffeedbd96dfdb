/*
 * Drives one player of a two-team arena. Each frame it reads that player's named input axes into
 * the Rigidbody2D velocity, boosts that velocity during a dash, and picks a walk animation from
 * the movement angle. A trigger circle on the same object gathers rival rigidbodies on the player
 * layer. An ultimate press applies its effect to whichever rivals are inside the circle at that
 * moment, and coroutines undo the effect later. Dash hits counted in OnCollisionEnter2D lower the
 * rival's life and can grant a shield or upgrade the ultimate, whose availability (hasUlt) is set
 * by the goal script.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class Controls : MonoBehaviour {
    public GameObject ShockParticles;
    public AudioSource shock;
    /// <summary>
    /// Physics layer index that both the trigger and the collision handlers require before they
    /// treat another object as a player.
    /// </summary>
    public const int LAYERPLAYER = 8;

    public int PlayerLife = 3;
    public float PlayerSpeed = 15f;
    /// <summary>
    /// Multiplier on both stick axes. The value 1 is normal. The thunder ultimate sets a rival's
    /// value to -1, which reverses their controls until its coroutine restores 1.
    /// </summary>
    public int coeffAxis = 1;
    public float Boost = 4f;
    public float rangeUltimate = 3f;
    /// <summary>
    /// Seconds a dash lasts; currentTime adds up frame times until it reaches this value.
    /// </summary>
    public float MaxTimer = 1f;

    public string HorizontalController = "Horizontal_P1";
    public string VerticalController = "Vertical_P1";
    public string WaveController = "Wave_P1";
    public string DashController = "Dash_P1";
    public string UltimateController = "Ultimate_P1";
    public string ShieldController = "Shield_P1";
    public string MainMenuReturn = "Start_P1";

    private Rigidbody2D player;
    private CircleCollider2D UltZone;
    /// <summary>
    /// Rival rigidbodies currently inside the trigger circle, kept up to date by the trigger enter
    /// and exit handlers and read by Ultimate().
    /// </summary>
    private List<Rigidbody2D> ennemyTeam;
    private List<Rigidbody2D> players;

    private Animator _animator;

    public Wave TheWave;
    /// <summary>
    /// Set by the dash button and cleared by Dash() when the timer runs out. While it is set,
    /// velocity is boosted and collisions count as hits.
    /// </summary>
    private bool isActive = false;
    private bool isEarthQuake = false;
    private bool isThunder = false;
    private bool isTsunami = false;
    private bool isTornado = false;
    public AudioSource cri = null;
    public bool hasUlt = false;
    public bool hasUlt_V2 = false;
    public bool hasShield = false;

    private float currentTime = 0;
    private bool isDashed = false;

    public UltimatePool ultimates;
    public enum UltimatePool
    {
        earthQuake = 1,
        thunder = 2,
        tsunami = 3,
        tornado = 4
    }

    private GameObject[] allObjects;
    
    void Start()
    {
        // The object needs a Rigidbody2D and a CircleCollider2D, or Update fails on its first
        // frame. The Animator is optional and only gates the animation code.
        player = GetComponent<Rigidbody2D>();
        UltZone = GetComponent<CircleCollider2D>();
        ennemyTeam = new List<Rigidbody2D>();
        allObjects = GameObject.FindObjectsOfType<GameObject>();
        _animator = GetComponent<Animator>();
    }

    void Update()
    {
        // The trigger circle is the ultimate's reach, so it is resized every frame to follow
        // rangeUltimate, which the upgrade and Ultimate() change.
        UltZone.radius = rangeUltimate;
        // Inputs must run before Dash: Inputs overwrites the velocity from the stick, and Dash
        // then multiplies that fresh value, so the boost never compounds across frames.
        Inputs(player);
        Dash();

        // Re-added every frame because the earthquake coroutine resets a rival's constraints to
        // None, which would otherwise let that rival spin.
        player.constraints |= RigidbodyConstraints2D.FreezeRotation;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Teammates share a tag and are skipped, so only rivals on the player layer are gathered.
        if (player.transform.tag != other.transform.tag && other.gameObject.layer == LAYERPLAYER)
        {
            ennemyTeam.Add(other.GetComponent<Rigidbody2D>());
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        // No tag or layer check is needed here, because removing a rigidbody that was never added
        // leaves the list unchanged.
        ennemyTeam.Remove(other.GetComponent<Rigidbody2D>());
    }

    void Dash()
    {
        var stickVelocity = player.velocity;
        if (isActive)
        {
            // Example: with MaxTimer 1 at 60 frames per second, about 60 frames are multiplied by
            // Boost (4 by default) before the reset branch runs.
            if (currentTime < MaxTimer)
            {
                player.velocity *= Boost;
                currentTime += Time.deltaTime;
                if (isDashed)
                {
                }
            }
            else
            {
                // Read before the boost this frame, so the last frame of a dash leaves the plain
                // stick velocity.
                player.velocity = stickVelocity;
                isDashed = false;
                currentTime = 0;
                isActive = false;
            }
        }
    }

    /// <summary>
    /// Undoes one ultimate effect after the delay. The is* flags are shared by every coroutine, so
    /// each keeps the ones it started with: the first to finish clears the flag for the others.
    /// </summary>
    IEnumerator ExecuteAfterTime(float time, Rigidbody2D ennemy)
    {
        bool earthQuake = isEarthQuake, thunder = isThunder;
        yield return new WaitForSeconds(time);
        if (earthQuake)
        {
            ennemy.constraints = RigidbodyConstraints2D.None;
            isEarthQuake = false;
        }
        else if (thunder)
        {
            ennemy.GetComponent<Controls>().coeffAxis = 1;
            isThunder = false;
        }
        else if (isTsunami)
        {
            isTsunami = false;
        }
        else if (isTornado)
        {
            isTornado = false;
        }
    }

    /// <summary>
    /// The V2 flag wins over the plain one: range 15 and a 2 second effect instead of 3 and 1. Both
    /// flags are cleared afterwards, so one press spends the ultimate and the circle goes back to 3.
    /// </summary>
    void Ultimate(UltimatePool ult)
    {
        float waitOver = 1;
        if(hasUlt_V2){
            rangeUltimate = 15f;
            waitOver = 2;
        } else if(hasUlt){
            rangeUltimate = 3f;
            waitOver = 1;
        }
        // Only rivals inside the circle at this moment are affected. A shielded rival loses its
        // shield instead of taking the effect, so one shield absorbs one ultimate.
        switch (ult)
        {
            case UltimatePool.earthQuake:
                foreach (var ennemy in ennemyTeam)
                {
                    if(!ennemy.GetComponent<Controls>().hasShield){
                        // FreezeAll stops the rival completely. The coroutine later sets None, and
                        // the rival's own Update then re-adds FreezeRotation.
                        ennemy.constraints = RigidbodyConstraints2D.FreezeAll;
                        isEarthQuake = true;
                        StartCoroutine(ExecuteAfterTime(waitOver, ennemy));
                    }else{
                        ennemy.GetComponent<Controls>().hasShield = false;
                    }    
                }
                break;
            case UltimatePool.thunder:
                foreach (var ennemy in ennemyTeam)
                {
                    if(!ennemy.GetComponent<Controls>().hasShield){
                        ennemy.GetComponent<Controls>().coeffAxis = -1;
                        isThunder = true;
                        StartCoroutine(ExecuteAfterTime(waitOver, ennemy));
                    }else{
                        ennemy.GetComponent<Controls>().hasShield = false;
                    }    
                }
                break;
            case UltimatePool.tornado:
                foreach (var ennemy in ennemyTeam)
                {
                    if(!ennemy.GetComponent<Controls>().hasShield){
                        // Tornado and tsunami only set their flag and schedule its clearing;
                        // nothing on the rival is changed here.
                        isTornado = true;
                        StartCoroutine(ExecuteAfterTime(waitOver, ennemy));
                    }else{
                        ennemy.GetComponent<Controls>().hasShield = false;
                    }    
                }
                break;
            case UltimatePool.tsunami:
                foreach (var ennemy in ennemyTeam)
                {
                    if(!ennemy.GetComponent<Controls>().hasShield){
                        isTsunami = true;
                        StartCoroutine(ExecuteAfterTime(waitOver, ennemy));
                    }else{
                        ennemy.GetComponent<Controls>().hasShield = false;
                    }    
                }
                break;
        }

        hasUlt = false;
        hasUlt_V2 = false;
        rangeUltimate = 3f;
    }

    void returnMenu(){
        // Loads the scene at build index 0; the menu's LoadGame goes to index 1.
        SceneManager.LoadScene(0);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (player.transform.tag != collision.transform.tag && collision.gameObject.layer == LAYERPLAYER)
        {
            isDashed = true;
            var ennemy = collision.gameObject.GetComponent<Controls>();
            if (isActive) //Response for when a dash enter into contact
            {
                // The burst is placed at the first contact point, shifted -8 on z, and parented to
                // the rival so it moves with them.
                GameObject particles = GameObject.Instantiate(ShockParticles);
                particles.transform.position = collision.contacts[0].point;
                particles.transform.position += new Vector3(0, 0, -8);
                particles.transform.SetParent(ennemy.transform);
                particles.GetComponent<ParticleSystem>().Play(true);
                Debug.Log("Attaque : " + player.name + " niktamere : " + ennemy.name);
                // Life drops by one for each dash hit: 3, 2, 1, 0. A hit at 0 would give -1, so
                // life wraps to 3 instead. The reward below comes on the hit that reaches 0.
                ennemy.PlayerLife = ennemy.PlayerLife - 1 < 0 ? 3 : ennemy.PlayerLife - 1;
                if (ennemy.PlayerLife == 0)
                {
                    // The attacker is rewarded: with an ultimate ready it upgrades to V2,
                    // otherwise it gains a shield.
                    if(hasUlt){
                        hasUlt_V2 = true;
                        // Widened now, as the rivals are gathered by the trigger before the press.
                        rangeUltimate = 15f;
                    }else{
                        hasShield = true;
                    }
                }
            }
        }

    }

    void Inputs(Rigidbody2D player)
    {
        // Only the press frame starts a dash; Dash() advances the timer.
        if (Input.GetButtonDown(DashController))
        {
            isActive = true;
            if (cri != null)
            {
                cri.Play();
            }
        }
        
        if(Input.GetButtonDown(MainMenuReturn)){
            returnMenu();
        }

        float x;
        
        // On the release frame the axis is forced to 0, so the player stops at once instead of
        // easing out with GetAxis smoothing.
        if (Input.GetButtonUp(HorizontalController)){
            x = 0;
        }
        else{
            x = Input.GetAxis(HorizontalController) * PlayerSpeed * coeffAxis;
        }

        float y;
        
        if (Input.GetButtonUp(VerticalController)){
            y = 0;
        }
        else{
            y = Input.GetAxis(VerticalController) * PlayerSpeed * coeffAxis;
        }
        
        

        if (Input.GetButtonDown(WaveController)){
            TheWave.Activate();
        }

        // hasUlt_V2 can only be set while hasUlt is true, so checking hasUlt alone also covers the
        // V2 case.
        if (Input.GetButtonDown(UltimateController) && hasUlt)
        {
            Ultimate(ultimates);
        }

        if (_animator != null)
        {
            Vector2 direction = new Vector2(x, y);
            Vector2 target = (Vector2)this.gameObject.transform.position + direction;
            // Angle of the movement vector itself, since target is position plus direction. 45 to
            // 135 plays up, 135 to 225 left, 225 to 315 down, and everything else, including exact
            // boundaries such as 45, plays right. Example: x 0 and y 15 give 90, so WalkUp plays.
            float angle = GetAngleDirection(transform.position, target);
            if (direction != new Vector2(0, 0))
            {
                if (angle > 225 && angle < 315)
                {
                    _animator.Play("WalkDown");
                }
                else if (angle > 45 && angle < 135)
                {
                    _animator.Play("WalkUp");
                }
                else if (angle > 135 && angle < 225)
                {
                    _animator.Play("WalkLeft");
                }
                else
                {
                    _animator.Play("WalkRight");
                }
            }
            else
            {
                _animator.Play("Idle");
            }
        }

        // Written unconditionally, so the previous frame's velocity, including any dash boost, is
        // replaced by the stick value.
        player.velocity = new Vector2(x, y);
    }

    /// <summary>
    /// Returns degrees from 0 up to 360, counterclockwise from +x. Atan only covers -90 to 90, so a
    /// negative dx adds 180 and a result still below zero adds 360. Example: dx 1 and dy -1 give
    /// -45, then 315. With dx 0, Atan of the infinite ratio gives 90 or -90, and -90 becomes 270.
    /// </summary>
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
