/*
 * Runs a bus-route driving level. It picks the player's vehicle, marks which stops pick up and
 * drop off, places pooled passengers at stops with a destination and fare, and builds the ordered
 * list of route targets the player drives through. Levels 1 to 10 use fixed stop layouts, while
 * other levels draw a random run of stops, a random final stop and random passenger counts.
 * Boarding hides a passenger and records its pool index in boardedPassengers; dropping off
 * reactivates the matching riders, pays fare and tip into the saved total and the level bonus,
 * then removes them from that list. Completing a level advances the saved level number at once,
 * and the result popup waits until boardedPassengers is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Shows elapsed level time as mm:ss, written once a second by UpdateTimer and cleared in
    /// Awake.
    /// </summary>
    public Text timerText;
    public GameObject gamePlayUI;
    /// <summary>
    /// Label for the saved earnings total; UpdateTotalCoins rewrites it from the same key that
    /// AddMoney writes.
    /// </summary>
    public Text totalCoins;
    public LevelCompleteHandler levelCompletePopup;
    public GameObject levelPopup;
    /// <summary>
    /// Fixed set of passenger objects reused across levels. A passenger is in play while its
    /// GameObject is active, and its array position is the id stored in boardedPassengers.
    /// </summary>
    public Passenger[] passengersPool;
    /// <summary>
    /// Every stop in the scene, addressed by array position in the level layouts; each level uses
    /// only a prefix or a run of it.
    /// </summary>
    public BusStop[] allBusStops;
    /// <summary>
    /// Pool indexes of passengers currently riding, added on boarding and removed only after the
    /// drop-off coroutine finishes at their stop.
    /// </summary>
    public List<int> boardedPassengers;
    /// <summary>
    /// Set in Awake; getInstance falls back to a scene search if it is read before then.
    /// </summary>
    private static GameManager _instance = null;
    /// <summary>
    /// Position in currentDestinations of the stop the player is heading to; reset to 0 at level
    /// start.
    /// </summary>
    public int currentTargetIndex;
    public RCC_CarControllerV3 playerVehicle;
    /// <summary>
    /// Start poses. Fixed levels use entry level - 1, so levels 1 to 10 need at least ten entries,
    /// while other levels pick any entry at random.
    /// </summary>
    public Transform[] playerVehiclesDefaultPositions;
    public List<TargetDestination> currentDestinations;
    /// <summary>
    /// StartCurrentLevel reports this value with the LevelStart event, not the saved level number.
    /// </summary>
    public int currentStage = 1;
    public TargetDestination currentDestination;
    /// <summary>
    /// Time.time stamps; their difference, truncated to whole seconds, is the time passed to the
    /// completion popup.
    /// </summary>
    private float levelStartTime, levelEndTime;
    /// <summary>
    /// Sum of fares plus tips paid during the current level, reset in StartCurrentLevel and passed
    /// to the completion popup.
    /// </summary>
    private int levelbonus;
    /// <summary>
    /// Seconds counted by UpdateTimer since the level began; reset to 0 at level start.
    /// </summary>
    private float currentTime;
    /// <summary>
    /// Selectable vehicles; the saved selectedvehicle value picks the one that is active and
    /// driven.
    /// </summary>
    public GameObject[] allVehicles;
    public RCC_Camera drivingCamera;
    /// <summary>
    /// Returns the cached instance, searching the scene only while it is still null; after Awake
    /// the cached value is this object.
    /// </summary>
    public static GameManager getInstance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GameManager>();
            }
            return _instance;
        }
    }


    /// <summary>
    /// Prepares the UI and empty lists before any level starts, and resets every stop to NONE so
    /// nothing is marked until StartCurrentLevel lays out a route. The lists are created here
    /// because StartCurrentLevel clears currentDestinations and GetOffPassenger walks
    /// boardedPassengers, and both need a non-null list.
    /// </summary>
    void Awake()
    {
        timerText.text = string.Empty;
        UpdateTotalCoins();
        currentDestinations = new List<TargetDestination>();
        _instance = this;
        boardedPassengers = new List<int>();
        InitializeBusStops();
    }

    void Start()
    {

    }

    void Update()
    {

    }


    /// <summary>
    /// Ticks forever, once per second, until StopAllCoroutines in StartCurrentLevel ends it.
    /// Minutes are floored and seconds come from the remainder, each padded to two digits when
    /// below 10. Example: 75 seconds gives minutes 1 and seconds 15, shown as 01:15; 600 seconds
    /// gives 10:00, the zero seconds padded to 00.
    /// </summary>
    IEnumerator UpdateTimer()
    {
        while (true)
        {
            yield return new WaitForSeconds(1.0f);
            currentTime += 1;
            float minutes = Mathf.Floor(currentTime / 60);
            float seconds = Mathf.RoundToInt(currentTime % 60);
            string mstr, sstr;
            if (minutes < 10)
            {
                mstr = "0" + minutes;
            }
            else if (minutes == 0)
            {
                mstr = "00";
            }
            else
            {
                mstr = minutes.ToString();
            }
            if (seconds < 10)
            {
                sstr = "0" + seconds;
            }
            else if (seconds == 0)
            {
                sstr = "00";
            }
            else
            {
                sstr = seconds.ToString();
            }

            timerText.text = mstr + ":" + sstr;
        }

    }

    /// <summary>
    /// Gives each stop an id of its array position plus 1000 and clears its type. Boarding,
    /// drop-off and waiting checks compare stops by this id, so distinct stops never share one.
    /// Example: the stop at position 3 gets 1003.
    /// </summary>
    void InitializeBusStops()
    {
        for (int i = 0; i < allBusStops.Length; i++)
        {
            allBusStops[i].busStopIndex = i + 1000;
            allBusStops[i].SetBusStop(STOPTYPE.NONE);
        }
    }
    /// <summary>
    /// Marks the current target done and moves to the next, but only while a later target exists.
    /// Example: with 3 targets, calls move the index from 0 to 1 and then to 2; a further call
    /// leaves it at 2 and reassigns currentDestination to the same final entry.
    /// </summary>
    public void OnCompletCurrentTarget()
    {
        if (currentTargetIndex < currentDestinations.Count - 1)
        {
            currentDestinations[currentTargetIndex].hasCompleted = true;
            currentTargetIndex++;
        }
        currentDestination = currentDestinations[currentTargetIndex];
    }
    /// <summary>
    /// Reads the saved total, defaulting to 0 when nothing has been saved, and shows it.
    /// </summary>
    void UpdateTotalCoins()
    {
        int cash = PlayerPrefs.GetInt("totalearnings", 0);
        totalCoins.text = cash.ToString();
    }
    /// <summary>
    /// Sets up a full level from saved settings: activates the chosen vehicle, points the camera at
    /// it, restarts the timer and clears per-level state, then lays out stops, passengers and
    /// targets for the saved level number. It ends by making the first target current. Calling it
    /// again restarts cleanly in these respects, since stops go back to NONE first and the
    /// destination list and index are cleared.
    /// </summary>
    public void StartCurrentLevel()
    {
        AudioManager.getInstance.UpdateMusic(false);
        // Stops marked by the previous level go back to NONE so only this level's layout is
        // marked.
        InitializeBusStops();
        int vehiclenumber = PlayerPrefs.GetInt("selectedvehicle", 0);
        // Every vehicle is hidden first so exactly one stays active; selectedvehicle must be a
        // valid index into allVehicles.
        for (int i = 0; i < allVehicles.Length; i++)
        {
            allVehicles[i].SetActive(false);
        }
        allVehicles[vehiclenumber].SetActive(true);
        playerVehicle = allVehicles[vehiclenumber].GetComponent<RCC_CarControllerV3>();
        drivingCamera.playerCar = allVehicles[vehiclenumber].transform;
        currentTime = 0;
        // This also ends any drop-off coroutine still running from the last level before the new
        // timer starts.
        this.StopAllCoroutines();
        StartCoroutine(UpdateTimer());
        gamePlayUI.SetActive(true);
        playerVehicle.canControl = true;
        levelbonus = 0;
        levelPopup.SetActive(true);
        levelStartTime = Time.time;
        currentDestinations.Clear();
        currentTargetIndex = 0;
        // Levels 1 to 10 use hand-set layouts; any other value, including those above 10, goes to
        // the random default branch.
        int currentlevel = PlayerPrefs.GetInt("currentlevel", 1);
        switch (currentlevel)
        {
            // Fixed layouts share one pattern: the first stop only picks up, middle stops both
            // drop off and pick up, and the last is the DESTINATION that completes the level. Each
            // SpawnPassengersAtBusStop call places a group at one stop bound for a later one at
            // fare 20, and targets are added in stop order so the route visits them in sequence.
            // Here 3 riders go from stop 0 to 1 and 4 from stop 1 to 2.
            case 1:
                playerVehicle.transform.position = playerVehiclesDefaultPositions[currentlevel - 1].position;
                playerVehicle.transform.rotation = playerVehiclesDefaultPositions[currentlevel - 1].rotation;
                allBusStops[0].SetBusStop(STOPTYPE.PICKUPPOINT);
                allBusStops[1].SetBusStop(STOPTYPE.BOTH);
                allBusStops[2].SetBusStop(STOPTYPE.DESTINATION);
                allBusStops[2].isThisLevelCompletePoint = true;
                SpawnPassengersAtBusStop(3, allBusStops[0], allBusStops[1], 20);
                SpawnPassengersAtBusStop(4, allBusStops[1], allBusStops[2], 20);
                currentDestinations.Add(new TargetDestination(allBusStops[0].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[1].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[2].transform));
                break;
            // Same pattern over stops 0 to 3, with groups of 2, 3 and 4 each riding one stop
            // ahead.
            case 2:
                playerVehicle.transform.position = playerVehiclesDefaultPositions[currentlevel - 1].position;
                playerVehicle.transform.rotation = playerVehiclesDefaultPositions[currentlevel - 1].rotation;
                allBusStops[1].SetBusStop(STOPTYPE.BOTH);
                allBusStops[0].SetBusStop(STOPTYPE.PICKUPPOINT);
                allBusStops[2].SetBusStop(STOPTYPE.BOTH);
                allBusStops[3].SetBusStop(STOPTYPE.DESTINATION);
                allBusStops[3].isThisLevelCompletePoint = true;

                SpawnPassengersAtBusStop(2, allBusStops[0], allBusStops[1], 20);
                SpawnPassengersAtBusStop(3, allBusStops[1], allBusStops[2], 20);
                SpawnPassengersAtBusStop(4, allBusStops[2], allBusStops[3], 20);
                currentDestinations.Add(new TargetDestination(allBusStops[0].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[1].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[2].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[3].transform));
                break;
            // Stops 0 to 4; each of the four groups rides to the next stop.
            case 3:
                playerVehicle.transform.position = playerVehiclesDefaultPositions[currentlevel - 1].position;
                playerVehicle.transform.rotation = playerVehiclesDefaultPositions[currentlevel - 1].rotation;
                allBusStops[0].SetBusStop(STOPTYPE.PICKUPPOINT);
                allBusStops[1].SetBusStop(STOPTYPE.BOTH);
                allBusStops[2].SetBusStop(STOPTYPE.BOTH);
                allBusStops[3].SetBusStop(STOPTYPE.BOTH);
                allBusStops[4].SetBusStop(STOPTYPE.DESTINATION);
                allBusStops[4].isThisLevelCompletePoint = true;

                SpawnPassengersAtBusStop(2, allBusStops[0], allBusStops[1], 20);
                SpawnPassengersAtBusStop(3, allBusStops[1], allBusStops[2], 20);
                SpawnPassengersAtBusStop(2, allBusStops[2], allBusStops[3], 20);
                SpawnPassengersAtBusStop(4, allBusStops[3], allBusStops[4], 20);
                currentDestinations.Add(new TargetDestination(allBusStops[0].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[1].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[2].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[3].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[4].transform));
                break;
            // Stops 0 to 5, with five groups each riding one stop ahead.
            case 4:
                playerVehicle.transform.position = playerVehiclesDefaultPositions[currentlevel - 1].position;
                playerVehicle.transform.rotation = playerVehiclesDefaultPositions[currentlevel - 1].rotation;
                allBusStops[0].SetBusStop(STOPTYPE.PICKUPPOINT);
                allBusStops[1].SetBusStop(STOPTYPE.BOTH);
                allBusStops[2].SetBusStop(STOPTYPE.BOTH);
                allBusStops[3].SetBusStop(STOPTYPE.BOTH);
                allBusStops[4].SetBusStop(STOPTYPE.BOTH);
                allBusStops[5].SetBusStop(STOPTYPE.DESTINATION);
                allBusStops[5].isThisLevelCompletePoint = true;

                SpawnPassengersAtBusStop(2, allBusStops[0], allBusStops[1], 20);
                SpawnPassengersAtBusStop(3, allBusStops[1], allBusStops[2], 20);
                SpawnPassengersAtBusStop(2, allBusStops[2], allBusStops[3], 20);
                SpawnPassengersAtBusStop(4, allBusStops[3], allBusStops[4], 20);
                SpawnPassengersAtBusStop(4, allBusStops[4], allBusStops[5], 20);
                currentDestinations.Add(new TargetDestination(allBusStops[0].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[1].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[2].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[3].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[4].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[5].transform));
                break;
            // Stops 0 to 6; six groups ride one stop ahead, all at fare 20.
            case 5:
                playerVehicle.transform.position = playerVehiclesDefaultPositions[currentlevel - 1].position;
                playerVehicle.transform.rotation = playerVehiclesDefaultPositions[currentlevel - 1].rotation;
                allBusStops[0].SetBusStop(STOPTYPE.PICKUPPOINT);
                allBusStops[1].SetBusStop(STOPTYPE.BOTH);
                allBusStops[2].SetBusStop(STOPTYPE.BOTH);
                allBusStops[3].SetBusStop(STOPTYPE.BOTH);
                allBusStops[4].SetBusStop(STOPTYPE.BOTH);
                allBusStops[5].SetBusStop(STOPTYPE.BOTH);
                allBusStops[6].SetBusStop(STOPTYPE.DESTINATION);
                allBusStops[6].isThisLevelCompletePoint = true;
                SpawnPassengersAtBusStop(2, allBusStops[0], allBusStops[1], 20);
                SpawnPassengersAtBusStop(3, allBusStops[1], allBusStops[2], 20);
                SpawnPassengersAtBusStop(2, allBusStops[2], allBusStops[3], 20);
                SpawnPassengersAtBusStop(3, allBusStops[3], allBusStops[4], 20);
                SpawnPassengersAtBusStop(2, allBusStops[4], allBusStops[5], 20);
                SpawnPassengersAtBusStop(2, allBusStops[5], allBusStops[6], 20);
                currentDestinations.Add(new TargetDestination(allBusStops[0].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[1].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[2].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[3].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[4].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[5].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[6].transform));
                break;
            // Stops 0 to 7. The groups from stops 4, 5 and 6 all ride straight to the final stop
            // 7, so stop 7 receives 2 + 2 + 2 = 6 riders at once.
            case 6:
                playerVehicle.transform.position = playerVehiclesDefaultPositions[currentlevel - 1].position;
                playerVehicle.transform.rotation = playerVehiclesDefaultPositions[currentlevel - 1].rotation;
                allBusStops[0].SetBusStop(STOPTYPE.PICKUPPOINT);
                allBusStops[1].SetBusStop(STOPTYPE.BOTH);
                allBusStops[2].SetBusStop(STOPTYPE.BOTH);
                allBusStops[3].SetBusStop(STOPTYPE.BOTH);
                allBusStops[4].SetBusStop(STOPTYPE.BOTH);
                allBusStops[5].SetBusStop(STOPTYPE.BOTH);
                allBusStops[6].SetBusStop(STOPTYPE.BOTH);
                allBusStops[7].SetBusStop(STOPTYPE.DESTINATION);
                allBusStops[7].isThisLevelCompletePoint = true;
                SpawnPassengersAtBusStop(2, allBusStops[0], allBusStops[1], 20);
                SpawnPassengersAtBusStop(3, allBusStops[1], allBusStops[2], 20);
                SpawnPassengersAtBusStop(2, allBusStops[2], allBusStops[3], 20);
                SpawnPassengersAtBusStop(3, allBusStops[3], allBusStops[4], 20);
                SpawnPassengersAtBusStop(2, allBusStops[4], allBusStops[7], 20);
                SpawnPassengersAtBusStop(2, allBusStops[5], allBusStops[7], 20);
                SpawnPassengersAtBusStop(2, allBusStops[6], allBusStops[7], 20);
                currentDestinations.Add(new TargetDestination(allBusStops[0].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[1].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[2].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[3].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[4].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[5].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[6].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[7].transform));
                break;
            // Stops 0 to 8. Several groups ride two stops ahead, so a middle stop can receive two
            // groups: stop 3 takes 3 riders from stop 1 and 2 from stop 2.
            case 7:
                playerVehicle.transform.position = playerVehiclesDefaultPositions[currentlevel - 1].position;
                playerVehicle.transform.rotation = playerVehiclesDefaultPositions[currentlevel - 1].rotation;
                allBusStops[0].SetBusStop(STOPTYPE.PICKUPPOINT);
                allBusStops[1].SetBusStop(STOPTYPE.BOTH);
                allBusStops[2].SetBusStop(STOPTYPE.BOTH);
                allBusStops[3].SetBusStop(STOPTYPE.BOTH);
                allBusStops[4].SetBusStop(STOPTYPE.BOTH);
                allBusStops[5].SetBusStop(STOPTYPE.BOTH);
                allBusStops[6].SetBusStop(STOPTYPE.BOTH);
                allBusStops[7].SetBusStop(STOPTYPE.BOTH);
                allBusStops[8].SetBusStop(STOPTYPE.DESTINATION);
                allBusStops[8].isThisLevelCompletePoint = true;
                SpawnPassengersAtBusStop(2, allBusStops[0], allBusStops[1], 20);
                SpawnPassengersAtBusStop(3, allBusStops[1], allBusStops[3], 20);
                SpawnPassengersAtBusStop(2, allBusStops[2], allBusStops[3], 20);
                SpawnPassengersAtBusStop(3, allBusStops[3], allBusStops[5], 20);
                SpawnPassengersAtBusStop(2, allBusStops[4], allBusStops[5], 20);
                SpawnPassengersAtBusStop(2, allBusStops[5], allBusStops[7], 20);
                SpawnPassengersAtBusStop(2, allBusStops[6], allBusStops[8], 20);
                SpawnPassengersAtBusStop(3, allBusStops[7], allBusStops[8], 20);

                currentDestinations.Add(new TargetDestination(allBusStops[0].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[1].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[2].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[3].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[4].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[5].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[6].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[7].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[8].transform));
                break;
            // Stops 0 to 9; the groups from stops 6, 7 and 8 all end at stop 9, which receives 2 +
            // 3 + 4 = 9 riders.
            case 8:
                playerVehicle.transform.position = playerVehiclesDefaultPositions[currentlevel - 1].position;
                playerVehicle.transform.rotation = playerVehiclesDefaultPositions[currentlevel - 1].rotation;
                allBusStops[0].SetBusStop(STOPTYPE.PICKUPPOINT);
                allBusStops[1].SetBusStop(STOPTYPE.BOTH);
                allBusStops[2].SetBusStop(STOPTYPE.BOTH);
                allBusStops[3].SetBusStop(STOPTYPE.BOTH);
                allBusStops[4].SetBusStop(STOPTYPE.BOTH);
                allBusStops[5].SetBusStop(STOPTYPE.BOTH);
                allBusStops[6].SetBusStop(STOPTYPE.BOTH);
                allBusStops[7].SetBusStop(STOPTYPE.BOTH);
                allBusStops[8].SetBusStop(STOPTYPE.BOTH);
                allBusStops[9].SetBusStop(STOPTYPE.DESTINATION);
                allBusStops[9].isThisLevelCompletePoint = true;
                SpawnPassengersAtBusStop(2, allBusStops[0], allBusStops[1], 20);
                SpawnPassengersAtBusStop(3, allBusStops[1], allBusStops[2], 20);
                SpawnPassengersAtBusStop(2, allBusStops[2], allBusStops[3], 20);
                SpawnPassengersAtBusStop(3, allBusStops[3], allBusStops[4], 20);
                SpawnPassengersAtBusStop(2, allBusStops[4], allBusStops[5], 20);
                SpawnPassengersAtBusStop(2, allBusStops[5], allBusStops[7], 20);
                SpawnPassengersAtBusStop(2, allBusStops[6], allBusStops[9], 20);
                SpawnPassengersAtBusStop(3, allBusStops[7], allBusStops[9], 20);
                SpawnPassengersAtBusStop(4, allBusStops[8], allBusStops[9], 20);

                currentDestinations.Add(new TargetDestination(allBusStops[0].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[1].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[2].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[3].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[4].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[5].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[6].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[7].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[8].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[9].transform));
                break;
            // Stops 0 to 10; stop 10 receives the groups from stops 8 and 9, 4 + 1 = 5 riders.
            case 9:
                playerVehicle.transform.position = playerVehiclesDefaultPositions[currentlevel - 1].position;
                playerVehicle.transform.rotation = playerVehiclesDefaultPositions[currentlevel - 1].rotation;
                allBusStops[0].SetBusStop(STOPTYPE.PICKUPPOINT);
                allBusStops[1].SetBusStop(STOPTYPE.BOTH);
                allBusStops[2].SetBusStop(STOPTYPE.BOTH);
                allBusStops[3].SetBusStop(STOPTYPE.BOTH);
                allBusStops[4].SetBusStop(STOPTYPE.BOTH);
                allBusStops[5].SetBusStop(STOPTYPE.BOTH);
                allBusStops[6].SetBusStop(STOPTYPE.BOTH);
                allBusStops[7].SetBusStop(STOPTYPE.BOTH);
                allBusStops[8].SetBusStop(STOPTYPE.BOTH);
                allBusStops[9].SetBusStop(STOPTYPE.BOTH);
                allBusStops[10].SetBusStop(STOPTYPE.DESTINATION);
                allBusStops[10].isThisLevelCompletePoint = true;
                SpawnPassengersAtBusStop(2, allBusStops[0], allBusStops[1], 20);
                SpawnPassengersAtBusStop(3, allBusStops[1], allBusStops[2], 20);
                SpawnPassengersAtBusStop(2, allBusStops[2], allBusStops[3], 20);
                SpawnPassengersAtBusStop(3, allBusStops[3], allBusStops[5], 20);
                SpawnPassengersAtBusStop(2, allBusStops[4], allBusStops[5], 20);
                SpawnPassengersAtBusStop(2, allBusStops[5], allBusStops[7], 20);
                SpawnPassengersAtBusStop(2, allBusStops[6], allBusStops[7], 20);
                SpawnPassengersAtBusStop(3, allBusStops[7], allBusStops[9], 20);
                SpawnPassengersAtBusStop(4, allBusStops[8], allBusStops[10], 20);
                SpawnPassengersAtBusStop(1, allBusStops[9], allBusStops[10], 20);

                currentDestinations.Add(new TargetDestination(allBusStops[0].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[1].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[2].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[3].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[4].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[5].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[6].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[7].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[8].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[9].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[10].transform));
                break;
            // Groups here ride up to four stops ahead, such as 4 riders from stop 2 to 6, and stop
            // 6 picks up the only group of 5.
            case 10:
                playerVehicle.transform.position = playerVehiclesDefaultPositions[currentlevel - 1].position;
                playerVehicle.transform.rotation = playerVehiclesDefaultPositions[currentlevel - 1].rotation;
                allBusStops[0].SetBusStop(STOPTYPE.PICKUPPOINT);
                allBusStops[1].SetBusStop(STOPTYPE.BOTH);
                allBusStops[2].SetBusStop(STOPTYPE.BOTH);
                allBusStops[3].SetBusStop(STOPTYPE.BOTH);
                allBusStops[4].SetBusStop(STOPTYPE.BOTH);
                allBusStops[5].SetBusStop(STOPTYPE.BOTH);
                allBusStops[6].SetBusStop(STOPTYPE.BOTH);
                allBusStops[7].SetBusStop(STOPTYPE.BOTH);
                allBusStops[8].SetBusStop(STOPTYPE.BOTH);
                allBusStops[9].SetBusStop(STOPTYPE.BOTH);
                allBusStops[10].SetBusStop(STOPTYPE.BOTH);
                // This level skips stop 11 as a route target. The final target is stop 12.
                allBusStops[12].SetBusStop(STOPTYPE.DESTINATION);
                allBusStops[12].isThisLevelCompletePoint = true;
                SpawnPassengersAtBusStop(1, allBusStops[0], allBusStops[2], 20);
                SpawnPassengersAtBusStop(2, allBusStops[1], allBusStops[2], 20);
                SpawnPassengersAtBusStop(4, allBusStops[2], allBusStops[6], 20);
                SpawnPassengersAtBusStop(3, allBusStops[3], allBusStops[6], 20);
                SpawnPassengersAtBusStop(2, allBusStops[4], allBusStops[8], 20);
                SpawnPassengersAtBusStop(4, allBusStops[5], allBusStops[9], 20);
                SpawnPassengersAtBusStop(5, allBusStops[6], allBusStops[10], 20);
                SpawnPassengersAtBusStop(3, allBusStops[7], allBusStops[10], 20);
                SpawnPassengersAtBusStop(4, allBusStops[8], allBusStops[12], 20);
                SpawnPassengersAtBusStop(1, allBusStops[9], allBusStops[12], 20);

                currentDestinations.Add(new TargetDestination(allBusStops[0].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[1].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[2].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[3].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[4].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[5].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[6].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[7].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[8].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[9].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[10].transform));
                currentDestinations.Add(new TargetDestination(allBusStops[12].transform));
                break;
        // Random layout: a run of GetTotalStations(level) consecutive stops from a random start
        // supplies pickups, and one of four set stops is the final destination. Pickup stops get 1
        // to 4 riders each until the running total would pass 40, and each pickup stop becomes a
        // route target in order, followed by the final stop.
        default:
                int totalStations = GetTotalStations(currentlevel);
                var startStation = Random.Range(0, allBusStops.Length);
                int toadd = 0;
                 int TotalPassengerstoSpawn = 40;
                 int CurrentSpawn = 0;
            // Shifts the run back so it ends inside the array. Example: 30 stops, 11 stations and
            // a start of 25 sum to 36, so toadd is 6 and the run covers 19 to 29. A sum equal to
            // the length needs no shift, since the run then ends at the last stop. allBusStops
            // must hold at least totalStations stops, or the start goes negative.
            if (totalStations + startStation >= allBusStops.Length)
                {
                    toadd = (totalStations + startStation) - allBusStops.Length;
                }
                startStation = startStation - toadd;
                // Random levels ignore the level number for the start pose and pick any entry.
                int spawnpointid = Random.Range(0, playerVehiclesDefaultPositions.Length);
                playerVehicle.transform.position = playerVehiclesDefaultPositions[spawnpointid].position;
                playerVehicle.transform.rotation = playerVehiclesDefaultPositions[spawnpointid].rotation;
                // Maps a roll of 0 to 99 onto one of four final stops: below 25 gives 15, 26 to 49
                // gives 28, 51 to 74 gives 21, and every other roll, including exactly 25 and 50,
                // gives 17. allBusStops must reach position 28 for this branch.
                int destinationStop = Random.Range(0, 100);
                if (destinationStop < 25)
                {
                    destinationStop = 15;
                }
                else if (destinationStop < 50 && destinationStop > 25)
                {
                    destinationStop = 28;
                }
                else if (destinationStop < 75 && destinationStop > 50)
                {
                    destinationStop = 21;
                }
                else
                {
                    destinationStop = 17;
                }
                // Stops 15, 17, 21 and 28 are never pickups, even when not chosen as final, so a
                // run crossing them yields fewer pickup targets than totalStations.
                for (int i = 0; i < totalStations; i++)
                {
                    int stationindex = startStation + i;
                    if (stationindex != 15 && stationindex != 17 && stationindex != 28 && stationindex != 21)
                    {
                        // Random.Range with integer bounds excludes the upper one, so each pickup
                        // draws 1 to 4 riders.
                        int spawnPassengers = Random.Range(1, 5);
                        CurrentSpawn+= spawnPassengers;
                        // The running total includes this stop's draw, so the loop ends before
                        // placing a batch that would pass 40; this stop and every later one in the
                        // run stay NONE and get no target. Example: with 38 placed, a draw of 3
                        // makes 41 and stops the loop.
                        if(CurrentSpawn>TotalPassengerstoSpawn){
                            break;
                        }
                        allBusStops[stationindex].SetBusStop(STOPTYPE.PICKUPPOINT);
                        // The alighting stop is the boarding stop plus 2, capped at the chosen
                        // final stop. Example: stop 16 with final stop 17 gives 17.
                        int dstindex = stationindex + 2;
                        if (stationindex + 2 > destinationStop)
                        {
                            dstindex = destinationStop;
                        }
                        // Riders on random levels pay 10 each; the stop needs at least
                        // spawnPassengers spawn points.
                        SpawnPassengersAtBusStop(spawnPassengers, allBusStops[stationindex], allBusStops[dstindex], 10);
                        currentDestinations.Add(new TargetDestination(allBusStops[stationindex].transform));
                    }
                }
                // The final stop is the last route target and the completion point.
                allBusStops[destinationStop].SetBusStop(STOPTYPE.DESTINATION);
                // Passengers bound for a stop off the route (a skipped final-stop candidate, or one
                // past the last pickup) ride to the final stop instead.
                for (int i = 0; i < passengersPool.Length; i++)
                {
                    if (passengersPool[i].gameObject.activeSelf && passengersPool[i].destination.stopType == STOPTYPE.NONE)
                    {
                        // Only the destination changes; the fare each rider was spawned with is
                        // kept.
                        SetPassengerDestination(i, allBusStops[destinationStop], passengersPool[i].payableFair);
                    }
                }
                allBusStops[destinationStop].isThisLevelCompletePoint = true;
                currentDestinations.Add(new TargetDestination(allBusStops[destinationStop].transform));
                break;
        }
        // The chosen branch has added at least one target, so entry 0 exists here.
        currentDestination = currentDestinations[currentTargetIndex];
        AdsManager.getInstance.LogCustomEvent("LevelStart", currentStage);
    }

    /// <summary>
    /// Integer division runs before Floor, so the result is level / 10 + 10. Example: level 11
    /// gives 11, and level 25 gives 12.
    /// </summary>
    int GetTotalStations(int currentlevel)
    {
        float nooflevels = Mathf.Floor(currentlevel / 10);
        int val = (int)nooflevels + 10;
        return val;
    }

    /// <summary>
    /// Ends play at once: hides gameplay UI, locks the vehicle and stamps the end time. The saved
    /// level number is advanced and saved now, so a StartCurrentLevel call before the popup already
    /// lays out the next level. The popup is scheduled 6 seconds later through Invoke by method
    /// name, so renaming ShowLevelCompletePopUp needs this string changed too.
    /// </summary>
    public void OnLevelComplete()
    {
        gamePlayUI.SetActive(false);
        UpdateVehicleControls(false);
        levelEndTime = Time.time;
        int currentlevel = PlayerPrefs.GetInt("currentlevel", 1);
        currentlevel += 1;
        PlayerPrefs.SetInt("currentlevel", currentlevel);
        PlayerPrefs.Save();
        Invoke("ShowLevelCompletePopUp", 6.0f);
    }
    /// <summary>
    /// Called through Invoke; it reschedules itself every 0.5 seconds while riders remain, then
    /// shows the result. Example: an end time 83.7 seconds after the start passes 83 as the time
    /// taken.
    /// </summary>
    void ShowLevelCompletePopUp()
    {
        // Riders still stepping off at the final stop are paid first, so the bonus holds their fares.
        if (boardedPassengers.Count > 0)
        {
            Invoke("ShowLevelCompletePopUp", 0.5f);
            return;
        }
        // Controls are disabled again, since the drop-off re-enables them when it ends.
        UpdateVehicleControls(false);
        float timetaken = levelEndTime - levelStartTime;
        levelCompletePopup.InitializeLevelCompleteUI(levelbonus, (int)timetaken);
        levelCompletePopup.gameObject.SetActive(true);
        AudioManager.getInstance.PlayEffect(SOUNDEFFECT.LEVELCOMPLETE);
        AdsManager.getInstance.ShowAdmobInterstitial();
        // The saved level was already advanced in OnLevelComplete, so subtracting 1 reports the
        // level just finished.
        int lvl = PlayerPrefs.GetInt("currentlevel", 1);
        lvl -= 1;
        AdsManager.getInstance.LogCustomEvent("LevelCompleted", lvl);
    }
    public void UpdateVehicleControls(bool candrive)
    {
        playerVehicle.canControl = candrive;
    }
    /// <summary>
    /// Spawn a number of passengers in existing non removed passengers from the pool
    /// </summary>
    /// <param name="amount">amount = Number Of Passengers</param>
    /// <param name="startpoint">startpoint = Station From Where He will board</param>
    public void SpawnPassengersAtBusStop(int amount, BusStop startpoint, BusStop destination, int fare)
    {
        // Spawn spots used in this call, so each rider in the group stands at a different spot.
        // amount must not exceed the stop's spawn point count, and the pool must hold at least
        // amount inactive passengers, or the redraw loops below keep drawing.
        List<int> spawnedIndexes = new List<int>();
        for (int i = 0; i < amount; i++)
        {
            var randomPassenger = Random.Range(0, passengersPool.Length);
            int randomSpawnPoint = Random.Range(0, startpoint.passengerSpawnPoints.Length);
            while (spawnedIndexes.Contains(randomSpawnPoint))
            {
                randomSpawnPoint = Random.Range(0, startpoint.passengerSpawnPoints.Length);
            }
            // Redraws until an inactive passenger turns up; each pick is activated below, so later
            // picks in the same call pass over it.
            while (passengersPool[randomPassenger].gameObject.activeSelf)
            {
                randomPassenger = Random.Range(0, passengersPool.Length);
            }
            spawnedIndexes.Add(randomSpawnPoint);
            // Only x and z come from the spawn spot; the passenger keeps its own height.
            Vector3 spawnPoint = new Vector3(startpoint.passengerSpawnPoints[randomSpawnPoint].position.x, passengersPool[randomPassenger].transform.position.y, startpoint.passengerSpawnPoints[randomSpawnPoint].position.z);
            passengersPool[randomPassenger].transform.position = spawnPoint;
            passengersPool[randomPassenger].transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
            // Faces the stop's parking point, then keeps only the yaw so the passenger stays
            // upright.
            passengersPool[randomPassenger].transform.LookAt(startpoint.parkingPoint.transform.position);
            passengersPool[randomPassenger].transform.rotation = Quaternion.Euler(new Vector3(0, passengersPool[randomPassenger].transform.eulerAngles.y, 0));
            // pIndex is the pool position; UpdateBoardedPassengers stores it in boardedPassengers
            // and GetOffPassenger uses it to find this passenger again.
            passengersPool[randomPassenger].pIndex = randomPassenger;
            passengersPool[randomPassenger].hasBoarded = false;
            passengersPool[randomPassenger].startPoint = startpoint;
            passengersPool[randomPassenger].destination = destination;
            passengersPool[randomPassenger].payableFair = fare;
            passengersPool[randomPassenger].gameObject.SetActive(true);
            // Spots 0 to 2 get a sitting idle animation; the same threshold picks the flag passed
            // to GetOutOfVehicle on drop-off.
            if (randomSpawnPoint < 3)
            {
                passengersPool[randomPassenger].SetPassengerAnimation(PANIM.SITTING_IDLE);
            }
        }
        spawnedIndexes.Clear();
    }                                                           //SpawnPassengers

    /// <summary>
    /// Changes an active passenger's destination and fare.
    /// </summary>
    public void SetPassengerDestination(int passengerid, BusStop destination, int fare)
    {
        if (passengersPool[passengerid].gameObject.activeSelf)
        {
            passengersPool[passengerid].destination = destination;
            passengersPool[passengerid].payableFair = fare;
        }
        else
        {
            // Inactive passengers keep their old destination and fare; only a log line is written.
            Debug.Log("Warnning : Inactive passenger ");
        }
    }

    /// <summary>
    /// Sets the walk animation on each active passenger whose start stop has the same id as
    /// busstop. Riders already aboard are inactive, so they are not matched.
    /// </summary>
    public void BoardAllPassengers(BusStop busstop)
    {

        for (int i = 0; i < passengersPool.Length; i++)
        {
            if (passengersPool[i].gameObject.activeSelf && passengersPool[i].startPoint.busStopIndex == busstop.busStopIndex)
            {
                passengersPool[i].SetPassengerAnimation(PANIM.WALK);
            }

        }

    }
    /// <summary>
    /// Adds to the saved total under the key UpdateTotalCoins reads, saves at once and refreshes
    /// the label. Example: a saved 120 plus 25 stores and shows 145.
    /// </summary>
    public void AddMoney(int amount)
    {
        int currentcash = PlayerPrefs.GetInt("totalearnings", 0);
        currentcash += amount;
        PlayerPrefs.SetInt("totalearnings", currentcash);
        PlayerPrefs.Save();
        UpdateTotalCoins();
    }

    /// <summary>
    /// True when any active passenger has this stop as its start; the loop scans the whole pool
    /// without stopping early.
    /// </summary>
    public bool DoesThisStationHasPassengers(BusStop busstop)
    {
        bool hasPassenger = false;
        for (int i = 0; i < passengersPool.Length; i++)
        {
            if (passengersPool[i].gameObject.activeSelf && passengersPool[i].startPoint.busStopIndex == busstop.busStopIndex)
            {
                hasPassenger = true;
            }
        }
        return hasPassenger;
    }

    /// <summary>
    /// Records one passenger as aboard, then returns control once its start stop has no active
    /// passengers left. The hasBoarded guard keeps a repeated call from adding the same pool index
    /// twice. Example: with 3 riders waiting, the first two calls leave control unchanged, and the
    /// third plays the success sound and re-enables driving.
    /// </summary>
    public void UpdateBoardedPassengers(Passenger passenger)
    {
        if (!passenger.hasBoarded)
        {
            passenger.hasBoarded = true;
            passenger.moveToEntrance = false;
            passenger.moveToPoint = false;
            boardedPassengers.Add(passenger.pIndex);
            // Hiding the passenger is what takes it out of the waiting check below.
            passenger.gameObject.SetActive(false);
        }
        bool isEmpty = true;
        for (int i = 0; i < passengersPool.Length; i++)
        {
            if (passengersPool[i].gameObject.activeSelf && passengersPool[i].startPoint.busStopIndex == passenger.startPoint.busStopIndex)
            {
                isEmpty = false;
            }

        }
        if (isEmpty)
        {
            AudioManager.getInstance.PlayEffect(SOUNDEFFECT.SUCCESS);
            UpdateVehicleControls(true);
        }
    }
    /// <summary>
    /// Runs the drop-off as a coroutine so riders step off one at a time.
    /// </summary>
    public void GetOffAllPassengers(BusStop busstop)
    {
        StartCoroutine(GetOffPassenger(busstop));
    }
    /// <summary>
    /// After a 0.5 second pause, walks boardedPassengers and handles each rider whose destination
    /// id matches busstop: reactivates it at a spawn spot, waits 0.5 seconds, then pays fare plus
    /// tip into the saved total and levelbonus. Example: 3 matching riders take 0.5 + 3 × 0.5 = 2
    /// seconds. Driving is re-enabled at the end even when nobody got off.
    /// </summary>
    IEnumerator GetOffPassenger(BusStop busstop)
    {
        yield return new WaitForSeconds(0.5f);
        List<int> gotOff = new List<int>();
        List<int> spawnedAt = new List<int>();
        for (int i = 0; i < boardedPassengers.Count; i++)
        {
            int pid = boardedPassengers[i];
            if (passengersPool[pid].destination.busStopIndex == busstop.busStopIndex)
            {
                passengersPool[pid].gameObject.SetActive(true);
                int randomSpawnPoint = Random.Range(0, busstop.passengerSpawnPoints.Length);
                // Once every spot is taken, later passengers share them.
                if (spawnedAt.Count == busstop.passengerSpawnPoints.Length)
                {
                    spawnedAt.Clear();
                }
                // Draws until it finds a spot not used since the last clear. Example: with 4 spots
                // and 6 riders, the first 4 get distinct spots and the last 2 draw against a
                // cleared list.
                while (spawnedAt.Contains(randomSpawnPoint))
                {
                    randomSpawnPoint = Random.Range(0, busstop.passengerSpawnPoints.Length);
                }
                if (randomSpawnPoint < 3)
                {
                    passengersPool[pid].GetOutOfVehicle(busstop.passengerSpawnPoints[randomSpawnPoint].position, true);
                }
                else
                {
                    passengersPool[pid].GetOutOfVehicle(busstop.passengerSpawnPoints[randomSpawnPoint].position, false);
                }
                spawnedAt.Add(randomSpawnPoint);
                gotOff.Add(pid);
                yield return new WaitForSeconds(0.5f);
                // Payment comes after the pause that follows GetOutOfVehicle, so each rider is
                // paid one at a time.
                AddMoney(passengersPool[pid].payableFair + passengersPool[pid].myTip);
                levelbonus += (passengersPool[pid].payableFair + passengersPool[pid].myTip);
                passengersPool[pid].PayFair();
            }
        }
        // Removal waits until after the walk above, so taking entries out never shifts the indexes
        // that loop is still reading; ShowLevelCompletePopUp waits for this list to empty.
        for (int i = 0; i < gotOff.Count; i++)
        {
            if (boardedPassengers.Contains(gotOff[i]))
            {
                boardedPassengers.Remove(gotOff[i]);
            }
        }
        gotOff.Clear();

        UpdateVehicleControls(true);
    }

}
