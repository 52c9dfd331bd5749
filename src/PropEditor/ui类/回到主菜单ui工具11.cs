/*
 * Gives UI events a public method that asks TABSSceneManager to load the main menu.
 */
using BepInEx;
using UnityEngine;

namespace PropEditor.ui类
{
    public class 回到主菜单ui工具11 : MonoBehaviour
    {
        public void 回到主菜单()
        {
            TABSSceneManager.LoadMainMenu();
        }
    }
}
