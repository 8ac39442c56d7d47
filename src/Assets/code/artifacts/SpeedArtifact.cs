/*
 * Picks a move speed from the item level once in Start and gives it to both the knight and the
 * CoopActivator on the object tagged InputRoot. With inspector defaults, level 3 gives 3.12, level
 * 2 gives 2.99 and any other level gives 2.86.
 */
using UnityEngine;
using MelteLor;
namespace GryphonKnight
{
    public class SpeedArtifact : MonoBehaviour
    {

        public float lvl1Speed = 2.86f;
        public float lvl2Speed = 2.99f;
        public float lvl3Speed = 3.12f;

        private int currentItemLevel;
        private CoopActivator _coopActivator;
        // Use this for initialization
        void Start()
        {
            GameObject inputRoot = GameObject.FindGameObjectWithTag("InputRoot");
            _coopActivator = inputRoot.GetComponent<CoopActivator>();
            float speedToUse = 0f;
            switch (currentItemLevel) {
                case 2:
                    speedToUse = lvl2Speed;
                    break;
                case 3:
                    speedToUse = lvl3Speed;
                    break;
                default:
                    speedToUse = lvl1Speed;
                    break;
            }
            GryphonKnight.instance.moveSpeed = speedToUse;
            _coopActivator.speedToUse = speedToUse;
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Must be called before Start to change the chosen speed.
        /// </summary>
        public void setItemLevel(int itemLevel)
        {
            currentItemLevel = itemLevel;
        }
    }
}
