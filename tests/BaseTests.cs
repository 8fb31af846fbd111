using Xunit;

// The engine stand-in is one process-wide state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BaseTests : Session
{
	// The Home scene's script, as the player builds it.
	Script_Base Script(int width = 1920, int height = 1080)
	{
		Start(width, height);
		return Get<Script_Home>("UI_Canvas");
	}

	[Fact]
	public void FormatStringCleansTheNamesTheAtlasLooksUp()
	{
		var s = Script();
		Assert.Equal("ParietalBone", s.FormatString("ParietalBoneRight_Details", true, true, false));
		Assert.Equal("Mandible", s.FormatString("Mandible_Label", true, true, false));
		// A removal can join the fragments around it into a later word, which goes too.
		Assert.Equal("Bone", s.FormatString("LeDetailsftBone", true, false, false));
	}

	[Fact]
	public void CheckScreenRatioLetsARoundedSixteenByNineThrough()
	{
		Assert.Equal(0f, Script(1366, 768).CheckScreenRatio());
	}

	[Fact]
	public void ConvertAngleMapsEulerAnglesToPlusMinus180()
	{
		var s = Script();
		Assert.Equal(-90f, s.ConvertAngle(270));
		Assert.Equal(90f, s.ConvertAngle(90.4f));
		Assert.Equal(180f, s.ConvertAngle(180));
		Assert.Equal(0f, s.ConvertAngle(359.6f));
	}
}
