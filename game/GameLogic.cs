/*
 * Runs one game session from the menu to the finish. It loads and shows the saved best time,
 * handles pausing and quitting to the menu, and starts either a time trial or the tutorial; a time
 * trial plays an intro animation and then builds a random network of nodes joined by links. While
 * the player is inside a node, it spawns that node's puzzle as security programs, rebuilds the
 * puzzle when every hack is used and no malware is left, turns flipped programs into malware, and
 * hands over to the node screen when the puzzle ends. Shared state is mainly the static game state
 * and transition timer, plus the flags puzzleActive, resettingPuzzle and tutorialMode; ResetAll
 * returns all of them to the hub before any new run. Timed steps run through coroutines and iTween
 * callbacks, so several methods act later than the call that starts them.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Unity component. Start and Update are engine callbacks, while ResetCurrentPuzzle and
/// TransitionToNodeUI are reached by name through iTween oncomplete messages sent to this object.
/// </summary>
public class GameLogic : MonoBehaviour 
{
	/// <summary>
	/// SpawnNodes picks the prefab by node level. Levels 1 to 3 use the matching prefab and levels
	/// 4 and above share node4Prefab, at scales 1, 1.5, 2, 3 and 4.
	/// </summary>
	public GameObject node1Prefab;
	public GameObject node2Prefab;
	public GameObject node3Prefab;
	public GameObject node4Prefab;
	/// <summary>
	/// SetupLinks instantiates one of these per linked pair of nodes.
	/// </summary>
	public GameObject linkPrefab;
    public GameObject SecurityProgramPrefab;
	public GameObject MalwarePrefab;
    public GameObject FlipQuadPrefab;
	
    public GameObject testtube;

    /// <summary>
    /// Static countdown in seconds. Update lowers it by Time.deltaTime every frame, and it is set
    /// to 24 (time trial), 4 (tutorial), 5 (level built) or 0 (quit). It keeps decreasing below
    /// zero.
    /// </summary>
    public static float transitionTime = 0;

	/// <summary>
	/// Static. ResetAll sets it back to Hub, and the automatic puzzle reset only runs while it is
	/// InNode.
	/// </summary>
	public static GameState state = GameState.Hub;
	public TransitionTube transitionTube;
	public MainMenu mainMenu;

    /// <summary>
    /// Selects the intro and the generator. 1 and 2 each have their own path and any other value
    /// takes the level-3 path; the generators write it back, and LoadTutorial forces it to 1.
    /// </summary>
    public int difficulty = 1;

    public GameObject PuzzleDisplay;
    public GameObject PuzzleBackground;
    /// <summary>
    /// Stored by InstantiatePuzzle so ResetCurrentPuzzle can rebuild the same layout.
    /// </summary>
    public Puzzle currentPuzzle;

    public Node currentNode; // Determines hack projectile targeting speed and types
    /// <summary>
    /// True from InstantiatePuzzle until EndPuzzle or ResetAll. It gates both the automatic reset
    /// in Update and EndPuzzle, so a second EndPuzzle call does nothing.
    /// </summary>
    private bool puzzleActive = false;
    /// <summary>
    /// Set when the reset fade starts and cleared by ResetCurrentPuzzle, so Update does not start a
    /// new fade every frame while the first one runs.
    /// </summary>
    public bool resettingPuzzle = false;

    public Player player;

	public NodeUI nodeUI;

    public bool tutorialMode = false;

    public TutorialPhase phase = TutorialPhase.Welcome;

    public TutorialStuff tutStuff;

    public int numNodesScanned = 0;
    public DataOrb dataOrb;

    /// <summary>
    /// Radius of the sphere on which SpawnNodes places nodes; the generators also use it as the
    /// timer's scale.
    /// </summary>
    public float levelDist = 50;

    public static int currentVirusNum;

    public TimerDisplay timer;

    public bool paused = false;

	public static int secPropagationStrength = 1;

    /// <summary>
    /// Best time-trial time in seconds, kept in PlayerPrefs under "BestTime". The 1800 default
    /// (shown as 30:00.00) is saved on first run.
    /// </summary>
    public float bestTime = 1800;

    /// <summary>
    /// Time.timeSinceLevelLoad at the last quit to the menu. LoadLevelDelayed compares against it
    /// to skip a level build that was started before that quit.
    /// </summary>
    private float quitTime = 0;


	
	// Use this for initialization
	void Start () 
	{
        // Make sure that the screen color is rendered on top of everything else when transitioning
        PuzzleDisplay.renderer.material.renderQueue += 7;

        // Load the saved best time
        if (PlayerPrefs.HasKey("BestTime"))
            bestTime = PlayerPrefs.GetFloat("BestTime");
        else
            PlayerPrefs.SetFloat("BestTime", bestTime);

        // The menu is loaded before its time-trial text is filled in below.
        mainMenu.LoadMainMenu();

        TimeSpan bestTimeSpan = TimeSpan.FromSeconds(bestTime);
        // Minutes, two-digit seconds and hundredths. For 75.438 s: 1 minute, 15 seconds and 438 ms
        // / 10 = 43, giving "1:15.43". TotalMinutes is used, so minutes do not wrap at 60.
        string bestTimeText = string.Format("{0}:{1:D2}.{2:D2}",
                                       (int)bestTimeSpan.TotalMinutes,
                                       bestTimeSpan.Seconds,
                                       bestTimeSpan.Milliseconds / 10);

        mainMenu.TimeTrialDescription.text = "Time to beat:\n" + bestTimeText;
        mainMenu.TimeTrialDescription.Commit();
	}

    // Update is called once per frame
    void Update () 
	{
        // Time.deltaTime is 0 while paused, so this countdown stops during a pause.
        transitionTime -= Time.deltaTime;
   
        // Pausing
        if (Input.GetButtonDown("Pause"))
        {
            // The Pause button toggles; input is still read while timeScale is 0.
            if (!paused)
                Pause();
            else
                Unpause();
        }

        // Back only quits while the pause menu is showing.
        if (paused)
        {
            // Quit to main menu
            if (Input.GetButtonDown("Back"))
            {
                // Recorded first so a LoadLevelDelayed coroutine still waiting from the abandoned
                // run skips building its level.
                quitTime = Time.timeSinceLevelLoad;

                player.transform.position = Vector3.zero;

                // Unpause sets timeScale back to 1. It also restarts tutorial audio in tutorial
                // mode, so the Stop call below must come after it.
                Unpause();

                player.PlayerAudio.TutorialAudio.Stop();

                ResetAll();
                mainMenu.LoadMainMenu();
                
                player.crosshair.SetDist(8);

                // Stops tweens on the player and then every running iTween, including intro quads
                // and a pending reset fade, so their oncomplete messages are not sent.
                iTween.Stop(player.gameObject);
                iTween.Stop();

                // The screen colour is cleared and then faded from opaque dark green over 4 s as
                // the menu appears.
                player.fullScreenColor.renderer.material.color = Color.clear;

                iTween.ColorFrom(player.fullScreenColor.gameObject, iTween.Hash("color", new Color(0, 0.5f, 0, 1), "time", 4f));

                transitionTime = 0;
            }
        }

        // reset the current puzzle (delete malware and clear the screen)
        if (state == GameState.InNode && puzzleActive && !resettingPuzzle &&
            player.currentHack >= player.hacks && GameObject.FindGameObjectsWithTag("malware").Length <= 0)
        {
            // Automatic reset when all of these hold: inside a node, a puzzle is running,
            // currentHack has reached hacks, and no object tagged malware is left. Setting the
            // flag first keeps this block from running again while the fade lasts.
            resettingPuzzle = true;
            print("reset true now");

            // Fades the display to clear over 1 s, then sends ResetCurrentPuzzle to this object.
            // The fade back in ResetCurrentPuzzle uses the same tween name.
            iTween.ColorTo(PuzzleDisplay, iTween.Hash("name", "resetpuzzle", "time", 1, "color", Color.clear,
                                                                        "oncomplete", "ResetCurrentPuzzle", "oncompletetarget", gameObject));
        }

	}

    /// <summary>
    /// Setting timeScale to 0 halts iTween animations, WaitForSeconds coroutines and the
    /// transitionTime countdown; the pause menu is then shown.
    /// </summary>
    void Pause()
    {
        // Freeze stuff
        paused = true;
        Time.timeScale = 0;

        player.crosshair.gameObject.SetActive(false);

        player.PauseMenu.SetActive(true);

        // With the vertical part removed, forward places the menu 5 units ahead of the player at
        // the player's height, facing the camera's horizontal direction whatever its pitch.
        Vector3 forward = player.MainCamera.transform.forward;
        forward.y = 0;
        player.PauseMenu.transform.position = forward.normalized * 5 + player.transform.position;
        player.PauseMenu.transform.rotation = (Quaternion.LookRotation(forward));
        player.Music.audio.Pause();

        if (tutorialMode)
            player.PlayerAudio.TutorialAudio.Pause();
    }

    /// <summary>
    /// Reverses Pause. Tutorial narration resumes only in tutorial mode and before the End phase.
    /// </summary>
    void Unpause()
    {
        // Unpause
        paused = false;
        Time.timeScale = 1;

        player.crosshair.gameObject.SetActive(true);

        player.PauseMenu.SetActive(false);
        player.Music.audio.Play();

        if (tutorialMode && phase != TutorialPhase.End)
            player.PlayerAudio.TutorialAudio.Play();
    }

    // Log the time taken to complete the current level
    public void LogTime()
    {
        // The timer is stopped first so timer.time stays fixed for both the comparison and the
        // stored value.
        timer.running = false;

        TimeSpan currentTimeSpan = TimeSpan.FromSeconds(timer.time);
        string currentTimeText = string.Format("{0}:{1:D2}.{2:D2}",
                               (int)currentTimeSpan.TotalMinutes,
                               currentTimeSpan.Seconds,
                               currentTimeSpan.Milliseconds / 10);

        // Only a strictly lower time counts as a record; a tie is reported as a plain finish. A
        // new best is saved to PlayerPrefs and shown on both menu texts, and each changed text is
        // committed.
        if (timer.time < bestTime)
        {
            mainMenu.Description.text = "New record!\n" + currentTimeText;

            mainMenu.TimeTrialDescription.text = "Time to beat:\n" + currentTimeText;
            mainMenu.Description.Commit();
            mainMenu.TimeTrialDescription.Commit();

            bestTime = timer.time;

            PlayerPrefs.SetFloat("BestTime", bestTime);
        }
        else
        {
            mainMenu.Description.text = "You finished in:\n" + currentTimeText;
            mainMenu.Description.Commit();
        }
    }

    /// <summary>
    /// Returns everything to the hub: state, timer, player, counters and tutorial flags. It
    /// destroys every object tagged node, link, hackproj, message, flipquad, malware or secprog,
    /// and parks persistent objects at y = -10000 instead of disabling them. Destroy takes effect
    /// at the end of the frame.
    /// </summary>
    public void ResetAll()
    {
        state = GameState.Hub;

        dataOrb.transform.position = new Vector3(0, -10000, 0);

        timer.Reset();

        player.Reset();
        numNodesScanned = 0;

        // Restores the HUD text that LoadTutorial scales to zero.
        player.statsText.transform.localScale = Vector3.one;
        player.playerHUDText.transform.localScale = Vector3.one;

        nodeUI.transform.position = new Vector3(0, -10000, 0);
        nodeUI.Deactivate(false);
        // The tube is shrunk to zero width and height as well as moved away.
        transitionTube.transform.localScale = new Vector3(0, 0, 1);
        transitionTube.transform.position = new Vector3(0, -10000, 0);

        // Destroy stuff in the scene
        tutorialMode = false;
        // Set to Beginning, not back to the field's Welcome default.
        phase = TutorialPhase.Beginning;
        puzzleActive = false;
        CleanUpPuzzle();
        GameObject[] gos = GameObject.FindGameObjectsWithTag("node");
        foreach (GameObject node in gos)
            Destroy(node);
        gos = GameObject.FindGameObjectsWithTag("link");
        foreach (GameObject link in gos)
            Destroy(link);
        gos = GameObject.FindGameObjectsWithTag("hackproj");
        foreach (GameObject hackproj in gos)
            Destroy(hackproj);
        gos = GameObject.FindGameObjectsWithTag("message");
        foreach (GameObject message in gos)
            Destroy(message);
        gos = GameObject.FindGameObjectsWithTag("flipquad");
        foreach (GameObject go in gos)
            Destroy(go);

        tutStuff.Reset();
        tutStuff.gameObject.transform.position = new Vector3(0, -10000, 0);
    }

    /// <summary>
    /// Starts a time trial: reset, close the menu, fade in from green while the player's
    /// AdjustTotalGlow receives values from 0 to 1.25 over 3 s, then play an intro whose length
    /// matches the wait before the level appears. Difficulty 1 uses the slow intro with a 2 s start
    /// and builds at 22.5 s; other values use the fast intro with 1 s and 13.5 s.
    /// </summary>
    public void LoadTimeTrial()
    {
        // Clean Up Stuff
        ResetAll();

        state = GameState.Hub;
        
        // Counts down through the intro; LoadLevelDelayed sets it to 5 once the level is built.
        transitionTime = 24;

        mainMenu.CloseMainMenu();

        iTween.ColorFrom(player.fullScreenColor, iTween.Hash("color", Color.green, "time", 3f, "delay", 0f));
        iTween.ValueTo(player.gameObject, iTween.Hash("time", 3f, "delay", 0f, "from", 0f, "to", 1.25f,
                                                        "onupdate", "AdjustTotalGlow"));

        player.transform.position = Vector3.zero;

        // Do animatinos and change transitiontime accordingy
        if (difficulty == 1)
        {
            // With delay 2 the quads finish fading at 2 + 14 + 6 = 22 s, just before the level
            // spawns at 22.5 s.
            IntroFlipQuads(2);
            StartCoroutine(LoadLevelDelayed(22.5f));
        }
        else if (difficulty == 2)
        {
            // The fast intro's fades end at 1 + 9 + 3 = 13 s, before the level at 13.5 s.
            IntroFlipQuadsFast(1);
            StartCoroutine(LoadLevelDelayed(13.5f));
        }
        else
        {
            IntroFlipQuadsFast(1);
            StartCoroutine(LoadLevelDelayed(13.5f));
        }


    }

    /// <summary>
    /// Starts the tutorial with the same reset and fade-in as a time trial. It hides the HUD texts,
    /// moves the tutorial props to the origin, and begins the phases through StartTutorial instead
    /// of generating a level.
    /// </summary>
    public void LoadTutorial()
    {
        ResetAll();

        state = GameState.Hub;
        difficulty = 1;

        transitionTime = 4;

        tutStuff.gameObject.transform.position = Vector3.zero;

        // Scaled back to one when the Welcome phase completes.
        player.statsText.transform.localScale = Vector3.zero;
        player.playerHUDText.transform.localScale = Vector3.zero;

        tutorialMode = true;
        phase = TutorialPhase.Beginning;
        
        mainMenu.CloseMainMenu();

        iTween.ColorFrom(player.fullScreenColor, iTween.Hash("color", Color.green, "time", 3f, "delay", 0f));
        iTween.ValueTo(player.gameObject, iTween.Hash("time", 3f, "delay", 0f, "from", 0f, "to", 1.25f,
                                                        "onupdate", "AdjustTotalGlow"));

        player.transform.position = Vector3.zero;

        StartCoroutine(StartTutorial());
    }

    /// <summary>
    /// Waits in scaled time, so a pause lengthens the wait.
    /// </summary>
    IEnumerator LoadLevelDelayed(float delay)
    {

        yield return new WaitForSeconds(delay);

        // Prevents problems if players quit and load the level really quickly, causing stuff to overlap. This happens way too easily
        if (quitTime + delay - 0.5f < Time.timeSinceLevelLoad)
        {
            // Passes only if the last quit came no later than about 0.5 s after this coroutine
            // started. Example: load at 100 s with a 22.5 s delay, quit at 110, reload at 111. The
            // first coroutine wakes at 122.5, finds 110 + 22.5 - 0.5 = 132 not below 122.5, and
            // does nothing; the second wakes at 133.5 and builds the level.
            timer.running = true;

            // Delete flipquads from intro animation
            GameObject[] gos = GameObject.FindGameObjectsWithTag("flipquad");
            foreach (GameObject go in gos)
                Destroy(go);

            // Any difficulty other than 1 or 2 uses the level-3 generator.
            if (difficulty == 1)
            {
                GenerateLevel1();
            }
            else if (difficulty == 2)
            {
                GenerateLevel2();
            }
            else
                GenerateLevel3();

            transitionTime = 5;
        }
    }

    /// <summary>
    /// Waits 3 s of scaled time, then completes Beginning, which spawns the large target node and
    /// moves to Welcome.
    /// </summary>
    IEnumerator StartTutorial()
    {
        Debug.Log("Before Waiting 2 seconds");
        yield return new WaitForSeconds(3);
        Debug.Log("After Waiting 2 Seconds");
        ProgressTutorialPhase(TutorialPhase.Beginning);
    }

    /// <summary>
    /// Intro animation. 42 flat quads spread from one point into a vertical stack of horizontal
    /// planes 12 units apart, and 42 upright quads slide in from z = 999 into a row along the depth
    /// axis. Both groups are tinted translucent green, grown to 500 times their size and faded out
    /// together with their audio. Everything runs as delayed iTween calls, so the method returns at
    /// once.
    /// </summary>
    void IntroFlipQuads(float delay)
    {
        // normal
        int num = 42;
        float width = 12;
        for (int i = 0; i < num; i++)
        {
            // All first-group quads start at one point lying flat (90 degrees about x) and take
            // their green tint instantly once the delay passes.
            GameObject quad = (GameObject)Instantiate(FlipQuadPrefab, new Vector3(0, -width / 2, width), Quaternion.Euler(90, 0, 0));
            iTween.ColorTo(quad, iTween.Hash("color", new Color(0, 1, 0, 0.1f), "time", 0, "delay", delay));
            iTween.ScaleTo(quad, iTween.Hash("scale", Vector3.one * 500, "time", 6, "easetype", iTween.EaseType.easeInOutCubic, "delay", delay));

            // num / 2 is integer 21, so y runs from (0 - 21) * 12 - 6 = -258 for i = 0 to (41 -
            // 21) * 12 - 6 = 234 for i = 41.
            iTween.MoveTo(quad, iTween.Hash("position", new Vector3(0, ((i - num / 2) * width) - width / 2, 10),
                                            "time", 6, "easetype", iTween.EaseType.easeInOutCubic, "delay", 4 + delay));

            iTween.ColorTo(quad, iTween.Hash("color", Color.clear, "time", 6, "delay", delay + 14, "easetype", iTween.EaseType.easeInOutCubic));
            // Volume rises from delay + 5 and drops with the colour fade at delay + 14.
            iTween.AudioTo(quad, iTween.Hash("volume", 1.0f, "time", 3, "delay", delay + 5));
            iTween.AudioTo(quad, iTween.Hash("volume", 0.0f, "time", 6, "delay", delay + 14));
        }
        for (int i = 0; i < num; i++)
        {
            GameObject quad = (GameObject)Instantiate(FlipQuadPrefab, new Vector3(0, 0, 999), Quaternion.identity);
            quad.gameObject.transform.localScale = Vector3.one * 500;

            iTween.ColorTo(quad, iTween.Hash("color", new Color(0, 1, 0, 0.1f), "time", 2, "delay", 7.5f + delay));
            // Same spacing as the first group but along z, so these planes end from -258 to 234 in
            // depth.
            iTween.MoveTo(quad, iTween.Hash("position", new Vector3(0, 0, ((i - num / 2) * width) - width / 2),
                                            "time", 8, "easetype", iTween.EaseType.easeOutQuart, "delay", 8 + delay));

            iTween.ColorTo(quad, iTween.Hash("color", Color.clear, "time", 6, "delay", delay + 14, "easetype", iTween.EaseType.easeInOutCubic));

            iTween.AudioTo(quad, iTween.Hash("volume", 0.4f, "time", 2, "delay", delay + 4));
            iTween.AudioTo(quad, iTween.Hash("volume", 0.0f, "time", 6, "delay", delay + 14));

        }

    }

    /// <summary>
    /// Same layout as IntroFlipQuads with shorter times: the stack forms from 1.5 s after the
    /// delay, and everything fades out from delay + 9 over 3 s.
    /// </summary>
    void IntroFlipQuadsFast(float delay)
    {
        // normal
        int num = 42;
        float width = 12;
        for (int i = 0; i < num; i++)
        {
            GameObject quad = (GameObject)Instantiate(FlipQuadPrefab, new Vector3(0, -width / 2, width), Quaternion.Euler(90, 0, 0));
            iTween.ColorTo(quad, iTween.Hash("color", new Color(0, 1, 0, 0.1f), "time", 0, "delay", delay));
            iTween.ScaleTo(quad, iTween.Hash("scale", Vector3.one * 500, "time", 3, "easetype", iTween.EaseType.easeInOutCubic, "delay", delay));

            iTween.MoveTo(quad, iTween.Hash("position", new Vector3(0, ((i - num / 2) * width) - width / 2, 10),
                                            "time", 4, "easetype", iTween.EaseType.easeInOutCubic, "delay", 1.5f + delay));

            iTween.ColorTo(quad, iTween.Hash("color", Color.clear, "time", 3, "delay", delay + 9, "easetype", iTween.EaseType.easeInOutCubic));
            iTween.AudioTo(quad, iTween.Hash("volume", 1.0f, "time", 1, "delay", delay + 1.5f));
            iTween.AudioTo(quad, iTween.Hash("volume", 0.0f, "time", 3, "delay", delay + 9));
        }
        for (int i = 0; i < num; i++)
        {
            GameObject quad = (GameObject)Instantiate(FlipQuadPrefab, new Vector3(0, 0, 999), Quaternion.identity);
            quad.gameObject.transform.localScale = Vector3.one * 500;

            iTween.ColorTo(quad, iTween.Hash("color", new Color(0, 1, 0, 0.1f), "time", 2, "delay", 3.5f + delay));
            iTween.MoveTo(quad, iTween.Hash("position", new Vector3(0, 0, ((i - num / 2) * width) - width / 2),
                                            "time", 8, "easetype", iTween.EaseType.easeOutQuart, "delay", 3 + delay));

            iTween.ColorTo(quad, iTween.Hash("color", Color.clear, "time", 3, "delay", delay + 9, "easetype", iTween.EaseType.easeInOutCubic));

            iTween.AudioTo(quad, iTween.Hash("volume", 0.4f, "time", 1, "delay", delay + 1.5f));
            iTween.AudioTo(quad, iTween.Hash("volume", 0.0f, "time", 3, "delay", delay + 9));

        }

    }

    /// <summary>
    /// Runs as the oncomplete of the reset fade in Update; the state check drops a reset that
    /// arrives after the player has left the node. It destroys all security programs and malware,
    /// rebuilds currentPuzzle from its plans, gives fresh hack projectiles only on computer-side
    /// nodes, and fades the display back to 90% opaque white.
    /// </summary>
    public void ResetCurrentPuzzle()
    {
        if (resettingPuzzle && state == GameState.InNode)
        {
            print("reset puzzle");

            // Destroy all security progs (since they're overly dependent on their current positions)
            GameObject[] gos = GameObject.FindGameObjectsWithTag("secprog");
            foreach (GameObject sec in gos)
                Destroy(sec);

            gos = GameObject.FindGameObjectsWithTag("malware");
            foreach (GameObject m in gos)
                Destroy(m);

            InstantiatePuzzle(currentPuzzle);

            if (currentNode != null && currentNode.side == Side.Computer)
                player.CreateHackProjectiles();

            iTween.ColorTo(PuzzleDisplay, iTween.Hash("name", "resetpuzzle", "time", 1, "color", new Color(1, 1, 1, 0.9f)));

            resettingPuzzle = false;

        }
    }
	
	/// <summary>
	/// Spawns one security program per plan and stores the puzzle for later resets. Each program is
	/// placed 10000 units toward negative x from the plan's start and receives its size plus either
	/// circle or line settings; SecProgram does the rest of the placement. A puzzle with no plans
	/// still sets puzzleActive.
	/// </summary>
	public void InstantiatePuzzle(Puzzle puzzle)
	{
        puzzleActive = true;
        currentPuzzle = puzzle;
        foreach (var plan in puzzle.secplans)
        {
            // Spawn a Security Program prefab (sphereish) at the startingpoint of a plan

            GameObject secprog = (GameObject)Instantiate(SecurityProgramPrefab, (Vector3)plan.startingPos - new Vector3(10000, 0, 0),
                                                                    gameObject.transform.rotation);

            SecProgram sec = secprog.GetComponent<SecProgram>();

            // Set a few things that apply to both circular and line
            sec.SetSize(plan.size);

            // Circular version
            if (!plan.lineVersion)
            {
                // Circle settings: radius, start angle and direction.
                sec.lineVersion = false;

                sec.radius = plan.radius;
                sec.startingAngle = plan.startingAngle;
                sec.rotatingClockwise = plan.rotatingClockwise;
            }
            // Line version
            else
            {
                sec.lineVersion = true;

                // Unfortunately all transforms must be done in the SecProgram class
                sec.startingPoint = (Vector3)plan.startingPos + new Vector3(-10000, 0, 0);
                // The line endpoints get the same -10000 x shift as the spawn position.
                sec.endingPoint = (Vector3)plan.endingPos + new Vector3(-10000, 0, 0);
            }
        }
    }

    /// <summary>
    /// Ends a running puzzle. It completes the tutorial step for the target node and captures the
    /// node at once. It then fades the display to transparent red from 0.1 s to 1.1 s and, at 1.15
    /// s, snaps its scale to zero, whose oncomplete calls TransitionToNodeUI. currentNode must be
    /// set.
    /// </summary>
    public void EndPuzzle()
    {
        if (puzzleActive)
        {
            if (currentNode.tutorialLargerNode)
                ProgressTutorialPhase(TutorialPhase.CaptureTargetNode);

            puzzleActive = false;

            // A zero-length scale tween serving as a 1.15 s timer, which fires after the colour
            // fade ends at 1.1 s.
            iTween.ScaleTo(PuzzleDisplay, iTween.Hash("scale", Vector3.zero, "time", 0, "delay", 1.15f,
                                                        "oncomplete", "TransitionToNodeUI", "oncompletetarget", gameObject));
            iTween.ColorTo(PuzzleDisplay, iTween.Hash("color", new Color(1, 0, 0, 0), "time", 1f, "delay", 0.1f));
            currentNode.Capture();
        }
    }

    /// <summary>
    /// Opens the node screen for currentNode and removes leftover malware and security programs.
    /// </summary>
    public void TransitionToNodeUI()
    {
        nodeUI.Activate(currentNode);
        CleanUpPuzzle();
    }

    /// <summary>
    /// Shared by TransitionToNodeUI and ResetAll; unlike ResetCurrentPuzzle, it respawns nothing.
    /// </summary>
    public void CleanUpPuzzle()
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag("malware");
        foreach (GameObject m in gos)
            Destroy(m);

        gos = GameObject.FindGameObjectsWithTag("secprog");
        foreach (GameObject sec in gos)
            Destroy(sec);
    }

    /// <summary>
    /// Replaces a security program with malware at the same spot, carrying over its fight value and
    /// size; the malware's secProgQuad fades out between 0.2 s and 0.4 s. A flip inside the
    /// tutorial money node completes HackEasyNode, so currentNode must not be null.
    /// </summary>
    public void FlipSecProgram(SecProgram sec)
    {
        // Spawn new malware, kill security program
        GameObject m = (GameObject)Instantiate(MalwarePrefab, sec.transform.position, gameObject.transform.rotation);
        Malware mal = m.GetComponent<Malware>();
        mal.startingFightValue = sec.fightValue;

        mal.SetSize(sec.size);

        Destroy(sec.gameObject);

        iTween.ColorTo(mal.secProgQuad.gameObject, iTween.Hash("color", Color.clear, "time", 0.2f, "delay", 0.2f));
        Debug.Log("\n\nProgressing\n\n");
        if (currentNode.tutorialMoneyNode)
            ProgressTutorialPhase(TutorialPhase.HackEasyNode);
    }

    /// <summary>
    /// Builds on radius 50, in this order: one level-4 node, two level-2 nodes near existing
    /// objects, three isolated level-3 nodes, six isolated level-2 nodes, five or six more level-2
    /// neighbours (Random.Range(0, 2) on ints gives 0 or 1), and seventy level-1 neighbours. The
    /// neighbour checks only see objects already placed, so the order matters. Links are then added
    /// and the timer is scaled.
    /// </summary>
    void GenerateLevel1()
    {
        difficulty = 1;
        Debug.Log("generating level");
        GameObject[] nodes = GameObject.FindGameObjectsWithTag("node");
        foreach (GameObject n in nodes)
            Destroy(n);

        levelDist = 50;
        SpawnNodes(4, 1, levelDist, false, false);
        SpawnNodes(2, 2, levelDist, true, false);
        SpawnNodes(3, 3, levelDist, false, true);
        SpawnNodes(2, 6, levelDist, false, true);
        SpawnNodes(2, 5 + UnityEngine.Random.Range(0, 2), levelDist, true, false);
        SpawnNodes(1, 70, levelDist, true, false);
        
        SetupLinks();

        timer.transform.localScale = Vector3.one * levelDist;
    }

    /// <summary>
    /// Radius 60: one level-4 node, three level-2 neighbours, five isolated level-3 nodes, ten
    /// isolated level-2 nodes, ten or eleven level-2 neighbours, and eighty level-1 neighbours.
    /// </summary>
    void GenerateLevel2()
    {
        difficulty = 2;
        Debug.Log("generating level");

        GameObject[] nodes = GameObject.FindGameObjectsWithTag("node");
        foreach (GameObject n in nodes)
            Destroy(n);

        levelDist = 60;
        SpawnNodes(4, 1, levelDist, false, false);
        SpawnNodes(2, 3, levelDist, true, false);
        SpawnNodes(3, UnityEngine.Random.Range(5, 6), levelDist, false, true);
        SpawnNodes(2, 10, levelDist, false, true);
        SpawnNodes(2, 10 + UnityEngine.Random.Range(0, 2), levelDist, true, false);
        SpawnNodes(1, 80, levelDist, true, false);

        SetupLinks();

        timer.transform.localScale = Vector3.one * levelDist;
    }

    /// <summary>
    /// Radius 75: one level-5 node, two level-3 and three level-2 neighbours, ten isolated level-3
    /// nodes, thirty isolated level-2 nodes, ten or eleven level-2 neighbours, and 120 level-1
    /// neighbours.
    /// </summary>
    void GenerateLevel3()
    {
        difficulty = 3;
        Debug.Log("generating level");

        GameObject[] nodes = GameObject.FindGameObjectsWithTag("node");
        foreach (GameObject n in nodes)
            Destroy(n);

        levelDist = 75;
        SpawnNodes(5, 1, levelDist, false, false);
        SpawnNodes(3, 2, levelDist, true, false);
        SpawnNodes(2, 3, levelDist, true, false);
        SpawnNodes(3, 10, levelDist, false, true);
        SpawnNodes(2, 30, levelDist, false, true);
        SpawnNodes(2, 10 + UnityEngine.Random.Range(0, 2), levelDist, true, false);
        SpawnNodes(1, 120, levelDist, true, false);

        SetupLinks();

        timer.transform.localScale = Vector3.one * levelDist;
    }

    // Forcenotneighbor guarantees that the node to be spawned is NOT a neighbor of any nodes of its level
    void SpawnNodes(int level, int num, float distance, bool forceNeighbor, bool forceNotNeighbor)
    {
        // Cash stars use a running budget. It starts at 0 and loses 1 per spawned node, and when
        // it drops below 0 that node becomes a money node and the budget gains
        // cashStarConstant. With the constant at 10 for level 1, nodes 1, 11 and 21 get stars.
        // With 3 for level 3, nodes 1, 4 and 7 do.
        float cashStarConstant = 10 * level;

        if (level == 3)
            cashStarConstant = 3;

        float storedStarCash = 0;
        // Counts the nodes actually placed; printed at the end.
        int skipcheck = 0;

        for (int i = 0; i < num; i++)
        {
            bool foundSpot = false;
            Vector3 spawnpoint = Vector3.zero;
            // The counter drops after each try and the loop breaks once it goes below zero, so 50
            // allows 51 tries, and a success on the last try is still placed. Isolated nodes get
            // 500 tries, and levels 4 and up get 5000, which overrides the 500.
            int attemptsLeft = 50;

            if (forceNotNeighbor)
                attemptsLeft = 500;

            if (level >= 4)
                attemptsLeft = 5000;

            while (!foundSpot)
            {
                foundSpot = true;

                // A random point on the sphere of radius distance around the origin, where the
                // player starts.
                spawnpoint = UnityEngine.Random.onUnitSphere * distance;

                // Level 1
                if (level == 1)
                {
                    // Levels 1 to 3 reject points more than 0.7 of the radius above or below the
                    // centre, which is 35 units at radius 50.
                    if (spawnpoint.y < -(distance * 0.7f) || spawnpoint.y > distance * 0.7f)
                        foundSpot = false;

                    // Rejects a point with any collider within 8 units, one with none within 20
                    // when a neighbour is required, and one with any within 30 when isolation is
                    // required. CheckSphere counts every collider, not just nodes.
                    if (Physics.CheckSphere(spawnpoint, 8) || (!Physics.CheckSphere(spawnpoint, 20) && forceNeighbor)
                        || (Physics.CheckSphere(spawnpoint, 30) && forceNotNeighbor))

                        foundSpot = false;
                }


                // Level 2
                else if (level == 2)
                {
                    if (spawnpoint.y < -(distance * 0.7f) || spawnpoint.y > distance * 0.7f)
                        foundSpot = false;

                    if (Physics.CheckSphere(spawnpoint, 10) || (!Physics.CheckSphere(spawnpoint, 20) && forceNeighbor)
                        || (Physics.CheckSphere(spawnpoint, 30) && forceNotNeighbor))

                        foundSpot = false;
                }

                // Level 3
                else if (level == 3)
                {
                    if (spawnpoint.y < -(distance * 0.7f) || spawnpoint.y > distance * 0.7f)
                        foundSpot = false;

                    // Level 3 uses wider radii: 12, 25 and 40.
                    if (Physics.CheckSphere(spawnpoint, 12) || (!Physics.CheckSphere(spawnpoint, 25) && forceNeighbor)
                        || (Physics.CheckSphere(spawnpoint, 40) && forceNotNeighbor))

                        foundSpot = false;
                }

                // Level 4 and 5
                else
                {
                    // Levels 4 and up keep y between -0.15 and 0.3 of the radius (-7.5 to 15 at
                    // radius 50) and within 70 degrees of +z horizontally, ignoring both neighbour
                    // flags.
                    if (spawnpoint.y < -(distance * 0.15f) || spawnpoint.y > distance * 0.3f)
                        foundSpot = false;

                    if (Vector3.Angle(Vector3.forward, new Vector3(spawnpoint.x, 0, spawnpoint.z)) > 70)
                        foundSpot = false;
                }

                // Runs for every level after the branch above, so every point also needs 10 units
                // of clearance.
                if (Physics.CheckSphere(spawnpoint, 10))
                    foundSpot = false;

                // Break with a not spawned node in place if cannot find a spot in a resonable amount of time
                attemptsLeft--;
                if (attemptsLeft < 0)
                    break;
            }

            // A node whose search ran out is skipped, so fewer than num nodes can be placed.
            if (foundSpot)
            {
                // Generate GameObject of the node, and pass it values determined in this method
                Node node = null;

                if (level == 1)
                {
                    // The yaw comes from the direction toward the origin, so each node faces the
                    // centre without tilting.
                    var nodeobj = (GameObject)Instantiate(node1Prefab, spawnpoint, 
                        Quaternion.Euler(0, Quaternion.LookRotation(-spawnpoint).eulerAngles.y, 0));

                    node = nodeobj.GetComponent<Node>();

                    node.level = level;

                    nodeobj.transform.localScale = Vector3.one;
                    node.myScale = 1;

                }
                else if (level == 2)
                {
                    var nodeobj = (GameObject)Instantiate(node2Prefab, spawnpoint, 
                        Quaternion.Euler(0, Quaternion.LookRotation(-spawnpoint).eulerAngles.y, 0));

                    node = nodeobj.GetComponent<Node>();
                    
                    node.level = level;

                    nodeobj.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                    node.myScale = 1.5f;

                    // Level-2 nodes are firewalled only when spawned isolated; level 3 and above
                    // always are.
                    if (forceNotNeighbor)
                        node.firewalled = true;
                }
                else if (level == 3)
                {
                    var nodeobj = (GameObject)Instantiate(node3Prefab, spawnpoint, 
                        Quaternion.Euler(0, Quaternion.LookRotation(-spawnpoint).eulerAngles.y, 0));

                    node = nodeobj.GetComponent<Node>();
                    
                    node.level = level;

                    nodeobj.transform.localScale = new Vector3(2, 2, 2);
                    node.myScale = 2;

                    node.firewalled = true;
                }
                else if (level == 4)
                {
                    var nodeobj = (GameObject)Instantiate(node4Prefab, spawnpoint, 
                        Quaternion.Euler(0, Quaternion.LookRotation(-spawnpoint).eulerAngles.y, 0));

                    node = nodeobj.GetComponent<Node>();
                    
                    node.level = level;

                    nodeobj.transform.localScale = new Vector3(3, 3, 3);
                    node.myScale = 3;

                    node.firewalled = true;
                }
                else
                {
                    // Levels 5 and above reuse the level-4 prefab at scale 4.
                    var nodeobj = (GameObject)Instantiate(node4Prefab, spawnpoint, 
                        Quaternion.Euler(0, Quaternion.LookRotation(-spawnpoint).eulerAngles.y, 0));

                    node = nodeobj.GetComponent<Node>();
                    
                    node.level = level;

                    nodeobj.transform.localScale = new Vector3(4, 4, 4);
                    node.myScale = 4;

                    node.firewalled = true;
                }

                // Deal with cash stars
				
				storedStarCash -= 1;
				// The budget only changes for placed nodes, and levels 4 and up never get stars.
				// For level 2 (constant 20), placed nodes 1, 21, 41 and so on get stars.
				if (storedStarCash < 0 && level < 4)
				{
					node.specialMoneyNode = true;
					storedStarCash += cashStarConstant;
				}

                skipcheck += 1;
            }
        }

        print(skipcheck);
    }

    // Not used anymore in favor of special $ stars
    void SeedMoney()
    {
        // Picks a random start index from 1 to the node count minus one and wraps it into one
        // spacing of difficulty × 15. It then triples the bounty of every spacing-th node from
        // there and tints its OutSphere child yellow over 1 s. Example: 45 nodes at difficulty 1
        // with a start of 32 give 32 mod 15 = 2, so nodes 2, 17 and 32 change.
        GameObject[] nodes = GameObject.FindGameObjectsWithTag("node");
        int startingPoint = UnityEngine.Random.Range(1, nodes.Length);

        int distBetweenSpecialCash = difficulty * 15;

        startingPoint %= distBetweenSpecialCash;

        while (startingPoint < nodes.Length)
        {
            Node node = nodes[startingPoint].GetComponent<Node>();

            node.bounty *= 3;

            iTween.ColorTo(nodes[startingPoint].transform.Find("OutSphere").gameObject, Color.yellow, 1);
            startingPoint += distBetweenSpecialCash;
        }
    }

    /// <summary>
    /// For each node, every collider touching a 20-unit sphere around its centre that carries a
    /// Node gets a link, unless the pair is already linked. Both nodes record each other and the
    /// link at once, so the reverse pass skips the pair and each pair gets exactly one link.
    /// </summary>
    void SetupLinks()
    {
        GameObject[] nodes = GameObject.FindGameObjectsWithTag("node");
        foreach (GameObject nodeobj in nodes)
        {
            Node node1 = nodeobj.GetComponent<Node>();

            // Check for all nodes within 20 meters
            Collider[] hitColliders = Physics.OverlapSphere(nodeobj.transform.position, 20);

            // Loop through and search for nodes not already linked
            foreach (Collider col in hitColliders)
            {
                if (col != nodeobj.collider)
                {
                    Node node2 = col.gameObject.GetComponent<Node>();

                    if (node2 != null && node1.linkedNodes.Contains(node2) == false)
                    {

                        // Spawn a link between these two nodes
                        Vector3 towardsNode2 = (col.transform.position - nodeobj.transform.position).normalized;
                        // Each endpoint is pulled in from its centre by 3 units per unit of x
                        // scale. Example: a scale-1 node at the origin and a scale-2 node at (0,
                        // 0, 15) give ends at z = 3 and z = 15 - 6 = 9, so the link sits at z = 6,
                        // facing from the first node toward the second.
                        Vector3 node2Edge = col.transform.position - towardsNode2 * col.transform.localScale.x * 3;
                        Vector3 node1Edge = nodeobj.transform.position + towardsNode2 * nodeobj.transform.localScale.x * 3;


                        GameObject link = (GameObject)Instantiate(linkPrefab, (node2Edge + node1Edge) * 0.5f,
                            Quaternion.LookRotation(col.transform.position - nodeobj.transform.position));

                        Link lin = link.GetComponent<Link>();

                        lin.node1 = node1;
                        lin.node2 = node2;
                        lin.node2Point = node2Edge;
                        lin.node1Point = node1Edge;

                        // Add the nodes to eachother's linkedNodes list
                        node2.linkedNodes.Add(node1);
                        node1.linkedNodes.Add(node2);

                        // Add the link to both nodes' link lists
                        node2.links.Add(lin);
                        node1.links.Add(lin);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tutorial target node. It uses the level-1 prefab but is marked level 2, sits at (0, 10, 60)
    /// facing back toward the origin, and is hidden at scale zero until it grows to 1.5 over 2 s
    /// after a 15 s delay. EndPuzzle checks its tutorialLargerNode flag to complete
    /// CaptureTargetNode.
    /// </summary>
    void SpawnSingleNode()
    {
        GameObject nodeobj = (GameObject)Instantiate(node1Prefab, new Vector3(0, 10, 60), Quaternion.Euler(0, 180, 0));
        Node node = nodeobj.GetComponent<Node>();
        node.level = 2;
        nodeobj.transform.localScale = Vector3.zero;
        node.tutorialLargerNode = true;

        iTween.ScaleTo(nodeobj, iTween.Hash("scale", Vector3.one * 1.5f, "time", 2, "delay", 15));
    }

    /// <summary>
    /// After 2 s of scaled time, places five level-1 nodes at z = 60: two at y = -2.5 with x = ±6,
    /// and three at y = -15 with x = -12, 0 and 12. The one at x = -12 is the money node, whose
    /// flips complete HackEasyNode. SetupLinks then links these and any other nodes present by its
    /// 20-unit rule.
    /// </summary>
    IEnumerator SpawnTutorialNetwork()
    {
        Debug.Log("Before Waiting 2 seconds");
        yield return new WaitForSeconds(2);
        Debug.Log("After Waiting 2 Seconds");

        // Sample node
        var nodeobj = (GameObject)Instantiate(node1Prefab, new Vector3(-6, -2.5f, 60), Quaternion.Euler(0, 180, 0));
        var node = nodeobj.GetComponent<Node>();
        node.level = 1;
        nodeobj.transform.localScale = Vector3.one;
        node.tutorialSampleNode = true;

        // Sample Node
        nodeobj = (GameObject)Instantiate(node1Prefab, new Vector3(6, -2.5f, 60), Quaternion.Euler(0, 180, 0));
        node = nodeobj.GetComponent<Node>();
        node.level = 1;
        nodeobj.transform.localScale = Vector3.one;
        node.tutorialSampleNode = true;

        // $$$$ node
        nodeobj = (GameObject)Instantiate(node1Prefab, new Vector3(-12, -15, 60), Quaternion.Euler(0, 180, 0));
        node = nodeobj.GetComponent<Node>();
        node.level = 1;
        nodeobj.transform.localScale = Vector3.one;
        node.tutorialMoneyNode = true;

        // Sample node
        nodeobj = (GameObject)Instantiate(node1Prefab, new Vector3(12, -15, 60), Quaternion.Euler(0, 180, 0));
        node = nodeobj.GetComponent<Node>();
        node.level = 1;
        nodeobj.transform.localScale = Vector3.one;
        node.tutorialSampleNode = true;

        // Sample node
        nodeobj = (GameObject)Instantiate(node1Prefab, new Vector3(0, -15, 60), Quaternion.Euler(0, 180, 0));
        node = nodeobj.GetComponent<Node>();
        node.level = 1;
        nodeobj.transform.localScale = Vector3.one;
        node.tutorialSampleNode = true;

        SetupLinks();
    }

    /// <summary>
    /// Advances only when the caller reports the current phase, so stale or repeated reports do
    /// nothing; each step passes the new phase to tutStuff. The order is Beginning, Welcome,
    /// EnterNode, HackEasyNode, HackedNode, BuyHack, BuyVirus, ExitNode, InstallVirus,
    /// EnterTargetNode, CaptureTargetNode, End, and End has no successor. Outside tutorial mode
    /// every call is ignored.
    /// </summary>
    public void ProgressTutorialPhase(TutorialPhase completed)
    {
        if (!tutorialMode)
            return;

        if (phase == TutorialPhase.Beginning && completed == phase)
        {
            phase = TutorialPhase.Welcome;
            SpawnSingleNode();
            tutStuff.TutorialSequence(phase);
        }

        // A separate if rather than an else, yet it cannot chain from the block above: after
        // Beginning completes, completed is still Beginning while phase is now Welcome.
        if (phase == TutorialPhase.Welcome && completed == phase)
        {
            // Completing Welcome builds the sample network and scales the HUD texts hidden by
            // LoadTutorial back to full size.
            StartCoroutine(SpawnTutorialNetwork());

            iTween.ScaleTo(player.statsText.gameObject, iTween.Hash("scale", Vector3.one, "time", 2, "delay", 1));
            iTween.ScaleTo(player.playerHUDText.gameObject, iTween.Hash("scale", Vector3.one, "time", 2, "delay", 1));

            phase = TutorialPhase.EnterNode;
            tutStuff.TutorialSequence(phase);
        }
        else if (phase == TutorialPhase.EnterNode && completed == phase)
        {
            Debug.Log("1111111111111111111111111");
            phase = TutorialPhase.HackEasyNode;
            tutStuff.TutorialSequence(phase);
        }
        else if (phase == TutorialPhase.HackEasyNode && completed == phase)
        {
            Debug.Log("2222222222222222222222222222");
            phase = TutorialPhase.HackedNode;
            tutStuff.TutorialSequence(phase);
        }
        else if (phase == TutorialPhase.HackedNode && completed == phase)
        {
            Debug.Log("33333333333333333333333333");
            phase = TutorialPhase.BuyHack;
            tutStuff.TutorialSequence(phase);
        }
        else if (phase == TutorialPhase.BuyHack && completed == phase)
        {
            phase = TutorialPhase.BuyVirus;
            tutStuff.TutorialSequence(phase);
        }
        else if (phase == TutorialPhase.BuyVirus && completed == phase)
        {
            phase = TutorialPhase.ExitNode;
            tutStuff.TutorialSequence(phase);
        }
        else if (phase == TutorialPhase.ExitNode && completed == phase)
        {
            phase = TutorialPhase.InstallVirus;
            tutStuff.TutorialSequence(phase);
        }
        else if (phase == TutorialPhase.InstallVirus && completed == phase)
        {
            phase = TutorialPhase.EnterTargetNode;
            tutStuff.TutorialSequence(phase);
        }
        else if (phase == TutorialPhase.EnterTargetNode && completed == phase)
        {
            phase = TutorialPhase.CaptureTargetNode;
            tutStuff.TutorialSequence(phase);
        }
        else if (phase == TutorialPhase.CaptureTargetNode && completed == phase)
        {
            phase = TutorialPhase.End;
            tutStuff.TutorialSequence(phase);
        }
        else if (phase == TutorialPhase.End && completed == phase)
        {

        }
        Debug.Log(phase.ToString() + ", " + completed.ToString());

    }
}
