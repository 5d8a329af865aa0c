using Xunit;

/// <summary>
/// The scrambled integer keeps its value through arithmetic, rescrambling and its compact serialisation.
/// </summary>
public class ScrambledIntTests
{
	[Fact]
	public void KeepsItsValueAcrossOperationsAndSerialisation()
	{
		ScrambledInt value = new ScrambledInt(1200);
		value.Add(34);
		value.Subtract(4);
		value.Multiply(3);
		value.DivideBy(2);
		value.Scramble();
		Assert.Equal(1845, value.GetUnsafeValue());

		ScrambledInt copy = new ScrambledInt(0);
		Assert.True(copy.TryDeserialize(value.Serialize()));
		Assert.Equal(1845, copy.GetUnsafeValue());
		Assert.False(copy.TryDeserialize("too short"));
	}
}
