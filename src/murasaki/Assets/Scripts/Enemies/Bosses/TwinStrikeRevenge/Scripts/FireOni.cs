/*
 * Reacts to this enemy's death: one handler spawns the explosion prefab at its position, nudged
 * 0.01 along z, and the other plays the death sound through the SFXManager on the object named
 * Root, but only while the renderer is visible.
 */
using UnityEngine;
using MelteLor;

namespace Enemy
{
    public class FireOni : MonoBehaviour
    {

        public GameObject explosion;

        GameObject root;

        // Use this for initialization
        void Start()
        {
            root = GameObject.Find("Root");
        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnDeathAnimationEvent()
        {
            Instantiate(explosion, transform.position + new Vector3(0, 0, 0.01f), transform.rotation);
        }

        void OnDeath()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<SFXManager>().playSound("FireOni_Death", this.gameObject);
            }
        }
    }
}
