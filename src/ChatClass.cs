/*
 * Plain data holder for one chat entry: username, avatar id, message text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatClass {
    public string username;
    public string avatarObjectId;
    public string message;
}
