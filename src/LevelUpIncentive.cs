/// <summary>
/// Reward for reaching one of the special levels listed in Values.levelUpIncentives; it replaces
/// Values.levelUpGoldReward.
/// </summary>
public class LevelUpIncentive {
	public int levelUpGold;
}
