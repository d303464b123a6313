using Parse;

/// <summary>
/// A message shown after a battle; type is a battleMsgType value.
/// </summary>
public class battleMessage {
	public int type;
	public string message;

	public void loadFromServerObject(ParseObject p){
		type = ServerData.GetField(p, "type", 0);
		message = ServerData.GetField(p, "message", string.Empty);
	}
}
