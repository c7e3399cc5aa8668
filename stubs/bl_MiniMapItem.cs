// Stand-in for the minimap asset's item: the minimap icon of a bus stop, shown while enabled.
using UnityEngine;

public class bl_MiniMapItem : MonoBehaviour
{
}
