/*
 * Sets the knight's maximum WP and the saved WP bar size from the artifact's item level, read once
 * in Start, so setItemLevel must come first to have any effect. Any level except 2 and 3,
 * including an unset 0, falls back to the level 1 numbers.
 */
using UnityEngine;
using MelteLor;
namespace GryphonKnight
{
    public class MagicArtifact : MonoBehaviour
    {

        public int lvl1WP = 125, lvl1BarSize = 25;
        public int lvl2WP = 150, lvl2BarSize = 30;
        public int lvl3WP = 200, lvl3BarSize = 40;
        private int currentItemLevel;

        /// <summary>
        /// With the inspector defaults, level 2 yields 150 WP and a bar size of 30, and level 3
        /// yields 200 and 40.
        /// </summary>
        public int WPtoUse {
            get {
                int wp;
                switch (currentItemLevel) {
                    case 2:
                        wp = lvl2WP;
                        break;
                    case 3:
                        wp = lvl3WP;
                        break;
                    default:
                        wp = lvl1WP;
                        break;
                }
                return wp;
            }
        }

        public int barSizeToUse {
            get {
                int barSize;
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
        private GryphonKnight knight;

        // Use this for initialization
        void Start()
        {
            // The knight is cached from the shared instance before its maximum WP is set.
            this.knight = GryphonKnight.instance;
            GameState.SetInt("WPBarSize", barSizeToUse);
            knight.setMaxWP(WPtoUse);
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void setItemLevel(int itemLevel)
        {
            currentItemLevel = itemLevel;
        }
    }
}
