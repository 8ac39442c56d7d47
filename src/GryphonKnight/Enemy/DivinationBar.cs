using UnityEngine;

// Life bar shown over an enemy while the Divination potion is active; its child "Bar" is scaled to the HP left
public class DivinationBar : MonoBehaviour
{
    private Transform bar;

    void Awake()
    {
        this.bar = this.transform.Find("Bar");
    }

    public void updateHP(int hp, int maxHp)
    {
        this.bar.localScale = new Vector3((float)hp / maxHp, this.bar.localScale.y, this.bar.localScale.z);
    }
}
