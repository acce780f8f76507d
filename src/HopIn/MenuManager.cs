/*
 * Holds the tap-to-jump prompt, which GameManager.Restart shows again.
 */
using UnityEngine;

namespace HopIn
{
    public class MenuManager : PersistentSingleton<MenuManager>
    {
        public GameObject tapToJump;
    }
}
