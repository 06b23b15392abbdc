/*
 * Checks that a spend is all or nothing: taking 11 of 10 gems fails and keeps 10, while zero and
 * the exact balance succeed.
 */
using GameDefines;
using Xunit;

public class EconomyTests : GameTest
{
	[Fact]
	public void SpendIsAllOrNothing()
	{
		GlobalDefines.Gems.AddToCurrency(10);
		Assert.False(GlobalDefines.Gems.SubtractFromCurrency(11));
		Assert.Equal(10, GlobalDefines.Gems._displayValue);
		Assert.True(GlobalDefines.Wood.SubtractFromCurrency(0));
		Assert.True(GlobalDefines.Gems.SubtractFromCurrency(10));
		Assert.Equal(0, GlobalDefines.Gems._displayValue);
	}
}
