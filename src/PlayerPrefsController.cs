/*
 * Keeps one local top-ten list per game mode in Unity PlayerPrefs. Each list is loaded lazily into
 * a static ScoreBoardContainer the first time NewScore or GetScoreboardString asks for it. The
 * container holds parallel arrays of names, scores and times sorted by score, highest first.
 * Inserting a score shifts lower entries down and writes every changed slot straight back to
 * PlayerPrefs. Reset deletes the stored keys and drops the cached lists so the next access reloads
 * them empty.
 */
using UnityEngine;


//PlayerPrefs controller um Punkte zu speichern
public class PlayerPrefsController
{

    //Attribut konstanten um die keys in der Database zu organisieren
    private const string SCORE = "score";
    /// <summary>
    /// Keys are built as "&lt;mode&gt;_&lt;field&gt;_&lt;slot&gt;", for example "long_score_3",
    /// with slots 0 to 9.
    /// </summary>
    private const string TIME = "time";
    private const string NAME = "name";
    private const string SHORT = "short";
    private const string LONG = "long";
    private const string INF = "infinite";

    //Bestenlisten - Tuppel für Spielernamen und Punkte
    private static ScoreBoardContainer shortScoreBoard;
    private static ScoreBoardContainer longScoreBoard;
    private static ScoreBoardContainer infScoreBoard;


    //Neuen Punktestand (+ Name) für jeweiligen Modus speichern
    public static void NewScore(Mode mode, string name, int points, float time = 0f)
    {
        // Each mode's board is created and loaded on first use. Only the endless mode passes a
        // time through to the stored entry.
        switch (mode)
        {
            case Mode.SHORT:
                if (shortScoreBoard == null)
                {
                    shortScoreBoard = new ScoreBoardContainer(Mode.SHORT);
                }
                shortScoreBoard.EnterNewScore(name, points);
                break;
            case Mode.LONG:
                if (longScoreBoard == null)
                {
                    longScoreBoard = new ScoreBoardContainer(Mode.LONG);
                }
                longScoreBoard.EnterNewScore(name, points);
                break;
            case Mode.INF:
                if (infScoreBoard == null)
                {
                    infScoreBoard = new ScoreBoardContainer(Mode.INF);
                }
                infScoreBoard.EnterNewScore(name, points, time);
                break;
        }
    }

    //Gibt einen String zurück, welcher das Scoreboard für den spezifizierten Modus enthält.
    public static string GetScoreboardString(Mode mode)
    {
        // Asking for a board also loads it, so the view reflects PlayerPrefs even before any score
        // was entered this session.
        switch (mode)
        {
            case Mode.SHORT:
                if (shortScoreBoard == null)
                {
                    shortScoreBoard = new ScoreBoardContainer(Mode.SHORT);
                }
                return shortScoreBoard.ToString();
            case Mode.LONG:
                if (longScoreBoard == null)
                {
                    longScoreBoard = new ScoreBoardContainer(Mode.LONG);
                }
                return longScoreBoard.ToString();
            case Mode.INF:
                if (infScoreBoard == null)
                {
                    infScoreBoard = new ScoreBoardContainer(Mode.INF);
                }
                return infScoreBoard.ToString();

            default:
                return "";
        }
    }



    /// <summary>
    /// Deletes the key set for every slot 0 to 9, then clears the caches so the next read rebuilds
    /// the boards from what remains.
    /// </summary>
    public static void ResetScoreboards()
    {
        Debug.Log("Resetting Scores!");
        string[] baseKeys = new string[] { "short_score_", "short_name_", "long_score_", "long_name_", "infinite_score_", "infinite_time_", "infinite_name_" };

        //PlayerPrefs löschen
        for (int i = 0; i < ScoreBoardContainer.boardEntries; i++)
        {
            foreach (string baseKey in baseKeys)
            {
                PlayerPrefs.DeleteKey(baseKey + i);

            }
        }

        //Die ScoreBoards löschen, sodass sie beim nächsten Aufrufen neu generiert werden
        shortScoreBoard = null;
        // Nulling the static fields forces the lazy reload in NewScore and GetScoreboardString.
        longScoreBoard = null;
        infScoreBoard = null;

    }


    //Klasse um Scoreboardelemente zu kapseln
    //Der string muss in der PlayerPrefs mit 0 bis 9 am Ende gespeichert werden
    private class ScoreBoardContainer
    {
        /// <summary>
        /// The three arrays are parallel: index i of each describes the same place, with 0 as the
        /// best.
        /// </summary>
        public string[] names;
        public int[] scores;
        public float[] times;
        public Mode mode;
        /// <summary>
        /// Fixes both the board length and the slot suffixes 0 to 9 used in the PlayerPrefs keys.
        /// </summary>
        public const int boardEntries = 10;

        /// <summary>
        /// Loads the stored entries immediately, so a new container always mirrors PlayerPrefs at
        /// creation.
        /// </summary>
        public ScoreBoardContainer(Mode mode)
        {
            names = new string[boardEntries];
            scores = new int[boardEntries];
            times = new float[boardEntries];
            this.mode = mode;

            LoadScoreBoard(mode);
        }

