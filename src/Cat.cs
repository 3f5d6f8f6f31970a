/*
 * Controls the player cat, which rests on Figure objects and jumps between them with up to two
 * jumps. It starts frozen with zero gravity and shows the tap prompt. The first call to
 * `JumpLeft`, `JumpRight` or `MagnetStar` releases it. Landing on a figure parents the cat to that
 * figure, saves its local pose, resets `jumpCount` to 2 and sets state Start; while `grounded`,
 * `Movement` pins the cat to that pose each frame. A jump calls `PrepareToJump`, which unparents
 * the cat, restores gravity and makes its collider a trigger so it can leave the figure.
 * `DisableTrigger` turns the collider solid again once no Figure is nearby.
 */
using System;
using UnityEngine;

public class Cat : MonoBehaviour
{
    [SerializeField] private GameObject mySprite;
    [SerializeField] private Vector3 velocity;
    [SerializeField] private TrailRenderer tail;
    /// <summary>
    /// Vertical force added to the rigidbody on each jump; `sideForce` gives the horizontal push,
    /// negative for left.
    /// </summary>
    public float jumpForce = 1000; // Forca de pulo
    public float sideForce = 400; // Forca de pulo lateral
    public float gravityScaleMax = 4; 
    bool freeze = true; 

    [SerializeField] private ParticleSystem jumpParticles;

    [SerializeField] private GameObject tapScreen;

    [SerializeField] private GameObject effect;

    [SerializeField] private GameObject effectDie;

    public Rigidbody2D myRB;
    public CatState catState;

    /// <summary>
    /// Jumps left before the cat must touch a figure again. Landing, `ResetCat` and `Respawn` set
    /// it to 2, and each jump lowers it by one.
    /// </summary>
    private int jumpCount;
    private bool grounded;

    /// <summary>
    /// Local position and rotation relative to the figure the cat is parented to. They are saved on
    /// landing and reapplied every frame so the cat moves with that figure.
    /// </summary>
    private Vector3 lastPos;
    private Vector3 startPos;
    private Quaternion lastRot;
    private GameObject lastFigure;
    private Animator animator;
    private Collider2D collider2d;

    public GameObject magnetEffect;

    /// <summary>
    /// Velocity from the end of the last `Update`. `OnCollisionStay2D` puts it back so contact with
    /// the figure just left does not stop the cat.
    /// </summary>
    Vector3 speedPlayer = Vector3.zero;

    private float timelastFigure;

    // Start is called before the first frame update
    void Start()
    {
        startPos = transform.position;
        myRB = GetComponent<Rigidbody2D>();

        animator = GetComponentInChildren<Animator>();

        tapScreen.SetActive(true);
        
        myRB.gravityScale = 0;

        collider2d = GetComponentInChildren<Collider2D>();

        // Found by child name. If no child "xiqu" exists, `Find` returns null and reading
        // `.gameObject` throws a NullReferenceException.
        magnetEffect = transform.Find("xiqu").gameObject;
    }

    public bool Freeze => freeze;

    private void Update()
    {
        // Velocity in the cat's local space, kept in a serialized field for viewing in the
        // inspector.
        velocity = transform.InverseTransformDirection(myRB.velocity);

        Movement();
        speedPlayer = myRB.velocity;
    }

