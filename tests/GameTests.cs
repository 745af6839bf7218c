/*
 * Tests of the bus game, played in the same scene the example builds. Saved values are set per
 * test, and time advances one frame at a time. Each test loads a fresh scene, starts a level, then
 * drives to or enters stops and runs frames before checking the timer, passengers, earnings and
 * route. Waits that could run forever are bounded, either by a frame count or by a task with a
 * wall-clock limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The engine and PlayerPrefs are global: the tests run one at a time, each on a scene of its own.
public class GameTests
{
    /// <summary>
    /// Save must come before GameScene.Load: NewScene drops the PlayerPrefs held in memory and
    /// reads them again from the file, so values only set would be lost. DeleteAll first keeps an
    /// earlier test's keys out of the file.
    /// </summary>
    static GameManager Load(int level, int vehicle = 0, int earnings = 0)
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("currentlevel", level);
        PlayerPrefs.SetInt("selectedvehicle", vehicle);
        PlayerPrefs.SetInt("totalearnings", earnings);
        PlayerPrefs.Save();
        return GameScene.Load();
    }

    /// <summary>
    /// Runs seconds / deltaTime frames, rounded up, on a 1/64 s clock. Example: 75 runs 4800
    /// frames, exactly 75 s; 5.9 runs 378 frames, about 5.906 s.
    /// </summary>
    static void Frames(float seconds)
    {
        for (int i = 0; i < seconds / Time.deltaTime; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// Does what DriveToCurrentTarget does on arrival but runs no frames, so a test can inspect the
    /// state right after entry or pass a vehicle other than the player's.
    /// </summary>
    static void Enter(GameManager manager, BusStop stop, GameObject vehicle)
    {
        manager.playerVehicle.transform.position = stop.parkingPoint.position;
        stop.gameObject.SendMessage("OnTriggerEnter", vehicle.GetComponent<Collider>());
    }

    static List<Passenger> Waiting(GameManager manager) => manager.passengersPool.Where(p => p.gameObject.activeSelf).ToList();

    /// <summary>
    /// Position in allBusStops, which is not busStopIndex; the first test expects stops numbered
    /// from 1000.
    /// </summary>
    static int Index(GameManager manager, BusStop stop) => Array.IndexOf(manager.allBusStops, stop);

    [Fact]
    public void SceneLoadShowsSavedEarningsAndNumbersStopsOutOfPlay()
    {
        GameManager manager = Load(1, earnings: 250);

        // Before any level starts, the coins already show the saved earnings and every stop is out
        // of play.
        Assert.Equal("250", manager.totalCoins.text);
        Assert.Equal(Enumerable.Range(1000, 30), manager.allBusStops.Select(s => s.busStopIndex));
        Assert.All(manager.allBusStops, s => Assert.Equal(STOPTYPE.NONE, s.stopType));
    }

    [Fact]
    public void ScriptedLevelStartLaysOutItsLevelAndRunsOneTimer()
    {
        GameManager manager = Load(2, vehicle: 1);
        manager.StartCurrentLevel();

        Assert.False(manager.allVehicles[0].activeSelf);
        Assert.True(manager.allVehicles[1].activeSelf);
        Assert.Same(manager.allVehicles[1].GetComponent<RCC_CarControllerV3>(), manager.playerVehicle);
        Assert.Same(manager.allVehicles[1].transform, manager.drivingCamera.playerCar);
        Assert.Equal(manager.playerVehiclesDefaultPositions[1].position, manager.playerVehicle.transform.position);
        // Level 2 has a fixed layout: stops 0 to 3 in play, with the last as the completion point,
        // and nine passengers paying 20 each, listed as start>destination by array position.
        Assert.Equal(new[] { STOPTYPE.PICKUPPOINT, STOPTYPE.BOTH, STOPTYPE.BOTH, STOPTYPE.DESTINATION, STOPTYPE.NONE }, manager.allBusStops.Take(5).Select(s => s.stopType));
        Assert.Equal(new[] { false, false, false, true }, manager.allBusStops.Take(4).Select(s => s.isThisLevelCompletePoint));
        List<Passenger> waiting = Waiting(manager);
        Assert.Equal(new[] { "0>1", "0>1", "1>2", "1>2", "1>2", "2>3", "2>3", "2>3", "2>3" },
            waiting.Select(p => Index(manager, p.startPoint) + ">" + Index(manager, p.destination)).OrderBy(s => s));
        Assert.All(waiting, p => Assert.Equal(20, p.payableFair));
        Assert.Equal(manager.allBusStops.Take(4).Select(s => s.transform), manager.currentDestinations.Select(d => d.target));
        Assert.Same(manager.currentDestinations[0], manager.currentDestination);

        // After 75 s the timer reads 01:15; after a restart, one more second must read 00:01, not
        // a time carried on from before.
        Frames(75);
        Assert.Equal("01:15", manager.timerText.text);
        manager.StartCurrentLevel();
        Frames(1);
        Assert.Equal("00:01", manager.timerText.text);
    }

    [Fact]
    public void RandomLevelStartBuildsARouteToOneOfTheFinalStops()
    {
        int[] finalStops = { 15, 17, 21, 28 };
        // Level 12 lays out at random, so the checks repeat over 20 loads.
        for (int run = 0; run < 20; run++)
        {
            GameManager manager = Load(12);
            manager.StartCurrentLevel();

            BusStop final = manager.allBusStops.Single(s => s.stopType == STOPTYPE.DESTINATION);
            int finalIndex = Index(manager, final);
            Assert.Contains(finalIndex, finalStops);
            Assert.True(final.isThisLevelCompletePoint);
            List<int> pickups = Enumerable.Range(0, 30).Where(i => manager.allBusStops[i].stopType == STOPTYPE.PICKUPPOINT).ToList();
            Assert.Empty(pickups.Intersect(finalStops));
            Assert.InRange(pickups.Max() - pickups.Min(), 0, 10);
            Assert.Equal(pickups.Select(i => manager.allBusStops[i].transform).Append(final.transform), manager.currentDestinations.Select(d => d.target));
            List<Passenger> waiting = Waiting(manager);
            Assert.InRange(waiting.Count, pickups.Count, 40);
            foreach (Passenger passenger in waiting)
            {
                int from = Index(manager, passenger.startPoint);
                Assert.Equal(10, passenger.payableFair);
                // A passenger rides two stops on if that stop is a pickup not past the final stop,
                // otherwise to the final stop. Example: pickups 3, 5, 7 and final 17: from 3 to 5,
                // but from 7 to 17, since 9 is no pickup.
                Assert.Equal(from + 2 > finalIndex || !pickups.Contains(from + 2) ? finalIndex : from + 2, Index(manager, passenger.destination));
            }
        }
    }

    [Fact]
    public void BoardingHoldsTheBusUntilAllWaitingPassengersAreAboard()
    {
        GameManager manager = Load(1);
        manager.StartCurrentLevel();
        BusStop stop = manager.allBusStops[0];
        Enter(manager, stop, manager.playerVehicle.gameObject);

        // At most 64 * 60 frames, one minute of game time. The bus must stay held on every frame
        // while anyone waits.
        for (int frame = 0; frame < 64 * 60 && manager.DoesThisStationHasPassengers(stop); frame++)
        {
            Assert.False(manager.playerVehicle.canControl);
            Engine.Frame();
        }
        Assert.True(manager.playerVehicle.canControl);
        Assert.Equal(3, manager.boardedPassengers.Count);
        Assert.All(manager.boardedPassengers, p => Assert.False(manager.passengersPool[p].gameObject.activeSelf));
    }

    [Fact]
    public void DropOffLetsOffRidersBoundHereAndPaysFareAndTip()
    {
        GameManager manager = Load(1, earnings: 100);
        manager.StartCurrentLevel();
        // Summed before driving because paying sets a passenger's fare to zero.
        int total = Waiting(manager).Sum(p => p.payableFair + p.myTip);
        GameScene.DriveToCurrentTarget(manager);
        List<Passenger> riders = manager.boardedPassengers.Select(p => manager.passengersPool[p]).ToList();
        int paid = riders.Sum(p => p.payableFair + p.myTip);

        BusStop stop = GameScene.DriveToCurrentTarget(manager);
        // Five seconds covers the farthest spot, 5 along and 4 across from the parking point,
        // about 6.4 away, or 3.2 s at walkSpeed 2.
        Frames(5);

        Assert.Equal(4, manager.boardedPassengers.Count);
        Assert.All(manager.boardedPassengers, p => Assert.Same(manager.allBusStops[2], manager.passengersPool[p].destination));
        foreach (Passenger rider in riders)
        {
            Assert.True(rider.gameObject.activeSelf);
            Assert.Equal(0, rider.payableFair);
            int spot = Array.FindIndex(stop.passengerSpawnPoints, s => Vector3.Distance(s.position, rider.transform.position) < 0.01f);
            // The first three spots are sitting spots.
            Assert.Equal(spot < 3 ? "SITTING_IDLE" : "IDLE", rider.GetComponent<Animator>().state);
        }
        Assert.Equal(100 + paid, PlayerPrefs.GetInt("totalearnings", 0));
        GameScene.DriveToCurrentTarget(manager);
        Assert.Equal(total.ToString(), manager.levelCompletePopup.bonusText.text);
        // The bonus counts every passenger's fare and tip; a fresh load shows the earnings were
        // saved.
        Assert.Equal((100 + total).ToString(), GameScene.Load().totalCoins.text);
    }

    [Fact]
    public void DropOffOfMoreRidersThanSpotsEnds()
    {
        GameManager manager = Load(1);
        manager.StartCurrentLevel();
        // Ten extra riders bound for stop 1 join the level's own riders, so more step off there
        // than its ten spots.
        manager.SpawnPassengersAtBusStop(5, manager.allBusStops[0], manager.allBusStops[1], 20);
        manager.SpawnPassengersAtBusStop(5, manager.allBusStops[0], manager.allBusStops[1], 20);
        GameScene.DriveToCurrentTarget(manager);

        // A 60 s wall-clock limit makes a drop-off that never ends fail instead of hanging the
        // run.
        Assert.True(Task.Run(() => GameScene.DriveToCurrentTarget(manager)).Wait(TimeSpan.FromSeconds(60)));
        Assert.Equal(4, manager.boardedPassengers.Count);
    }

    [Fact]
    public void SpawningAsManyPassengersAsSpotsGivesEachItsOwnSpot()
    {
        GameManager manager = Load(1);
        BusStop stop = manager.allBusStops[0];

        Assert.True(Task.Run(() =>
        {
            for (int run = 0; run < 20; run++)
            {
                manager.SpawnPassengersAtBusStop(10, stop, manager.allBusStops[1], 20);
                // Spots differ in x, so ten distinct x positions mean ten different spots; all
                // passengers are hidden again before the next round.
                Assert.Equal(10, Waiting(manager).Select(p => p.transform.position.x).Distinct().Count());
                Array.ForEach(manager.passengersPool, p => p.gameObject.SetActive(false));
            }
        }).Wait(TimeSpan.FromSeconds(10)));
    }

    [Fact]
    public void LevelCompleteSavesTheLevelAtOnceAndShowsThePopupAfterSixSeconds()
    {
        GameManager manager = Load(1);
        manager.StartCurrentLevel();
        GameScene.DriveToCurrentTarget(manager);
        GameScene.DriveToCurrentTarget(manager);
        // Whole seconds played before the final stop, which the popup's time should show.
        int seconds = (int)Time.time;
        Enter(manager, manager.allBusStops[2], manager.playerVehicle.gameObject);

        Assert.Equal(2, PlayerPrefs.GetInt("currentlevel", 1));
        Assert.False(manager.gamePlayUI.activeSelf);
        // 378 frames, about 5.906 s, keep the popup hidden; 13 more, about 6.109 s in all, show
        // it.
        Frames(5.9f);
        Assert.False(manager.levelCompletePopup.gameObject.activeSelf);
        Frames(0.2f);
        Assert.True(manager.levelCompletePopup.gameObject.activeSelf);
        Assert.Equal(TimeSpan.FromSeconds(seconds).ToString(@"mm\:ss"), manager.levelCompletePopup.timeText.text);
        Assert.False(manager.playerVehicle.canControl);

        // More riders at the final stop than step off in six seconds: the popup waits for all of them.
        manager = Load(1);
        manager.StartCurrentLevel();
        // Ten extra riders for the final stop; the bonus must still count their fares and tips.
        manager.SpawnPassengersAtBusStop(10, manager.allBusStops[1], manager.allBusStops[2], 20);
        int total = Waiting(manager).Sum(p => p.payableFair + p.myTip);
        for (int stop = 0; stop < 3; stop++)
        {
            GameScene.DriveToCurrentTarget(manager);
        }
        Assert.Equal(total.ToString(), manager.levelCompletePopup.bonusText.text);
        Assert.False(manager.playerVehicle.canControl);
    }

    [Fact]
    public void RouteAdvancesToTheNextTargetAndStaysOnTheLast()
    {
        GameManager manager = Load(1);
        manager.StartCurrentLevel();

        manager.OnCompletCurrentTarget();
        Assert.True(manager.currentDestinations[0].hasCompleted);
        Assert.Same(manager.currentDestinations[1], manager.currentDestination);
        // Level 1's route has three targets; completing the last one leaves it current and not
        // completed.
        manager.OnCompletCurrentTarget();
        manager.OnCompletCurrentTarget();
        Assert.Same(manager.currentDestinations[2], manager.currentDestination);
        Assert.False(manager.currentDestinations[2].hasCompleted);
    }

    [Fact]
    public void SetPassengerDestinationChangesAnActivePassengerOnly()
    {
        GameManager manager = Load(1);
        manager.StartCurrentLevel();
        Passenger active = Waiting(manager)[0];
        Passenger inactive = manager.passengersPool.First(p => !p.gameObject.activeSelf);

        manager.SetPassengerDestination(active.pIndex, manager.allBusStops[2], 35);
        // The same call on a pooled passenger that is not active must change nothing.
        manager.SetPassengerDestination(Array.IndexOf(manager.passengersPool, inactive), manager.allBusStops[2], 35);

        Assert.Same(manager.allBusStops[2], active.destination);
        Assert.Equal(35, active.payableFair);
        Assert.Null(inactive.destination);
        Assert.Equal(0, inactive.payableFair);
    }

    [Fact]
    public void BusStopIgnoresOtherCollidersAndStopsOutOfPlay()
    {
        GameManager manager = Load(1);
        manager.StartCurrentLevel();

        // With vehicle 0 selected, vehicle 1 is not the player's, and stop 5 is out of play in
        // level 1. Neither entry may hold the bus, advance the route or send anyone walking.
        Enter(manager, manager.allBusStops[0], manager.allVehicles[1]);
        Enter(manager, manager.allBusStops[5], manager.playerVehicle.gameObject);

        Assert.True(manager.playerVehicle.canControl);
        Assert.Same(manager.currentDestinations[0], manager.currentDestination);
        Assert.DoesNotContain(manager.passengersPool, p => p.moveToEntrance);
    }

    [Fact]
    public void LevelTenPlayedThroughPaysAllItsPassengers()
    {
        GameManager manager = Load(10);
        manager.StartCurrentLevel();
        List<Passenger> passengers = Waiting(manager);
        int total = passengers.Sum(p => p.payableFair + p.myTip);
        // Twelve drives cover the route; afterwards all 29 have paid, nobody rides, and earnings
        // that started at zero equal their total.
        Assert.Equal(29, passengers.Count);

        for (int stop = 0; stop < 12; stop++)
        {
            GameScene.DriveToCurrentTarget(manager);
        }

        Assert.All(passengers, p => Assert.Equal(0, p.payableFair));
        Assert.Empty(manager.boardedPassengers);
        Assert.Equal(total, PlayerPrefs.GetInt("totalearnings", 0));
    }
}
