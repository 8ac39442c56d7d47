using UnityEngine;

// The allied knights fighting the vikings; each child carries a Knight
public class KnightGroup : MonoBehaviour
{
}
