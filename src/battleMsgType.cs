/// <summary>
/// Kind of battle message (battleMessage.type).
/// </summary>
public enum battleMsgType {
	wonAgainstUser
}
