/// <summary>
/// The opponent of the current PvP battle: who was attacked, with which card, and how it ended.
/// </summary>
public class PvpOpponentData {
	public string targetObjectId;
	public string targetName;
	public string targetMetaId;
	public string targetPlayerCardId;
	public int targetLevel;
	public bool isNPC;
	public bool attackerWon;
	public string bragMessage;
}
