using UnityEngine;

// The script on each waiting passenger of a stop.
public class Passengerseatsystem1 : MonoBehaviour {
    // Set by GameManager1: vehbool once the bus is chosen, getseat while its doors are open.
    public static bool vehbool, getseat;
    // How near the bus must stand for this passenger to board.
    public float boardingdistance = 10f;
    bool seated;

    // Runs when its group is shown at a new stop.
    void Start () {
        GameManager1.passengercount++;
    }

    // One passenger a frame: it waits while GameManager1 has not yet taken the last one in.
    void Update () {
        if (vehbool && getseat && !seated && !GameManager1.reached
            && Vector3.Distance(GameManager1.vehicle.transform.position, transform.position) < boardingdistance)
        {
            seated = true;
            GameManager1.passengerreached = gameObject;
            GameManager1.inout = true;
            GameManager1.reached = true;
        }
    }
}
