/*
 * On use, clears the map fog through the UI_RightTopBar under the GameController object, then
 * shows the map screen.
 */
using UnityEngine;

public class UO_TableMap : IUO
{
    UI_RightTopBar bar;
    public override void Initialize()
    {
        bar = GameObject.FindGameObjectWithTag("GameController").GetComponentInChildren<UI_RightTopBar>();
    }

    public override void OnUse()
    {
        bar.ClearMapFog();
        bar.ShowMapScreen(true);
    }
}
