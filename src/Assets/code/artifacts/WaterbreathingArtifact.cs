/*
 * Lets the knight go down through water exits, and through sand exits from item level 2, and
 * reacts to named trigger zones by toggling a bubble and tinting the knight's sprites. Start opens
 * the exits once by setting canGoDown on every Node under Root, so setItemLevel must run first for
 * sand exits to open. Zones named bubbleOn and bubbleOff switch the bubble animation and sound,
 * and bubbleOn records a rune use in the saved stats. Zones named colorOnWater, colorOnSand and
 * colorOff set the tint.
 */
using System.Collections.Generic;
using UnityEngine;
using MelteLor;
namespace GryphonKnight
{
    public class WaterbreathingArtifact : MonoBehaviour
    {
        public Color underwaterColor;
        public Color undersandColor;
        /// <summary>
        /// Guards the bubble triggers so that entering bubbleOn twice in a row plays the sound and
        /// counts a use only once.
        /// </summary>
        private bool bubbleOn;
        private GameObject root;
        private int currentItemLevel;
        // Use this for initialization
        void Start()
        {
            // Only the z of the local position changes, to -0.5; x and y stay as set.
            Vector3 loc = transform.localPosition;
            loc.z = -0.5f;
            transform.localPosition = loc;

            root = GameObject.Find("Root");
            foreach (Node node in root.GetComponentsInChildren<Node>())
            {
                // This code only opens exits and never closes them, so a Node that can already go
                // down stays that way.
                if (node.hasUnderwaterExit)
                    node.canGoDown = true;
                if (currentItemLevel > 1 && node.hasUndersandExit)
                    node.canGoDown = true;
            }
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void setItemLevel(int itemLevel)
        {
            currentItemLevel = itemLevel;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.name == "bubbleOn" && !bubbleOn)
            {
                root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("Rune_UnderwaterBubble", gameObject);
                GetComponent<Animator>().SetBool("On", true);
                setBestiaryStats();
                bubbleOn = true;
            }
            if (other.name == "bubbleOff" && bubbleOn)
            {
                root.transform.Find("GlobalSFX").GetComponent<SFXManager>().playSound("Rune_UnderwaterBubble", gameObject);
                GetComponent<Animator>().SetBool("On", false);
                bubbleOn = false;
            }
            if (other.name == "colorOnWater")
            {
                // Tints every sprite under the parent except any named Waterbreathing(Clone), the
                // name Unity gives an instantiated copy of a prefab named Waterbreathing.
                SpriteRenderer[] sprites = transform.parent.GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer s in sprites)
                {
                    if (s.name != "Waterbreathing(Clone)")
                    {
                        s.color = underwaterColor;

                    }
                }
            }
            if (other.name == "colorOnSand")
            {
                SpriteRenderer[] sprites = transform.parent.GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer s in sprites)
                {
                    if (s.name != "Waterbreathing(Clone)")
                    {
                        s.color = undersandColor;

                    }
                }
            }
            if (other.name == "colorOff")
            {
                SpriteRenderer[] sprites = transform.parent.GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer s in sprites)
                {
                    if (s.name != "Waterbreathing(Clone)")
                    {
                        // White with full alpha is the untinted color.
                        s.color = new Color(1, 1, 1, 1);

                    }
                }
            }
        }
        /// <summary>
        /// Same count scheme as the dash rune but under ArtifactFound0: 'ArtifactFound0:2' becomes
        /// 'ArtifactFound0:3', or 'ArtifactFound0:1' is appended when no entry matches.
        /// </summary>
        private void setBestiaryStats()
        {

            string[] items = GameState.GetStringArray("RuneActivation");

            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].Contains("ArtifactFound0"))
                {
                    int num = int.Parse(items[i].Split(':')[1]) + 1;
                    items[i] = items[i].Split(':')[0] + ":" + num;
                    GameState.SetStringArray("RuneActivation", items);
                    return;
                }
            }

            List<string> newItems = new List<string>(GameState.GetStringArray("RuneActivation"));
            newItems.Add("ArtifactFound0:1");
            GameState.SetStringArray("RuneActivation", newItems.ToArray());
        }

    }
}
