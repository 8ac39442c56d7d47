/*
 * Flies in a straight line to a destination over timeToDestination seconds, then plays a Column
 * animation. When that animation ends, it replaces itself with an energy column.
 */
using UnityEngine;

namespace Enemy
{
    public class EugeniaProjectile : MonoBehaviour
    {

        [HideInInspector]
        public Vector2 destination;
        public float timeToDestination;
        public float columnDuration;
        public GameObject column;
        bool traveling = true;
        Vector2 speed;
        public bool playSFX;

        GameObject root;

        void Start()
        {
            this.root = GameObject.Find("Root");
            // Speed is fixed here from the position at the first frame. OnHoverAttack sets
            // destination right after Instantiate, which is before Start runs.
            speed = (destination - (Vector2)transform.position) / timeToDestination;
        }

        void Update()
        {
            this.timeToDestination -= Time.deltaTime;

            if (timeToDestination <= 0.0f && traveling)
            {
                // Clearing traveling makes the Column trigger fire only once and stops further
                // movement.
                traveling = false;
                GetComponent<Animator>().SetTrigger("Column");
            }
            else if (traveling)
            {
                transform.Translate(speed * Time.deltaTime);
            }
        }

        void OnColumnAnimationEnd()
        {
            GameObject col = Instantiate(column, transform.position + new Vector3(0f, 0f, -0.1f), transform.rotation) as GameObject;
            if (GetComponent<Renderer>().isVisible && playSFX)
                root.GetComponent<MelteLor.SFXManager>().playSound("Eugenia_StaffExplosion", col);

            // The column is parented to Root and takes this object's layer. It lasts
            // columnDuration seconds.
            col.transform.parent = GameObject.Find("Root").transform;
            col.layer = gameObject.layer;
            col.GetComponent<EnergyColumn>().duration = columnDuration;

            Destroy(gameObject);
        }
    }
}
