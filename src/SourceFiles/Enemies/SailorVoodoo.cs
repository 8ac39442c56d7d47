/*
 * Moves a voodoo enemy back and forth between two spots on a timer and summons a shield. While
 * idle, Update counts down rateOfTeleport seconds, then fires the Teleport trigger, broadcasts
 * voodooSailorTeleporting to the object's children and turns off shooting on the ShootingEnemy
 * component. After teleportTime more seconds it fires ReachTeleport and turns shooting back on.
 * During the animation, moveOnTeleport swaps the position between the two spots. stopedWalking,
 * which ShootingEnemy sends when a run ends, reads both spots again.
 */
using UnityEngine;
using GryphonKnight;

namespace Enemy
{
    public class SailorVoodoo : MonoBehaviour
    {
        public GameObject shield;
        public float rateOfTeleport = 20.0f;
        public float teleportTime = 2.5f;

        private bool teleporting;
        private float rateOfTeleportCounter;
        private float teleportTimeCounter;
        private GameObject shieldPivot;
        private Vector3 teleportPosition;
        private Vector3 initialPosition;
        private GameObject root;

        // Use this for initialization
        void Start()
        {
            root = GameObject.Find("Root");
            shieldPivot = transform.Find("ShieldPivot").gameObject;
            // TeleportPivot is a child, so its world position is read once here and stored; moving
            // the enemy does not shift the stored spot until stopedWalking reads it again.
            teleportPosition = transform.Find("TeleportPivot").gameObject.transform.position;
            initialPosition = transform.position;
            rateOfTeleportCounter = rateOfTeleport;
            teleportTimeCounter = teleportTime;
        }

        // Update is called once per frame
        void Update()
        {
            if (!teleporting)
            {
                rateOfTeleportCounter -= Time.deltaTime;
                if (rateOfTeleportCounter <= 0.0f)
                {
                    teleporting = true;
                    transform.GetComponent<Animator>().SetTrigger("Teleport");
                    BroadcastMessage("voodooSailorTeleporting", null, SendMessageOptions.DontRequireReceiver);
                    GetComponent<ShootingEnemy>().allowedToShoot(false);
                    // Each counter is reset as its phase ends, so every cycle lasts the full
                    // configured time: with the defaults, 20 s idle, then 2.5 s teleporting.
                    rateOfTeleportCounter = rateOfTeleport;
                }
            }
            else
            {
                teleportTimeCounter -= Time.deltaTime;
                if (teleportTimeCounter <= 0.0f)
                {
                    teleporting = false;
                    transform.GetComponent<Animator>().SetTrigger("ReachTeleport");
                    GetComponent<ShootingEnemy>().allowedToShoot(true);
                    teleportTimeCounter = teleportTime;
                }
            }
        }

        void OnShootAnimationEnd()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("VoodooPirate_Summon", this.gameObject);
            }
            // At most one shield exists at a time, because a new one spawns only when the pivot
            // has no children. Parenting it to the pivot keeps it attached as the enemy moves.
            if (shieldPivot.transform.childCount == 0)
            {
                GameObject AR1 = Instantiate(shield, shieldPivot.transform.position, shieldPivot.transform.rotation) as GameObject;
                AR1.transform.parent = shieldPivot.transform;
            }
        }

        void OnDeath()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().playSound("VoodooPirate_Death", this.gameObject);
            }
        }

        void moveOnTeleport()
        {
            // Exact vector equality: the enemy jumps to the TeleportPivot spot only when it sits
            // exactly on its stored start point, and otherwise returns to the start. Starting at
            // the start point, the first call moves it away and the second brings it back.
            if (initialPosition == this.transform.position)
            {
                this.transform.position = teleportPosition;
            }
            else
            {
                this.transform.position = initialPosition;
            }
        }

        void stopedWalking()
        {
            initialPosition = this.transform.position;
            teleportPosition = transform.Find("TeleportPivot").gameObject.transform.position;
        }

        void OnTeleportAnimationSFX()
        {
            if (GetComponent<Renderer>().isVisible)
            {
                root.GetComponent<MelteLor.SFXManager>().stopSFX("VoodooPirate_Teleport", this.gameObject);
                root.GetComponent<MelteLor.SFXManager>().playSound("VoodooPirate_Teleport", this.gameObject);
            }
        }
    }
}
