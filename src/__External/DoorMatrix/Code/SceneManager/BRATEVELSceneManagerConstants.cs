/*
 * Shared tag names and the progress callback type used by the scene manager.
 */
using UnityEngine;

namespace Com.BRATEVEL.UnityLib.SceneManager
{
    public class BRATEVELSceneManagerConstants
    {
        public const string tVIEW_CONTROLLER = "ViewController";
        public const string tGAME_ROOT = "GameRootObject";

        public delegate void ProgressDelegate(float progress);
    }
}
