/*
 * Walks a Unity object hierarchy depth-first and deactivates three named buttons, each only when
 * its parent and grandparent have the expected names. The public entry starts the walk at a
 * behaviour's object. Each recursive step passes the current object down as the next parent and
 * the old parent as the grandparent. When the walk meets the "more_nick_button" with no known
 * ancestors, it also restarts from the top of that hierarchy so siblings elsewhere are reached.
 */
using UnityEngine;

namespace Extra
{
    public class Wrapper
    {
        /// <summary>
        /// Starts with null parent and grandparent, so nothing at this first level can match a rule
        /// that needs a grandparent.
        /// </summary>
        public static void DumpGameObject(MonoBehaviour inMonoBehaviour)
        {
            Wrapper.DumpGameObject(inMonoBehaviour.gameObject, null, null, "");
        }

        private static bool CheckDumpGameObject(GameObject inChild, GameObject inParent, string inName, string inNameParent)
        {
            // Names are compared exactly and case-sensitively; an already inactive child is left
            // alone and reports false.
            if (inChild.name.Equals(inName) && 
                inParent.name.Equals(inNameParent) &&
                inChild.activeSelf)
            {
                inChild.SetActive(false);

                return true;
            }

            return false;
        }

        private static void CheckDumpGameObject(GameObject inChild, string inName)
        {
            if (inChild.name.Equals(inName) && 
                inChild.activeSelf)
            {
                inChild.SetActive(false);
            }
        }

        private static GameObject FindRootParent(GameObject inChild)
        {
            try
            {
                // When there is no parent, reading the parent's object throws, and the catch below
                // returns the current object as the root.
                if (inChild.transform.parent.gameObject == null)
                {
                    return inChild;
                }
            }
            catch (System.Exception)
            {
                return inChild;
            }

            return Wrapper.FindRootParent(inChild.transform.parent.gameObject);
        }

        private static bool CheckDumpGameObject(GameObject inChild, GameObject inParent, GameObject inGrandParent, string inName, string inNameParent, string inNameGrandParent)
        {
            // A non-null grandparent implies a non-null parent here, because the walk fills
            // parents before grandparents.
            return inGrandParent != null &&
                   inGrandParent.name.Equals(inNameGrandParent) &&
                   Wrapper.CheckDumpGameObject(inChild, inParent, inName, inNameParent);
        }

        private static bool CheckGameObject(GameObject inChild, GameObject inParent, GameObject inGrandParent, string inName, string inNameParent, string inNameGrandParent)
        {
            if (inChild.name.Equals(inName) &&
                inParent.name.Equals(inNameParent) &&
                inGrandParent.name.Equals(inNameGrandParent))
            {
                return true;
            }

            return false;
        }

        private static void DumpGameObject(GameObject inChild, GameObject inParent, GameObject inGrandParent, string indent)
        {
            try
            {
                // Both ancestors are null only on the entry call, so this jump to the root happens
                // from that call alone.
                if (inParent == null &&
                    inGrandParent == null &&
                    inChild.name.Equals("more_nick_button"))
                {
                    Wrapper.DumpGameObject(Wrapper.FindRootParent(inChild), null, null, "ROOT: ");
                }

                // For example, "privacy_button" is hidden only under "options_screen" under
                // "StaticComponents"; the same name elsewhere is kept.
                Wrapper.CheckDumpGameObject(inChild, inParent, inGrandParent, "privacy_policy_button", "MovingStuff", "UI Root");
                Wrapper.CheckDumpGameObject(inChild, inParent, inGrandParent, "more_nick_button", "buttons", "MovingStuff");
                Wrapper.CheckDumpGameObject(inChild, inParent, inGrandParent, "privacy_button", "options_screen", "StaticComponents");

                // Children of an object that was just deactivated are still visited, and an
                // exception anywhere stops the rest of that object's children silently.
                foreach (Transform child in inChild.transform)
                {
                    Wrapper.DumpGameObject(child.gameObject, inChild, inParent, null);
                }
            }
            catch (System.Exception)
            {

            }
        }
    }
}