    private void Movement()
    {
        // Runs first so the collider can turn solid again before this frame's jump input is
        // handled.
        DisableTrigger();
        
        // With both jumps used, the tail and glow go back to white until the cat lands again.
        if (jumpCount == 0)
        {
            tail.material.color = Color.white;
            SetPlayColor(Color.white);
        }

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            JumpLeft();
        }

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            JumpRight();
        }

        // The cat is a child of the figure, so rewriting its local pose keeps it fixed to the
        // figure even while the figure moves or rotates.
        if (grounded)
        {
            transform.localPosition = lastPos;
            transform.localRotation = lastRot;
        }
        else
        {
            // Changing to JumpDown once the cat starts falling means the "jumpdown" trigger fires
            // only once per jump.
            if (catState == CatState.Jump1 || catState == CatState.Jump2)
            {
                if (myRB.velocity.y < 0)
                {
                    catState = CatState.JumpDown;
                    animator.SetTrigger("jumpdown");
                }
            }

            // In the air, the cat's up axis points along its velocity.
            Quaternion rot = Quaternion.FromToRotation(Vector3.up, myRB.velocity);
            transform.localRotation = rot;
        }
    }

    private void PrepareToJump()
    {
        // Detaching first lets the cat move freely of the figure it stood on.
        transform.parent = null;

        if (lastFigure != null)
        {
            timelastFigure = 0;
            collider2d.isTrigger = true;
            // A jump from a figure with no `figureProp`, using the first jump, makes the current
            // position the respawn point for `Respawn`.
            if (jumpCount == 2 && lastFigure.GetComponent<Figure>().figureProp == null)
            {
                startPos = transform.position;
            }
        }
        
        grounded = false;

        myRB.gravityScale = gravityScaleMax;

        transform.localRotation = Quaternion.identity;

        // A value of 2 means this is the jump off a figure (Jump1). Otherwise it is the mid-air
        // second jump (Jump2). That jump also clears `lastFigure`, so `OnCollisionStay2D` stops
        // treating the old figure as pass-through.
        if (jumpCount == 2)
        {
            animator.SetTrigger("jump1");
            catState = CatState.Jump1;
        }
        else
        {
            animator.SetTrigger("jump1");
            catState = CatState.Jump2;
            lastFigure = null;
        }
        FindObjectOfType<SoundPlayer>().PlaySound("jump");
        jumpParticles.Play();
        // Velocity is zeroed before the caller adds force, so every jump gets the same push
        // whatever the cat was doing before.
        myRB.velocity = Vector2.zero;
        FindObjectOfType<GameManager>().stepnumber++;
    }

    public void ResetCat()
    {
        // This acts only while the cat rests on a figure whose name contains "Prop_bomb". It then
        // drops the cat as if it had just jumped: trigger collider, gravity on, facing left, and
        // both jumps available.
        if (lastFigure != null && lastFigure.name.Contains("Prop_bomb") && catState == CatState.Start)
        {
            transform.parent = null;
            lastFigure = null;
            collider2d.isTrigger = true;
            grounded = false;
            myRB.gravityScale = gravityScaleMax;
            transform.localRotation = Quaternion.identity;
            catState = CatState.Jump1;
            myRB.velocity = Vector2.zero;
            transform.localScale = new Vector3(-1, 1, 1);
            jumpCount = 2;
        }
    }

    private void SetPlayColor(Color color)
    {
        // Tints every particle system under the cat and the sprite of the "light" child under
        // `mySprite`.
        ParticleSystem[] particleSystems = transform.GetComponentsInChildren<ParticleSystem>();
        foreach (var particles in particleSystems)
        {
            particles.startColor = color;
        }

        mySprite.transform.Find("light").GetComponent<SpriteRenderer>().color = color;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Contacts are ignored while Idle and with Star-tagged objects.
        if(catState == CatState.Idle)
            return;
        if (collision.gameObject.tag == "Star")
            return;

        if (collision.gameObject.tag == "Figure")
        {
            animator.SetTrigger("ballwait");
            SetPlayColor(collision.gameObject.GetComponent<Figure>().FigureColor);
            tail.material.color = collision.gameObject.GetComponent<Figure>().FigureColor;
            grounded = true;
            myRB.gravityScale = 0;
            // The cat's up axis is turned to the first contact normal, so it stands perpendicular
            // to the figure's surface where it touched.
            ContactPoint2D contact = collision.contacts[0];
            Quaternion rot = Quaternion.FromToRotation(Vector3.up, contact.normal);
            transform.rotation = rot;

            gameObject.transform.SetParent(collision.gameObject.transform);

            lastPos = transform.localPosition;
            lastRot = transform.localRotation;

            lastFigure = collision.gameObject;
            jumpCount = 2;
            catState = CatState.Start;

            GameObject eff = Instantiate(effect);
            eff.transform.position = transform.position;
            Destroy(eff, 3);
        }
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Star")
            return;

        // Lanca no ar
        if (lastFigure != null && lastFigure == collision.gameObject)
        {
            collider2d.isTrigger = true;
            myRB.velocity = speedPlayer;
            return;
        }

        // After both jumps are used, a cat resting against a "Prop_wu" object lands on it with the
        // same steps as `OnCollisionEnter2D`.
        if (collision.gameObject.name.Contains("Prop_wu") && jumpCount == 0) //可以乱跳
        {
            animator.SetTrigger("ballwait");
            SetPlayColor(collision.gameObject.GetComponent<Figure>().FigureColor);
            tail.material.color = collision.gameObject.GetComponent<Figure>().FigureColor;
            grounded = true;
            myRB.gravityScale = 0;
            ContactPoint2D contact = collision.contacts[0];
            Quaternion rot = Quaternion.FromToRotation(Vector3.up, contact.normal);
            transform.rotation = rot;

            gameObject.transform.SetParent(collision.gameObject.transform);

            lastPos = transform.localPosition;
            lastRot = transform.localRotation;

            lastFigure = collision.gameObject;
            jumpCount = 2;
            catState = CatState.Start;

            GameObject eff = Instantiate(effect);
            eff.transform.position = transform.position;
            Destroy(eff, 3);
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Star")
            return;
        if (collision.gameObject.name == "light") // 碰到了萌宠的灯光
            return;

        if (collision.gameObject.name.Contains("Prop_wu"))
        {
            return;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Star")
            return;
        if (collision.gameObject.name == "light")
            return;
    }

    /// <summary>
    /// 근처에 Figure 태그의 물체가 없으면 트리거를 비활성화하는 함수
    /// </summary>
    private void DisableTrigger()
    {
        // If the 0.7-radius cast hits no Figure-tagged collider, the trigger flag is cleared. The
        // collider stays a trigger while any figure is still within reach.
        float radius = 0.7f;
        RaycastHit2D[] hit = Physics2D.CircleCastAll(transform.position, radius, Vector3.zero);
        bool result = false;

        for (int i = 0; i < hit.Length; i++)
        {
            if (hit[i].collider.gameObject.tag == "Figure")
            {
                result = true;
                break;
            }
        }

        if (!result)
        {
            collider2d.isTrigger = false;
        }
    }

    public void JumpLeft()
    {
        // The first jump call unfreezes the cat: gravity goes to 4, the tap prompt is hidden and
        // the state becomes JumpDown. The jump below still runs in the same call if jumps remain.
        if (freeze)
        {
            myRB.gravityScale = 4;
            freeze = false;
            tapScreen.SetActive(false);
            catState = CatState.JumpDown;
            animator.SetTrigger("jumpdown");
        }

        if (jumpCount > 0 && !FindObjectOfType<GameManager>().playerWon)
        {
            bool isHigher = false;
            // When standing on a "Prop_wu", a line cast one unit to the left checks the second hit
            // at index 1. If that hit is another "Prop_wu", the call returns without jumping and
            // without using a jump.
            if (lastFigure != null && lastFigure.gameObject.name.Contains("Prop_wu"))
            {
                
                 Debug.DrawLine(transform.position, transform.position + new Vector3(-1, 0, 0));
                 var hit = Physics2D.LinecastAll(transform.position, transform.position + new Vector3(-1, 0, 0));
                 if (hit.Length > 1 && hit[1].transform.gameObject.name.Contains("Prop_wu"))
                 {
                    return;
                 }

                // A "Prop_wu" found one unit above sets `isHigher`. The cat then gets no force and
                // falls from rest under the restored gravity, but a jump is still used.
                var hitup = Physics2D.LinecastAll(transform.position, transform.position + new Vector3(0, 1, 0));
                if (hitup.Length > 1 && hitup[1].transform.gameObject.name.Contains("Prop_wu"))
                {
                    isHigher = true;
                }
            }

            PrepareToJump();
            // A negative x scale mirrors the cat to face left; `JumpRight` sets it back to 1.
            transform.localScale = new Vector3(-1, 1, 1);
            if(isHigher)
                myRB.AddForce(new Vector2(0, 0));
            else
                myRB.AddForce(new Vector2(-sideForce, jumpForce));
            jumpCount--;
        }
    }

    public void JumpRight()
    {
        if (freeze)
        {
            myRB.gravityScale = 4;
            freeze = false;
            tapScreen.SetActive(false);
            catState = CatState.JumpDown;
            animator.SetTrigger("jumpdown");
        }

        if (jumpCount > 0 && !FindObjectOfType<GameManager>().playerWon)
        {
            bool isHigher = false;
            if (lastFigure != null && lastFigure.gameObject.name.Contains("Prop_wu"))
            {
                Debug.DrawLine(transform.position, transform.position + new Vector3(1, 1, 0));
                // This mirrors `JumpLeft`, casting to the right.
                var hit = Physics2D.LinecastAll(transform.position, transform.position + new Vector3(1, 0, 0));
                if (hit.Length > 1 && hit[1].transform.gameObject.name.Contains("Prop_wu"))
                {
                    return;
                }
                var hitup = Physics2D.LinecastAll(transform.position, transform.position + new Vector3(0, 1, 0));
                
                if (hitup.Length > 1 && hitup[1].transform.gameObject.name.Contains("Prop_wu"))
                {
                    isHigher = true;
                }
            }

            PrepareToJump();
            transform.localScale = new Vector3(1, 1, 1);
            if (isHigher)
                myRB.AddForce(new Vector2(0, 0));
            else
                myRB.AddForce(new Vector2(sideForce, jumpForce));
            jumpCount--;
        }
    }
    public void MagnetStar()
    {
        // Shows the magnet effect and unfreezes the cat the same way a first jump does, but adds
        // no force and uses no jump.
        magnetEffect.SetActive(true);

        if (freeze)
        {
            myRB.gravityScale = 4;
            freeze = false;
            tapScreen.SetActive(false);
            catState = CatState.JumpDown;
            animator.SetTrigger("jumpdown");
        }
    }
    
    //重试
    public void Respawn()
    {
        // Returns the cat to the last saved `startPos` with no motion and zero gravity, so it
        // hangs still with both jumps ready. Its parent is not changed here.
        transform.position = startPos;
        myRB.velocity = Vector2.zero;
        jumpCount = 2;
        myRB.gravityScale = 0;
        catState = CatState.JumpDown;
        tail.material.color = Color.white;
        SetPlayColor(Color.white);
    }

    public void PlayDie()
    {
        // Hides the cat and spawns the death effect where it was, removing the effect after 3
        // seconds.
        gameObject.SetActive(false);
        GameObject eff = Instantiate(effectDie);
        eff.transform.position = transform.position;
        Destroy(eff, 3);
    }
}
