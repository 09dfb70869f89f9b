/*
 * Opens and closes a changelog panel. Opening also passes the changelog screen state to
 * BaseManager.UpdateDefGamepad.
 */
using UnityEngine;

public class BaseChangelog : MonoBehaviour
{
    public GameObject ChangelogOBJ;

    public void ShowChangelog()
    {
        ChangelogOBJ.SetActive(true);
        FindObjectOfType<BaseManager>().UpdateDefGamepad(BaseManager.ScreenStates.changelog);
    }

    public void Okay()
    {
        ChangelogOBJ.SetActive(false);
    }
}
