using UnityEngine;
using Xunit;

public class CoreTests
{
    [Fact]
    public void DungeonSaveRecordsSurviveJsonHelper()
    {
        World.Reset();
        var go = new GameObject("mob");
        go.transform.position = new Vector3(3, 4, 0);
        go.transform.rotation = Quaternion.Euler(0, 0, 90);
        var mobs = new[] { new DungMob(go.transform, "Mobs/skeleton", 5, 12.5f), new DungMob() };

        DungMob[] back = JsonHelper.FromJson<DungMob>(JsonHelper.ToJson(mobs));

        Assert.Equal(2, back.Length);
        Assert.Equal("Mobs/skeleton", back[0].path);
        Assert.Equal(5, back[0].lvl);
        Assert.Equal(12.5f, back[0].hp_cur);
        Assert.Equal(new Vector2(3, 4), back[0].position);
        Assert.Equal(go.transform.rotation, back[0].rotation);
    }

    [Fact]
    public void TrapSwitchesOnItsTimer()
    {
        World.Reset();
        var spikes = new GameObject("spikes");
        var trap = new GameObject("trap").AddComponent<TrapEnableDisable>();
        trap.ActivatedGo = spikes;
        trap.timeEnabled = 1f;
        trap.timeDisabled = 0.5f;

        World.Frames(3);
        Assert.False(spikes.activeSelf);
        World.Frames(37);
        Assert.True(spikes.activeSelf);
        World.Frames(60);
        Assert.False(spikes.activeSelf);
    }
}
