/// <summary>
/// Actions a UI click can raise. The two enums after it give panel slide directions and shop
/// actions.
/// </summary>
public enum UIEvent
{
    Default, Ability, Tactic, UnitSelect, FastFoward, Option, SellUnit, UpgradeUnit, BuyUnit,
    LevelCompleted, LevelFailed, Log, LoadNextLevel, ReturnToMenu, LevelSelect, Shop, Help, IAP,
    CreditShop, CrystalShop, PreShopSelect, Volume
}

public enum UITransitionDirection { Default, Up, Down, Left, Right }

public enum UIShopEvent { BuyUnit, SelectUnit, ViewUnit, UnlockUnit }
