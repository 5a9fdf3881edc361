using UnityEngine;

public class PlayerSyncSerialization : MonoBehaviour
{
}
