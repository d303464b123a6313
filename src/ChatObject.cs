/// <summary>
/// Fills one chat row with a name, a message and an avatar, and dims the background of the local
/// player's own messages. When the avatar id is known in ServerData's card metadata, it asks that
/// card to load its image into the row. A coroutine hosted on the ChatManager then waits for the
/// real image, copies it into a new 92 by 128 texture owned by this row, and shows that copy.
/// OnDestroy frees the copied texture and sprite.
/// </summary>
public class ChatObject : UnityEngine.MonoBehaviour
{
    public UnityEngine.UI.Image avatarImage;

    public UnityEngine.UI.Text usernameText;

    public UnityEngine.UI.Text messageText;

    public UnityEngine.UI.Image textBackground;

    private CardMeta cardMeta;

    private UnityEngine.Sprite avatarSprite;

    public void Init(string username, string avatarID, string message)
    {
        this.usernameText.text = username;
        // Unknown avatar ids leave the prefab's default image and start no loading.
        if (ServerData.Instance.cardsMetaList.ContainsKey(avatarID))
        {
            this.cardMeta = ServerData.Instance.cardsMetaList[avatarID];
            this.cardMeta.loadImageToSprite(null, this.avatarImage);
            ChatManager chatManager = UnityEngine.Object.FindObjectOfType(typeof(ChatManager)) as ChatManager;
            // The coroutine runs on the ChatManager rather than this row, so LoadImage checks for
            // its own destruction each frame.
            chatManager.StartCoroutine(this.LoadImage());
        }

        // Rows whose sender name matches the local player get a half-transparent white background.
        if (username == ServerData.Instance.my_player.username)
        {
            this.textBackground.color = new UnityEngine.Color(1f, 1f, 1f, 0.5f);
        }

        this.messageText.text = message;
    }

    private System.Collections.IEnumerator LoadImage()
    {
        // Waits while the placeholder sprite named backcard is still shown, stopping early if the
        // row is destroyed in the meantime.
        while (this.avatarImage.sprite.name == "backcard")
        {
            yield return null;
            if (this == null)
            {
                yield break;
            }
        }

        // Clears the card's first cached sprite slot so the row's own copy is the one kept.
        this.cardMeta.sprites[0] = null;
        UnityEngine.Texture2D currentTex = this.avatarImage.sprite.texture;
        // RGB24 drops alpha, and GetPixels requires the source texture to be readable; the copy is
        // then scaled to 92 by 128 pixels.
        UnityEngine.Texture2D newTexture = new UnityEngine.Texture2D(currentTex.width, currentTex.height, UnityEngine.TextureFormat.RGB24, false);
        newTexture.SetPixels(currentTex.GetPixels());
        TextureScale.Bilinear(newTexture, 92, 128);
        UnityEngine.Rect r = new UnityEngine.Rect(0f, 0f, newTexture.width, newTexture.height);
        UnityEngine.Sprite mysprite = UnityEngine.Sprite.Create(newTexture, r, new UnityEngine.Vector2(0.5f, 0.5f), 100f);
        this.avatarImage.sprite = mysprite;
        this.avatarSprite = mysprite;
        yield break;
    }

    /// <summary>
    /// Runtime-created textures and sprites are not freed with the row automatically, so both are
    /// destroyed here along with clearing the card's sprite slot.
    /// </summary>
    private void OnDestroy()
    {
        if (this.cardMeta != null)
        {
            this.cardMeta.sprites[0] = null;
        }

        if (this.avatarSprite != null)
        {
            UnityEngine.Object.Destroy(this.avatarSprite.texture);
            UnityEngine.Object.Destroy(this.avatarSprite);
        }
    }
}
