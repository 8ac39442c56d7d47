/*
 * Keeps a squire icon circling its object and turns the squire's level into the knight's money
 * multiplier, from 1 at level 0 up to moneyMultiplierlvl5 at level 5. Each level update replaces
 * the multiplier and plays a sound when the level rose. After OnUnequip the multiplier is reset to
 * 1 and later updates are ignored.
 */
using UnityEngine;

public class DwarfSquire : MonoBehaviour
{
    public float radius = 1f;
    public float speed = 100f;

    public float moneyMultiplierlvl1 = 1.2f;
    public float moneyMultiplierlvl2 = 1.4f;
    public float moneyMultiplierlvl3 = 1.6f;
    public float moneyMultiplierlvl4 = 1.8f;
    public float moneyMultiplierlvl5 = 2.0f;

    /// <summary>
    /// Holds the last level seen so a rise can be detected; it starts at 5, so the first update
    /// plays no sound for levels 0 to 5.
    /// </summary>
    private int lastLevel = 5;
    
    private UnityEngine.Transform icon;
    private float degrees;

    private UnityEngine.GameObject root;

    private bool unequiped = false;

    // Use this for initialization
    void Start()
    {
        root = UnityEngine.GameObject.Find("Root");
        icon = transform.Find("Icon");
    }

    void Update()
    {
        degrees += speed * Time.deltaTime;
        icon.localPosition = new Vector3(radius * UnityEngine.Mathf.Cos(degrees * Mathf.Deg2Rad), radius * UnityEngine.Mathf.Sin(degrees * Mathf.Deg2Rad), 0);
    }

    void BCSquireLevelUpdate(Squire squireUpdated)
    {
        if (unequiped)
            return;

        if (lastLevel < squireUpdated.level)
        {
            root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>()
                .playSound("Squire_Dwarf", gameObject);
        }

        lastLevel = squireUpdated.level;

        // Levels outside 0 to 5 match no case and leave the multiplier as it was.
        switch (squireUpdated.level)
        {
            case 0:
                GryphonKnight.GryphonKnight.instance.setMoneyMultiplier(1f);
                break;

            case 1:
                GryphonKnight.GryphonKnight.instance.setMoneyMultiplier(moneyMultiplierlvl1);
                break;

            case 2:
                GryphonKnight.GryphonKnight.instance.setMoneyMultiplier(moneyMultiplierlvl2);
                break;

            case 3:
                GryphonKnight.GryphonKnight.instance.setMoneyMultiplier(moneyMultiplierlvl3);
                break;

            case 4:
                GryphonKnight.GryphonKnight.instance.setMoneyMultiplier(moneyMultiplierlvl4);
                break;

            case 5:
                GryphonKnight.GryphonKnight.instance.setMoneyMultiplier(moneyMultiplierlvl5);
                break;
        }
    }

    void OnUnequip()
    {
        // Set before the reset so every later BCSquireLevelUpdate returns early and cannot restore
        // a bonus.
        unequiped = true;

        GryphonKnight.GryphonKnight.instance.setMoneyMultiplier(1f);
    }
}
