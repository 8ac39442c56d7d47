/*
 * Raises a golem that can build a pillar of blocks under itself before it starts shooting. Once
 * visible, or with activateOffScreen set, a timeToRise countdown fires the In animation, and its
 * end event either starts the Blocks animation or enables ShootingEnemy at once. While blocks is
 * true, a block spawns every timeBetweenBlocks seconds until quantityOfBlocks runs out, and each
 * block is linked onto the previous one with the golem moved onto its GolemPivot. Sounds follow
 * the material string and most play only when visible.
 */
using System.Collections.Generic;
using UnityEngine;

public class Golem : MonoBehaviour {

    public string material = "";
    public float timeToRise;
    public int quantityOfBlocks;
    public float timeBetweenBlocks;
    public GameObject blockModel;
    public bool activateOffScreen;

    private bool firstBlock = true;
    private GameObject root;
    private GameObject blockPivot;
    private float timeBetweenBlocksCounter;
    private bool blocks;
    /// <summary>
    /// Blocks in spawn order, bottom first; blocksCount tracks its length and indexes the previous
    /// block.
    /// </summary>
    private List<GameObject> blocksOnPillar = new List<GameObject>();
    private int blocksCount = 0;
    private bool constructSound = false;

    // Use this for initialization
    void Start () {
        root = GameObject.Find("Root");
        timeBetweenBlocksCounter = timeBetweenBlocks;
        blockPivot = transform.Find("BlockPivot").gameObject;
    }
	
	// Update is called once per frame
	void Update () {
        if (blocks)
        {
            timeBetweenBlocksCounter -= Time.deltaTime;
            if(timeBetweenBlocksCounter <= 0)
            {
                // With every block spawned, the Blocks animation is turned off, a playing
                // construct sound is stopped, and the golem is reparented to Root, off the
                // pillar's transform.
                if(quantityOfBlocks <= 0)
                {
                    GetComponent<Animator>().SetBool("Blocks", false);

                    if (constructSound)
                    {
                        switch (material)
                        {
                            case "mud":
                                root.GetComponent<MelteLor.SFXManager>().stopSFX("MudGolem_Construct", this.gameObject);
                                break;
                            case "rock":
                                root.GetComponent<MelteLor.SFXManager>().stopSFX("RockGolem_Construct", this.gameObject);
                                break;
                            case "iron":
                                root.GetComponent<MelteLor.SFXManager>().stopSFX("IronGolem_Construct", this.gameObject);
                                break;
                        }
                        constructSound = false;
                    }

                    transform.parent = root.transform;
                }
                else
                {
                    quantityOfBlocks--;
                    timeBetweenBlocksCounter = timeBetweenBlocks;
                    // Each block is kept under Root rather than under the previous block, so the
                    // GolemBlock links tie the column together, not the hierarchy.
                    GameObject block = Instantiate(blockModel, blockPivot.transform.position, blockPivot.transform.rotation);
                    block.transform.parent = root.transform;
                    blocksOnPillar.Add(block);
                    // The first block is the column's bottom and records where the golem stood, so
                    // a later collapse can return the golem there; each later block copies that
                    // position.
                    if(firstBlock)
                    {
                        firstBlock = false;
                        block.GetComponent<GolemBlock>().golemOriginalPos = transform.position;
                    }
                    else
                    {
                        // The previous block stops carrying the golem and points up at the new
                        // one, which sits on its BlockPivot with belowObject pointing down; on the
                        // third block, blocksCount is 2, so index 1 becomes its base.
                        blocksOnPillar[blocksCount - 1].GetComponent<GolemBlock>().aboveObject = block;
                        blocksOnPillar[blocksCount - 1].GetComponent<GolemBlock>().hasGolem = false;
                        block.transform.position = blocksOnPillar[blocksCount - 1].transform.Find("BlockPivot").transform.position;
                        block.GetComponent<GolemBlock>().belowObject = blocksOnPillar[blocksCount - 1];
                        block.GetComponent<GolemBlock>().golemOriginalPos = blocksOnPillar[blocksCount - 1].GetComponent<GolemBlock>().golemOriginalPos;
                    }
                    // The newest block always carries the golem, which is parented to that block's
                    // GolemPivot and snapped there.
                    block.GetComponent<GolemBlock>().hasGolem = true;
                    block.GetComponent<GolemBlock>().aboveObject = gameObject;
                    transform.parent = block.transform.Find("GolemPivot").transform;
                    transform.position = block.transform.Find("GolemPivot").transform.position;
                    blocksCount++;
                }
            }
        }
        else if (GetComponent<Renderer>().isVisible || activateOffScreen)
        {
            // timeToRise is used up in place, so once it reaches zero this branch does nothing
            // more and the rise happens once.
            if (timeToRise > 0)
            {
                timeToRise -= Time.deltaTime;
                if (timeToRise <= 0)
                {
                    GetComponent<Animator>().SetTrigger("In");
                    if (GetComponent<Renderer>().isVisible)
                    {

                        switch (material)
                        {
                            case "mud":
                                root.GetComponent<MelteLor.SFXManager>().playSound("MudGolem_Appear", this.gameObject);
                                break;
                            case "rock":
                                root.GetComponent<MelteLor.SFXManager>().playSound("RockGolem_Appear", this.gameObject);
                                break;
                            case "iron":
                                root.GetComponent<MelteLor.SFXManager>().playSound("IronGolem_Appear", this.gameObject);
                                break;
                        }
                    }
                }
            }
        }
	}

