/*
 * Sets the knight's maximum HP and the saved HP bar size from the artifact's item level. Start
 * reads the level once, so setItemLevel has to run before it; any level other than 2 and 3,
 * including the default 0, uses the level 1 values.
 */
using UnityEngine;
using MelteLor;

namespace GryphonKnight {
    public class HealthArtifact : MonoBehaviour {

        public int lvl1HP = 12, lvl1BarSize = 36;
        public int lvl2HP = 14, lvl2BarSize = 42;
        public int lvl3HP = 16, lvl3BarSize = 54;

        private int currentItemLevel;

        /// <summary>
        /// With the inspector defaults, level 2 gives 14 HP and level 3 gives 16.
        /// </summary>
        public int HPtoUse {
            get {
                int hp = 0;
                switch (currentItemLevel) {
                    case 2:
                        hp = lvl2HP;
                        break;
                    case 3:
                        hp = lvl3HP;
                        break;
                    default:
                        hp = lvl1HP;
                        break;
                }
                return hp;
            }
        }


        public int barSizetoUse
        {
            get
            {
                int barSize = 30;
                switch (currentItemLevel)
                {
                    case 2:
                        barSize = lvl2BarSize;
                        break;
                    case 3:
                        barSize = lvl3BarSize;
                        break;
                    default:
                        barSize = lvl1BarSize;
                        break;
                }
                return barSize;
            }
        }
        // Use this for initialization
        void Start () {
            // The bar size goes into GameState under HPBarSize before the knight's maximum HP is
            // set.
            GameState.SetInt("HPBarSize", barSizetoUse);
            GryphonKnight.instance.setMaxHP(HPtoUse);
		}
	
		// Update is called once per frame
		void Update () {
		
		}

        public void setItemLevel(int itemLevel) {
            currentItemLevel = itemLevel;
        }
    }
}
