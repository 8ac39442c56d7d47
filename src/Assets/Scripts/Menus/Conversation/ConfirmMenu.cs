/*
 * A yes/no dialog: MenuYes or MenuNo runs its callback if one is set and then destroys the dialog,
 * OnCancel counts as No, and OnDestroy drops both callbacks.
 */
using UnityEngine;

namespace GUI
{
    public class ConfirmMenu : MonoBehaviour
    {
        public delegate void Method();

        public Method yesMethod;
        public Method noMethod;

        void OnDestroy()
        {
            yesMethod = null;
            noMethod = null;
        }

        void MenuYes()
        {
            if (yesMethod != null)
            {
                yesMethod();
            }
            Destroy(gameObject);
        }

        void MenuNo()
        {
            if (noMethod != null)
            {
                noMethod();
            }
            Destroy(gameObject);
        }
        void OnCancel()
        {
            MenuNo();
        }
    }
}
