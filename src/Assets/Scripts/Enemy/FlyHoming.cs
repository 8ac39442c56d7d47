/*
 * Flies an object toward the knight, or toward the coop avatar when GoToSquire is set and one
 * exists, with limited turning. Each frame getIdealSpeed returns a velocity of length maxSpeed
 * aimed at the target, and turnSkull steps the stored speed toward it one axis at a time. Update
 * then mirrors the sprite vertically when moving left and rotates it along the speed when rotate
 * is on. It moves the transform directly rather than through physics.
 */
using GryphonKnight;
using UnityEngine;

namespace Enemy
{
    public class FlyHoming : MonoBehaviour
    {
        public float maxSpeed;
        public float turnAcceleration;

        // Tells target (should update every frame)
        [HideInInspector]
        public bool GoToSquire;

        // Keps rotation?
        public bool rotate = true;

        // current speed
        private Vector2 speed;

        private void Start()
        {
            this.speed = Vector2.zero;
            // The x scale is forced negative once here, and afterwards only the y scale is
            // flipped.
            this.transform.localScale = new Vector3(
                Mathf.Abs(this.transform.localScale.x) * -1.0f, 
                this.transform.localScale.y, 
                this.transform.localScale.z);
        }

        private void Update()
        {
            var idealSpeed = this.getIdealSpeed();

            this.turnSkull(idealSpeed);

            // Rotating a leftward sprite by about 180° would turn it upside down; the negative y
            // scale cancels that.
            if (this.speed.x < 0)
            {
                this.transform.localScale = new Vector3(
                    this.transform.localScale.x, 
                    (Mathf.Abs(this.transform.localScale.y) * -1.0f), 
                    this.transform.localScale.z);
            }
            else 
            {
                this.transform.localScale = new Vector3(
                    this.transform.localScale.x, 
                    (Mathf.Abs(this.transform.localScale.y)), 
                    this.transform.localScale.z);
            }

            // With rotate off, the object keeps a zero angle and only the y flip shows direction.
            // With zero speed, atan2(0, 0) also gives 0.
            float angle = this.rotate ? (Mathf.Atan2(this.speed.y, this.speed.x) * Mathf.Rad2Deg) : 0.0f;

            this.transform.eulerAngles = new Vector3(0, 0, angle);
            this.transform.position += (Vector3)(this.speed * Time.deltaTime);
        }

        private Vector2 getIdealSpeed() 
        {
            var knight = GryphonKnight.GryphonKnight.instance;
            var knightPos = (Vector2)knight.transform.position;

            if (this.GoToSquire && knight.CoopAvatar != null)
            {
                var coopPos = (Vector2)knight.CoopAvatar.transform.position;
                knightPos = coopPos;
            }

            // Only the direction is used and the distance is dropped, so the ideal speed has
            // length maxSpeed even when the target is very close.
            float angle = Mathf.Atan2(knightPos.y - this.transform.position.y, knightPos.x - this.transform.position.x);
            return new Vector2(Mathf.Cos(angle) * this.maxSpeed, Mathf.Sin(angle) * this.maxSpeed);
        }

        private void turnSkull(Vector2 targetSpeed) 
        {
            float accel = this.turnAcceleration * Time.deltaTime;

            // Each axis moves by at most turnAcceleration * deltaTime and snaps to the target when
            // one more step would pass it. Example: turnAcceleration 10 at a deltaTime of 0.02
            // gives a step of 0.2. A speed.x of 1.0 with target 1.1 snaps to 1.1, while a target
            // of 2.0 moves it to 1.2.
            if(this.speed.x < targetSpeed.x && this.speed.x + accel <= targetSpeed.x) 
            {
                this.speed = this.speed + new Vector2(accel, 0.0f);
            }
            else if(this.speed.x > targetSpeed.x && this.speed.x - accel >= targetSpeed.x) 
            {
                this.speed = this.speed - new Vector2(accel, 0.0f);
            }
            else 
            {
                this.speed = new Vector2(targetSpeed.x, this.speed.y);
            }
            if(this.speed.y < targetSpeed.y && this.speed.y + accel <= targetSpeed.y) 
            {
                this.speed = this.speed + new Vector2(0.0f, accel);
            }
            else if(this.speed.y > targetSpeed.y && this.speed.y - accel >= targetSpeed.y) 
            {
                this.speed = this.speed - new Vector2(0.0f, accel);
            }
            else 
            {
                this.speed = new Vector2(this.speed.x, targetSpeed.y);
            }
        }
    }
}
