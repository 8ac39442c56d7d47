/*
 * Raises the knight's current squire to maximum power, with a sound and a tinted glint on the
 * knight, then removes itself after two seconds. If there is no squire, the squire is already at
 * its top level, or its name contains Duck, the potion reports failure and is destroyed at once.
 */
using UnityEngine;

public class SquirePowerUpPotion : MonoBehaviour
{
    public Color GFXColor = new Color(1f, .17f, .17f, .5f);
    public GameObject GFX;

    public void useItem()
    {
        GryphonKnight.GryphonKnight knight = GryphonKnight.GryphonKnight.instance;
        Squire squire = knight.currentSquire;

        if (squire == null || squire.level == squire.powerLevels.Count || squire.gameObject.name.Contains("Duck"))
        {
            knight.potionWasntEffective(4);
            Destroy(gameObject);
        }
        else
        {
            GameObject root = GameObject.Find("Root");
            squire.setMaxPower();

            root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("Potion_Squire", gameObject);

            GameObject glint = Instantiate(GFX, knight.transform.position + new Vector3(0.0f, 0.0f, -0.5f), knight.transform.rotation) as GameObject;
            glint.transform.parent = knight.transform;
            glint.GetComponent<SpriteRenderer>().color = GFXColor;

            Destroy(gameObject, 2);
        }
    }
}
