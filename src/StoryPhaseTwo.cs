/*
 * Runs the second, operating phase of the game as a Unity component. While time is not paused,
 * each frame it advances scaled game time, adds or removes users at a rate derived from their
 * collected ratings, books income at the end of each cycle, and sets server RAM and CPU load from
 * the share of users active at that point in the cycle. It also ticks a list of TimerObjects whose
 * callbacks apply delayed work. Event cards loaded from a JSON file are either drawn at random on
 * a fixed interval or fired once all their trigger IDs appear in the shared event history. An
 * incident opens a dialog; the chosen response, or the first response when the reaction timer runs
 * out, applies StatEffects through ApplyEffect. ApplyEffect changes money, users, rates and
 * ratings, schedules its own revert when the effect has a duration, and shows the end screen on
 * defeat or victory.
 */
using System;
using System.Collections;
using System.Collections.Generic ;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SerializableData;

public class StoryPhaseTwo : MonoBehaviour
{
    public GameObject DashboardProgramPrefab;
    public GameObject incidentDialogPrefab;
    public GameObject incidentResponseButtonPrefab;
    public GameObject ButtonAnleitungP2;
    
    public GameObject EndScreenPrefab;
    public GameObject RectButtonPrefab;
    public GameObject MenuObject;
    public GameObject SummaryScreenPrefab;
    public GameObject LessonsLearned;
    public GameObject LessonsLearnedMenuButton;

    public Server server;
    /// <summary>
    /// Every pending delayed action lives here: effect reverts, delayed effects, upgrades, incident
    /// reaction timers and trigger delays. Update lowers each duration by scaled time and runs
    /// OnCompleted when it reaches zero.
    /// </summary>
    public List<TimerObject> activeTimers = new List<TimerObject> ();
    /// <summary>
    /// Cleared only when a dialog for an incident with noNewUsersWhilePending is minimized. It is
    /// set back to true when that incident is answered or its reaction time runs out. While false,
    /// UpdateUsers adds the RATING_USERS_CANT_JOIN rating instead of changing users.
    /// </summary>
    private bool usersCanJoin = true;

    // countdown until one user is added at a natural rate
    private float userIncrementCountdown;

    // Revenue per user
    private int incomePerUser;
    
    /// <summary>
    /// Seconds left in the current cycle, counted in scaled time. When Update finds it at or below
    /// zero, it increments cycleCount, refills it to CYCLE_LENGTH and raises OnCycleCompleted.
    /// </summary>
    private float cycleCountdown;
    /// <summary>
    /// Seconds until the next random card draw and trigger scan; it is refilled to
    /// INCIDENT_FREQUENCY each time it runs out.
    /// </summary>
    private float incidentCountdown;
    private int score = 0;
    /// <summary>
    /// Timers queued for removal. Both Update and the incident response buttons add to it, and it
    /// is emptied at the end of every Update even while time is paused, which also destroys each
    /// timer's uiObject.
    /// </summary>
    private List<TimerObject> timersToRemove = new List<TimerObject> ();
    /// <summary>
    /// Rating recorded on every user join or leave, kept within MIN_RATING..MAX_RATING by
    /// RATING_MOD and RATING_SET effects.
    /// </summary>
    private int newUserRating;
    /// <summary>
    /// Scaled seconds the RAM has been over the threshold. It is reset only when the "servers slow"
    /// effect fires, not when usage drops, so separate spells over the threshold add up.
    /// </summary>
    private float serverRamFullTimeCounter = 0f;
    /// <summary>
    /// Multiplied by the active-user share to give server.CpuLoad, so the load follows the cycle
    /// curve and not the user count. A CPU upgrade lowers it by the bought amount.
    /// </summary>
    private float cpuLoadPerUser;

    /// <summary>
    /// Weights for any rating of 3 or more passed to AddRating: 3 with 40 %, 4 with 35 % and 5 with
    /// 25 %. The weights sum to 1, so GetRandomWeightedValue normally picks one of them.
    /// </summary>
    private List<(int rating, float probability)> positiveRatingBalance = new List<(int, float)> 
        {
            (3, 0.40f), 
            (4, 0.35f), 
            (5, 0.25f)
        };

    /// <summary>
    /// Set to true at the end of Start; nothing in this class sets it back.
    /// </summary>
    public static bool IsActive { get; private set; }
    public delegate void CycleCompleted();
    /// <summary>
    /// Start subscribes _OnCycleCompleted, so each cycle end adds income and moves the date by one
    /// day.
    /// </summary>
    public event CycleCompleted OnCycleCompleted;

    // each index corresponds to how many ratings 1,...,5 got in the current cycle, initialized to 0 
    private int[] ratings = new int[5];
    /// <summary>
    /// Kept equal to the sum of the ratings array, because AddRating increments both together.
    /// Rating divides by it.
    /// </summary>
    private int numRatings = 0; // how many ratings were collected
    /// <summary>
    /// Share of the current cycle already elapsed. For example, with CYCLE_LENGTH 60 and 15 s left
    /// it is 45 / 60 = 0.75. It can go slightly above 1 for the frame in which the countdown has
    /// crossed zero but has not yet been refilled.
    /// </summary>
    public float CurrentCycleProgress 
    { 
        get 
        {
            return (GameConfiguration.GameSettings.GameConfig.CYCLE_LENGTH - cycleCountdown) / GameConfiguration.GameSettings.GameConfig.CYCLE_LENGTH;
        }
    }
    // calulate by weighted average of collected ratings of all users
    public float Rating
    {
        get
        {
            // When the dashboard's rating tester toggle is on, the slider value times 10 replaces
            // the collected ratings everywhere Rating is read, including the user rate and the
            // join/leave decision.
            if (ProgramSupervisor.DashboardP2 != null && ProgramSupervisor.DashboardP2.ratingTester.GetComponentInChildren<Toggle>().isOn)
            {
                return ProgramSupervisor.DashboardP2.ratingTester.GetComponent<Slider>().value * 10;
            }
            // Weighted mean of the ratings 1..5 over all collected ratings. For example, counts
            // {0,0,2,1,1} give (3·2 + 4 + 5) / 4 = 3.75. Nothing in this class resets the counts,
            // so every join and leave since Start stays in the mean.
            float avg = 0f;
            for (int i = 0; i < ratings.Length; i++)
            {
                avg += ratings[i] * (i + 1);
            }
            if (numRatings > 0)
                return avg / numRatings;
            else
                return 0;
        }
    }
    /// <summary>
    /// Hands out the live array itself, not a copy.
    /// </summary>
    public int[] Ratings
    {
        get
        {
            return ratings;
        }
    }
    public int UsersPerCycle 
    {
        get
        {
            // Quadratic in the rating, scaled by userRateMultMod. Rating 3 gives -0.9 + 13.05 -
            // 9.25 = 2.9, rounded to 3 users per cycle; rating 5 gives -2.5 + 21.75 - 9.25 = 10.
            // Near rating 2.2 the value rounds to 0.
            return Mathf.RoundToInt((-0.1f * Mathf.Pow(Rating, 2) + 4.35f * Rating - 9.25f) * userRateMultMod);
        }
    }
    private float UserInterval 
    {
        get
        {
            // Seconds between two user changes; a negative rate spaces them like a positive one,
            // and a rate that rounds to 0 gives one change a cycle, so the countdown always ends.
            return GameConfiguration.GameSettings.GameConfig.CYCLE_LENGTH / Mathf.Max(1, Mathf.Abs(UsersPerCycle));
        }
    }
    public bool TimePaused 
    {
        get
        {
            return timePaused;
        }
    }
    public bool TimeFastForwarding 
    {
        get 
        {
            // Exact float comparison against the same constant that FastForwardTime assigns, so it
            // is true only after FastForwardTime(true).
            return (timeSpeedMod == GameConfiguration.GameSettings.GameConfig.FAST_FORWARD_TIME_MOD);
        }
    }
    public int Users
    {
        get
        {
            return users;
        }
    }
    public int Money
    {
        get
        {
            return money;
        }
    }
    public int IncomePerCycle
    {
        get
        {
            return incomePerCycle;
        }
    }
    public int CycleCount 
    {
        get
        {
            return cycleCount;
        }
    }
    /// <summary>
    /// Total users scaled by the cycle curve and rounded. At progress 0 the curve is 0.12 · 2.6 ≈
    /// 0.312, so 100 users give 31 active.
    /// </summary>
    public int CurrentlyActiveUsers
    {
        get
        {
            return Mathf.RoundToInt(users * GetActiveUsersPercentage(CurrentCycleProgress));
        }
    }
    /// <summary>
    /// Total scaled seconds of RAM use over SERVER_RAM_FULL_THRESHOLD since the phase started; it
    /// is only ever increased.
    /// </summary>
    public float RamOverThresholdTotalTime 
    {
        get;
        private set;
    }

