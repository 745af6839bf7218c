using UnityEngine;
public enum STOPTYPE { NONE, PICKUPPOINT, BOTH, DESTINATION }
/// <summary>
/// A stop on the road. GameManager numbers it and gives it a type for the level; NONE keeps it out of
/// the level. When the player's vehicle drives in, the stop runs the stop's part of the level.
/// </summary>
public class BusStop : MonoBehaviour
{
    public int busStopIndex;
    public bool isThisLevelCompletePoint;
    /// <summary>Where waiting passengers stand; the first three are the sitting spots.</summary>
    public Transform[] passengerSpawnPoints;
    public Transform parkingPoint;
    public STOPTYPE stopType;

    /// <summary>
    /// Also clears isThisLevelCompletePoint, which GameManager sets after this call for the level's
    /// last stop, so a previous level's completion point does not stay one.
    /// </summary>
    public void SetBusStop(STOPTYPE type)
    {
        stopType = type;
        isThisLevelCompletePoint = false;
    }

    /// <summary>
    /// Holds the bus, lets off the riders bound here, boards the waiting passengers, advances the
    /// route, and ends the level at the completion point. Any other collider does nothing.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        GameManager manager = GameManager.getInstance;
        if (stopType == STOPTYPE.NONE || other.gameObject != manager.playerVehicle.gameObject)
        {
            return;
        }
        manager.UpdateVehicleControls(false);
        bool boarding = manager.DoesThisStationHasPassengers(this);
        // The drop-off hands control back when it ends, even with nobody to let off, so it runs only
        // where riders are bound here or nobody boards; boarding hands control back once all are on.
        if (!boarding || manager.boardedPassengers.Exists(p => manager.passengersPool[p].destination.busStopIndex == busStopIndex))
        {
            manager.GetOffAllPassengers(this);
        }
        if (boarding)
        {
            manager.BoardAllPassengers(this);
        }
        manager.OnCompletCurrentTarget();
        if (isThisLevelCompletePoint)
        {
            manager.OnLevelComplete();
        }
    }
}
