/*
 * Turns Input System actions into the player ball's charged jumps and records how high it climbed
 * and which stars it collected. Holding Jump stores a start time, and Update tints the ball by how
 * long it has been held. Releasing applies a force whose direction comes from the last Move input
 * and whose strength comes from holdCurve at the held time. Collisions and a stuck timer decide
 * when the ball counts as landed again, and only then can it jump. CanvasController polls the hold
 * percentage and points each frame, resets the player at round start, and is told by trigger
 * contact with the finish.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using System;

/// <summary>
/// Controller, der für den Spieler angehängt wird
/// Steuert das Bewegen, Springen und andere Dinge
/// </summary>
public class PlayerController : MonoBehaviour
{
    #region Constants

    const int LEFT = 0;
    const int RIGHT = 1;
    const int UP = 2;
    const float VELOCITY_EPS = 0.01f;

    #endregion

    #region PRIVATE MEMBERS

    //InputSystem Outputs
    private JumpJump controls;

    private Rigidbody2D rb;
    private SpriteRenderer sr;

    [Header("Controller variables")]

    [SerializeField] //Wie stark wird die Aufladung im Sprung genutzt
    private float speed = 1000;

    [SerializeField] //Maximale Sprungaufladezeit
    private float maxHold = 3f;
    [SerializeField, Range(0f, 1f)] //Winkel, in welchen der Spieler springt, relativ zum Boden
    private float anglePercent = 0.5f;

    [SerializeField] //Speed-Wert für Richtung Sprung in der Luft
    private float airSpeed = 500;
    [SerializeField] //Kurve, welche angibt, wie viel Power der Spielersprung hat mit der Sprungaufladezeit (also auch zeigt, ob der Drück haltbar ist)
    private AnimationCurve holdCurve;

    [SerializeField] //Gibt an, ob die Kugel in der Luft ist.
    private bool inAir;
    [SerializeField] //Gibt an, ob die Kugel mit dem Richtungsknopf die Richtung ändern kann oder nicht.
    private bool airControll;

    [Header("Colors")]
    [SerializeField] //Startfarbe des Spielers
    private Color startColor;

    [SerializeField] //Hold-color am ende des Drückens
    private Color fullyPressedColor;



    [Header("Direction Markers")]
    [SerializeField]
    private GameObject topIndicator;
    [SerializeField]
    private GameObject leftIndicator;
    [SerializeField]
    private GameObject rightIndicator;


    private float stuckTimer;       //Für den Fall das der Spieler wegen der Endmarkierung stecken bleibt. Nach einer kurzen Zeit soll hier das inAir auf True gesetzt werden.
    /// <summary>
    /// One of LEFT, RIGHT or UP. It is set by Move input and read when a jump is released.
    /// </summary>
    private int currentDirection;
    /// <summary>
    /// Time.time at which Jump was pressed. 0 means no charge is in progress, and
    /// GetJumpHoldPercentage and the Update tint rely on that.
    /// </summary>
    private float startTime;

    /// <summary>
    /// Highest y position reached this round, raised every frame in Update; it feeds
    /// GetPlayerPoints.
    /// </summary>
    private float maxHight;
    /// <summary>
    /// Sum of the points of the stars collected this round.
    /// </summary>
    private int additionalPoints;
    #endregion


    #region Default MonoBehaiviour methods 
    void Awake()
    {
        //Alle Controller initalisieren
        controls = new JumpJump();

        // Move is handled on both performed and canceled, so releasing the stick delivers a zero
        // vector. That stops air movement but keeps the last direction.
        controls.Player.Move.performed += ctx => Movement(ctx.ReadValue<Vector2>());
        controls.Player.Move.canceled += ctx => Movement(ctx.ReadValue<Vector2>());

        // Press and release map to Jumping(true) and Jumping(false), which start and fire a
        // charge.
        controls.Player.Jump.performed += context => Jumping(true);
        controls.Player.Jump.canceled += context => Jumping(false);
    }


    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        sr = GetComponent<SpriteRenderer>();
        ResetPlayer();
    }

    /// <summary>
    /// Called from Start and by CanvasController each round. It resets direction to right with its
    /// marker, and clears height and star points. It does not touch velocity or inAir.
    /// </summary>
    public void ResetPlayer()
    {
        currentDirection = RIGHT; //Default Direction
        topIndicator.SetActive(false);
        leftIndicator.SetActive(false);
        rightIndicator.SetActive(true);
        maxHight = 0f;
        additionalPoints = 0;
    }

    // Update is called once per frame
    void Update()
    {
        //Color für den Spieler sobald die Sprungtaste gedrück wird
        if (startTime > 0f)
        {
            // The charge fraction saturates 0.25 s before maxHold. With maxHold 3, holding for
            // 1.375 s gives 1.375 / 2.75 = 0.5.
            float percent = Mathf.Max(0, Mathf.Min(maxHold - 0.25f, Time.time - startTime)) / (maxHold - 0.25f);

            var color = new Color();

            // The tint rises from startColor toward startColor plus fullyPressedColor up to half
            // charge, then fades the startColor share out until only fullyPressedColor is left at
            // full charge. Both branches give the same color at 0.5.
            if (percent <= 0.5f)
            {
                color = startColor + 2f * percent * fullyPressedColor;
            }
            else
            {
                color = fullyPressedColor + (1f - 2f * (percent - 0.5f)) * startColor;
            }
            color.a = 1f; //Kugel soll nicht deurchsichtig sein
            sr.color = color;
        }


        //Überprüfen, ob spieler stecken bleibt und counter setzen und evntl inAir auf false setzen
        if (inAir && rb.velocity.y <= VELOCITY_EPS)
        {
            // While airborne and not rising, time accumulates. After 5 s the ball counts as landed
            // so it can jump again. The timer is cleared only by the next jump.
            stuckTimer += Time.deltaTime;

            if (stuckTimer >= 5f)
            {
                inAir = false;
            }
        }

        // Score height is the best y position ever reached this round, so falling back down loses
        // no points.
        maxHight = Mathf.Max(maxHight, gameObject.transform.position.y);
    }

    private void OnEnable()
    {
        // The action map is enabled only while the player object is active, so a hidden player
        // between rounds ignores input.
        controls.Player.Enable();
    }
    private void OnDisable()
    {
        controls.Player.Disable();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        //Der kollidierende Gegenstand ist entweder die Wand oder der Boden auf 0er Höhe, also weder ein Gegner
        //noch etwas anderes was am Ende dann hinzugefügt wird 
        airControll = false;

        // Only a contact with almost no vertical speed counts as landing. A hit while still rising
        // or falling leaves inAir set, and the stuck timer covers that case.
        if (Mathf.Abs(rb.velocity.y) <= VELOCITY_EPS) //so gross dass animationskurve noch erlaubt
        {
            rb.velocity = Vector2.zero;
            inAir = false;
        }

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        //Kollision mit den Sternen
        StarScript asStar;
        // A star adds its own points value and is deactivated, so it cannot be collected twice
        // until StarActivator reactivates it.
        if ((asStar = collision.gameObject.GetComponent<StarScript>()) != null)
        {
            additionalPoints += asStar.points;
            asStar.gameObject.SetActive(false);
        }
        //Kollision mit dem Ziel soll denn das Spiel beenden
        else if (collision.gameObject.CompareTag("Finish"))
        {
            // Reaching an object tagged "Finish" ends the round through the canvas, the same as
            // the timer running out.
            Debug.Log("Gewonnen!");
            FindObjectOfType<CanvasController>().EndGame();
        }
    }
    #endregion


    #region Player Control Methods
    //Bewegen von array aus raus nehmen
    private void Movement(Vector2 inputVector)
    {
        //Der Spieler kann sich in der Luft nach links bzw rechts bwegen
        if (inAir && airControll && rb.velocity.y < 0f)
        {
            // Air steering applies only after an upward jump, which sets airControll, and only
            // while falling. Horizontal speed is zeroed first, so each input replaces the drift
            // instead of adding to it.
            rb.velocity = new Vector2(0, rb.velocity.y);
            rb.AddForce(new Vector2(inputVector.x * airSpeed, 0));

        }

        // Horizontal input takes priority over up. A diagonal up-right therefore selects RIGHT,
        // and exactly one direction marker stays visible.
        if (inputVector.x < 0f)
        {
            currentDirection = LEFT;
            topIndicator.SetActive(false);
            leftIndicator.SetActive(true);
            rightIndicator.SetActive(false);
        }
        else if (inputVector.x > 0f)
        {
            currentDirection = RIGHT;
            topIndicator.SetActive(false);
            leftIndicator.SetActive(false);
            rightIndicator.SetActive(true);
        }
        else if (inputVector.y > 0f)
        {
            currentDirection = UP;
            topIndicator.SetActive(true);
            leftIndicator.SetActive(false);
            rightIndicator.SetActive(false);
        }
    }


    //Springen
    private void Jumping(bool starting)
    {
        // Kann nicht springen, wenn man in der Luft ist
        // Falls der Spieler gerade nicht in der Luft is aber der Knopf losgelassen wird, dann soll nichts passieren
        if (inAir || (!starting && startTime == 0f))
        {
            // Ignores presses while airborne, and releases with no charge pending, recognised by
            // startTime being 0.
            return;
        }

        //Zeit ablesen wenn er anfängt den Knopf zu halten
        if (starting)
        {
            startTime = Time.time;
        }

        //Sprung eingeben wenn der Spieler den Knopf nicht mehr hält
        else
        {
            //Spieler Stile wieder auf original sprite färben
            sr.color = startColor;

            float endTime = Time.time;

            Vector2 direction;

            #region Entscheidung der Sprungrichtung

            // The diagonal splits the unit budget between the axes: anglePercent 0.5 gives (±0.5,
            // 0.5), and 0.8 gives a flatter (±0.8, 0.2). A straight-up jump uses 0.66 and alone
            // enables air steering.
            switch (currentDirection)
            {
                case LEFT:
                    airControll = false;
                    direction = new Vector2(-anglePercent, 1 - anglePercent);
                    break;
                case RIGHT:
                    airControll = false;
                    direction = new Vector2(anglePercent, 1 - anglePercent);
                    break;
                case UP:
                    airControll = true;
                    direction = Vector2.up * 0.66f;
                    break;
                default:
                    Debug.LogWarning("Unknown direction " + currentDirection);
                    return;
            }

            #endregion
            // The held time is capped at maxHold before it goes through holdCurve, so the curve's
            // shape alone decides how strength grows and whether holding too long weakens the
            // jump.
            direction *= holdCurve.Evaluate(Mathf.Min(endTime - startTime, maxHold)) * speed; //Sprungstärke

            // AddForce applies the scaled vector once on release; inAir then blocks further jumps
            // until a landing is detected.
            rb.AddForce(direction);
            inAir = true;
            startTime = 0; //Startzeit zurücksetzen
            stuckTimer = 0f; //Stucktimer zurücksetzen
        }
    }

    #endregion



    //Gibt den Prozentsatz an Punkten zurück, welcher gerade in die Sprungaufladung eingeht
    public int GetJumpHoldPercentage()
    {
        // Returns 0 when no charge is held, which is what hides the hold bar on the canvas.
        if (startTime == 0f)
        {
            return 0;
        }
        else
        {
            // Same fraction as the Update tint, scaled to a whole percent: with maxHold 3, 2.75 s
            // or more reads 100.
            return Mathf.RoundToInt(Mathf.Max(0, Mathf.Min(maxHold - 0.25f, Time.time - startTime)) / (maxHold - 0.25f) * 100f);
        }
    }

    public int GetPlayerPoints()
    {
        // Each hundredth of a unit of height is one point, plus star points. A peak of 3.456 with
        // a 50-point star gives 345 + 50 = 395.
        return Mathf.FloorToInt(100f * maxHight) + additionalPoints;
    }


}