        private void LoadScoreBoard(Mode mode)
        {
            switch (mode)
            {
                case Mode.SHORT:
                    for (int i = 0; i < boardEntries; i++)
                    {
                        // A missing key reads as 0, and a score of 0 marks the slot as empty,
                        // shown as "???".
                        scores[i] = PlayerPrefs.GetInt(SHORT + "_score_" + i, 0);
                        if (scores[i] == 0)
                        {
                            names[i] = "???";
                        }
                        else
                        {
                            names[i] = PlayerPrefs.GetString(SHORT + "_name_" + i, "Missing Name");
                        }
                        // Timed-mode rows carry the mode length as their time instead of a stored
                        // value.
                        times[i] = 60f;
                    }
                    break;
                case Mode.LONG:
                    for (int i = 0; i < boardEntries; i++)
                    {
                        scores[i] = PlayerPrefs.GetInt(LONG + "_score_" + i, 0);
                        if (scores[i] == 0)
                        {
                            names[i] = "???";
                        }
                        else
                        {
                            names[i] = PlayerPrefs.GetString(LONG + "_name_" + i, "Missing Name");
                        }
                        times[i] = 120f;
                    }
                    break;
                case Mode.INF:
                    for (int i = 0; i < boardEntries; i++)
                    {
                        times[i] = PlayerPrefs.GetFloat(INF + "_time_" + i, 0f);
                        scores[i] = PlayerPrefs.GetInt(INF + "_score_" + i, 0);
                        // Endless-mode slots count as empty when the stored time is 0, not when
                        // the score is 0.
                        if (times[i] == 0f)
                        {
                            names[i] = "???";
                        }
                        else
                        {
                            names[i] = PlayerPrefs.GetString(INF + "_name_" + i, "Missing Name");
                        }
                    }
                    break;
            }
        }



        /// <summary>
        /// The mode picks the key prefix; anything other than SHORT or LONG uses the endless
        /// prefix.
        /// </summary>
        public void EnterNewScore(string name, int points, float time = 0f)
        {
            string stringKey;
            switch (mode)
            {
                case Mode.SHORT:
                    stringKey = SHORT + "_";
                    break;
                case Mode.LONG:
                    stringKey = LONG + "_";
                    break;
                default:
                    stringKey = INF + "_";
                    break;
            }
            // The new entry goes before the first strictly lower score, so it ranks below equal
            // existing scores. Entries from that slot to slot 8 then move down one place and the
            // old slot 9 drops off. Example: [900, 500, 300, 0, …] plus 400 gives index 2, and the
            // list becomes [900, 500, 400, 300, 0, …].
            int index = boardEntries;
            //Für den neuen index einen Platz suchen, indem man die liste von 0 bis 9 durchsucht stoppt falls ein Punkt dort kleiner als updatePoints ist
            for (int i = 0; i < boardEntries; i++)
            {
                if (scores[i] < points)
                {
                    index = i;
                    break;
                }
            }

            //Falls wir am ende der liste rausspringen wird hier return genutzt, um nichts zu veranlassen
            if (index >= boardEntries)
            {
                // If no slot is lower, the score is discarded. Because empty slots hold 0, a score
                // of 0 or less never enters.
                return;
            }

            //Hier soll die Liste von unten her bis zu dem index den wir gefunden haben aktualisiert werden, um platz für neue Score zu machen
            for (int i = boardEntries - 2; i >= index; i--)
            {
                //PlayerPrefs von einem Score i runterbewegen
                scores[i + 1] = scores[i];
                // Each moved slot is saved right away, so PlayerPrefs stays in the same order as
                // the arrays.
                PlayerPrefs.SetInt(stringKey + SCORE + "_" + (i + 1), scores[i + 1]);

                //Das gleiche mit dem Namen
                names[i + 1] = names[i];
                PlayerPrefs.SetString(stringKey + NAME + "_" + (i + 1), names[i + 1]);

                //Und mit der Zeit
                times[i + 1] = times[i];
                PlayerPrefs.SetFloat(stringKey + TIME + "_" + (i + 1), times[i + 1]);
            }

            //Den neuen Highscore speichern
            scores[index] = points;
            // The new entry is written last, after the shift has freed its slot.
            PlayerPrefs.SetInt(stringKey + SCORE + "_" + index, points);

            names[index] = name;
            PlayerPrefs.SetString(stringKey + NAME + "_" + index, name);

            times[index] = time;
            PlayerPrefs.SetFloat(stringKey + TIME + "_" + index, time);


        }



        #region Override Objecet methods

        //Gibt einen schick formatierten String für die Scoreboards aus
        public override string ToString()
        {
            // Builds TextMeshPro rich text: a larger bold title, small-caps column headings, and
            // <pos=…> tags to align the columns.
            string output = "<b><size=120%>Scoreboard: ";

            switch (mode)
            {
                case Mode.SHORT:
                    output += "60s</b><br></size><br><smallcaps>Name <pos=45%> Punkte</smallcaps><br>";
                    break;
                case Mode.LONG:
                    output += "120s</b><br></size><br><smallcaps>Name <pos=45%> Punkte</smallcaps><br>";
                    break;
                case Mode.INF:
                    output += "Punkteherausforderung</b><br></size><br><smallcaps>Name <pos=30%> Punkte <pos=65%> Zeit</smallcaps><br>";
                    break;

            }
            // A fixed dashed separator line sits between the header and the rows.
            output += "--------------------------------------------------------------------------<br>";

            for (int i = 0; i < boardEntries; i++)
            {
                switch (mode)
                {
                    case Mode.SHORT:
                        output += names[i] + "<pos=45%> " + scores[i] + "<br>"; break;
                    case Mode.LONG:
                        output += names[i] + "<pos=45%> " + scores[i] + "<br>"; break;
                    case Mode.INF:
                        // Endless rows add the stored time as a third column; score starts at 35%
                        // here while the header uses 30%.
                        output += names[i] + "<pos=35%> " + scores[i] + "<pos=65%> " + times[i] + "<br>"; break;



                }
            }

            // All ten slots are always listed, with empty ones showing "???".
            return output;
        }

        #endregion
    }
}

/// <summary>
/// Values 0, 1 and 2 are the ints the UI buttons pass to CanvasController and also what
/// currentPlayMode is cast to when the scoreboard is shown.
/// </summary>
public enum Mode
{
    SHORT,
    LONG,
    INF
}
