/*
 * Tests single components built by hand outside any scene: grid geometry and rally space, unlock
 * rows that take their icon from an atlas, and an ObscuredBool restored from its encrypted value.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class LeafTests : GameTest
{
	[Fact]
	public void GridSpreadsCellsBetweenCornersAndMeasuresRallySpace()
	{
		GridManager grid = Make<GridManager>("Grid");
		grid.topLeft = new GameObject("TopLeft").transform;
		grid.bottomRight = new GameObject("BottomRight").transform;
		grid.topLeft.position = new Vector3(-8f, 0f, 4f);
		grid.bottomRight.position = new Vector3(8f, 0f, -4f);
		Frames(1);

		// The corners span 16 in x and 8 in z with cells 2 apart, which gives columns 0 to 8 and
		// rows 0 to 4. Cell (0, 0) sits at the bottom-left corner. The point (0.4, 0.3) maps to
		// index ((0.4 + 8) / 2, (0.3 + 4) / 2) = (4.2, 2.15), which rounds to (4, 2). Column 9 is
		// past the last column, so it does not exist.
		Assert.Equal(new Vector3(-8f, 0f, -4f), grid.getGridPosition(0, 0));
		Assert.Equal(new Vector3(8f, 0f, 4f), grid.getGridPosition(8, 4));
		Assert.Equal(new Vector2(4f, 2f), grid.getNearestGridIndiciesToWorldPos(new Vector3(0.4f, 0f, 0.3f)));
		Assert.True(grid.IsWalkable(3, 2));
		// The rally space runs to row 0 and to either end of the column, the back space to column 0.
		Assert.Equal(5, grid.GetMaxRallySize(3, 2));
		Assert.Equal(3, grid.GetBackwardsSpaceSize(3, 2));
		Assert.False(grid.Exists(9, 0));
	}

	[Fact]
	public void UnlockRowShowsTheIconFromItsAtlas()
	{
		IconManager icons = Make<IconManager>("Icons");
		icons._atlasUnits = Make<UIAtlas>("Units");
		icons._atlasHUD = Make<UIAtlas>("HUD");
		UpgradeUnlocks row = SceneKit.Add<UpgradeUnlocks>("Unlock", null);

		// The "HUD." prefix picks the HUD atlas and the sprite name after the dot. The locked text
		// is shown and the upgrade value is hidden.
		row.setUpgradeIconAndText("HUD.coin", "Barracks");
		Assert.Same(icons._atlasHUD, row._upgradeIcon.atlas);
		Assert.Equal("coin", row._upgradeIcon.spriteName);
		Assert.Equal("Barracks", row._lockedValue.text);
		Assert.False(row._upgradeValue.gameObject.activeInHierarchy);

		// Comparing 5 with 8 shows the difference as "(+3)". A bare sprite name is taken from the
		// units atlas, and the locked text is hidden.
		row.setComparisonIconAndText(5, 8, "legionary", "Troops");
		Assert.Same(icons._atlasUnits, row._upgradeIcon.atlas);
		Assert.Equal("legionary", row._upgradeIcon.spriteName);
		Assert.Equal("(+3)", row._upgradeValue.text);
		Assert.False(row._lockedValue.gameObject.activeInHierarchy);
	}

	[Fact]
	public void ASavedBoolRestoredIntoANewOneReadsBack()
	{
		// Encrypted values are written into a default ObscuredBool, which reads back true and then
		// false.
		ObscuredBool restored = default(ObscuredBool);
		restored.SetEncrypted(ObscuredBool.Encrypt(true));
		Assert.True(restored);
		restored.SetEncrypted(ObscuredBool.Encrypt(false));
		Assert.False(restored);
	}
}
