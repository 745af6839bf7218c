// Plays the saved level with the saved vehicle, as the engine would: loads the scene, presses Play
// and drives the route stop by stop, printing what the player sees.
using System;
using UnityEngine;

GameManager manager = GameScene.Load();
Console.WriteLine("Level " + PlayerPrefs.GetInt("currentlevel", 1) + ", vehicle " + PlayerPrefs.GetInt("selectedvehicle", 0) + ", coins " + manager.totalCoins.text);
manager.StartCurrentLevel();
Console.WriteLine(manager.currentDestinations.Count + " stops on the route, " + Array.FindAll(manager.passengersPool, p => p.gameObject.activeSelf).Length + " passengers waiting");
BusStop stop;
do
{
    stop = GameScene.DriveToCurrentTarget(manager);
    Console.WriteLine("Stop " + stop.busStopIndex + " (" + stop.stopType + "): timer " + manager.timerText.text + ", coins " + manager.totalCoins.text + ", riding " + manager.boardedPassengers.Count);
}
while (!stop.isThisLevelCompletePoint);
LevelCompleteHandler popup = manager.levelCompletePopup;
Console.WriteLine("Level complete: bonus " + popup.bonusText.text + ", time " + popup.timeText.text + "; saved level now " + PlayerPrefs.GetInt("currentlevel", 1));
