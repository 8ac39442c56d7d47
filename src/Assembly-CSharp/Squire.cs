/*
 * Keeps a squire's power between 0 and the last threshold, and derives from the ascending
 * powerLevels its level and its progress within that level. Every setter passes through
 * updatePower, which broadcasts power updates from Root, and a level update as well when the level
 * changed. Awake finds Root before its first update so later broadcasts have a target.
 */
using System.Collections.Generic;
using UnityEngine;

public class Squire : MonoBehaviour
{
    // powerLevels[i] is the total power needed to reach level i + 1
    public List<int> powerLevels;
    public int power;
    public int level;
    public int relativePower;
    public int totalPowerNeededToUpgrade;
    public bool IsCoopSquire;

    private GameObject root;

    void Awake()
    {
        root = GameObject.Find("Root");
        // No broadcast from Awake; Start sends both messages once.
        updatePower(false);
    }

    void Start()
    {
        root.BroadcastMessage("BCSquirePowerUpdate", this, SendMessageOptions.DontRequireReceiver);
        root.BroadcastMessage("BCSquireLevelUpdate", this, SendMessageOptions.DontRequireReceiver);
    }

    public void setPower(int newPower)
    {
        power = newPower;
        updatePower(true);
    }

    public void powerUp(int amount, bool silent)
    {
        power += amount;
        updatePower(!silent);
    }

    // A hit costs the squire one level
    public void losePower()
    {
        // With thresholds 2, 5 and 9, a level-3 squire (power 9) drops to power 5 and level 2, and
        // a level-1 squire drops to 0.
        power = level > 1 ? powerLevels[level - 2] : 0;
        updatePower(true);
    }

    public void setMaxPower()
    {
        // Needs a non-empty powerLevels list.
        power = powerLevels[powerLevels.Count - 1];
        updatePower(true);
    }

    private void updatePower(bool broadcast)
    {
        int lastLevel = level;
        int maxPower = powerLevels.Count > 0 ? powerLevels[powerLevels.Count - 1] : 0;
        power = Mathf.Clamp(power, 0, maxPower);

        level = 0;
        // Example with 2, 5, 9 and power 6: it passes 2 and 5 and stops at 9, giving level 2,
        // relativePower 6 − 5 = 1 and totalPowerNeededToUpgrade 9 − 5 = 4.
        while (level < powerLevels.Count && power >= powerLevels[level])
            level++;

        int levelStart = level > 0 ? powerLevels[level - 1] : 0;
        relativePower = power - levelStart;
        totalPowerNeededToUpgrade = level < powerLevels.Count ? powerLevels[level] - levelStart : 0;

        if (!broadcast)
            return;

        root.BroadcastMessage("BCSquirePowerUpdate", this, SendMessageOptions.DontRequireReceiver);
        if (level != lastLevel)
            root.BroadcastMessage("BCSquireLevelUpdate", this, SendMessageOptions.DontRequireReceiver);
    }
}
