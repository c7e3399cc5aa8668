/*
 * Runs one bus level: it spawns a bus stop prefab at a Levels position, adds a countdown budget
 * based on the straight-line distance to that stop, and moves to a random next stop once enough
 * passengers are counted, ending the level at the last stop. Update polls public static flags such
 * as reached, fine, playercollision, dooron, life, fail and comp, acts on each and clears it.
 * Door, camera and brake state change together through Dooraction, waithell and Doordelay. On a
 * win or a loss, coroutines slide in a result panel, bank the coins and then count the results up
 * frame by frame through Scoringfun and scoredelay.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameManager1 : MonoBehaviour {
    /// <summary>
    /// Indices are fixed by the code below: 0 pause, 1 complete, 2 fail, 3 settings, 4 life panel;
    /// the timer only runs while 1 and 2 are inactive.
    /// </summary>
    public GameObject[] panels;
    public GameObject RCCcam;
    public GameObject[] generalcam;
    /// <summary>
    /// Holds which car camera to restore after the door closes: 1 is generalcam and 2 is drivecam;
    /// waithell sets it and Doordelay reads it.
    /// </summary>
    private int camactive;
    public GameObject[] drivecam;
    public GameObject RCCcanvas;
    public Text Coins;
    public Text TimeLap;
    public int carindex;
    public GameObject[] vehicles;

    public GameObject[] Levels;
    /// <summary>
    /// Remaining seconds on the countdown; each new stop adds its allotment, Update subtracts
    /// Time.deltaTime, and the value may go below zero.
    /// </summary>
    float timevlap;
    public int[] intime;
    /// <summary>
    /// Allotment in seconds for the most recent stop only, computed as the whole distance divided
    /// by 7; Scoringfun compares the remaining time against it.
    /// </summary>
    int giventime;
    /// <summary>
    /// Static so that any script can raise them; Update checks life first, then fail, then comp,
    /// and handles only one of them per frame.
    /// </summary>
    public static bool comp, fail, life;
    public static int lvlno, mapno;
    public GameObject Soundbtn, Musicbtn;
    public Sprite on, off;
    public GameObject brakes;
    public GameObject Soundobj, Musicobj;
    public AudioSource Btnclicksound;
    public Text lifeerror;
    int coinsint, timeint;
    bool failtime;
    float ftime;
    int timeoflap;
    int totalscore;
    public string timetaken;
    public Text coinstxt, timetxt, totalrewardtxt;
    public Text coinstxt1, timetxt1, totalrewardtxt1;
    public GameObject Pausepnl, Completepnl, Failpnl, Playsetting, Lifepnl, panelloc, paneltoploc;
    public bool hold, scorebool, calscore;
    int coinvalue, minvalue, secvalue;
    int coincounter, scorecounter;
    public static bool caroverturn;
    public static bool anytri;
    public GameObject Disablecontrol, Disablemap;
    public AudioSource Countersound;
    public RCC_Camera.CameraMode Mode;
    public GameObject[] door;
    public static int dooron;
    public GameObject doorbtn;
    public GameObject Busloc;
    public GameObject[] maplocations;
    public static bool reached;
    public static GameObject passengerreached;
    public static int passengerin, passengercount;
    public static GameObject vehicle;
    public GameObject Finepannel, collisionpannel;
    /// <summary>
    /// x counts reached events at the current stop; Update compares it against passengercount to
    /// decide when the stop is done.
    /// </summary>
    public static int x, y;
    public static bool fine, playercollision;
    public static float vspeed, vbreak, vhandling, vengine;
    public int currentstop, totalstops;
    public static bool inout;
    public static int pickanddrop;
    private int collisionhits;
    public static bool Laststop;
    public GameObject Footsteps;
    public GameObject Horn;
    public GameObject indicatorsound;
    public static bool indicator;
    public Object Busstopprefb;
    public GameObject thisstop;
    public static bool passengerval;
    /// <summary>
    /// Door brake state read by Update: 1 reapplies a huge brake torque every frame, 2 restores the
    /// saved torque once and returns to 0.
    /// </summary>
    int dooropened;
    /// <summary>
    /// Brake torque saved by Dooraction before the door opens, so Update can put it back when the
    /// door closes.
    /// </summary>
    float Brake;
    int min, sec;
    /// <summary>
    /// Set by Skiplife so that Panelclosedelay raises fail once the life panel has closed.
    /// </summary>
    bool skip;
    private RCC_Settings RCCSettingsInstance;

    /// <summary>
    /// Fetches RCC_Settings.Instance on first use and caches it, so later reads skip the lookup.
    /// </summary>
    private RCC_Settings RCCSettings {
        get {
            if (RCCSettingsInstance == null)
                RCCSettingsInstance = RCC_Settings.Instance;

            return RCCSettingsInstance;
        }
    }
    /// <summary>
    /// The flags are static, so they keep their values across scene reloads; every one used by
    /// Update is reset here before play starts.
    /// </summary>
    void Start () {
        passengerval = false;
        Musicobj.SetActive(false);
       
        camactive = 1;
        comp = false;
        fail = false; life = false;
        reached = false;
        Laststop = false;
        pickanddrop = 0;
        inout = false;
        fine = false;
        playercollision = false;
        passengerin = 0;
        passengercount = 0;
        x = 0;
        anytri = false;
        Disablecontrol.SetActive(true);
        Disablemap.SetActive(true);
        giventime =  0;

        if (PlayerPrefs.GetInt("sound", 1) == 1) 
        {
            Soundobj.SetActive(true);
            AudioListener.volume = 1;
        }
        else if (PlayerPrefs.GetInt("sound", 1) == 0) 
        {
            Soundobj.SetActive(false);
            AudioListener.volume = 0;
        }
        Time.timeScale = 1;

        // This overrides the volume set just above: the listener is muted only when both sound and
        // music are off.
        if (PlayerPrefs.GetInt("sound", 1) == 0 && PlayerPrefs.GetInt("music", 1) == 0) 
        {
            AudioListener.volume = 0;
        }
        else 
        {
            AudioListener.volume = 1;
        }

        // Control preference 1 turns off both tilt and wheel steering, 2 uses the accelerometer
        // and 3 uses the steering wheel; other values leave RCC settings as they are.
        if (PlayerPrefs.GetInt("control", 1) == 1)
        {
            RCCSettings.useAccelerometerForSteering = false;
            RCCSettings.useSteeringWheelForSteering = false;
        }
        else if (PlayerPrefs.GetInt("control", 1) == 2)
        {
            RCCSettings.useAccelerometerForSteering = true;
            RCCSettings.useSteeringWheelForSteering = false;
        }
        else if (PlayerPrefs.GetInt("control", 1) == 3)
        {
            RCCSettings.useAccelerometerForSteering = false;
            RCCSettings.useSteeringWheelForSteering = true;
        }

        // The stored car index picks the vehicle, and the same index is used into drivecam,
        // generalcam and door, so those arrays must line up with vehicles.
        carindex = PlayerPrefs.GetInt("selectedcar",0);
        vehicles[carindex].SetActive(true);
        vehicle = vehicles[carindex];
        GameObject player = GameObject.FindGameObjectWithTag("Playerorg");
        RCCcam.SetActive(true);
         FindObjectOfType<RCC_Camera>().cameraMode = RCC_Camera.CameraMode.ORBIT;
        Passengerseatsystem1.vehbool = true;
        Passengerseatsystem1.getseat = false;
       
        currentstop = 0;
        // totalstops is Levels.Length - 1, and the level ends at the stop where currentstop equals
        // it, so with 5 Levels entries, 5 stops are served (currentstop 0 through 4).
        totalstops = Levels.Length-1;
        // The first stop always uses Levels[1]; later stops use random indices.
        thisstop = (GameObject)Instantiate(Busstopprefb, Levels[1].transform.position, Levels[1].transform.rotation);
        GameObject child = thisstop.transform.GetChild(0).GetChild(Random.Range(0,thisstop.transform.childCount-1)).gameObject;
        child.SetActive(true);
        var dist = Vector3.Distance(player.transform.position, thisstop.transform.position);
        // The cast applies to dist before the division, so this is integer division: a distance of
        // 150.9 becomes 150 / 7 = 21 seconds.
        giventime = (int)dist / 7;
        print("distance : " + dist);
        timevlap = timevlap + giventime;
        print("time : " + timevlap);
        PlayerPrefs.SetInt("lvlcoins", 0);
        drivecam[carindex].SetActive(false);
        generalcam[carindex].SetActive(false);
        // The RCC orbit camera is shown for two seconds as an intro, and then canon switches to
        // the car's general camera.
        Invoke("canon",2);
    }
    /// <summary>
    /// Swaps from the RCC camera to the selected car's general camera, with the drive camera left
    /// off.
    /// </summary>
    public void canon() 
    {
        RCCcam.SetActive(false);
        drivecam[carindex].SetActive(false);
        generalcam[carindex].SetActive(true);
    }
	// Update is called once per frame
	void Update () {
        if (indicator)
            indicatorsound.SetActive(true);
        else if (!indicator)
            indicatorsound.SetActive(false);

        // While the door is open this runs every frame, so the huge brake torque holds the bus
        // still even if something else changes it.
        if (dooropened == 1)
        {
            vehicles[carindex].GetComponent<RCC_CarControllerV3>().brakeTorque = 900000000000;
            brakes.GetComponent<RCC_UIController>().pressing = true;
            print("opened");
        }
        else if(dooropened == 2)
        {
            brakes.GetComponent<RCC_UIController>().pressing = false;
            vehicles[carindex].GetComponent<RCC_CarControllerV3>().brakeTorque = Brake;
            dooropened = 0;
            print("closed");
        }
        // Each reached signal counts once at the current stop; it only parents a passenger to the
        // bus when inout is set.
        if(reached)
        {
            reached = false;
            x++;
            if (inout)
            {
                Passengerreacheddestination();
            }
            print("passenger count   :  " + passengercount);
            print("x  :  " + x);
            // The stop finishes when x reaches passengercount - 1 or more; for example, with
            // passengercount 4 it fires at x = 3, and with passengercount 0 it fires on the first
            // signal.
            if (x == passengercount-1 || x >= passengercount)
            {
                if (currentstop != totalstops)
                {
                    thisstop.SetActive(false);
                    Footsteps.SetActive(false);
                    // Random.Range with ints excludes the maximum, so the next stop is one of
                    // Levels[0] through Levels[Length - 2], and the same spot can come up again.
                    int b = Random.Range(0, totalstops);
                    totalstops = Levels.Length - 1;
                    currentstop++;
                    thisstop = (GameObject)Instantiate(Busstopprefb, Levels[b].transform.position, Levels[b].transform.rotation);
                    GameObject child = thisstop.transform.GetChild(0).GetChild(Random.Range(0, thisstop.transform.childCount - 1)).gameObject;
                    child.SetActive(true);

                    GameObject player = GameObject.FindGameObjectWithTag("Playerorg");
                    var dist = Vector3.Distance(player.transform.position, thisstop.transform.position);
                    // Same budget rule as in Start; the new seconds are added to whatever time is
                    // left rather than replacing it.
                    giventime = (int)dist / 7;
                    print("distance : " + dist);
                    timevlap = timevlap + giventime;
                    thisstop.GetComponent<bl_MiniMapItem>().enabled = true;
                    doorbtn.SetActive(true);
                    // The new stop's pickdrop mode comes from its busstopmanager, and the per-stop
                    // counters restart at zero.
                    pickanddrop = thisstop.GetComponent<busstopmanager>().pickdrop;
                    x = 0;
                    passengercount = 0;
                }
                else if (currentstop == totalstops)
                {
                    Footsteps.SetActive(false);
                    // Boarding ends here, or the stop's last passenger would complete the level
                    // again.
                    Passengerseatsystem1.getseat = false;
                    comp = true;
                }
            }
        }
        if(fine)
        {
            fine = false;
            // A fine takes 100 from the level coins, which can push the total below zero; fines
            // and collisions share collisionhits, and the third hit of either kind fails the
            // level.
            PlayerPrefs.SetInt("lvlcoins",  PlayerPrefs.GetInt("lvlcoins", 0) - 100);
            Finepannel.SetActive(true);
            collisionhits++;
            if (collisionhits == 3)
            {
                fail = true;
            }
            // Hides the fine or collision popup half a second later.
            Invoke("finewait",0.5f);
        }
        if (playercollision)
        {
            playercollision = false;
            PlayerPrefs.SetInt("lvlcoins", PlayerPrefs.GetInt("lvlcoins", 0) - 100);
            collisionpannel.SetActive(true);
            collisionhits++;
            if (collisionhits == 3)
            {
                fail = true;
            }
            Invoke("finewait", 0.5f);
        }
        if(anytri)
        {
            Disablecontrol.SetActive(false);
        }
        // dooron is a one-shot request from outside: 1 shows the door button and holds the brakes,
        // 2 releases them and hides the button; it is reset to 0 immediately either way.
        if (dooron == 1)
        {
            dooron = 0;
            if (!doorbtn.activeInHierarchy)
            {
                brakes.GetComponent<RCC_UIController>().pressing = true;
                doorbtn.SetActive(true);
                // Arriving at the final stop raises Laststop for any script that reads it.
                if (currentstop == totalstops)
                {
                    Laststop = true;
                }
            }
        }
        else if (dooron == 2)
        {
            dooron = 0;
            brakes.GetComponent<RCC_UIController>().pressing = false;
            if (doorbtn.activeInHierarchy)
            {
                doorbtn.SetActive(false);
            }
        }
        // The countdown stops once the complete or fail panel is active, so the time used for
        // scoring stays fixed.
        if (!panels[1].activeInHierarchy && !panels[2].activeInHierarchy)
        {
            timevlap -= Time.deltaTime;
            UpdateLevelTimer(timevlap);
        }
        if (life == true)
        {
            brakes.GetComponent<RCC_UIController>().pressing = true;
            // The car tagged Player is hidden rather than destroyed so that a bought or rewarded
            // life can reactivate vehicles[carindex].
            GameObject.FindWithTag("Player").SetActive(false);
            life = false;
            Lifefun();
        }
        else if (fail == true)
        {
            brakes.GetComponent<RCC_UIController>().pressing = true;
            Failfun();
            fail = false;
        }
        else if (comp == true)
        {
            brakes.GetComponent<RCC_UIController>().pressing = true;
            comp = false;
            Completefun();
        }

       
        // Starts the step-by-step result counter once Panelsdelay has set scorebool, and keeps it
        // going every frame until scoredelay sets hold.
        if (!hold && scorebool)
            Scoringfun();

        // The rewardvdo preference acts as a mailbox from the ad code: 1 means the reward was
        // earned and the car is revived, 2 means it failed; both are reset to 0, and only while
        // the life panel is open.
        if (PlayerPrefs.GetInt("rewardvdo", 0) == 1 && panels[4].activeInHierarchy)
        {
            PlayerPrefs.SetInt("rewardvdo", 0);
            Time.timeScale = 1;
            iTween.MoveTo(Lifepnl, iTween.Hash("x", paneltoploc.transform.position.x, "y", paneltoploc.transform.position.y, "easeType", "spring", "time", 1, "Delay", 0));
            StartCoroutine(Panelclosedelay());
            vehicles[carindex].SetActive(true);
        }
        else if (PlayerPrefs.GetInt("rewardvdo", 0) == 2 && panels[4].activeInHierarchy)
        {
            lifeerror.text = "Error: Network Problem";
            PlayerPrefs.SetInt("rewardvdo", 0);
        }
    
        if (caroverturn)
        {
            caroverturn = false;
        }
    }
    /// <summary>
    /// Splits the remaining seconds into minutes and seconds for the HUD; for example, 125.6 gives
    /// floor(2.09) = 2 minutes and round(5.6) = 6 seconds, shown as "02 : 06".
    /// </summary>
    public void UpdateLevelTimer(float totalSeconds)
    {
        // The whole-second value is kept for Scoringfun, which judges the time bonus from it.
        timeint = (int)totalSeconds;

        int minutes = Mathf.FloorToInt(totalSeconds / 60f);
        int seconds = Mathf.RoundToInt(totalSeconds % 60f);

        min = minutes;
        sec = seconds;


        timetaken = minutes.ToString("00") + " : " + seconds.ToString("00");
        TimeLap.text = timetaken;
        Coins.text = PlayerPrefs.GetInt("lvlcoins", 0) + (string.Empty);
    }

    /// <summary>
    /// Opens the pause panel, plays music if it is enabled, and hides the controls and the map;
    /// Panelfreezedelay freezes time once the panel has slid in.
    /// </summary>
    public void Pause()
    {

        if (PlayerPrefs.GetInt("sound", 1) == 1)
        {
            AudioListener.volume = 1f;
        }
        if (PlayerPrefs.GetInt("music", 1) == 1)
        {
            AudioListener.volume = 1f;
            Musicobj.SetActive(true);
        }
        else if (PlayerPrefs.GetInt("music", 1) == 0)
        {
            AudioListener.volume = 0f;
            Musicobj.SetActive(false);
        }
        Btnclicksound.Play();
        panels[0].SetActive(true);
        Disablemap.SetActive(false);
        Disablecontrol.SetActive(false);
        iTween.MoveTo(Pausepnl, iTween.Hash("x", panelloc.transform.position.x, "y", panelloc.transform.position.y, "easeType", "spring", "time", 1, "Delay", 0));
        StartCoroutine(Panelfreezedelay());
    }
    /// <summary>
    /// Opens the settings panel and sets the sound and music button sprites from the saved
    /// preferences.
    /// </summary>
    public void Setting()
    {
        if (PlayerPrefs.GetInt("sound", 1) == 1 && PlayerPrefs.GetInt("music", 1) == 1)
        {
            AudioListener.volume = 1f;
        }
        Btnclicksound.Play();
        Disablemap.SetActive(false);
        Disablecontrol.SetActive(false);
        panels[3].SetActive(true);
        iTween.MoveTo(Playsetting, iTween.Hash("x", panelloc.transform.position.x, "y", panelloc.transform.position.y, "easeType", "spring", "time", 1, "Delay", 0));
        StartCoroutine(Panelfreezedelay());
        if(PlayerPrefs.GetInt("sound", 1) == 1) {
            Soundbtn.GetComponent<Image>().overrideSprite = on;
        }
        else if(PlayerPrefs.GetInt("sound", 1) == 0) {
            Soundbtn.GetComponent<Image>().overrideSprite = off;
        }
        if(PlayerPrefs.GetInt("music", 1) == 1) {
            Musicbtn.GetComponent<Image>().overrideSprite = on;
        }
        else if(PlayerPrefs.GetInt("music", 1) == 0) {
            Musicbtn.GetComponent<Image>().overrideSprite = off;
        }
    }

    /// <summary>
    /// Toggles the saved sound preference; the final volume check keeps the listener audible while
    /// music is still on, even with sound off.
    /// </summary>
    public void Sound() {
        Btnclicksound.Play();
        if (PlayerPrefs.GetInt("sound", 1) == 1) {
            Soundbtn.GetComponent<Image>().overrideSprite = off;
            PlayerPrefs.SetInt("sound",  0);
            AudioListener.volume = 0;
            Soundobj.SetActive(false);
        } else if (PlayerPrefs.GetInt("sound", 1) == 0) {
            Soundbtn.GetComponent<Image>().overrideSprite = on;
            PlayerPrefs.SetInt("sound",  1);
            AudioListener.volume = 1;
            Soundobj.SetActive(true);
        }

        if (PlayerPrefs.GetInt("sound", 1) == 0 && PlayerPrefs.GetInt("music", 1) == 0) {
            AudioListener.volume = 0;
        }
        else 
        {
            AudioListener.volume = 1;
        }
    }

    /// <summary>
    /// Toggles music; turning it off mutes the listener only when sound is already off.
    /// </summary>
    public void Music() {
        Btnclicksound.Play();
        if (PlayerPrefs.GetInt("music", 1) == 1) {
            Musicbtn.GetComponent<Image>().overrideSprite = off;
            PlayerPrefs.SetInt("music",  0);
            Musicobj.SetActive(false);
            if (PlayerPrefs.GetInt("sound", 1) == 0)
            {
                AudioListener.volume = 0;
            }
        } else if (PlayerPrefs.GetInt("music", 1) == 0) {
            Musicbtn.GetComponent<Image>().overrideSprite = on;
            PlayerPrefs.SetInt("music",  1);
            if (PlayerPrefs.GetInt("sound", 1) == 0 && PlayerPrefs.GetInt("music", 1) == 0)
            {
                AudioListener.volume = 0;
            }
            else
            {
                AudioListener.volume = 1;
            }
            Musicobj.SetActive(true);
        }
    }
    /// <summary>
    /// Slides the settings panel away and unfreezes time; Panelclosedelay deactivates panels[3] a
    /// second later.
    /// </summary>
    public void settingback()
    {
        Btnclicksound.Play();
        Time.timeScale = 1;
        iTween.MoveTo(Playsetting, iTween.Hash("x", paneltoploc.transform.position.x, "y", paneltoploc.transform.position.y, "easeType", "spring", "time", 1, "Delay", 0));
        StartCoroutine(Panelclosedelay());
        Disablemap.SetActive(true);
        Disablecontrol.SetActive(true);
        if(PlayerPrefs.GetInt("sound", 1) == 1) {
            Soundobj.SetActive(true);
            AudioListener.volume = 1;
        } else if(PlayerPrefs.GetInt("sound", 1) == 0) {
            Soundobj.SetActive(false);
            AudioListener.volume = 0;
        }
    }
    /// <summary>
    /// Opens the extra-life panel, which then freezes time the same way the pause panel does.
    /// </summary>
    public void Lifefun()
    {
        if (PlayerPrefs.GetInt("sound", 1) == 1 && PlayerPrefs.GetInt("music", 1) == 1)
        {
            AudioListener.volume = 1f;
        }
        Btnclicksound.Play();
        panels[4].SetActive(true);
        iTween.MoveTo(Lifepnl, iTween.Hash("x", panelloc.transform.position.x, "y", panelloc.transform.position.y, "easeType", "spring", "time", 1, "Delay", 0));
        StartCoroutine(Panelfreezedelay());
    }
    public void videolife() {
        Btnclicksound.Play();
        AdsTest.ShowUnityRewardedvideo();
    }
    /// <summary>
    /// Buying a life costs 200 banked coins; it closes the panel, releases the brakes and
    /// reactivates the hidden car.
    /// </summary>
    public void Diamondlife()
    {
        if (PlayerPrefs.GetInt("coins", 0) >= 200)
        {
            Time.timeScale = 1;
            lifeerror.text = string.Empty;
            PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") - 200);
            Time.timeScale = 1;
            iTween.MoveTo(Lifepnl, iTween.Hash("x", paneltoploc.transform.position.x, "y", paneltoploc.transform.position.y, "easeType", "spring", "time", 1, "Delay", 0));
            StartCoroutine(Panelclosedelay());
            brakes.GetComponent<RCC_UIController>().pressing = false;
            vehicles[carindex].SetActive(true);
        }
        else
        {
            lifeerror.text = "Error: No enough cash!";
        }
    }

    /// <summary>
    /// Declining a life closes the panel and sets skip, so the level fails once the panel is gone.
    /// </summary>
    public void Skiplife()
    {
        Time.timeScale = 1;
        lifeerror.text = string.Empty;
        iTween.MoveTo(Lifepnl, iTween.Hash("x", paneltoploc.transform.position.x, "y", paneltoploc.transform.position.y, "easeType", "spring", "time", 0.5f, "Delay", 0));
        StartCoroutine(Panelclosedelay());
        skip = true;
    }

    /// <summary>
    /// The level coins are banked here, and Scoringfun later adds only the bonus on top of them.
    /// </summary>
    public void Completefun()
    {
        Disablecontrol.SetActive(false);
        Disablemap.SetActive(false);
        doorbtn.SetActive(false);
        if (PlayerPrefs.GetInt("music", 1) == 1)
        {
            AudioListener.volume = 1f;
            Musicobj.SetActive(true);
        }
        else if (PlayerPrefs.GetInt("music", 1) == 0)
        {
            AudioListener.volume = 0f;
            Musicobj.SetActive(false);
        }
        StartCoroutine(CompDelay());
        // The level coins are added even when they are negative from fines, so banked coins can go
        // down.
        PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins", 0) + PlayerPrefs.GetInt("lvlcoins", 0));

    }

    /// <summary>
    /// Does the same as Completefun but leads to FailDelay; fines still count toward the banked
    /// coins here too.
    /// </summary>
    public void Failfun()
    {
        Disablecontrol.SetActive(false);
        Disablemap.SetActive(false);
        doorbtn.SetActive(false);
        if (PlayerPrefs.GetInt("music", 1) == 1)
        {
            AudioListener.volume = 1f;
            Musicobj.SetActive(true);
        }
        else if (PlayerPrefs.GetInt("music", 1) == 0)
        {
            AudioListener.volume = 0f;
            Musicobj.SetActive(false);
        }
        StartCoroutine(FailDelay());
        PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins", 0) + PlayerPrefs.GetInt("lvlcoins", 0));
    }

    public void Home() {
        Btnclicksound.Play();
        Time.timeScale = 1;
        // Scene index 0 is loaded for Home, and index 1 is reloaded by Restart and Next.
        Application.LoadLevel(0);
    }
    public void Restart() {
        Btnclicksound.Play();
        Time.timeScale = 1;
        Application.LoadLevel(1);
    }

    public void Resume() {
        Btnclicksound.Play();
        Time.timeScale = 1;
        iTween.MoveTo(Pausepnl, iTween.Hash("x", paneltoploc.transform.position.x, "y", paneltoploc.transform.position.y, "easeType", "spring", "time", 1, "Delay", 0.2f));
        StartCoroutine(Panelclosedelay());
        Disablecontrol.SetActive(true);
        Disablemap.SetActive(true);
        if (PlayerPrefs.GetInt("sound", 1) == 1) {
            Soundobj.SetActive(true);
            AudioListener.volume = 1;
        } else if (PlayerPrefs.GetInt("sound", 1) == 0) {
            Soundobj.SetActive(false);
            AudioListener.volume = 0;
        }
        Musicobj.SetActive(false);
        Time.timeScale = 1;
    }
    public void Next() {
        Btnclicksound.Play();
        Time.timeScale = 1;
        // The static level number is capped at 99 and survives the reload of scene 1.
        if (lvlno < 99) {
            lvlno = lvlno + 1;
        }
        Application.LoadLevel(1);
    }

    /// <summary>
    /// Button index 0, 1 or 2 is stored as control preference 1, 2 or 3, matching the mapping in
    /// Start, and then the settings panel closes.
    /// </summary>
    public void ChangeController(int index)
    {
        Btnclicksound.Play();
        switch (index)
        {
            case (0):
                PlayerPrefs.SetInt("control", 1);
                RCCSettings.useAccelerometerForSteering = false;
                RCCSettings.useSteeringWheelForSteering = false;
                settingback();
                break;
            case (1):
                PlayerPrefs.SetInt("control", 2);
                RCCSettings.useAccelerometerForSteering = true;
                RCCSettings.useSteeringWheelForSteering = false;
                settingback();
                break;
            case (2):
                PlayerPrefs.SetInt("control", 3);
                RCCSettings.useAccelerometerForSteering = false;
                RCCSettings.useSteeringWheelForSteering = true;
                settingback();
                break;
        }
    }
    /// <summary>
    /// The half-second wait lets the last frame's actions settle before scoring; calscore makes
    /// Scoringfun compute the total exactly once.
    /// </summary>
    IEnumerator CompDelay()
    {
        yield return new WaitForSeconds(0.5f);
        calscore = true;
        Scoringfun();
        panels[1].SetActive(true);
        iTween.MoveTo(Completepnl, iTween.Hash("x", panelloc.transform.position.x, "y", panelloc.transform.position.y, "easeType", "spring", "time", 1, "Delay", 0.2f));
        // Progress moves forward only when replaying the highest unlocked level; for example, with
        // lvlno 5 and levelsel 5, map goes up by one because 5 % 5 == 0, and levelsel becomes 6.
        if (lvlno == PlayerPrefs.GetInt("levelsel", 0))
        {
            if (PlayerPrefs.GetInt("levelsel", 0) % 5 == 0)
            {
                PlayerPrefs.SetInt("map", PlayerPrefs.GetInt("map", 0) + 1);
            }
            PlayerPrefs.SetInt("levelsel", lvlno + 1);
        }

        if (PlayerPrefs.GetInt("sound", 1) == 1 && PlayerPrefs.GetInt("music", 1) == 1)
        {
            AudioListener.volume = 1f;
        }
        StartCoroutine(Panelsdelay());
    }
    /// <summary>
    /// Destroys the car tagged Player and scores with failtime set, so no time bonus is given.
    /// </summary>
    IEnumerator FailDelay()
    {
        yield return new WaitForSeconds(0.2f);
        Destroy(GameObject.FindWithTag("Player"));
        failtime = true;
        calscore = true;
        Scoringfun();
        panels[2].SetActive(true);
        iTween.MoveTo(Failpnl, iTween.Hash("x", panelloc.transform.position.x, "y", panelloc.transform.position.y, "easeType", "spring", "time", 0.5, "Delay", 0));
        if (PlayerPrefs.GetInt("sound", 1) == 1 && PlayerPrefs.GetInt("music", 1) == 1)
        {
            AudioListener.volume = 1f;
        }
        StartCoroutine(Panelsdelay());
    }
    /// <summary>
    /// WaitForSeconds uses scaled time, so it waits out the one-second panel slide before setting
    /// timeScale to 0.
    /// </summary>
    IEnumerator Panelfreezedelay()
    {
        
        yield return new WaitForSeconds(1f);
        Time.timeScale = 0;
        AdsTest.ShowUnityAdWhenReady();
    }
    /// <summary>
    /// Holds the counting animation back for a second while the result panel slides in.
    /// </summary>
    IEnumerator Panelsdelay()
    {
        yield return new WaitForSeconds(1f);
        scorebool = true;
    }
    /// <summary>
    /// Deactivates only the first of the pause, settings or life panels that is active, after its
    /// slide-out tween.
    /// </summary>
    IEnumerator Panelclosedelay()
    {
        yield return new WaitForSeconds(1f);
        if (panels[0].activeInHierarchy)
        {
            panels[0].SetActive(false);
        }
        else if (panels[3].activeInHierarchy)
        {
            panels[3].SetActive(false);
        }
        else if (panels[4].activeInHierarchy)
        {
            panels[4].SetActive(false);
        }
        if(skip)
        {
            skip = false;
            fail = true;
        }
    }
    /// <summary>
    /// The calscore part runs once per result: on a fail the total is just the level coins, and on
    /// a win it adds a time bonus and a random amount whose range rises by 500 for each map number
    /// from 0 to 4.
    /// </summary>
    public void Scoringfun()
    {
        if (calscore)
        {
            coinsint = PlayerPrefs.GetInt("lvlcoins", 0);
            calscore = false;
            if (failtime)
            {
                ftime = 0;

                if (mapno == 0)
                {
                    totalscore = coinsint;
                }
                else if (mapno == 1)
                {
                    totalscore = coinsint;
                }
                else if (mapno == 2)
                {
                    totalscore = coinsint;
                }
                else if (mapno == 3)
                {
                    totalscore = coinsint;
                }
                else if (mapno == 4)
                {
                    totalscore = coinsint;
                }
            }
            else if (!failtime)
            {
                // Time left above the stop's allotment gives no bonus; otherwise the bonus is
                // timeoflap / giventime + timeoflap, so giventime 40 and 10 seconds left give 30 /
                // 40 + 30 = 30.75; exactly 0 seconds leaves ftime unchanged.
                if (timeint > giventime)
                {
                    timeoflap = 0;
                }
                else if (timeint > 0)
                {
                    timeoflap = giventime - timeint;
                    ftime = ((float)timeoflap / giventime) + timeoflap;
                }
                else if (timeint < 0)
                {
                    timeoflap = giventime - timeint;
                    ftime = ((float)timeoflap / giventime) + timeoflap;
                }
                if (mapno == 0)
                {
                    // Random.Range with ints excludes its maximum, so map 0 adds 1000 to 1499.
                    totalscore = (int)(coinsint + ftime + Random.Range(1000, 1500));
                }
                else if (mapno == 1)
                {
                    totalscore = (int)(coinsint + ftime + Random.Range(1500, 2000));
                }
                else if (mapno == 2)
                {
                    totalscore = (int)(coinsint + ftime + Random.Range(2000, 2500));
                }
                else if (mapno == 3)
                {
                    totalscore = (int)(coinsint + ftime + Random.Range(2500, 3000));
                }
                else if (mapno == 4)
                {
                    totalscore = (int)(coinsint + ftime + Random.Range(3000, 3500));
                }
            }
            // Completefun or Failfun has already added the level coins, so only the rest of the
            // total is added here.
            PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins", 0) + totalscore - coinsint);
            coinvalue = PlayerPrefs.GetInt("lvlcoins", 0);
        }
        // This loop runs at most once, because its body clears scorebool right away; scoredelay
        // sets scorebool again to request the next step.
        while (!hold && scorebool)
        {
            scorebool = false;
            StartCoroutine(scoredelay());
        }
    }


    /// <summary>
    /// Advances one counter per call, in order: coins by up to 15, then seconds by up to 15, then
    /// minutes by up to 2, then the total by up to 70. For example, 40 coins show as 15, 30 and
    /// then 40.
    /// </summary>
    IEnumerator scoredelay()
    {
        yield return new WaitForSeconds(0f);
        if (coinvalue != coincounter)
        {
            Countersound.Play();
            if (coinvalue <= coincounter + 15)
            {
                coincounter = coinvalue;
            }
            else
            {
                coincounter += 15;
            }
            coinstxt.text = coincounter + (string.Empty);
            coinstxt1.text = coincounter + (string.Empty);
        }
        else if (coinvalue == coincounter)
        {
            if (sec != secvalue)
            {
                if (sec <= secvalue + 15)
                {
                    secvalue = sec;
                }
                else
                {
                    secvalue += 15;
                }
                timetxt.text = (minvalue.ToString("00") + " : " + secvalue.ToString("00"));
                timetxt1.text = (minvalue.ToString("00") + " : " + secvalue.ToString("00"));
            }
            else if (sec == secvalue)
            {
                if (min != minvalue)
                {
                    if (min <= minvalue + 2)
                    {
                        minvalue = min;
                    }
                    else
                    {
                        minvalue += 2;
                    }
                    timetxt.text = (minvalue.ToString("00") + " : " + secvalue.ToString("00"));
                    timetxt1.text = (minvalue.ToString("00") + " : " + secvalue.ToString("00"));
                }
                else if (min == minvalue)
                {
                    if (totalscore != scorecounter)
                    {
                        if (totalscore < scorecounter + 70)
                        {
                            scorecounter = totalscore;
                        }
                        else if (totalscore >= scorecounter + 70)
                        {
                            scorecounter += 70;
                        }
                        totalrewardtxt.text = scorecounter + (string.Empty);
                        totalrewardtxt1.text = scorecounter + (string.Empty);
                    }
                    else if (totalscore == scorecounter)
                    {
                        // When every counter matches, hold stops Update from calling Scoringfun
                        // again, and the count sound stops.
                        hold = true;
                        Countersound.Stop();
                        AdsTest._ShowAdmobIntertitial();
                    }
                }
            }
        }
        scorebool = true;
    }
    void finewait()
    {
        Finepannel.SetActive(false);
        collisionpannel.SetActive(false);

    }
    /// <summary>
    /// With the RCC camera off, this opens the door: it saves the brake torque, locks the brakes,
    /// and calls waithell 2.5 seconds later. With the RCC camera on, it closes the door, restores
    /// the brakes through Update, and brings back the car camera after a second.
    /// </summary>
    public void Dooraction()
    {
        if (!RCCcam.activeInHierarchy)
        {
            dooropened = 1;  
            brakes.GetComponent<RCC_UIController>().pressing = true;
            Brake = vehicles[carindex].GetComponent<RCC_CarControllerV3>().brakeTorque;
            doorbtn.SetActive(false);
            Invoke("waithell",2.5f);
        }
        else if (RCCcam.activeInHierarchy)
        {
            print(camactive);
            dooropened = 2;
            door[carindex].GetComponent<Animator>().SetBool("open", false);
            door[carindex].GetComponent<Animator>().SetBool("close", true);
            Disablecontrol.SetActive(true);
            doorbtn.SetActive(false);
            StartCoroutine(Doordelay());
            Passengerseatsystem1.getseat = false;
        }
    }
    /// <summary>
    /// Records which car camera was active, switches to the RCC orbit view, plays the door-open
    /// animation and lets passengers take seats.
    /// </summary>
    public void waithell() 
    {
        if (generalcam[carindex].activeInHierarchy)
        {
            camactive = 1;
            generalcam[carindex].SetActive(false);
        }
        if (drivecam[carindex].activeInHierarchy)
        {
            camactive = 2;
            drivecam[carindex].SetActive(false);
        }
        RCCcam.SetActive(true);
        FindObjectOfType<RCC_Camera>().cameraMode = RCC_Camera.CameraMode.ORBIT;
        Disablecontrol.SetActive(false);
        Footsteps.SetActive(true);
        door[carindex].GetComponent<Animator>().SetBool("open", true);
        door[carindex].GetComponent<Animator>().SetBool("close", false);
        Passengerseatsystem1.getseat = true;
    }
    public void waitend()
    {
        comp = true;
    }
    /// <summary>
    /// After the close animation has had a second to play, this returns to whichever car camera
    /// waithell recorded in camactive.
    /// </summary>
    IEnumerator Doordelay()
    {
        yield return new WaitForSeconds(1f);
        RCCcam.SetActive(false);
        if (camactive == 1)
        {
            generalcam[carindex].SetActive(true);
        }
        if (camactive == 2)
        {
            drivecam[carindex].SetActive(true);
        }
    }
    /// <summary>
    /// The static passengerreached object is parented to the current vehicle, so it moves with the
    /// bus from then on.
    /// </summary>
    public void Passengerreacheddestination()
    {
        reached = false;
        passengerreached.transform.parent = vehicles[carindex].transform;
        passengerin++;
    }

    /// <summary>
    /// Switches between the general and drive cameras of the current car; if neither is active, it
    /// does nothing.
    /// </summary>
    public void changecamerabutton()
    {
        if (generalcam[carindex].activeInHierarchy)
        {
            generalcam[carindex].SetActive(false);
            drivecam[carindex].SetActive(true);
        }
        else if (drivecam[carindex].activeInHierarchy)
        {
            generalcam[carindex].SetActive(true);
            drivecam[carindex].SetActive(false);
        }
    }
    /// <summary>
    /// Turning the horn object off and on restarts whatever it does when enabled, so each press
    /// triggers it again from the start.
    /// </summary>
    public void horn()
    {
        Horn.SetActive(false);
        Horn.SetActive(true);
    }
}
