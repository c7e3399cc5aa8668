using UnityEngine;

// The script on the bus stop prefab; GameManager1 reads pickdrop from each stop it places.
public class busstopmanager : MonoBehaviour {
    public int pickdrop;
}
