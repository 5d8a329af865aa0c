/// <summary>
/// Button offering an in-app unlock for a fighter class group; it decides its visibility after base
/// Init. Only SS_FEMALE, TH_FEMALE, TH_DUMB, DW_MALE and SP_FEMALE can show it. It is hidden once
/// its own group is unlocked. Otherwise it is shown only if the paired group is unlocked: SS_MALE,
/// TH_MALE, DW_FEMALE or SP_MALE.
/// </summary>
public class UnlockNewClassByInAppButton : GladiatorHeroesShopItemButton
{
	private FighterTypeUnlockSO fighterUnlockTable;

	private FighterTypeUnlockSO.UnlockGroupSerializableContent unlockGroup;

	public void Init(FighterTypeUnlockSO _fighterUnlockTable, FighterTypeUnlockSO.UnlockGroupSerializableContent _unlockGroupContent)
	{
		base.Init();
		bool flag = false;
		fighterUnlockTable = _fighterUnlockTable;
		unlockGroup = _unlockGroupContent;
		switch (unlockGroup.unlockGroup)
		{
		case FighterTypeUnlockSO.UnlockGroup.SS_FEMALE:
		case FighterTypeUnlockSO.UnlockGroup.TH_FEMALE:
		case FighterTypeUnlockSO.UnlockGroup.TH_DUMB:
		case FighterTypeUnlockSO.UnlockGroup.DW_MALE:
		case FighterTypeUnlockSO.UnlockGroup.SP_FEMALE:
			flag = true;
			break;
		}
		if (!flag)
		{
			base.gameObject.SetActive(false);
		}
		else if (IsTypeUnlock(unlockGroup.unlockGroup))
		{
			base.gameObject.SetActive(false);
		}
		else
		{
			base.gameObject.SetActive(IsOpossiteTypeUnlock());
		}
	}

	private bool IsTypeUnlock(FighterTypeUnlockSO.UnlockGroup _type)
	{
		int hqLevel = GameFSM.gameData.GetHqLevel();
		int num = fighterUnlockTable.RequiredHqLevel(_type);
		bool flag = fighterUnlockTable.IsUnlockByInApp(_type);
		// A group counts as unlocked when the HQ level reaches the requirement. Otherwise it
		// depends on the in-app flag, e.g. required 5 and HQ 4 returns IsUnlockByInApp.
		return (num <= hqLevel) ? true : flag;
	}

	private bool IsOpossiteTypeUnlock()
	{
		bool result = false;
		// Any group without a pairing returns false, hiding the button.
		switch (unlockGroup.unlockGroup)
		{
		case FighterTypeUnlockSO.UnlockGroup.SS_FEMALE:
			result = IsTypeUnlock(FighterTypeUnlockSO.UnlockGroup.SS_MALE);
			break;
		case FighterTypeUnlockSO.UnlockGroup.TH_DUMB:
		case FighterTypeUnlockSO.UnlockGroup.TH_FEMALE:
			result = IsTypeUnlock(FighterTypeUnlockSO.UnlockGroup.TH_MALE);
			break;
		case FighterTypeUnlockSO.UnlockGroup.DW_MALE:
			result = IsTypeUnlock(FighterTypeUnlockSO.UnlockGroup.DW_FEMALE);
			break;
		case FighterTypeUnlockSO.UnlockGroup.SP_FEMALE:
			result = IsTypeUnlock(FighterTypeUnlockSO.UnlockGroup.SP_MALE);
			break;
		}
		return result;
	}
}
