/// <summary>
/// Runs a tabbed chat window with three channels: global, season 1 and season 2. Init empties the
/// panels and starts InitChat, which waits for ServerData's chat connection and then opens a tab
/// through SwitchTab. SwitchTab points the send target (currentChannel) and the scroll view at one
/// panel. It fills that panel from ServerData's cached or fetched history and subscribes to the
/// channel when needed. Messages typed in the field or on the touch keyboard go through SendMessage
/// to the current channel, and CreateChatObject keeps each panel near Values.chatLimit rows.
/// </summary>
public class ChatManager : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Shared across instances; SwitchTab skips the server history fetch for a channel while its
    /// flag is true, but still draws whatever history is already cached.
    /// </summary>
    public static bool gotGlobalChatHistory = false;
    public static bool gotSeason1ChatHistory;

    public static bool gotSeason2ChatHistory;

    /// <summary>
    /// Tab numbers double as indexes into tabButton, with globalTab defaulting to 0, so the list
    /// must hold the global, season 1 and season 2 buttons in that order.
    /// </summary>
    private int season1Tab = 1;

    private int season2Tab = 2;

    public UnityEngine.GameObject globalChatPanel;

    public UnityEngine.GameObject season1ChatPanel;

    public UnityEngine.GameObject season2ChatPanel;

    public UnityEngine.UI.InputField textInputField;

    public UnityEngine.UI.Button sendButton;

    public UnityEngine.UI.ScrollRect mainScrollRect;

    public UnityEngine.UI.Text globalInitialMessage;

    public UnityEngine.UI.Text season1InitialMessage;

    public UnityEngine.UI.Text season2InitialMessage;

    public System.Collections.Generic.List<UnityEngine.UI.Button> tabButton;

    public UnityEngine.Sprite activeTabSprite;

    public UnityEngine.Sprite inactiveTabSprite;

    private string currentChannel;

    private UnityEngine.RectTransform chatRect;

    private UnityEngine.TouchScreenKeyboard keyboard;

    private int globalTab;

    /// <summary>
    /// Seconds InitChat waits for an existing connection before starting one itself; it is counted
    /// down but never refilled here.
    /// </summary>
    private float timer = 4f;

    private bool switchedChannel;

    /// <summary>
    /// Guards InitChat so InitPhotonChat is called at most once per component.
    /// </summary>
    private bool initChat;

    private GameSound sounds;

    /// <summary>
    /// False while MoveChatPanel is sliding the panel in, true once it reaches its resting place.
    /// </summary>
    public bool doneMovingChat;

    /// <summary>
    /// Panels are cleared before InitChat runs so SwitchTab sees the one-child state that triggers
    /// history loading.
    /// </summary>
    public void Init(int tab = 0)
    {
        base.gameObject.SetActive(true);
        this.ClearPanel(this.globalChatPanel);
        this.ClearPanel(this.season1ChatPanel);
        this.ClearPanel(this.season2ChatPanel);
        Util.AddCloseDialogToBackButton(this.CloseChatPanel);
        base.StartCoroutine(this.InitChat(tab));
    }

    /// <summary>
    /// Locks the input while connecting. If no connection appears within 4 seconds, it starts the
    /// chat connection itself and keeps waiting frame by frame.
    /// </summary>
    private System.Collections.IEnumerator InitChat(int tab = 0)
    {
        this.sendButton.interactable = false;
        this.textInputField.interactable = false;
        this.textInputField.text = "Connecting...";
        while (!ServerData.Instance.chatConnected)
        {
            this.timer -= UnityEngine.Time.deltaTime;
            if (this.timer < 0f && !this.initChat)
            {
                ServerData.Instance.InitPhotonChat();
                this.initChat = true;
            }

            yield return null;
        }

        // SwitchTab runs as its own coroutine, so the input is re-enabled before the history for
        // that tab has finished loading.
        base.StartCoroutine(this.SwitchTab(tab));
        this.switchedChannel = false;
        this.sendButton.interactable = true;
        this.textInputField.interactable = true;
        this.textInputField.text = string.Empty;
        // Overrides the enabling just above: players without chat rights get a disabled field
        // showing the notice text instead.
        this.sendButton.interactable = ServerData.Instance.my_player.canUseChat;
        if (!this.sendButton.interactable)
        {
            this.textInputField.text = "Your chat has been disabled. Please contact our customer service";
            this.textInputField.interactable = false;
        }
    }

    private void Start()
    {
        this.chatRect = this.GetComponent<UnityEngine.RectTransform>();
        // Starts the panel 600 units below its final place; MoveChatPanel later slides it up to
        // zero.
        this.GetComponent<UnityEngine.RectTransform>().offsetMax = new UnityEngine.Vector2(0f, -600f);
        this.GetComponent<UnityEngine.RectTransform>().offsetMin = new UnityEngine.Vector2(0f, -600f);
        this.globalInitialMessage.text = Values.globalInitialMessage;
        this.season1InitialMessage.text = Values.season1InitialMessage;
        this.season2InitialMessage.text = Values.season2InitialMessage;
        // Tab labels get a smaller maximum font size only in the episode-selection scene.
        if (UnityEngine.Application.loadedLevelName == Values.scenes[Values.scn_epiSelection])
        {
            foreach (UnityEngine.UI.Button button in this.tabButton)
            {
                button.GetComponentInChildren<UnityEngine.UI.Text>().resizeTextMaxSize = 35;
            }
        }

        if (UnityEngine.GameObject.Find("soundObj") != null)
        {
            this.sounds = UnityEngine.GameObject.Find("soundObj").GetComponent<GameSound>();
        }
    }

    private void Update()
    {
        // Polls the touch keyboard opened by OnTextClicked; clearing it afterwards makes each
        // finished entry send only once.
        if (this.keyboard != null && !this.keyboard.wasCanceled && this.keyboard.done)
        {
            this.textInputField.text = this.keyboard.text;
            this.SendMessage();
            this.keyboard = null;
        }
    }

    public System.Collections.IEnumerator MoveChatPanel()
    {
        this.chatRect = this.GetComponent<UnityEngine.RectTransform>();
        this.doneMovingChat = false;
        // MoveTowards lands exactly on zero, so the exact comparison ends the loop; at 1000 units
        // per second the 600-unit offset from Start takes about 0.6 seconds.
        while (this.chatRect.offsetMax.y != 0f)
        {
            this.chatRect.offsetMax = UnityEngine.Vector2.MoveTowards(this.chatRect.offsetMax, UnityEngine.Vector2.zero, 1000f * UnityEngine.Time.deltaTime);
            this.chatRect.offsetMin = UnityEngine.Vector2.MoveTowards(this.chatRect.offsetMin, UnityEngine.Vector2.zero, 1000f * UnityEngine.Time.deltaTime);
            yield return null;
        }

        this.doneMovingChat = true;
        yield break;
    }

    public void CloseChatPanel()
    {
        if (sounds)
        {
            sounds.PlayButtonSound();
        }
        // After removing the window, this restores the back button handler and re-enables the chat
        // button that opened it.
        UnityEngine.Object.Destroy(base.gameObject);
        Util.ResetPhysicalBackButton();
        ChatButton chatButton = UnityEngine.Object.FindObjectOfType(typeof(ChatButton)) as ChatButton;
        if (chatButton)
        {
            chatButton.GetComponent<UnityEngine.UI.Button>().interactable = true;
        }

        // In the episode-selection scene the canvas render mode and the back and arrow colliders
        // are also switched back on.
        if (UnityEngine.Application.loadedLevelName == Values.scenes[Values.scn_epiSelection] && chatButton)
        {
            if (chatButton.mainCanvas)
            {
                chatButton.mainCanvas.renderMode = UnityEngine.RenderMode.ScreenSpaceCamera;
            }

            if (chatButton.backButton)
            {
                chatButton.backButton.GetComponent<UnityEngine.BoxCollider2D>().enabled = true;
            }

            if (chatButton.arrowLeft)
            {
                chatButton.arrowLeft.GetComponent<UnityEngine.BoxCollider>().enabled = true;
            }

            if (chatButton.arrowRight)
            {
                chatButton.arrowRight.GetComponent<UnityEngine.BoxCollider>().enabled = true;
            }
        }
    }

    public void ClearPanel(UnityEngine.GameObject panel)
    {
        // Below the limit, the child named InitialMessage is kept and the rest destroyed. At or
        // above it, every child goes, including that message.
        if (panel.transform.childCount < Values.chatLimit)
        {
            foreach (UnityEngine.Transform child in panel.transform)
            {
                if (child.name != "InitialMessage")
                {
                    UnityEngine.Object.Destroy(child.gameObject);
                }
            }
        }
        else
        {
            foreach (UnityEngine.Transform child in panel.transform)
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }
    }

    public void SendMessage()
    {
        string text = this.textInputField.text.Trim();
        // Blank or whitespace-only input and players without chat rights send nothing, and in that
        // case the field keeps its text.
        if (!string.IsNullOrEmpty(text) && ServerData.Instance.my_player.canUseChat)
        {
            if (UnityEngine.GameObject.Find("soundObj") != null)
            {
                this.sounds = UnityEngine.GameObject.Find("soundObj").GetComponent<GameSound>();
            }

            // The untrimmed field text is what gets published and saved; the trimmed copy only
            // decides whether to send.
            ServerData.Instance.chatClient.PublishMessage(this.currentChannel, this.textInputField.text);
            if (Values.enableSaveChatToServer)
            {
                ServerData.Instance.SaveChatToServer(this.textInputField.text, this.currentChannel);
            }

            this.textInputField.text = string.Empty;
        }
    }

    public void CreateChatObject(UnityEngine.Transform parent, string username, string avatarID, string message)
    {
        // Once a panel holds more than chatLimit children, the oldest row (sibling index 0) is
        // removed before each new one is added.
        if (parent.childCount > Values.chatLimit)
        {
            UnityEngine.Object.Destroy(parent.GetChild(0).gameObject);
        }

        UnityEngine.GameObject chatObj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/Chat/Chat Object")) as UnityEngine.GameObject;
        ChatObject chatObject = chatObj.GetComponent<ChatObject>();
        // Passing false keeps the prefab's local layout values instead of preserving its world
        // position under the new parent.
        chatObj.transform.SetParent(parent, false);
        chatObject.Init(username, avatarID, message);
    }

    public void SendChatMessage()
    {
        // Wired to the field's submit: an edit cancelled by the user does not send.
        if (!this.textInputField.wasCanceled)
        {
            this.SendMessage();
        }
    }

    public void OnTextClicked()
    {
        // Opens the native keyboard with its input line visible; Update reads the result once it
        // is done.
        UnityEngine.TouchScreenKeyboard.hideInput = false;
        this.keyboard = UnityEngine.TouchScreenKeyboard.Open(string.Empty);
    }

    public System.Collections.IEnumerator SwitchTab(int tab)
    {
        if (tab == this.globalTab)
        {
            this.currentChannel = Values.globalChannel;
            this.HighlightTab(this.globalTab);
            this.UnHighlightTab(this.season1Tab);
            this.UnHighlightTab(this.season2Tab);
            this.globalChatPanel.SetActive(true);
            this.season1ChatPanel.SetActive(false);
            this.season2ChatPanel.SetActive(false);
            this.mainScrollRect.content = this.globalChatPanel.GetComponent<UnityEngine.RectTransform>();
            // History is drawn only when the panel has a single child, the InitialMessage row
            // ClearPanel can leave, so revisiting a filled tab adds no duplicates.
            if (this.globalChatPanel.transform.childCount == 1)
            {
                if (Values.enableSaveChatToServer && ServerData.Instance.chatConnected)
                {
                    if (!gotGlobalChatHistory)
                    {
                        // A fetch happens only when the cache is empty, so the request size is
                        // chatLimit minus 0; with a limit of 50 that asks for 50. The coroutine
                        // then yields each frame until ServerData reports the fetch done.
                        if (ServerData.Instance.globalChatHistory.Count <= 0)
                        {
                            ServerData.Instance.GetChatHistory(Values.globalChannel, Values.chatLimit - ServerData.Instance.globalChatHistory.Count);
                            while (!ServerData.Instance.doneGettingChatHistory)
                            {
                                yield return null;
                            }
                            UnityEngine.Debug.Log(ServerData.Instance.globalChatHistory.Count);
                        }
                    }
                }

                // Draws every cached entry, whether it was just fetched or already loaded; with
                // history saving off this may be an empty list.
                foreach (ChatClass chat in ServerData.Instance.globalChatHistory)
                {
                    this.CreateChatObject(this.globalChatPanel.transform, chat.username, chat.avatarObjectId, chat.message);
                }
            }
        }
        else if (tab == this.season1Tab)
        {
            this.currentChannel = Values.season1Channel;
            this.UnHighlightTab(this.globalTab);
            this.HighlightTab(this.season1Tab);
            this.UnHighlightTab(this.season2Tab);
            this.globalChatPanel.SetActive(false);
            this.season1ChatPanel.SetActive(true);
            this.season2ChatPanel.SetActive(false);
            this.mainScrollRect.content = this.season1ChatPanel.GetComponent<UnityEngine.RectTransform>();
            if (this.season1ChatPanel.transform.childCount == 1)
            {
                if (Values.enableSaveChatToServer && ServerData.Instance.chatConnected)
                {
                    if (!gotSeason1ChatHistory)
                    {
                        if (ServerData.Instance.season1ChatHistory.Count <= 0)
                        {
                            ServerData.Instance.GetChatHistory(Values.season1Channel, Values.chatLimit - ServerData.Instance.season1ChatHistory.Count);
                            while (!ServerData.Instance.doneGettingChatHistory)
                            {
                                yield return null;
                            }
                            UnityEngine.Debug.Log(ServerData.Instance.season1ChatHistory.Count);
                        }
                    }
                }

                foreach (ChatClass chat in ServerData.Instance.season1ChatHistory)
                {
                    this.CreateChatObject(this.season1ChatPanel.transform, chat.username, chat.avatarObjectId, chat.message);
                }
            }
        }
        else if (tab == this.season2Tab)
        {
            this.currentChannel = Values.season2Channel;
            this.UnHighlightTab(this.globalTab);
            this.UnHighlightTab(this.season1Tab);
            this.HighlightTab(this.season2Tab);
            this.globalChatPanel.SetActive(false);
            this.season1ChatPanel.SetActive(false);
            this.season2ChatPanel.SetActive(true);
            this.mainScrollRect.content = this.season2ChatPanel.GetComponent<UnityEngine.RectTransform>();
            if (this.season2ChatPanel.transform.childCount == 1)
            {
                if (Values.enableSaveChatToServer && ServerData.Instance.chatConnected)
                {
                    if (!gotSeason2ChatHistory)
                    {
                        if (ServerData.Instance.season2ChatHistory.Count <= 0)
                        {
                            ServerData.Instance.GetChatHistory(Values.season2Channel, Values.chatLimit - ServerData.Instance.season2ChatHistory.Count);
                            while (!ServerData.Instance.doneGettingChatHistory)
                            {
                                yield return null;
                            }
                        }
                    }
                }

                foreach (ChatClass chat in ServerData.Instance.season2ChatHistory)
                {
                    this.CreateChatObject(this.season2ChatPanel.transform, chat.username, chat.avatarObjectId, chat.message);
                }
            }
        }

        // Subscribes only if the current channel is missing from the player's subscribed list,
        // passing chatLimit as the second argument.
        bool canSubscribed = true;
        foreach (string channel in ServerData.Instance.my_player.chatSubscribedChannels)
        {
            if (channel == this.currentChannel)
            {
                canSubscribed = false;
            }
        }

        if (canSubscribed)
        {
            ServerData.Instance.chatClient.Subscribe(new string[] { this.currentChannel }, Values.chatLimit);
        }
    }

    public void HighlightTab(int tab)
    {
        // The selected tab gets the active sprite and red label and is made non-clickable so it
        // cannot be re-selected; UnHighlightTab reverses all three.
        this.tabButton[tab].gameObject.GetComponent<UnityEngine.UI.Image>().sprite = this.activeTabSprite;
        this.tabButton[tab].gameObject.GetComponentInChildren<UnityEngine.UI.Text>().color = UnityEngine.Color.red;
        this.tabButton[tab].interactable = false;
    }

    public void UnHighlightTab(int tab)
    {
        this.tabButton[tab].gameObject.GetComponent<UnityEngine.UI.Image>().sprite = this.inactiveTabSprite;
        this.tabButton[tab].gameObject.GetComponentInChildren<UnityEngine.UI.Text>().color = UnityEngine.Color.white;
        this.tabButton[tab].interactable = true;
    }

    public System.Collections.IEnumerator ShowChatReconnecting()
    {
        if (this.sendButton != null)
        {
            this.sendButton.interactable = false;
        }

        if (this.textInputField != null)
        {
            this.textInputField.interactable = false;
            this.textInputField.text = "Chat Reconnecting...";
        }

        // Re-enables the input only after the connection is back; each field is null-checked in
        // case the window's controls were already removed.
        while (!ServerData.Instance.chatConnected)
        {
            yield return null;
        }

        this.EnableChatInputField();
        yield break;
    }

    public void EnableChatInputField()
    {
        if (this.sendButton != null)
        {
            this.sendButton.interactable = true;
        }

        if (this.textInputField != null)
        {
            this.textInputField.interactable = true;
            this.textInputField.text = string.Empty;
        }
    }

    /// <summary>
    /// Button handlers; each starts SwitchTab as a coroutine because switching may wait on a
    /// history fetch.
    /// </summary>
    public void Season1Tab()
    {
        base.StartCoroutine(this.SwitchTab(this.season1Tab));
    }

    public void Season2Tab()
    {
        base.StartCoroutine(this.SwitchTab(this.season2Tab));
    }

    public void GlobalTab()
    {
        base.StartCoroutine(this.SwitchTab(this.globalTab));
    }
}
