using UnityEngine;
using Xunit;

public class StageTests
{
    [Fact]
    public void SpawnedTypeComesFromCreateStageObject()
    {
        TestStage.New(0);
        TestStage.Run(2);
        Debris d = (Debris)FPStage.CreateStageObject(Debris.classID, 10, 20);
        Assert.NotNull(d);
        Assert.Equal(10, d.position.x);
        Assert.Single(TestStage.InPlay<Debris>(Debris.classID));
    }
}
