using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// The scene, laid out in code as a scene file would lay it out, with blank objects in place of art,
/// and the player's driving from stop to stop. The example plays it; the tests build the same scene.
/// </summary>
public static class GameScene
{
    /// <summary>Lays out a new scene and loads it (Awake, then Start); returns its GameManager.</summary>
    public static GameManager Load()
    {
        Engine.NewScene();
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.timerText = new GameObject("TimerText").AddComponent<Text>();
        manager.totalCoins = new GameObject("CoinsText").AddComponent<Text>();
        manager.gamePlayUI = new GameObject("GamePlayUI");
        manager.levelPopup = new GameObject("LevelPopup");
        manager.levelCompletePopup = new GameObject("LevelCompletePopup").AddComponent<LevelCompleteHandler>();
        manager.levelCompletePopup.bonusText = new GameObject("BonusText").AddComponent<Text>();
        manager.levelCompletePopup.timeText = new GameObject("TimeText").AddComponent<Text>();
        manager.levelCompletePopup.gameObject.SetActive(false);
        // 30 stops along the road, 100 apart: the parking point on the road, 10 spots beside it.
        manager.allBusStops = new BusStop[30];
        for (int i = 0; i < manager.allBusStops.Length; i++)
        {
            BusStop stop = new GameObject("BusStop" + i).AddComponent<BusStop>();
            stop.transform.position = new Vector3(i * 100, 0, 0);
            stop.parkingPoint = Point(i * 100, 0);
            stop.passengerSpawnPoints = new Transform[10];
            for (int j = 0; j < stop.passengerSpawnPoints.Length; j++)
            {
                stop.passengerSpawnPoints[j] = Point(i * 100 + j - 5, 4);
            }
            manager.allBusStops[i] = stop;
        }
        // Every tenth passenger tips 5.
        manager.passengersPool = new Passenger[50];
        for (int i = 0; i < manager.passengersPool.Length; i++)
        {
            GameObject passenger = new GameObject("Passenger" + i);
            passenger.AddComponent<Animator>();
            manager.passengersPool[i] = passenger.AddComponent<Passenger>();
            manager.passengersPool[i].myTip = i % 10 == 0 ? 5 : 0;
            passenger.SetActive(false);
        }
        manager.playerVehiclesDefaultPositions = new Transform[10];
        for (int i = 0; i < manager.playerVehiclesDefaultPositions.Length; i++)
        {
            manager.playerVehiclesDefaultPositions[i] = Point(i * 100 - 50, 0);
        }
        manager.allVehicles = new GameObject[2];
        for (int i = 0; i < manager.allVehicles.Length; i++)
        {
            manager.allVehicles[i] = new GameObject("Vehicle" + i);
            manager.allVehicles[i].AddComponent<RCC_CarControllerV3>();
            manager.allVehicles[i].AddComponent<Collider>();
        }
        manager.drivingCamera = new GameObject("DrivingCamera").AddComponent<RCC_Camera>();
        AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
        audio.musicSource = audio.gameObject.AddComponent<AudioSource>();
        audio.musicSource.clip = new AudioClip { name = "music" };
        audio.effectsSource = audio.gameObject.AddComponent<AudioSource>();
        audio.successClip = new AudioClip { name = "success" };
        audio.levelCompleteClip = new AudioClip { name = "levelcomplete" };
        Engine.Load();
        return manager;
    }

    static Transform Point(float x, float z)
    {
        Transform point = new GameObject("Point").transform;
        point.position = new Vector3(x, 0, z);
        return point;
    }

    /// <summary>
    /// Drives to the current target: puts the bus on its parking point, enters the stop, and runs
    /// frames until the bus may drive again, nobody waits there and nobody aboard is bound there (at
    /// the completion point, until the popup shows), for five minutes at most. Returns the stop.
    /// </summary>
    public static BusStop DriveToCurrentTarget(GameManager manager)
    {
        BusStop stop = manager.currentDestination.target.GetComponent<BusStop>();
        manager.playerVehicle.transform.position = stop.parkingPoint.position;
        stop.gameObject.SendMessage("OnTriggerEnter", manager.playerVehicle.GetComponent<Collider>());
        for (int frame = 0; frame < 300 / Time.deltaTime; frame++)
        {
            Engine.Frame();
            bool ready = stop.isThisLevelCompletePoint ? manager.levelCompletePopup.gameObject.activeSelf : manager.playerVehicle.canControl;
            if (ready && !manager.DoesThisStationHasPassengers(stop) && !manager.boardedPassengers.Exists(p => manager.passengersPool[p].destination == stop))
            {
                break;
            }
        }
        return stop;
    }
}
