/*
 * Plays the block's death sound through the SFXManager on "Root" when `OnDeath` runs while the
 * renderer is visible.
 */
using MelteLor;
using UnityEngine;

public class SandwormBlock : MonoBehaviour
{
    
    private GameObject root;

    private void Start()
    {
        root = GameObject.Find("Root");
    }

    private void Update()
    {
    }

    private void OnDeath()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            root.GetComponent<SFXManager>().playSound("Sandworm_BlockDeath", this.gameObject);
        }
    }
}