    // some private fields stored to be used by other scripts
    private int money;
    private int users;
    private int incomePerCycle;
    /// <summary>
    /// Multiplies incomePerUser · Users; changed by MONEY_RATE "*" effects and their reverts.
    /// </summary>
    private float incomeMod = 1f;
    /// <summary>
    /// Added once to the income per cycle; changed by MONEY_RATE "+" effects and their reverts.
    /// </summary>
    private float incomeBonus = 0f;
    private int cycleCount = 0;
    /// <summary>
    /// Scales UsersPerCycle and so shortens or lengthens UserInterval. Only "*" USER_RATE effects
    /// change it.
    /// </summary>
    private float userRateMultMod = 1f;

    private bool timePaused = false;
    /// <summary>
    /// Factor applied to Time.deltaTime for every countdown and timer; one of the two configured
    /// time modes.
    /// </summary>
    private float timeSpeedMod;

    private StoryPhaseOne StoryManager;
    private ProgramSupervisor ProgramSupervisor;
    private LessonsLearnedController LessonsLearnedController;

    // incidents.json mirror
    private Incidents allIncidents;
    /// <summary>
    /// Cards that passed validation and their EVENT_CARD prerequisites at load. DrawEventCard picks
    /// from the ones still valid.
    /// </summary>
    private List<EventCard> eventCardStack = new List<EventCard>();
    /// <summary>
    /// Every card whose prerequisite types parsed, whether or not it is in the draw stack. Update
    /// scans it for TRIGGER prerequisites. Both lists hold the same card objects, so clearing valid
    /// on a card affects both.
    /// </summary>
    private List<EventCard> eventPool = new List<EventCard>();

    // Start is called before the first frame update
    void Start()
    {
        // initial data & references
        ProgramSupervisor = ProgramSupervisor.instance;
        StoryManager = ProgramSupervisor.StoryManager;
        // Registers this component on the supervisor so that other code reaching
        // ProgramSupervisor.StoryPhaseTwo finds it.
        ProgramSupervisor.StoryPhaseTwo = this;
        LessonsLearnedController = LessonsLearned.GetComponent<LessonsLearnedController>();

        // Created before any countdown runs, because Update writes RAM, CPU and storage into it
        // every frame.
        server = new Server();
        incomePerUser = GameConfiguration.GameSettings.GameConfig.INCOME_PER_USER;
        newUserRating = GameConfiguration.GameSettings.GameConfig.START_RATING;
        cpuLoadPerUser = GameConfiguration.GameSettings.GameConfig.CPU_LOAD_PER_USER_START;
        users = GameConfiguration.GameSettings.GameConfig.START_USERS;
        timeSpeedMod = GameConfiguration.GameSettings.GameConfig.REGULAR_TIME_MOD;

        OnCycleCompleted += _OnCycleCompleted;
        // Computed while there are no ratings yet. With the tester toggle off, Rating is 0,
        // UsersPerCycle rounds -9.25 to -9, and the first user change comes after CYCLE_LENGTH / 9
        // seconds.
        userIncrementCountdown = UserInterval;
        cycleCountdown = GameConfiguration.GameSettings.GameConfig.CYCLE_LENGTH;
        incidentCountdown = GameConfiguration.GameSettings.GameConfig.INCIDENT_FREQUENCY;


        // The solution and trait logs are read only when the story manager has neither traits nor
        // history. Because this runs before LoadIncidents, the loaded IDs can satisfy EVENT_CARD
        // prerequisites there.
        if(ProgramSupervisor.StoryManager.AquiredTraits.Count == 0 && ProgramSupervisor.StoryManager.EventHistory.Count == 0)
        {
            LoadSolutionsLog();
        }

        UpdateUI();

       LessonsLearnedMenuButton.GetComponent<Button>().interactable = true;

        // Needs LessonsLearnedController, assigned above, to register defeat possibilities.
        LoadIncidents();

        IsActive = true;
        // Seeds one rating so that Rating is non-zero from the first Update. A START_RATING of 3
        // or more is replaced by a weighted random 3, 4 or 5.
        AddRating(GameConfiguration.GameSettings.GameConfig.START_RATING);

        Achievments.achievmentInstance.AddAchievmentProgress("PIC_StartP2");
    }

