/*
 * Checks that TrapEnableDisable turns its ActivatedGo off and on by its two timers as frames
 * advance, and that a trap created later starts its cycle off.
 */
using UnityEngine;
using Xunit;

public class CoreTests
{
    [Fact]
    public void TrapSwitchesOnItsTimer()
    {
        World.Reset();
        var spikes = new GameObject("spikes");
        var trap = new GameObject("trap").AddComponent<TrapEnableDisable>();
        trap.ActivatedGo = spikes;
        trap.timeEnabled = 1f;
        trap.timeDisabled = 0.5f;

        // The checks at 3, 40 and 100 frames fall inside the off, on and off phases of the 1 s on
        // and 0.5 s off cycle.
        World.Frames(3);
        Assert.False(spikes.activeSelf);
        World.Frames(37);
        Assert.True(spikes.activeSelf);
        World.Frames(60);
        Assert.False(spikes.activeSelf);

        // a trap made later keeps the same rhythm from its start
        var late = new GameObject("late").AddComponent<TrapEnableDisable>();
        late.ActivatedGo = new GameObject("lateSpikes");
        late.timeEnabled = 1f;
        late.timeDisabled = 0.5f;
        World.Frames(2);
        Assert.False(late.ActivatedGo.activeSelf);
    }
}
