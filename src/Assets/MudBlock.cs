/*
 * Keeps a linked column of stacked blocks, each holding the object above and below it, with the
 * golem riding on top. When a block dies it plays its material sound if visible, splices itself
 * out of the chain and shifts everything above it down into its place. It then drops back one unit
 * in z, reparents to Root and clears its own links. moveToPosition moves a block to a target and
 * recursively pulls the rest of the stack after it.
 */
using UnityEngine;

public class GolemBlock : MonoBehaviour {
    public string material = "";
    public GameObject aboveObject;
    public GameObject belowObject;
    public bool hasGolem;
    public bool nothingOn;

    private GameObject root;
    public Vector3 golemOriginalPos;

    // Use this for initialization
    void Start () {
        root = GameObject.Find("Root");
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    private void OnDeath()
    {
        if (GetComponent<Renderer>().isVisible)
        {
            switch (material)
            {
                case "mud":
                    root.GetComponent<MelteLor.SFXManager>().playSound("MudBlock_Death", this.gameObject);
                    break;
                case "rock":
                    root.GetComponent<MelteLor.SFXManager>().playSound("RockBlock_Death", this.gameObject);
                    break;
                case "iron":
                    root.GetComponent<MelteLor.SFXManager>().playSound("IronBlock_Death", this.gameObject);
                    break;
            }
        }
        // With a block below, this block's above-links pass down to it, and a golem carried here
        // moves to the lower block's GolemPivot.
        if (belowObject != null)
        {
            belowObject.GetComponent<GolemBlock>().aboveObject = aboveObject;
            belowObject.GetComponent<GolemBlock>().nothingOn = nothingOn;
            if (hasGolem)
            {
                belowObject.GetComponent<GolemBlock>().hasGolem = true;
                belowObject.GetComponent<GolemBlock>().golemOriginalPos = golemOriginalPos;
                aboveObject.transform.position = belowObject.transform.Find("GolemPivot").transform.position;
            }
            else if (!nothingOn && aboveObject != null)
            {
                aboveObject.GetComponent<GolemBlock>().belowObject = belowObject;
                aboveObject.GetComponent<GolemBlock>().moveToPosition(belowObject);
            }
        }
        else
        {
            // For the bottom block, a golem on top returns to golemOriginalPos; otherwise the
            // block above takes this block's spot and becomes the new bottom.
            if (hasGolem)
            {
                aboveObject.transform.position = golemOriginalPos;
            }
            else if(!nothingOn && aboveObject != null)
            {
                aboveObject.GetComponent<GolemBlock>().belowObject = null;
                aboveObject.GetComponent<GolemBlock>().moveToPosition(gameObject);
            }
        }
        transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 1);
        transform.parent = root.transform;
        cleanColumnRelation();
    }

    public void moveToPosition(GameObject targetPosition)
    {
        // A block with something below sits on the target's BlockPivot, and a bottom block takes
        // the target's exact position; the chain above then follows up to the golem's pivot.
        if (belowObject != null)
        {
            transform.position = targetPosition.transform.Find("BlockPivot").transform.position;
        }
        else
        {
            transform.position = targetPosition.transform.position;
        }
        if(hasGolem)
        {
            aboveObject.transform.position = transform.Find("GolemPivot").transform.position;
        }
        else if(!nothingOn)
        {
            aboveObject.GetComponent<GolemBlock>().moveToPosition(gameObject);
        }
    }

    public void cleanColumnRelation()
    {
        aboveObject = null;
        belowObject = null;
    }
}
