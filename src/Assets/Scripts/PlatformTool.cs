/*
 * Reports whether the game runs on Android, for scene objects to read.
 */
using UnityEngine;

public class PlatformTool : MonoBehaviour
{
    public bool Android
    {
        get { return Application.platform == RuntimePlatform.Android; }
    }
}
