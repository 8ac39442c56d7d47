using UnityEngine;

namespace Enemy
{
    // Asterion, the war stage's second boss: the run speed his cutscene actor (AsterionActor) moves him at
    public class AsterionHornedson : MonoBehaviour
    {
        public float runSpeed;

        public float CurrentSpeedMultiplier { get; private set; } = 1f;
    }
}