    void OnInAnimationEnd()
    {
        // A non-zero quantityOfBlocks means a pillar is built first; otherwise the golem shoots
        // half a second later. The collider is enabled in both cases, making the golem hittable
        // from here on.
        if (quantityOfBlocks != 0)
        {
            GetComponent<Animator>().SetBool("Blocks", true);
        }
        else
        {
            blocks = false;
            GetComponent<Enemy.ShootingEnemy>().enabled = true;
            GetComponent<Enemy.ShootingEnemy>().shootInTime(0.5f);
        }
        GetComponent<Collider2D>().enabled = true;
    }

    void OnBlockStartAnimationEnd()
    {
        // Turns on block spawning; constructSound records whether the construct sound actually
        // started, so it is stopped only in that case.
        blocks = true;
        if (GetComponent<Renderer>().isVisible)
        {
            switch (material)
            {
                case "mud":
                    root.GetComponent<MelteLor.SFXManager>().playSound("MudGolem_Construct", this.gameObject, true);
                    break;
                case "rock":
                    root.GetComponent<MelteLor.SFXManager>().playSound("RockGolem_Construct", this.gameObject, true);
                    break;
                case "iron":
                    root.GetComponent<MelteLor.SFXManager>().playSound("IronGolem_Construct", this.gameObject, true);
                    break;
            }
            constructSound = true;
        }
    }

    void OnBlockAnimationEnd()
    {
        // Shooting is set up for 0.5 s after the block animation ends.
        GetComponent<Enemy.ShootingEnemy>().enabled = true;
        GetComponent<Enemy.ShootingEnemy>().shootInTime(0.5f);
    }

    private void OnDeath()
    {
        // Clearing blocks stops further spawning, and the construct sound is stopped whether or
        // not the golem is visible.
        blocks = false;
        if (constructSound)
        {
            switch (material)
            {
                case "mud":
                    root.GetComponent<MelteLor.SFXManager>().stopSFX("MudGolem_Construct", this.gameObject);
                    break;
                case "rock":
                    root.GetComponent<MelteLor.SFXManager>().stopSFX("RockGolem_Construct", this.gameObject);
                    break;
                case "iron":
                    root.GetComponent<MelteLor.SFXManager>().stopSFX("IronGolem_Construct", this.gameObject);
                    break;
            }
            constructSound = false;
        }
        if (GetComponent<Renderer>().isVisible)
        {
            switch (material)
            {
                case "mud":
                    root.GetComponent<MelteLor.SFXManager>().playSound("MudGolem_Death", this.gameObject);
                    break;
                case "rock":
                    root.GetComponent<MelteLor.SFXManager>().playSound("RockGolem_Death", this.gameObject);
                    break;
                case "iron":
                    root.GetComponent<MelteLor.SFXManager>().playSound("IronGolem_Death", this.gameObject);
                    break;
            }
        }
    }

    private void OnShootSFX()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            switch (material)
            {
                case "mud":
                    root.GetComponent<MelteLor.SFXManager>().playSound("MudGolem_Shoot", this.gameObject);
                    break;
                case "rock":
                    root.GetComponent<MelteLor.SFXManager>().playSound("RockGolem_Shoot", this.gameObject);
                    break;
                case "iron":
                    root.GetComponent<MelteLor.SFXManager>().playSound("IronGolem_Shoot", this.gameObject);
                    break;
            }
        }
    }
}
