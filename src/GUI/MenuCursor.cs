/*
 * Moves a highlight across a list of option objects and reports choices to the parent object by
 * message name. Navigation steps currentOption with wrap-around and skips options in
 * disabledOptions. For the option it leaves and the one it enters, it toggles the Animator
 * "Selected" bool and the Selector flag, divides or multiplies the option's scale by
 * increaseRatio, and moves the cursor onto it. Confirm sends "Menu" plus the option's name to the
 * parent, and cancel sends "MenuBack". Start must run first: until it sets started, navigation,
 * confirm and cancel are ignored.
 */
using System.Collections.Generic;
using UnityEngine;


namespace GUI
{
    public class MenuCursor : MonoBehaviour
    {
        /// <summary>
        /// Index into cursorOptions of the highlighted option; it is read-only, so it changes only
        /// through navigation.
        /// </summary>
        public int currentSelection {
            get { return currentOption; }
        }
        public bool horizontal;
        public Color deactivatedColor;
        public List<GameObject> cursorOptions = new List<GameObject>();
        /// <summary>
        /// Scale factor applied to the highlighted option and undone when it loses the highlight;
        /// with 1.2, an option of scale 1 grows to 1.2 and returns to 1.
        /// </summary>
        public float increaseRatio = 1f;

        private int currentOption;
        private bool started;
        /// <summary>
        /// Options that navigation skips; removeOption adds to this list and enableOption removes
        /// from it.
        /// </summary>
        private List<GameObject> disabledOptions = new List<GameObject>();
        private GameObject root;
        private bool canConfirmAndCancel = true;

        private void Start()
        {
            root = GameObject.Find("Root");

            started = true;
            canConfirmAndCancel = true;
            // The starting option gets the same enlargement that navigation applies, so the later
            // division in OnUp or OnDown restores its own scale.
            cursorOptions[currentOption].transform.localScale = cursorOptions[currentOption].transform.localScale * increaseRatio;
            activateSelector();
            if (cursorOptions[currentOption].GetComponent<Animator>() != null)
            {
                cursorOptions[currentOption].GetComponent<Animator>().SetBool("Selected", true);
            }
        }

        private void OnUp()
        {
            if (!started) { return; }
            // A cursor scaled to zero is treated as hidden and does not move.
            if(transform.localScale == Vector3.zero) { return; }
            deactivateSelector();
            // Undo the enlargement before leaving, so the option returns to its own scale.
            cursorOptions[currentOption].transform.localScale = cursorOptions[currentOption].transform.localScale / increaseRatio;
            if (cursorOptions[currentOption].GetComponent<Animator>() != null)
            {
                cursorOptions[currentOption].GetComponent<Animator>().SetBool("Selected", false);
            }
            // Step back with wrap-around until an enabled option is found; with 4 options at index
            // 0 the index goes to 3, and if option 3 is disabled, on to 2.
            do
            {
                currentOption--;
                if (currentOption < 0)
                {
                    currentOption = cursorOptions.Count - 1;
                }
            } while (disabledOptions.Contains(cursorOptions[currentOption]));
            if (cursorOptions[currentOption].GetComponent<Animator>() != null)
            {
                cursorOptions[currentOption].GetComponent<Animator>().SetBool("Selected", true);
            }
            Vector3 pos = cursorOptions[currentOption].transform.position;
            // Take the option's x and y but keep the cursor's own z, so its depth is unchanged.
            transform.position = new Vector3(pos.x, pos.y, transform.position.z);
            cursorOptions[currentOption].transform.localScale = cursorOptions[currentOption].transform.localScale * increaseRatio;
            // With an option named "Start", the parent receives "MenuStartHighlighted"; a missing
            // receiver is not an error.
            transform.parent.gameObject.SendMessage("Menu" + cursorOptions[currentOption].name + "Highlighted", SendMessageOptions.DontRequireReceiver);
            root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("GUI_Move", this.gameObject);
            activateSelector();
            
        }