    // Update is called once per frame
    void Update()
    {
        // The sign shown mirrors the branch UpdateUsers takes: "+" above
        // RATING_USER_LEAVE_THRESHOLD, "-" at or below it. This reads DashboardP2 every frame, so
        // it assumes the dashboard created in UpdateUI exists.
        ProgramSupervisor.DashboardP2.ratingTester.transform.Find("ratings_short").GetComponent<TextMeshProUGUI>().text = $"Rating is {Rating}: {(Rating > GameConfiguration.GameSettings.GameConfig.RATING_USER_LEAVE_THRESHOLD ? "+" : "-")}1 User every {UserInterval:0.##}s";
        ProgramSupervisor.DashboardP2.ratingTester.transform.Find("ratings_detail").GetComponent<TextMeshProUGUI>().text = GetRatingsList();

        // Recomputed every frame from the current users, incomeMod ("*" MONEY_RATE) and
        // incomeBonus ("+" MONEY_RATE).
        incomePerCycle = (int) (incomeMod * incomePerUser * Users + incomeBonus);
        
        // Checked before time is subtracted, so a cycle or user change that runs out in one frame
        // is handled in the next, and these checks still run while paused.
        if (cycleCountdown <= 0)
        {
            cycleCount++;
            cycleCountdown = GameConfiguration.GameSettings.GameConfig.CYCLE_LENGTH;
            OnCycleCompleted();
        }

        // Each time this fires, exactly one user is added or removed by UpdateUsers, and the
        // interval is re-read from the current Rating.
        if (userIncrementCountdown <= 0)
        {
            UpdateUsers();
            userIncrementCountdown = UserInterval;
        }
        
        if (!timePaused)
        {   
            float deltaTime = Time.deltaTime * timeSpeedMod;

            cycleCountdown -= deltaTime;
            userIncrementCountdown -= deltaTime;
            incidentCountdown -= deltaTime;
            // advance the clock from 9:00 by up to 8 hours over the course of a cycle
            DateTime tmpBaseTime = new DateTime(StoryManager.CurrentDateTime.Year, StoryManager.CurrentDateTime.Month, StoryManager.CurrentDateTime.Day, 9, 0, 0);
            // 12 · 40 = 480 minutes spread over the cycle. At progress 0.25 that is 120 minutes,
            // so the clock shows 11:00.
            int tmpAdditionalMinutes = Mathf.RoundToInt(12 * 40 * CurrentCycleProgress);
            StoryManager.CurrentDateTime = tmpBaseTime.AddMinutes(tmpAdditionalMinutes);

            // Capped at capacity, so RamPercentageUsed cannot go past full however many users are
            // active.
            server.RamUsed_GB = Mathf.Min(GameConfiguration.GameSettings.GameConfig.SERVER_RAM_PER_USER_GB * CurrentlyActiveUsers, server.RamCapacity);
            server.CpuLoad = cpuLoadPerUser * GetActiveUsersPercentage(CurrentCycleProgress);

            if (server.RamPercentageUsed > GameConfiguration.GameSettings.GameConfig.SERVER_RAM_FULL_THRESHOLD) 
            {
                serverRamFullTimeCounter += deltaTime;
                RamOverThresholdTotalTime += deltaTime;

                // Once the accumulated over-threshold time reaches MAX_RAM_FULL_TIME, a RATING_SET
                // lasting one cycle lowers the rating given to new users.
                if (serverRamFullTimeCounter >= GameConfiguration.GameSettings.GameConfig.MAX_RAM_FULL_TIME)
                {
                    // While a timer named "servers slow" is still active, no second effect is
                    // started and the counter keeps growing. It can then fire again in the first
                    // frame over the threshold after that timer ends.
                    if (activeTimers.Find(t => t.name == "servers slow") == null) {
                        serverRamFullTimeCounter = 0;
                        Debug.Log($"Servers become noticeably slow due to too high load for over {GameConfiguration.GameSettings.GameConfig.MAX_RAM_FULL_TIME} seconds");
                        ApplyEffect(new StatEffect(StatEffectType.RATING_SET, "servers slow", 
                            GameConfiguration.GameSettings.GameConfig.CYCLE_LENGTH, 0f, 
                            new string[] { GameConfiguration.GameSettings.GameConfig.RATING_RAM_FULL_TOO_LONG.ToString() }));
                    }
                }
            }

            // Iterates over a copy because OnCompleted callbacks such as ApplyEffect can add
            // timers to activeTimers; timers added this way start ticking next frame.
            List<TimerObject> activeTimersForLoop = new List<TimerObject>();
            activeTimers.ForEach (t => activeTimersForLoop.Add(t));
            

            foreach (TimerObject t in activeTimersForLoop)
            {
                t.duration -= deltaTime;

                // Keeps the incident's reactionTime equal to the time left, so a dialog reopened
                // through the public ShowIncidentPopup shows the remaining seconds.
                if (t.type == TimerObjectType.PENDING_INCIDENT && t.data.GetType() == typeof (Incident))
                    ((Incident) t.data).reactionTime = t.duration;

                // Completed timers are only queued here; they are removed after the loop, together
                // with any queued by response buttons.
                if (t.duration <= 0)
                {
                    Debug.Log($"Timer {t.id} finished.");
                    t.OnCompleted();
                    timersToRemove.Add(t);
                }
            }
        }
        foreach (var t in timersToRemove)
        {
            activeTimers.Remove(t);
            if (t.uiObject != null)
                Destroy(t.uiObject);
        }
        timersToRemove.Clear();
        
        // Incidents are drawn and triggers scanned only on this interval, so a trigger ID added to
        // the history is noticed at the next scan, not at once.
        if (incidentCountdown <= 0)
        {
            incidentCountdown = GameConfiguration.GameSettings.GameConfig.INCIDENT_FREQUENCY;

            EventCard card = DrawEventCard();

            if (card != null)
            {
                Debug.Log($"drew card \"{card.title}\" ({card.GetType()})");
                ExecuteEventCard(card);
            }
            else
            {
                Debug.Log("No valid event cards left to draw");
            }

            // Only cards still marked valid are scanned. A non-perpetual card is switched off when
            // it fires, which also takes it out of the random draw.
            foreach (EventCard eventcard in eventPool.FindAll(ec => ec.valid))
            {
                foreach (EventCardPrereq prereq in eventcard.prereqs)
                {
                    if (prereq.type == PrereqType.TRIGGER)
                    {
                        var triggerIDs = prereq.trigger_id.Split(' ');
                        // Intersect yields distinct IDs, so the count matches only when every
                        // space-separated ID is in the history and none is listed twice. For
                        // example, "a b" needs both "a" and "b".
                        if (StoryManager.EventHistory.Intersect(triggerIDs).Count() == triggerIDs.Length)
                        {
                            if (!eventcard.perpetual)
                                eventcard.valid = false;
                            Debug.Log($"Trigger for {eventcard.id} activated. Delay: {prereq.seconds}s");
                            // A delay of 0 executes the card in this frame; any other delay wraps
                            // it in a DEFAULT timer that counts scaled time.
                            if(prereq.seconds == 0)
                            {
                                ExecuteEventCard(eventcard);
                            }else
                            {
                                activeTimers.Add(new TimerObject(TimerObjectType.DEFAULT, $"TRIGGER prereq of {eventcard.id}", prereq.seconds, null, () => { ExecuteEventCard(eventcard); }));
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds the income recomputed in the last Update and moves the story date forward one day; the
    /// clock time within that day is set again by Update.
    /// </summary>
    private void _OnCycleCompleted()
    {
        money += incomePerCycle;
        StoryManager.CurrentDateTime = StoryManager.CurrentDateTime.AddDays(1);

        ProgramSupervisor.Taskbar.RefreshDate();
    }

    /// <summary>
    /// The card ID goes into the event history before anything else, so TRIGGER and EVENT_CARD
    /// prerequisites that name this card can see it. Incidents open a dialog with a reaction timer;
    /// any other card sends its e-mail, if it has one, and applies each effect in order.
    /// </summary>
    private void ExecuteEventCard(EventCard card)
    {
        Debug.Log($"Executing Event {card.id}");
        StoryManager.EventHistory.Add(card.id);

        if (card.GetType() == typeof(Incident)) 
        {
            Incident incident = (Incident) card;

            ShowIncidentPopup(incident, true);
        }
        else 
        {
            Event e = (Event) card;

            if(e.emailId != null)
            {
                ProgramSupervisor.EMail.ReceiveEmail(e.emailId, false);
            }

            if (e.effects != null)
            {
                foreach (StatEffect effect in e.effects)
                {
                    ApplyEffect(effect);
                }
            }
        }
    }

    /// <summary>
    /// Opens the dialog again without creating a reaction timer, so any timer already running for
    /// the incident keeps counting.
    /// </summary>
    public void ShowIncidentPopup(Incident incident) 
    {
        ShowIncidentPopup(incident, false);
    }

    /// <summary>
    /// Builds the dialog for an incident. When createReactionTimer is set, a PENDING_INCIDENT timer
    /// picks the first response automatically when it runs out. Time is paused while the dialog is
    /// up; closing it restores the pause state found on opening.
    /// </summary>
    private void ShowIncidentPopup(Incident incident, bool createReactionTimer) 
    {
        GameObject dialog = Instantiate(incidentDialogPrefab);
        if (createReactionTimer) 
        {
            // The timer's name is the incident title, and its data is set to the incident below;
            // Update relies on that data to update reactionTime.
            TimerObject reactionTimer = new TimerObject(TimerObjectType.PENDING_INCIDENT, incident.title, incident.reactionTime, null, 
            () => {
                // decide for the task with index 0
                if (incident.noNewUsersWhilePending)
                    usersCanJoin = true;

                Debug.Log($"Incident {incident.title} reaction time ran out, executing response {incident.responses[0].title}");
                // The cost of the first response is taken even when money does not cover it, so
                // money can go below zero here.
                money -= incident.responses[0].costMoney;
                ExecuteIncidentResponse(incident.responses[0]);
                SystemNotificationController.QueueMessage($"Reaktionszeit für \"{incident.title}\" abgelaufen. Reaktion \"{incident.responses[0].title}\" wird ausgeführt", "", ()=> {});
            });
            reactionTimer.data = incident;
            activeTimers.Add(reactionTimer);
        }

        // Captured before pausing, so closing the dialog returns to the state the player had,
        // paused or running.
        bool timePausedBeforePopup = TimePaused;
        PauseTime(true);

        dialog.transform.Find("Canvas/PopupFrame/UserPrompt/ReactionTime/RemainingTime").gameObject.GetComponentInChildren<TextMeshProUGUI>().text = Mathf.RoundToInt(incident.reactionTime).ToString();
        dialog.transform.Find("Canvas/PopupFrame/Title").gameObject.GetComponentInChildren<TextMeshProUGUI>().text = incident.title;
        dialog.transform.Find("Canvas/PopupFrame/Text").gameObject.GetComponentInChildren<TextMeshProUGUI>().text = incident.description + (incident.noNewUsersWhilePending ? "\n\n<i>Bis Sie diese Entscheidung getroffen haben, können sich keine neuen Nutzer bei PictureIT anmelden.</i>" : "");
        // Minimizing keeps the reaction timer running. It also blocks joins for incidents flagged
        // noNewUsersWhilePending until a response is chosen or the timer runs out.
        dialog.transform.Find("Canvas/PopupFrame/MinimizeButton").gameObject.GetComponent<Button>().onClick.AddListener(delegate {
            Destroy(dialog);
            ProgramSupervisor.DashboardP2.OpenExtension(true);
            if (incident.noNewUsersWhilePending)
                usersCanJoin = false;
            PauseTime(timePausedBeforePopup);
        });
        
        Transform buttonGroup =  dialog.transform.Find("Canvas/PopupFrame/ButtonGroup");
        foreach (IncidentResponse response in incident.responses) 
        {
            GameObject buttonObj = Instantiate(incidentResponseButtonPrefab);
            buttonObj.GetComponentInChildren<TextMeshProUGUI>().text = response.title;
            buttonObj.transform.SetParent(buttonGroup, false);
            buttonObj.name = response.title + "_Button";

            TooltipUser tooltipUser = buttonObj.GetComponent<TooltipUser>();
            tooltipUser.TooltipText = response.description;

            // The affordability check uses money at the time the dialog is built. For example,
            // with money 100 a response costing 150 is greyed out, while a cost of 0 is always
            // selectable.
            if(money - response.costMoney < 0 && response.costMoney != 0)
            {
                buttonObj.GetComponent<Button>().interactable = false;
                buttonObj.GetComponentInChildren<TextMeshProUGUI>().text += $"\n<color={GameConfiguration.GameSettings.GameConfig.SOLUTION_NOT_AFFORDABLE_COLOR}>({response.costMoney}€)</color>";
            }
            else
            {
                buttonObj.GetComponentInChildren<TextMeshProUGUI>().text += $"\n({response.costMoney}€)";
                buttonObj.GetComponent<Button>().onClick.AddListener(delegate {
                    // The pause state is restored before the response, so a DEFEAT or VICTORY it
                    // applies keeps the game paused.
                    PauseTime(timePausedBeforePopup);
                    if (incident.noNewUsersWhilePending)
                        usersCanJoin = true;
                    // The cost is paid at once, even when costTime delays the response itself.
                    money -= response.costMoney;

                    // A positive costTime delays the response's consequences behind a dashboard
                    // timer of that many scaled seconds.
                    if (response.costTime > 0)
                    {
                        activeTimers.Add(new TimerObject(TimerObjectType.DASHBOARD_COUNTER, response.title, response.costTime, ProgramSupervisor.DashboardP2Extension.iconTask, () => { ExecuteIncidentResponse(response); }));
                    }
                    else 
                    {
                        ExecuteIncidentResponse(response);
                    }

                    // Cancels this incident's reaction timer by reference to the incident. The
                    // removal loop in Update runs even while paused, so the automatic response can
                    // no longer fire.
                    timersToRemove.AddRange(activeTimers.FindAll (x => x.data == incident && x.type == TimerObjectType.PENDING_INCIDENT));

                    Destroy(dialog);
                });
            }
        }
    }
    
    /// <summary>
    /// Adds the response score and applies each consequence in order. The response ID joins the
    /// event history only after the coroutine below has waited.
    /// </summary>
    private void ExecuteIncidentResponse(IncidentResponse response) 
    {
        // WaitForSeconds counts Unity's scaled time, which timePaused and timeSpeedMod do not
        // affect, so this delay is not stretched by the game's own pause or fast-forward.
        StartCoroutine(AddResponseToEventHistoryAfterSeconds(response.costTime, response.id));

        score += response.score;
        if (response.consequences != null)
        {
            foreach (StatEffect consequence in response.consequences)
            {
                ApplyEffect(consequence);
            }
        }
    }

    /// <summary>
    /// Applies one StatEffect in three steps: it defers the effect if it has a start delay, parses
    /// the parameters by type, and then changes state. An effect with a duration also gets a timer
    /// that applies the opposite change when it ends.
    /// </summary>
    private void ApplyEffect(StatEffect effect)
    {
        Debug.Log($"Applying Effect {effect.Title}");

        // A delayed effect is wrapped in a timer that clears timeUntilActive on the same effect
        // object and calls ApplyEffect again. Any later application of that instance therefore
        // starts immediately.
        if (effect.timeUntilActive > 0f)
        {
            Debug.Log($"Effect {effect.Title} has timeUntilActive: {effect.timeUntilActive}. Creating timer.");

            activeTimers.Add(new TimerObject(
                                            TimerObjectType.DEFAULT, 
                                            $"{effect.title}_count_until_active", 
                                            effect.timeUntilActive, 
                                            null, 
                                            ()=>
                                            {
                                                effect.timeUntilActive = 0f;
                                                ApplyEffect(effect);
                                            }));
            return;
        }

        // dynamic, because param1 ends up as either an operator string or an int, and param2 as a
        // float. The revert closure below reads both after this method returns.
        dynamic param1, param2;
        (param1, param2) = (0, 0);

        switch (effect.type)
        {
            case StatEffectType.USER:
            case StatEffectType.MONEY:
            case StatEffectType.USER_RATE:
            case StatEffectType.MONEY_RATE:
            case StatEffectType.RATING_MOD:
                param1 = effect.parameters[0];

                // The operator is checked with a substring test against "+*"; anything else throws
                // and nothing is applied.
                if(!"+*".Contains((string)param1))
                    throw new ArgumentException($"Unsupported operator {param1}");

                // read number value in international notation (e.g. -1234.56)
                float p2;
                // Parsed with the en-US culture, so "1.5" reads as 1.5 on any device locale. The
                // revert strings below replace "," with "." for the same reason.
                if (float.TryParse(effect.parameters[1], System.Globalization.NumberStyles.Float, new System.Globalization.CultureInfo("en-US"), out p2))
                {
                    param2 = p2;
                }
                else
                {
                    throw new ArgumentException($"Argument {effect.parameters[1]} can't convert to float.");
                }

                break;

            case StatEffectType.RATING_SET:
                int p1;
                // Uses the current culture's int parsing. A non-integer parameter throws before
                // any state changes.
                if (int.TryParse(effect.parameters[0], out p1))
                    param1 = p1;
                else
                    throw new ArgumentException($"Argument {effect.parameters[0]} is unsupported for {StatEffectType.RATING_SET}.");

                break;
            case StatEffectType.DEFEAT:
                // For DEFEAT, the first parameter is the text shown on the end screen. VICTORY
                // reads no parameters and takes its text from a file.
                param1 = effect.parameters[0];
                break;
            default:
                break;
            
        }
        

        switch (effect.type)
        {
            case StatEffectType.MONEY:
                if ((string) param1 == "*")
                    money = (int) (money * ((float) param2));
                else
                    money += (int) param2;
                break;
            case StatEffectType.USER_RATE:
                if ((string) param1 == "*")
                    userRateMultMod *= (float) param2;
                else 
                    Debug.LogError ($"Operation '{param1}' not supported for Effect type {StatEffectType.USER_RATE}");
                break;
            case StatEffectType.MONEY_RATE:
                // Changes to the income factor or bonus show up in incomePerCycle from the next
                // Update.
                if ((string) param1 == "*")
                    incomeMod *= (float) param2;
                else
                    incomeBonus += (float) param2;
                break;
            case StatEffectType.USER:
                if ((string) param1 == "*")
                    users = Mathf.Max((int) (users * param2), 0);
                else
                    users = Mathf.Max(users + (int) param2, 0);
                break;
            case StatEffectType.RATING_MOD:
                if ((string) param1 == "+") {
                    // Kept within MIN_RATING..MAX_RATING. For example, 4 + 3 with a maximum of 5
                    // gives 5.
                    newUserRating = Mathf.Clamp(newUserRating + (int) param2, GameConfiguration.GameSettings.GameConfig.MIN_RATING, GameConfiguration.GameSettings.GameConfig.MAX_RATING);
                    Debug.Log("newUserRating: " + newUserRating);
                }
                else
                    Debug.LogError($"Only '+' is supported for param1 of {StatEffectType.RATING_MOD}");
                break;
            case StatEffectType.RATING_SET:

                try
                {
                    int setRating =  Mathf.Clamp((int) param1, GameConfiguration.GameSettings.GameConfig.MIN_RATING, GameConfiguration.GameSettings.GameConfig.MAX_RATING);
                
                    // we are converting RATING_SET to RATING_MOD because RATING_SET just sets the 'newUserRating' which is used for RATING_MOD calcualtion
                    // otherwise, we would need to implement stacking of multiple RATING_SET effects
                    param1 = "+";
                    // Rewrites the set into a relative change, so the revert below adds the
                    // difference back. For example, with newUserRating 4, a set to 1 gives param2
                    // -3 now and "+3" when the duration ends.
                    param2 = setRating - newUserRating;
                    newUserRating = setRating;
                    // A copy, so the card's own effect stays RATING_SET for its next draw.
                    effect = new StatEffect(StatEffectType.RATING_MOD, effect.Title, effect.duration, 0f, effect.parameters);

                    Debug.Log("newUserRating: " + newUserRating);
                }catch(Exception e)
                {
                    Debug.LogError($"{StatEffectType.RATING_SET} Bad Param1");
                    Debug.LogException(e);
                }

                break;
                
            case StatEffectType.DEFEAT:
            case StatEffectType.VICTORY:

                // Time stops before the end screen is built, so no timer or countdown advances
                // behind it.
                PauseTime(true);

                String endtitle, endtext;
                if(effect.type == StatEffectType.DEFEAT)
                {
                    // Uses the effect id checked during loading to mark this defeat as reached in
                    // the lessons learned.
                    LessonsLearnedController.RevealDefeat(effect.id);

                    endtitle = "Game Over";
                    endtext = (string ) param1;
                }
                else
                {
                    EndScreenData endScreenData = JsonUtility.FromJson<EndScreenData>(Helper.ReadStreamingAssetFile(GameConfiguration.GameSettings.GameConfig.PATH_P2_END_SCREEN_DATA, true));
                    endtitle = endScreenData.title;
                    endtext =  endScreenData.text;
                }

                GameObject endScreen = Instantiate(EndScreenPrefab);
                endScreen.transform.SetParent(MenuObject.transform.parent);
                // Takes the menu's sibling index, which pushes the menu after the end screen, so
                // the menu draws on top when the Menü button activates it.
                endScreen.transform.SetSiblingIndex(MenuObject.transform.GetSiblingIndex());

                endScreen.transform.Find("Canvas/PopupFrame/Title").GetComponent<TextMeshProUGUI>().text = endtitle;
                endScreen.transform.Find("Canvas/PopupFrame/Text").GetComponent<TextMeshProUGUI>().text = endtext;
                endScreen.transform.Find("Canvas/PopupFrame/ButtonGroup/phase2_button").GetComponentInChildren<TextMeshProUGUI>().text = "Betriebsphase neu starten \n(noch nicht implementiert)";
                endScreen.transform.Find("Canvas/PopupFrame/ButtonGroup/phase2_button").GetComponent<Button>().interactable = false;
                endScreen.transform.Find("Canvas/PopupFrame/ButtonGroup/summary_button").GetComponentInChildren<TextMeshProUGUI>().text = "Erkenntnisse";
                endScreen.transform.Find("Canvas/PopupFrame/ButtonGroup/summary_button").GetComponent<Button>().onClick.AddListener(delegate
                { LessonsLearnedController.Show(true); });

                GameObject buttonMenu = Instantiate(RectButtonPrefab);
                buttonMenu.transform.SetParent(endScreen.transform.Find("Canvas/PopupFrame/ButtonGroup/"));
                buttonMenu.GetComponent<Button>().onClick.AddListener(delegate
                { MenuObject.SetActive(true); });
                buttonMenu.GetComponentInChildren<TextMeshProUGUI>().text = "Menü";

                break;

            case StatEffectType.UNEVALUATED_TYPE:
            default:
                break;
        }

        // Duration timers are created only for effects applied with a positive duration. Revert
        // effects are built with duration 0, so they never create timers of their own.
        if (effect.duration > 0f) 
        {
            Debug.Log($"Effect {effect.Title} has a duration of {effect.duration}s. Creating Timer.");

            // Chooses the timer icon from the direction of the change: a factor above 1 or an
            // addend above 0 counts as up. Every other effect type logs a warning and gets the
            // user-rate-down icon.
            Sprite GetEffectIcon()
            {
                switch (effect.type)
                {
                    case StatEffectType.USER_RATE:
                        if (param1 == "*")
                            return param2 > 1 ? ProgramSupervisor.DashboardP2Extension.iconUserRateUp : ProgramSupervisor.DashboardP2Extension.iconUserRateDown;
                        if (param1 == "+")
                            return param2 > 0 ? ProgramSupervisor.DashboardP2Extension.iconUserRateUp : ProgramSupervisor.DashboardP2Extension.iconUserRateDown;
                        return null;
                    case StatEffectType.MONEY_RATE:
                        if (param1 == "*")
                            return param2 > 1 ? ProgramSupervisor.DashboardP2Extension.iconIncomeUp : ProgramSupervisor.DashboardP2Extension.iconIncomeDown;
                        if (param1 == "+")
                            return param2 > 0 ? ProgramSupervisor.DashboardP2Extension.iconIncomeUp : ProgramSupervisor.DashboardP2Extension.iconIncomeDown;
                        return null;
                    default:
                        Debug.LogWarning($"No icon specified for {effect.type}");
                        return ProgramSupervisor.DashboardP2Extension.iconUserRateDown;
                }
            }
            
            activeTimers.Add(
                new TimerObject(TimerObjectType.DASHBOARD_COUNTER, 
                                effect.Title, 
                                effect.duration, 
                                GetEffectIcon(), 
                                // revert effect
                                () => {
                                            // Renames the effect instance in place. For a
                                            // RATING_SET this is the copy made above, not the
                                            // card's own effect.
                                            effect.title += " REVERT";
                                            if (param1 == "*")
                                            {
                                                // The inverse factor undoes a multiplication. For
                                                // example, "*" 0.5 is reverted with "*" 2, so the
                                                // value returns to where it was before, apart from
                                                // int truncation.
                                                ApplyEffect(new StatEffect(effect.type, effect.Title, 0f, 
                                                    0f, 
                                                    new string[] { param1, $"{1f / param2}".Replace(",", ".") }));
                                            }
                                            else if (param1 == "+")
                                            {
                                                ApplyEffect(new StatEffect(effect.type, effect.Title, 0f, 
                                                    0f, 
                                                    new string[] { param1, $"{-param2}".Replace(",", ".") }));
                                            }
                                        }));
        }
        
    }

    /// <summary>
    /// Picks uniformly among the still-valid cards in the draw stack. A non-perpetual card is
    /// switched off so it is drawn only once. Returns null when no valid card is left.
    /// </summary>
    private EventCard DrawEventCard()
    {
        var validCards = eventCardStack.FindAll(ev => ev.valid);
        if(validCards.Count > 0)
        {
            int choice = UnityEngine.Random.Range(0, validCards.Count);
            var card = validCards.ElementAt(choice);

            if (!card.perpetual)
                card.valid = false;

            return card;
        }
        return null;
    }

    private IEnumerator AddResponseToEventHistoryAfterSeconds(float sec, string responseId)
    {
        // The ID is added only after the wait, so prerequisites naming a response cannot match
        // until then.
        yield return new WaitForSeconds(sec);
        StoryManager.EventHistory.Add(responseId);
    }

    /// <summary>
    /// Evaluates a fixed degree-six polynomial in progress · 24.3, scaled by 0.12. Both
    /// CurrentlyActiveUsers and server.CpuLoad use it. At progress 0 it gives 0.12 · 2.6 ≈ 0.312.
    /// </summary>
    private float GetActiveUsersPercentage(float cycleProgressPercent)
    {
        float x = cycleProgressPercent;
        float k = 24.3f;
        return (float) (0.12f*(-0.00000453 * Mathf.Pow(x*k, 6) + 0.00028576 * Mathf.Pow(x*k,5) - 0.006167224 * Mathf.Pow(x*k,4) 
                    + 0.04500372 * Mathf.Pow(x*k, 3) + 0.081086309 * Mathf.Pow(x*k,2) - 1.318214285 * (x*k) + 2.59999990463256836f));
    }

    /// <summary>
    /// Called once per UserInterval. It returns whether the user count changed, and every path
    /// except "no users left" adds one rating.
    /// </summary>
    private bool UpdateUsers()
    {
        if(! usersCanJoin) 
        {
            Debug.Log("no users can join right now");
            AddRating(GameConfiguration.GameSettings.GameConfig.RATING_USERS_CANT_JOIN);
            return false;
        }

        // The direction comes from comparing Rating with RATING_USER_LEAVE_THRESHOLD; the sign of
        // UsersPerCycle only sets the spacing between changes.
        if(Rating > GameConfiguration.GameSettings.GameConfig.RATING_USER_LEAVE_THRESHOLD)
        {
            // A new user must fit STORAGE_PER_USER_GB into free storage. If it does not, the
            // RATING_STORAGE_FULL rating is added instead and the count stays.
            if(server.StorageUsed + GameConfiguration.GameSettings.GameConfig.STORAGE_PER_USER_GB > server.StorageCapacity)
            {
                Debug.Log("no space for new users left");
                AddRating(GameConfiguration.GameSettings.GameConfig.RATING_STORAGE_FULL);
                return false;
            }
            users++;
            server.StorageUsed += GameConfiguration.GameSettings.GameConfig.STORAGE_PER_USER_GB;
            AddRating(newUserRating);
            return true;
        }
        else
        {
            if(users <= 0)
            {
                Debug.Log("No users left to remove");
                return false;
            }
            users--;
            // A departing user also records newUserRating, so with a rating of 3 or more each
            // departure adds a random 3 to 5 and pulls the mean up again.
            AddRating(newUserRating);
            server.StorageUsed -= GameConfiguration.GameSettings.GameConfig.STORAGE_PER_USER_GB;
            return true;
        }
    }

    /// <summary>
    /// Money is checked and paid at once; the extra capacity arrives only when the dashboard timer
    /// ends. For example, money 500 and cost 500 is allowed and leaves 0.
    /// </summary>
    public void BuyStorageUpgrade(int amount, int cost)
    {
        if(money - cost < 0)
        {
            Debug.Log("can't afford storage upgrade");
            return;
        }
        money -= cost;
        activeTimers.Add(new TimerObject(TimerObjectType.DASHBOARD_COUNTER, "Storage Upgrade", GameConfiguration.GameSettings.GameConfig.STORAGE_UPGRADE_DURATION, ProgramSupervisor.DashboardP2Extension.iconTask, () => {server.StorageCapacity += amount; Debug.Log("Storage upgraded");}));
    }

    public void BuyRamUpgrade(int amount, int cost)
    {
        if(money - cost < 0)
        {
            Debug.Log("can't afford Ram upgrade");
            return;
        }
        money -= cost;
        activeTimers.Add(new TimerObject(TimerObjectType.DASHBOARD_COUNTER, "Ram Upgrade", GameConfiguration.GameSettings.GameConfig.RAM_UPGRADE_DURATION, ProgramSupervisor.DashboardP2Extension.iconTask, () => {server.RamCapacity += amount; Debug.Log("Ram upgraded");}));
    }

    /// <summary>
    /// Lowers cpuLoadPerUser by the amount when the timer ends, which reduces server.CpuLoad at
    /// every point of the cycle.
    /// </summary>
    public void BuyCpuUpgrade(float amount, int cost)
    {
        if(money - cost < 0)
        {
            Debug.Log("can't afford CPU upgrade");
            return;
        }
        money -= cost;
        activeTimers.Add(new TimerObject(TimerObjectType.DASHBOARD_COUNTER, "Server Performance Upgrade", GameConfiguration.GameSettings.GameConfig.RAM_UPGRADE_DURATION, ProgramSupervisor.DashboardP2Extension.iconTask, () => {cpuLoadPerUser -= amount; Debug.Log("CPU upgraded");}));
    }

    /// <summary>
    /// Sets only the flag that Update checks before advancing time, and colours the pause button
    /// with the active colour while paused. Timer removal and the countdown checks in Update still
    /// run.
    /// </summary>
    public void PauseTime(bool pause)
    {
        timePaused = pause;
        Color colorActive;
        if(ColorUtility.TryParseHtmlString(timePaused ? GameConfiguration.GameSettings.GameConfig.BUTTON_ACTIVE_COLOR : GameConfiguration.GameSettings.GameConfig.BUTTON_INACTIVE_COLOR, out colorActive))
            ProgramSupervisor.DashboardP2.PauseButton.transform.Find("Image").GetComponentInChildren<Image>().color = colorActive;
        else 
            Debug.LogError ("ColorUtility.TryParseHtmlString failed");
    }

    /// <summary>
    /// Switches between the regular and fast-forward time factors and colours the fast-forward
    /// button to match.
    /// </summary>
    public void FastForwardTime(bool ff) 
    {
        timeSpeedMod = ff ? GameConfiguration.GameSettings.GameConfig.FAST_FORWARD_TIME_MOD : GameConfiguration.GameSettings.GameConfig.REGULAR_TIME_MOD;
        Color colorActive;
        if(ColorUtility.TryParseHtmlString(timeSpeedMod == GameConfiguration.GameSettings.GameConfig.FAST_FORWARD_TIME_MOD ? GameConfiguration.GameSettings.GameConfig.BUTTON_ACTIVE_COLOR : GameConfiguration.GameSettings.GameConfig.BUTTON_INACTIVE_COLOR, out colorActive))
            ProgramSupervisor.DashboardP2.FastForwardButton.transform.Find("Image").GetComponentInChildren<Image>().color = colorActive;
        else 
             Debug.LogError ("ColorUtility.TryParseHtmlString failed");
    }

    /// <summary>
    /// Lists the count for each rating 1 to 5, one "rating : count" line each, in the order of the
    /// ratings array.
    /// </summary>
    public string GetRatingsList()
    {
        string str = "";
        for (int i = 0; i < ratings.Length; i++)
        {
            str += $"{i+1} : {ratings[i]}\n";
        }
        return str;
    }

    private void AddRating(int rating)
    {
        // Any rating of 3 or more is replaced by a weighted random 3, 4 or 5, so only ratings
        // below 3 are recorded exactly.
        if (rating >= 3)
        {
            rating = GetRandomWeightedValue(positiveRatingBalance);
        }
        // Also maps a -1 from GetRandomWeightedValue to 1, keeping the array index below in range.
        rating = Mathf.Clamp(rating, 1, 5);
        
        ratings[rating-1]++;
        numRatings++;
    }

    /// <summary>
    /// Reads the story JSON and sorts its incidents and events into two lists. Every card whose
    /// prerequisite types parse goes into eventPool and has its DEFEAT effects registered with the
    /// lessons learned. Only cards that also pass their checks and their EVENT_CARD prerequisites
    /// go into eventCardStack for random draws. Prerequisites are judged once, with the history and
    /// traits known at load.
    /// </summary>
    private void LoadIncidents()
    {
        // Compares typeString rather than type, because it runs before the assert functions have
        // parsed the effect types.
        void _FindAndRegisterDefeatPossibilities(EventCard evc)
        {
            if(evc.GetType() == typeof(Incident)) { foreach (IncidentResponse response in ((Incident) evc).responses) {
                    if (response.consequences != null && response.consequences.Length > 0) { foreach (StatEffect effect in response.consequences) {
                            if (effect.typeString == StatEffectType.DEFEAT.ToString()) {
                                LessonsLearnedController.RegisterDefeatPossibility(effect.id, effect.parameters[0]);
                            }
                        }}
            }}
            else if(evc.GetType() == typeof(Event)) { Event e = (Event) evc;
                if(e.effects != null) {
                    foreach (StatEffect effect in e.effects) {
                        if (effect.typeString == StatEffectType.DEFEAT.ToString()) {
                            LessonsLearnedController.RegisterDefeatPossibility(effect.id, effect.parameters[0]);
                        }
                    }
                }
            }
        }

        bool _Parse_Prereq(EventCardPrereq[] prereqs)
        {
            foreach (EventCardPrereq prereq in prereqs)
            {
                // Fills each prerequisite's type from its string. One unknown type keeps the whole
                // card out of both lists.
                if (!Enum.TryParse(prereq.typeString, out prereq.type))
                {
                    Debug.LogWarning($"Invalid Prereq type {prereq.typeString}");
                    return false;
                }
            }
            return true;
        }
        bool _Evaluate_Prereq(EventCardPrereq[] prereqs)
        {
            // A card without EVENT_CARD prerequisites is never drawn at random; it can only fire
            // through a TRIGGER.
            EventCardPrereq[] eventCardPrereqs = Array.FindAll(prereqs, instance => instance.type == PrereqType.EVENT_CARD);
            if (eventCardPrereqs.Length == 0)
                return false;
            foreach (EventCardPrereq prereq in eventCardPrereqs)
            {
                // The first EVENT_CARD prerequisite without trigger IDs ends the check with its
                // probability roll, so any prerequisites after it are not looked at.
                if (prereq.trigger_id == null)
                {
                    return _ProbabilityCheck(prereq);
                }

                // All IDs must be found together in the event history, or all together in the
                // acquired traits; a mix of the two does not pass. A prerequisite that fails lets
                // the next one be tried, so the prerequisites act as alternatives.
                var triggerIDs = prereq.trigger_id.Split(' ');
                // need to have at least 1 each (string & AquiredTraits), even if list is empty
                if (StoryManager.EventHistory.Intersect(triggerIDs).Count() == triggerIDs.Length || 
                    StoryManager.AquiredTraits.Intersect(triggerIDs).Count() == triggerIDs.Length)
                {
                    return _ProbabilityCheck(prereq);
                }
            }
            return false;
        }
        // Parses every effect type as a side effect. It rejects the event on an unknown type or on
        // a DEFEAT without an id, which RevealDefeat and RegisterDefeatPossibility need.
        bool _Event_Asserts(Event ev)
        {
            if (ev.effects != null)
            {
                foreach (StatEffect effect in ev.effects)
                {
                    if (!Enum.TryParse(effect.typeString, out effect.type)) 
                    { 
                        Debug.LogWarning($"Invalid Stat Effect type {effect.typeString}");
                        return false;
                    }

                    if (effect.type == StatEffectType.DEFEAT && effect.id == null)
                    {
                        Debug.LogError($"DEFEAT Effect {effect.title} needs an id");
                        return false;
                    }
                }
            }
            return true;
        }
        // An incident needs at least one response, because the reaction timer falls back to
        // response 0. Consequences may be null, but an empty array is rejected. Effect types are
        // parsed and checked as for events, and prereqs must not be null.
        bool _Incident_Asserts(Incident incident)
        {
            if (incident.responses == null || incident.responses.Length == 0)
            {
                Debug.LogWarning($"Incident {incident.title} has no responses");
                return false;
            }
            foreach (IncidentResponse response in incident.responses)
            {
                if (response.consequences != null)
                {
                    if (response.consequences.Length == 0)
                    {
                        Debug.LogWarning($"Incident Response {response.title} has an empty list of consequences");
                        return false;
                    }
                    foreach (StatEffect effect in response.consequences)
                    {
                        if (!Enum.TryParse(effect.typeString, out effect.type)) 
                        { 
                            Debug.LogWarning($"Invalid Stat Effect type {effect.typeString}");
                            return false;
                        }

                        if (effect.type == StatEffectType.DEFEAT && effect.id == null)
                        {
                            Debug.LogError($"DEFEAT Effect {effect.title} needs an id");
                            return false;
                        }
                    }
                }
            }
            if (incident.prereqs == null)
            {
                Debug.LogWarning($"Incident {incident.title} has no prereq");
                return false;
            }
            return true;
        }
        bool _ProbabilityCheck(EventCardPrereq prereq)
        {
            // A probability of 0 means no roll, so the prerequisite always passes. A probability
            // of 1 also always passes, since 1 - Random.value is never above 1.
            if (prereq.probability == 0)
                return true;

            float randomNum = 1.0f - UnityEngine.Random.value;        //returns a value [0,1) but we want to make it (0,1]

            // A probability of 0.3 passes about 30 % of the time.
            return prereq.probability >= randomNum;            //is probability still higher, now that it is inverted to include only values (0,1]?
        }

        // The file is read from streaming assets and deserialized with JsonUtility into the
        // Incidents container, whose incidents and events arrays are walked below.
        allIncidents = JsonUtility.FromJson<Incidents>(Helper.ReadStreamingAssetFile(GameConfiguration.GameSettings.GameConfig.PATH_P2_STORY, true)); 

        //distribute incidents onto the two EventCard lists so they can be executed independent of each other
        {
            foreach (Incident incident in allIncidents.incidents)
            {
                if (_Parse_Prereq(incident.prereqs))
                {
                    eventPool.Add(incident);
                    _FindAndRegisterDefeatPossibilities(incident);

                    // The Contains check keeps a card from entering the draw stack twice.
                    if (_Incident_Asserts(incident) && _Evaluate_Prereq(incident.prereqs) && !eventCardStack.Contains(incident))
                    {
                        eventCardStack.Add(incident);
                        Debug.Log($"added '{incident.title}' (Incident) to event pool");
                    }
                }
            }
            foreach (Event pEvent in allIncidents.events)
            {
                if (_Parse_Prereq(pEvent.prereqs))
                {
                    eventPool.Add(pEvent);
                    _FindAndRegisterDefeatPossibilities(pEvent);

                    if (_Event_Asserts(pEvent) && _Evaluate_Prereq(pEvent.prereqs) && !eventCardStack.Contains(pEvent))
                    {
                        eventCardStack.Add(pEvent);
                        Debug.Log($"added '{pEvent.title}' (Event) to event pool");
                    }
                }
            }

            // Logs the titles in the draw stack once loading is done.
            string str = "EventCardStack: ";
            foreach (EventCard ec in eventCardStack)
                str += $"[{ec.title}] ";
            Debug.Log(str);
        }
    }

    /// <summary>
    /// Loads IDs from two text files in persistentDataPath. Each line of SolutionsLog.txt goes into
    /// the event history and marks a matching solution as taken; each line of TraitsLog.txt becomes
    /// an acquired trait. A missing file only logs a warning; other IO errors are not caught here.
    /// </summary>
    private void LoadSolutionsLog()
    {
        string path = Application.persistentDataPath + "/SolutionsLog.txt";
        
        try
        {
            Debug.Log("Loading solutions from " + path);
            //Pass the file path and file name to the StreamReader constructor
            using (StreamReader sr = new StreamReader(path))
            {
                //Read the first line of text
                string line = sr.ReadLine();
                //Continue to read until you reach end of file
                while (line != null)
                {
                    StoryManager.EventHistory.Add(line);
                    // A line that matches no solution is still kept in the event history.
                    if (StoryManager.GetSolutionByID(line) != null)
                        StoryManager.GetSolutionByID(line).solutionTaken = true;

                    //Read the next line
                    line = sr.ReadLine();
                }
            }
        }
        catch (FileNotFoundException)
        {
            Debug.LogWarning(path + " not found.");
        }


        path = Application.persistentDataPath + "/TraitsLog.txt";
        Debug.Log("Loading traits from " + path);
        try
        {
            //Pass the file path and file name to the StreamReader constructor
            using (StreamReader sr = new StreamReader(path))
            {
                //Read the first line of text
                string line = sr.ReadLine();
                //Continue to read until you reach end of file
                while (line != null)
                {
                    StoryManager.AquiredTraits.Add(line);


                    //Read the next line
                    line = sr.ReadLine();
                }
            }
        }
        catch (FileNotFoundException)
        {
            Debug.LogWarning(path + " not found.");
        }
    }

    /// <summary>
    /// Swaps the phase-one dashboard for a new phase-two one. The new one takes the same parent,
    /// sibling index, position and size, so it sits exactly where the old one was, and the old one
    /// is destroyed.
    /// </summary>
    private void UpdateUI()
    {
        // replace the first phase dashboard with the second phase dashboard
        GameObject DashboardP2 = Instantiate(DashboardProgramPrefab);
        GameObject DashboardP1 = ProgramSupervisor.DashboardP1.gameObject;

        RectTransform DashboardP2Transform = DashboardP2.transform.GetComponent<RectTransform>();
        RectTransform DashboardP1Transform = DashboardP1.transform.GetComponent<RectTransform>();

        DashboardP2.name = "DashboardP2";
        DashboardP2.transform.SetParent(DashboardP1.transform.parent, false);
        DashboardP2.transform.SetSiblingIndex(DashboardP1.transform.GetSiblingIndex());

        DashboardP2.transform.position = DashboardP1.transform.position;
        DashboardP2Transform.sizeDelta = DashboardP1Transform.sizeDelta;

        // Destroyed only after its parent, order and size have been copied to the new dashboard.
        Destroy(DashboardP1);

        // show monitoring icon in taskbar & autostart
        ProgramSupervisor.Taskbar.ActivateProgramButton(ProgramSupervisor.MonitoringProgram.gameObject, true);

        // remove some favourite buttons from browser
        string[] urlsToRemove = new string[] { "Meso", "Green Hills", "FCorp", "Suspicious Enterprises", "MBI" };
        // Removes the browser favourites with these exact names.
        foreach (string url in urlsToRemove)
            ProgramSupervisor.Browser.RemoveFavouriteButton(url);

        ButtonAnleitungP2.SetActive(true);
    }

        // expected is a list of tuples (value: int, probability: float) of which the sum of probabilities is less or equal to 1 (equal in this case)
    private int GetRandomWeightedValue(List<(int value, float probability)> values)
    {
        // Sorts the caller's list in place by descending probability, so positiveRatingBalance
        // itself is reordered. The pick below is unaffected by the order.
        values.Sort((x, y) => {
                                if (x.probability > y.probability)
                                    return -1;
                                else if (y.probability > x.probability)
                                    return 1;
                                return 0;
                            });

        // Walks the running sum of probabilities and returns the first value whose sum exceeds the
        // draw. For example, with weights 0.40, 0.35 and 0.25 a draw of 0.5 passes 0.40 and stops
        // at 0.75, returning 4.
        float rdmFloat = UnityEngine.Random.value;
        float curr = 0;
        foreach ((int value, float probability) in values)
        {
            curr += probability;
            if (rdmFloat < curr)
            {
                return value;
            }
        }
        // Reached only if the draw is not below the total of all probabilities.
        return -1;
    }
}
