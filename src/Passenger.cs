using UnityEngine;
public enum PANIM { IDLE, WALK, SITTING_IDLE }
/// <summary>
/// A pooled passenger. GameManager spawns it at a stop; it walks to the bus and boards, rides hidden,
/// and at its destination walks from the bus to a spot at the stop.
/// </summary>
public class Passenger : MonoBehaviour
{
    /// <summary>Index of this passenger in GameManager.passengersPool.</summary>
    public int pIndex;
    public bool hasBoarded;
    public bool moveToEntrance;
    public bool moveToPoint;
    public BusStop startPoint;
    public BusStop destination;
    public int payableFair;
    public int myTip;
    public float walkSpeed = 2.0f;
    private Vector3 exitPoint;
    private bool sitAtExit;

    /// <summary>
    /// Plays the state on the Animator. WALK before boarding sets the passenger walking to the bus.
    /// </summary>
    public void SetPassengerAnimation(PANIM anim)
    {
        GetComponent<Animator>().Play(anim.ToString());
        if (anim == PANIM.WALK && !hasBoarded)
        {
            moveToEntrance = true;
        }
    }

    /// <summary>Puts the passenger at the bus and walks it to the point, where it sits or stands.</summary>
    public void GetOutOfVehicle(Vector3 point, bool sit)
    {
        transform.position = GameManager.getInstance.playerVehicle.transform.position;
        exitPoint = point;
        sitAtExit = sit;
        moveToPoint = true;
        SetPassengerAnimation(PANIM.WALK);
    }

    public void PayFair()
    {
        payableFair = 0;
    }

    void Update()
    {
        if (moveToEntrance)
        {
            if (WalkTo(GameManager.getInstance.playerVehicle.transform.position))
            {
                GameManager.getInstance.UpdateBoardedPassengers(this);
            }
        }
        else if (moveToPoint && WalkTo(exitPoint))
        {
            moveToPoint = false;
            SetPassengerAnimation(sitAtExit ? PANIM.SITTING_IDLE : PANIM.IDLE);
        }
    }

    /// <summary>One frame's step toward the point; true once there.</summary>
    bool WalkTo(Vector3 point)
    {
        transform.position = Vector3.MoveTowards(transform.position, point, walkSpeed * Time.deltaTime);
        return Vector3.Distance(transform.position, point) < 0.01f;
    }
}