        private void OnDown()
        {
            if (!started) { return; }
            if (transform.localScale == Vector3.zero) { return; }
            deactivateSelector();
            cursorOptions[currentOption].transform.localScale = cursorOptions[currentOption].transform.localScale / increaseRatio;
            if (cursorOptions[currentOption].GetComponent<Animator>() != null)
            {
                cursorOptions[currentOption].GetComponent<Animator>().SetBool("Selected", false);
            }
            do
            {
                // Same wrap-around as OnUp in the other direction: past the last index the count
                // resets to 0.
                currentOption++;
                if (currentOption >= cursorOptions.Count)
                {
                    currentOption = 0;
                }
            } while (disabledOptions.Contains(cursorOptions[currentOption]));
            if (cursorOptions[currentOption].GetComponent<Animator>() != null)
            {
                cursorOptions[currentOption].GetComponent<Animator>().SetBool("Selected", true);
            }
            Vector3 pos = cursorOptions[currentOption].transform.position;
            transform.position = new Vector3(pos.x, pos.y, transform.position.z);
            cursorOptions[currentOption].transform.localScale = cursorOptions[currentOption].transform.localScale* increaseRatio;
            transform.parent.gameObject.SendMessage("Menu" + cursorOptions[currentOption].name + "Highlighted", SendMessageOptions.DontRequireReceiver);
            root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("GUI_Move", this.gameObject);
            
            activateSelector();
        }
        /// <summary>
        /// Left and right act only in horizontal menus, where they map to up and down.
        /// </summary>
        private void OnLeft()
        {
            if (horizontal)
            {
                OnUp();
            }
            
        }
        private void OnRight()
        {
            if (horizontal)
            {
                OnDown();
            }
        }
        private void OnConfirm()
        {
            // Confirm needs both that Start has run and that disableCursorActions is not in
            // effect.
            if (started && canConfirmAndCancel)
            {
                root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("GUI_Selection", this.gameObject);
                // An option named "Options" calls MenuOptions on the parent, which is the handler
                // name MainMenu defines.
                transform.parent.gameObject.SendMessage("Menu" + cursorOptions[currentOption].name, SendMessageOptions.DontRequireReceiver);
            }
            
        }
        private void OnCancel()
        {
            if (started && canConfirmAndCancel)
            {
                // Cancel sends the same message whatever option is highlighted.
                transform.parent.gameObject.SendMessage("MenuBack", SendMessageOptions.DontRequireReceiver);
            }
        }

        private void activateSelector()
        {
            Selector currentSelector = cursorOptions[currentOption].GetComponent<Selector>();

            if(currentSelector != null)
            {
                currentSelector.selected = true;
            }
        }
        private void deactivateSelector()
        {
            Selector currentSelector = cursorOptions[currentOption].GetComponent<Selector>();

            if (currentSelector != null)
            {
                currentSelector.selected = false;
            }
        }

        /// <summary>
        /// Moves the highlight down one enabled option before marking the option at index as
        /// disabled, and tints any TextMesh on that option with deactivatedColor. The index must be
        /// within cursorOptions.
        /// </summary>
        public void removeOption(int index)
        {
            OnDown();
            if (cursorOptions[index].GetComponent<TextMesh>() != null)
            {
                cursorOptions[index].GetComponent<TextMesh>().color = deactivatedColor;
            }
            disabledOptions.Add(cursorOptions[index]);
            
        }

        /// <summary>
        /// Makes the option reachable again; its tint is left as it is.
        /// </summary>
        public void enableOption(int index)
        {
            disabledOptions.Remove(cursorOptions[index]);
        }

        /// <summary>
        /// Blocks confirm and cancel but not navigation.
        /// </summary>
        public void disableCursorActions()
        {
            canConfirmAndCancel = false;
        }

        public void enableCursorActions()
        {
            canConfirmAndCancel = true;
        }
    }
}
