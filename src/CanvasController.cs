/*
 * Drives the game's screen flow and on-screen readouts from a single component on the canvas.
 * Start sets up the main menu and hides the player. The button methods then start a round in one
 * of the three modes, end it, or abort it with a double press. While a round runs, Update advances
 * or counts down the clock and refreshes the points and hold-charge displays from the player's
 * getters. EndGame freezes the final score, and ConfirmName hands it with the entered name to
 * PlayerPrefsController before showing that mode's scoreboard.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;


//Script, das alle in der Canvas liegenden Informationen steuert (U.a. Punkteanzeige, ...)
//Also die einzige richtig wichtige Komponente in der gesamten Szene
public class CanvasController : MonoBehaviour
{
    //Referenz auf die Spielerkugel
    private PlayerController player;

    /// <summary>
    /// Found in Awake and used to turn every star back on at the start of each round.
    /// </summary>
    private StarActivator starActivator;


    [Header("Gameplay UI")]

    [SerializeField] //Anzeige für die Punkte
    private TextMeshProUGUI pointsText;

    private const string POINTS_SUFFIX = " Punkte";

    [SerializeField] //Anzeige für die Zeit und Counter für die Zeit des Levels
    private TextMeshProUGUI timeText;
    /// <summary>
    /// Seconds shown on the clock: elapsed time in the endless mode, remaining time in the timed
    /// modes.
    /// </summary>
    private float time;

    [SerializeField] //Anzeige für den Hold-Timer
    private TextMeshProUGUI holdText;
    /// <summary>
    /// Set by StartPlaying(int) and read by EndGame and ConfirmName to pick the bonus formula and
    /// the scoreboard.
    /// </summary>
    private Mode currentPlayMode;



    [Header("Menus")]

    [SerializeField] //Hauptmenu
    private GameObject menu;

    [SerializeField] //Startmenüpunkte
    private GameObject startButtons;

    [SerializeField] //Scoreboard
    private GameObject scoreboard;
    [SerializeField] //Namenseingabe bei Spielende
    private GameObject nameInput;
    [SerializeField]
    private TMP_InputField nameInputField;

    [SerializeField] //Scoreboardliste
    private TextMeshProUGUI scoreboardText;





    [Header("Debugging")]

    [SerializeField]
    private bool debugPlay;

    [SerializeField] //Gibt an, ob gerade gespielt wird oder nicht.
    private bool gamePlaying;

    /// <summary>
    /// True in the timed modes, where Update counts down and ends the round at zero; false in the
    /// endless mode, where it counts up.
    /// </summary>
    private bool countdown;

    /// <summary>
    /// Score and time frozen by EndGame so they can still be saved when ConfirmName is pressed
    /// later; ConfirmName clears both after saving.
    /// </summary>
    private int finalPoints;
    private float finalTime;


    /// <summary>
    /// With debugPlay, a round starts at once without menus and counts up, because countdown keeps
    /// its default false. Otherwise the game opens on the start buttons with the player hidden.
    /// This runs after Awake, so the player has already been found while still active;
    /// FindObjectOfType skips inactive objects.
    /// </summary>
    void Start()
    {
        if (debugPlay)
        {
            gamePlaying = true;
            menu.SetActive(false);
            return;
        }


        time = 0;
        gamePlaying = false;

        //Holdbar excluden
        holdText.gameObject.transform.parent.gameObject.SetActive(false);

        //Spielerkugel excluden
        player.gameObject.SetActive(false);

        //Menu setzen
        menu.SetActive(true);
        startButtons.SetActive(true);
        scoreboard.SetActive(false);
        nameInput.SetActive(false);
    }
    /// <summary>
    /// The lookups happen here, before Start deactivates the player, because FindObjectOfType does
    /// not return inactive objects.
    /// </summary>
    void Awake()
    {
        player = FindObjectOfType<PlayerController>();
        starActivator = FindObjectOfType<StarActivator>();
    }

    // Update is called once per frame
    void Update()
    {
        // Only a running round updates the clock and readouts. The clock is formatted as whole
        // minutes, then seconds with one decimal: 75.3 s shows as "01:15.3".
        if (gamePlaying)
        {
            //Zeit mitzählen bzw rückwärts zählen
            if (countdown)
            {
                //Rückwärts zählen
                time -= Time.deltaTime;

                //Gewonnen!
                if (time <= 0f)
                {
                    // In timed modes, reaching zero ends the round through the same path as
                    // reaching the finish. The clock stops at zero, not below it.
                    time = 0f;
                    EndGame();
                }
            }

            else
            {
                //Hoch zählen
                time += Time.deltaTime;
            }
            //Zeit anzeigen
            timeText.text = string.Format("{0:D2}:{1:F1}", Mathf.FloorToInt(time / 60f), time % 60f);


            UpdatePointsText();

            UpdateHoldText();
        }
    }

    private void UpdatePointsText()
    {
        // Pads the score to five digits, so 345 points show as "00345 Punkte".
        string points = string.Format("{0:D5}", player.GetPlayerPoints());

        //Punkte anzeigen
        pointsText.text = points + POINTS_SUFFIX;
    }

    //Zeigt den Prozentsatz für den Hold des Spielers auf dem Bildschirm an
    private void UpdateHoldText()
    {
        int holdPercent = player.GetJumpHoldPercentage();

        // The hold bar's parent panel is shown only while the jump key is held, since the player
        // reports 0 when not charging.
        if (holdPercent > 0)
        {
            holdText.gameObject.transform.parent.gameObject.SetActive(true);
            holdText.text = string.Format("{0:D2} %", holdPercent);
        }
        else
        {
            holdText.gameObject.transform.parent.gameObject.SetActive(false);
        }
    }

    #region Knopf-Methoden

    //Methoden für die verschiedenen Knöpfe



    public void StartPlaying(int mode)
    {
        // The int comes from a UI button: 0 gives a 60 s countdown, 1 a 120 s countdown, and any
        // other value the endless mode.
        switch ((Mode)mode)
        {
            case Mode.SHORT:
                StartPlaying(true, 60f);
                currentPlayMode = Mode.SHORT;
                break;
            case Mode.LONG:
                StartPlaying(true, 120f);
                currentPlayMode = Mode.LONG;
                break;
            default:
                StartPlaying(false);
                currentPlayMode = Mode.INF;
                break;
        }

    }

    /// <summary>
    /// The start position is fixed, and ResetPlayer clears the height record and star bonus, so
    /// every round scores from scratch.
    /// </summary>
    private void StartPlaying(bool countdown, float time = 0)
    {
        this.countdown = countdown;
        if (countdown)
        {
            this.time = time;
        }
        else
        {
            this.time = 0f;
        }

        //Spiel starten
        gamePlaying = true;

        //Spieler starten
        player.gameObject.transform.position = new Vector3(1.5f, 0.01f);
        player.gameObject.SetActive(true);
        player.ResetPlayer();

        //Sterne aktivieren
        starActivator.ActivateStars();

        //Menus setzen
        menu.SetActive(false);
    }

    public void ShowScoreBoard(int mode)
    {
        Debug.Log("Showing board for " + mode);

        //Menüeinstellungne
        startButtons.SetActive(false);
        nameInput.SetActive(false);
        scoreboard.SetActive(true);

        // Maps 0 to SHORT, 1 to LONG and anything else to INF, which matches the enum's int
        // values.
        scoreboardText.text = PlayerPrefsController.GetScoreboardString(mode == 0 ? Mode.SHORT : mode == 1 ? Mode.LONG : Mode.INF);


    }




    //Methode zum Schließen des Spiels
    public void Quit()
    {
        Application.Quit();
    }

    //Methode für das Gewinnen des Spiels:
    public void EndGame()
    {
        //Spieler deaktivieren
        gamePlaying = false;

        // Endless mode adds 1000 points per started half minute saved below two minutes. At 45 s,
        // 4 − 1.5 = 2.5 truncates to 2, giving 2000 bonus. From 120 s on, the bonus is 0. Timed
        // modes add 25 points per remaining second, so finishing with 30 s left adds 750.
        finalPoints = player.GetPlayerPoints();
        if (currentPlayMode == Mode.INF)
        {
            finalTime = time;
            finalPoints += (int)Mathf.Max(0, 4f - finalTime / 30f) * 1000;
        }
        else
        {
            finalTime = 0f;
            finalPoints += (int)(25 * time);
        }

        player.gameObject.SetActive(false);

        //Namensmenü anzeigen
        menu.SetActive(true);
        nameInput.SetActive(true);
        startButtons.SetActive(false);
        scoreboard.SetActive(false);
    }

    /// <summary>
    /// Time of the previous abort press; −1 makes sure the very first press only arms the double
    /// press.
    /// </summary>
    float lastPressedTry = -1f;

    //Spiel versuch abbrechen und in das Hauptmenü zurückkehren - doppelpress
    public void AbortTry()
    {
        // Two presses within 0.5 s are needed. A single press only records its time, so an
        // accidental tap does not end the round.
        if (Time.time - lastPressedTry < 0.5f)
        {
            //Spieler deaktivieren
            gamePlaying = false;


            player.gameObject.SetActive(false);

            //Hauptmenü anzeigen
            menu.SetActive(true);
            startButtons.SetActive(true);
            nameInput.SetActive(false);
            scoreboard.SetActive(false);
            lastPressedTry = -1f;
        }
        else
        {
            lastPressedTry = Time.time;
        }

    }

    //Finalen Score speichern und ins Startmenü gehen
    public void ConfirmName()
    {
        // An empty name keeps the name input open and saves nothing.
        if (nameInputField.text == "")
        {
            return;
        }

        //Punkte für die aktuelle Session hinzufügen
        PlayerPrefsController.NewScore(this.currentPlayMode, nameInputField.text, finalPoints, finalTime);
        finalPoints = 0;
        finalTime = 0f;

        //Punkteboard anzeigen
        ShowScoreBoard((int)currentPlayMode);
    }


    //Alle Scoreboards reseten

    float lastPressed = -1f;
    /// <summary>
    /// Same 0.5 s double-press guard as AbortTry, with its own timestamp, before every saved score
    /// is wiped.
    /// </summary>
    public void ResetScores()
    {
        if (Time.time - lastPressed < 0.5f)
        {
            //Scoreboards löschen
            PlayerPrefsController.ResetScoreboards();

            //Doppelklick-Timer zurücksetzen
            lastPressed = -1f;
        }
        else
        {
            lastPressed = Time.time;
        }
    }

    #endregion

}
