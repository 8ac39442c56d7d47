/*
 * Deletes its own GameObject when the private destroy method is reached by message.
 */
using UnityEngine;

public class BossRoomEntrance : MonoBehaviour
{
	void Start ()
	{
		
	}

	void Update ()
	{
		
	}

	void destroy ()
	{
		Destroy(gameObject);
	}
}
