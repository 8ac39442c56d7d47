/*
 * Makes a flying enemy drop a bomb when the knight comes within distanceToDropBomb horizontally.
 * Update fires the Release trigger, and OnShotAnimationEvent spawns projectile at the
 * TenguLeg/ShotPivot child under Root.
 */
using MelteLor;
using GryphonKnight;
using UnityEngine;


namespace Enemy
{
    public class Tengu : MonoBehaviour
    {
        public float distanceToDropBomb;
        public GameObject projectile;

        GryphonKnight.GryphonKnight player;
        GameObject root;
        GameObject shotPivot;

        // Use this for initialization
        void Start()
        {
            root = GameObject.Find("Root");
            player = GryphonKnight.GryphonKnight.instance;
            shotPivot = transform.Find("TenguLeg/ShotPivot").gameObject;
        }

        // Update is called once per frame
        void Update()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                // Only the horizontal distance counts, and the trigger is set again on every
                // visible frame while the knight is in range.
                if (Mathf.Abs(player.transform.position.x - transform.position.x) < distanceToDropBomb)
                {
                    GetComponent<Animator>().SetTrigger("Release");
                }
            }
        }

        void OnDeath()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<SFXManager>().playSound("Tengu_Death", this.gameObject);
            }
        }

        void OnShotAnimationEvent()
        {
            // Unlike the sound in OnDeath, the throw sound has no visibility check.
            root.GetComponent<SFXManager>().playSound("Tengu_BombThrow", this.gameObject);

            GameObject bomb = (GameObject)Instantiate(projectile,
                new Vector3(shotPivot.transform.position.x, shotPivot.transform.position.y, shotPivot.transform.position.z),
                shotPivot.transform.rotation);

            // Copying the scale passes the tengu's facing on to the bomb.
            bomb.transform.localScale = transform.localScale;
            // Parenting to Root instead of the tengu means the bomb neither follows the tengu nor
            // is destroyed with it.
            bomb.transform.parent = root.transform;
        }
    }
}
