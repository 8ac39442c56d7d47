/*
 * lanceStart locks the knight's input, makes it invulnerable for chargeTime and sets its speed;
 * Update counts chargeTime down, then stops the knight and gives input back. With the defaults it
 * covers about 8 × 0.4 = 3.2 units.
 */
using UnityEngine;

namespace GryphonKnight
{
    // On the lance: each shot charges the knight forward, invulnerable, with input locked by the equipment
    public class LanceCharge : MonoBehaviour
    {
        public float chargeSpeed = 8;
        public float chargeTime = 0.4f;

        private bool charging;
        private float chargeCounter;

        public bool chargingLance { get { return charging; } }

        private void Update()
        {
            if (!charging)
            {
                return;
            }

            chargeCounter -= Time.deltaTime;
            if (chargeCounter <= 0)
            {
                charging = false;
                // Zeroing the velocity ends the slide; a lanceStart during a charge restarts the
                // count.
                GryphonKnight.instance.setVelocity(Vector2.zero);
                GryphonKnight.instance.resumeInputbyEquipment();
            }
        }

        private void lanceStart()
        {
            GryphonKnight knight = GryphonKnight.instance;
            charging = true;
            chargeCounter = chargeTime;

            knight.stopInputbyEquipment();
            knight.activateInvulnerability(chargeTime);
            knight.setVelocity(new Vector2(knight.playerFacingRight ? chargeSpeed : -chargeSpeed, 0));
        }
    }
}
