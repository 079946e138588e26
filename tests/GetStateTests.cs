/*
 * Checks GetState's save-backed game state, kept in PlayerPrefs: the new-game save, the party
 * string, owned and equipped items, unit lists, stats and gold. The constructor empties the
 * in-memory prefs, and xUnit makes a new instance for every test, so each test starts from an
 * empty save.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class GetStateTests
{
	public GetStateTests ()
	{
		PlayerPrefs.DeleteAll ();
	}

	[Fact]
	public void NewGameWritesTheStartingSave ()
	{
		GetState.GameDataInstance ();
		// Select passes each key to PlayerPrefs.GetInt, so the five keys are read in order and
		// compared with the five values.
		Assert.Equal (new[] { 1, 1, 20, 1, 1 }, new[] { "unitLevel0", "unitLevel20", "PlayerUnitID", "GameDataInstance", "OpningEvenEndFlg" }.Select (PlayerPrefs.GetInt));
		Assert.Equal (new[] { UnitData.UnitDatas [20, 13], UnitData.UnitDatas [20, 14] }, GetState.GetUnitQuietItem (20));
		Assert.Equal ("0:-1:-1:-1:-1:-1:-1:-1", PlayerPrefs.GetString ("MissionMember"));
		Assert.Equal (TimeSpan.FromHours (2), DateTime.Parse (PlayerPrefs.GetString ("AdButtonTime")) - DateTime.Parse (PlayerPrefs.GetString ("GetGoldTime")));
	}

	[Fact]
	public void PartyIsSavedWithATrailingSeparatorAndEmptyPartsReadAsMinusOne ()
	{
		GetState.SetAdventureMenber (new[] { 0, 5, -1 });
		// Each entry is followed by ':', so three members give "0:5:-1:". GetStartMember (4) still
		// returns four entries, the missing last one read as -1.
		Assert.Equal ("0:5:-1:", PlayerPrefs.GetString ("MissionMember"));
		Assert.Equal (new[] { 0, 5, -1, -1 }, GetState.GetStartMember (4));
	}

	[Fact]
	public void ItemListHoldsOwnedItemsTheJobMayEquipStrongestFirst ()
	{
		foreach (int item in new[] { 0, 1, 2, 3, 6 }) {
			GetState.SetItemData (item, 2);
		}
		// Counts change by the argument: item 0 drops from 2 to 1, and item 6 from 2 to 0, which
		// leaves it out of the lists.
		GetState.SetItemData (0, -1);
		GetState.SetItemData (6, -2);
		GetState.GetItemData (0, false, 0);
		Assert.Equal (new[] { 3, 0 }, GetState.haveItemDataList.Select (i => i.ID));
		Assert.Equal (1, GetState.haveItemDataList [1].haveNum);
		GetState.GetItemData (-1, true, 0);
		Assert.Equal (new[] { 3, 2, 1, 0 }, GetState.haveItemDataList.Select (i => i.ID));
	}

	[Fact]
	public void EquippingTakesOneFromTheOwnedCount ()
	{
		GetState.SetItemData (3, 2);
		// Slot 0 of unit 0 is set empty (-1) first. SetUnitQuietItem (3, 1, 0) then puts item 3
		// into slot 1, and owned copies fall from 2 to 1.
		PlayerPrefs.SetInt ("UnitItem0_0", -1);
		GetState.SetUnitQuietItem (3, 1, 0);
		Assert.Equal (new[] { -1, 3 }, GetState.GetUnitQuietItem (0));
		Assert.Equal (1, PlayerPrefs.GetInt ("HaveItem3"));
	}

	[Fact]
	public void UnitListsPutThePlayersUnitFirstInThePartyAndLeaveItOutElsewhere ()
	{
		GetState.GameDataInstance ();
		PlayerPrefs.SetInt ("unitLevel5", 3);
		GetState.GetUnitData (-1, 0);
		// After the new game, unit 5 has a saved level but is not in the party. The party list
		// gives 20 then 0, mode 1 gives only 5, and mode 2 gives all three by ID.
		Assert.Equal (new[] { 20, 0 }, GetState.unitDataList.Select (u => u.ID));
		GetState.GetUnitData (-1, 1);
		Assert.Equal (new[] { 5 }, GetState.unitDataList.Select (u => u.ID));
		Assert.Equal (3, GetState.unitDataList [0].Level);
		GetState.GetUnitData (-1, 2);
		Assert.Equal (new[] { 0, 5, 20 }, GetState.unitDataList.Select (u => u.ID));
		GetState.GetUnitData (1, 2);
		Assert.Equal (new[] { 20 }, GetState.unitDataList.Select (u => u.ID));
		Assert.Equal (new[] { 0, -1 }, new[] { GetState.CheckUnitIDIndex (20), GetState.CheckUnitIDIndex (0) });
	}

	[Fact]
	public void StatsGrowPerLevelAndTakeTheItemsBonusesActionsAndAPreview ()
	{
		PlayerPrefs.SetInt ("unitLevel0", 10);
		PlayerPrefs.SetInt ("UnitItem0_0", -1);
		PlayerPrefs.SetInt ("UnitItem0_1", -1);
		Assert.Equal (new[] { 135, 27, 675, 10, 100, 10, 1, 90 }, GetState.GetUnitStatsu (true, 0).Take (8));

		PlayerPrefs.SetInt ("UnitItem0_0", 4);
		PlayerPrefs.SetInt ("UnitItem0_1", 3);
		Assert.Equal (new[] { 182, 28, 708, 10, 100, 5, 90, 2 }, GetState.GetUnitParam (false, -1, -1, 10, true, 0));
		Assert.Equal (new[] { 141, 28, 843, 15, 100, 5, 90, 1 }, GetState.GetUnitParam (true, 1, 2, 10, true, 0));

		PlayerPrefs.SetInt ("UnitItem0_0", 1);
		PlayerPrefs.SetInt ("UnitItem0_1", 5);
		Assert.Equal (new[] { 135, 31, 742, 10, 80, 10, 81, 1 }, GetState.GetUnitParam (false, -1, -1, 10, true, 0));
	}

	[Fact]
	public void GoldIsLoadedOnlyWhenSaved ()
	{
		GlobalParam.haveGold = 5;
		// With no HaveGold key, the earlier 5 is kept.
		GetState.GetPlayerStatsu ();
		Assert.Equal (5, GlobalParam.haveGold);
		PlayerPrefs.SetInt ("HaveGold", 1200);
		GetState.GetPlayerStatsu ();
		Assert.Equal (1200, GlobalParam.haveGold);
	}
}
