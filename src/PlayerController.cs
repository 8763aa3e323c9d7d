using System;
using UnityEngine;

/// <summary>
/// The chapter 1-3 player. While canControl it runs with the horizontal axis and jumps (Space or
/// Up arrow) when grounded, through its Rigidbody2D's velocity; the engine's physics moves the body.
///
/// Places are told apart by the other object's tag or name:
///   "Ground"       collision: lands on it (a collision ending on it leaves the ground).
///   "UnknownBrick" collision from below: a knock; it counts in knockCount and shows the brick.
///                  From above it is landed on like ground.
///   "DeadZone"     trigger: dies once (playerDead), until the respawn clears isDead.
///   "AutoZone"     trigger: control is taken and the player walks on by itself (playerIntoAuto).
///   "EndZone"      trigger: the walk stops (playerReachEnd).
/// </summary>
public class PlayerController : MonoBehaviour
{
    public const string TAG_GROUND = "Ground";
    public const string TAG_UNKNOWN_BRICK = "UnknownBrick";
    public const string TAG_DEAD_ZONE = "DeadZone";
    public const string TAG_AUTO_ZONE = "AutoZone";
    public const string TAG_END_ZONE = "EndZone";

    [HideInInspector]
    public Chapter1_3Manager chapterManager;

    public bool canControl;
    public int knockCount;
    public bool isDead;

    public float moveSpeed = 5f;
    public float jumpSpeed = 8f;

    public event Action playerJumped;
    public event Action playerDead;
    public event Action playerIntoAuto;
    public event Action playerReachEnd;

    /// <summary>
    /// The player starts standing on the ground.
    /// </summary>
    bool grounded = true;
    bool everMoved;
    bool inAuto;
    bool reachedEnd;

    Rigidbody2D body;

    void Awake()
    {
        body = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        Vector2 v = body.velocity;

        if (canControl && !isDead)
        {
            float h = Input.GetAxisRaw("Horizontal");
            v.x = h * moveSpeed;
            if (h != 0 && !everMoved)
            {
                everMoved = true;
                if (chapterManager != null)
                    chapterManager.FirstMove();
            }

            if (grounded && (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.UpArrow)))
            {
                v.y = jumpSpeed;
                grounded = false;
                if (playerJumped != null)
                    playerJumped();
            }
        }
        else if (inAuto && !reachedEnd)
        {
            v.x = moveSpeed;
        }

        body.velocity = v;
    }

    static bool Is(GameObject go, string place)
    {
        return go.tag == place || go.name == place;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        GameObject other = collision.gameObject;
        if (Is(other, TAG_UNKNOWN_BRICK) && other.transform.position.y > transform.position.y)
        {
            // Head against the brick: the rise stops and the hidden brick shows.
            knockCount++;
            SpriteRenderer sr = other.GetComponent<SpriteRenderer>();
            if (sr != null)
                sr.enabled = true;
            Vector2 v = body.velocity;
            if (v.y > 0)
                v.y = 0;
            body.velocity = v;
        }
        else if (Is(other, TAG_GROUND) || Is(other, TAG_UNKNOWN_BRICK))
        {
            grounded = true;
            Vector2 v = body.velocity;
            v.y = 0;
            body.velocity = v;
        }
    }

    void OnCollisionExit2D(Collision2D collision)
    {
        if (Is(collision.gameObject, TAG_GROUND) || Is(collision.gameObject, TAG_UNKNOWN_BRICK))
            grounded = false;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        GameObject go = other.gameObject;
        if (Is(go, TAG_DEAD_ZONE))
        {
            if (isDead)
                return;
            isDead = true;
            grounded = false;
            body.velocity = Vector2.zero;
            if (playerDead != null)
                playerDead();
        }
        else if (Is(go, TAG_AUTO_ZONE))
        {
            if (inAuto)
                return;
            inAuto = true;
            canControl = false;
            if (playerIntoAuto != null)
                playerIntoAuto();
        }
        else if (Is(go, TAG_END_ZONE))
        {
            if (reachedEnd)
                return;
            reachedEnd = true;
            Vector2 v = body.velocity;
            v.x = 0;
            body.velocity = v;
            if (playerReachEnd != null)
                playerReachEnd();
        }
    }
}
