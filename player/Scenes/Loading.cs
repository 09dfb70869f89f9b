// The `loading` scene as the Unity scene holds it.
using UnityEngine;
using UnityEngine.UI;

public static class LoadingScene
{
    public static void Build()
    {
        Transform canvas = Kit.Canvas();
        // The manager is its own object, while its four widgets all sit under the one canvas from
        // Kit.Canvas; Build sets no value besides the three tip strings.
        LoadingManager lm = Kit.Obj<LoadingManager>("LoadingManager");
        lm.ProgressBar = Kit.UI<Image>("ProgressBar", canvas);
        lm.loadingText = Kit.Text("LoadingText", canvas);
        lm.loadingTextProgress = Kit.Text("LoadingTextProgress", canvas);
        lm.TipsArrayText = Kit.Text("Tip", canvas);
        lm.TipsArrayString = new[] { "tip_0", "tip_1", "tip_2" };
    }
}
