/*
 * When OnDeath reaches the enemy, rolls each droppable independently against its percent chance
 * and spawns that item at the enemy's position, unless stopDrop was called first. Several items
 * can drop from one death.
 */
using System.Collections.Generic;
using UnityEngine;

// Drops the enemy's loot when it dies, each item by its own chance
public class ItemDropper : MonoBehaviour
{
    [System.Serializable]
    public class Droppable
    {
        public GameObject item;

        // Percent, 0 to 100
        public float chanceToDrop;
    }

    public List<Droppable> droppables = new List<Droppable>();

    private bool dropping = true;

    public void stopDrop()
    {
        this.dropping = false;
    }

    void OnDeath()
    {
        if (!this.dropping)
        {
            return;
        }

        foreach (Droppable droppable in this.droppables)
        {
            // A chanceToDrop of 25 drops the item when the roll falls below 25, about one death in
            // four.
            if (UnityEngine.Random.Range(0f, 100f) < droppable.chanceToDrop)
            {
                Instantiate(droppable.item, this.transform.position, this.transform.rotation);
            }
        }
    }
}
