using UnityEngine;

// The script on each waiting passenger of a stop.
public class Passengerseatsystem1 : MonoBehaviour {
    // Set by GameManager1: vehbool once the bus is chosen, getseat while its doors are open.
    public static bool vehbool, getseat;
}
