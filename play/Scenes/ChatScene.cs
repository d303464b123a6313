/*
 * Builds a canvas with a chat button and registers the chat panel and chat line prefabs. It then
 * opens the chat by calling the button's handler inside EngineHost.Run. The prefabs are registered
 * before that call because the button's code loads the panel from them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	/// <summary>A screen with the chat button; the chat panel and the chat line are prefabs its code loads.
	/// The host opens the chat as a press of the chat button does.</summary>
	[Scene("chat")]
	public static class ChatScene
	{
		public static void Build(Host host)
		{
			Make.Audio(false);
			var canvas = Make.Add<Canvas>("Canvas");
			canvas.gameObject.AddComponent<RectTransform>();
			var chatButton = Make.Button("chatButton", canvas.gameObject).gameObject.AddComponent<ChatButton>();
			chatButton.mainCanvas = canvas;
			chatButton.GetComponent<Button>().onClick.AddListener(chatButton.OnButtonPressChat);

			Make.Prefab("Prefabs/Chat/Chat Panel", BuildPanel);
			Make.Prefab("Prefabs/Chat/Chat Object", root =>
			{
				root.AddComponent<RectTransform>();
				var o = root.AddComponent<ChatObject>();
				o.avatarImage = Make.Add<Image>("avatar", root);
				o.avatarImage.sprite = Resources.Load<Sprite>("backcard");
				o.usernameText = Make.Text("username", root);
				o.messageText = Make.Text("message", root);
				o.textBackground = Make.Add<Image>("background", root);
			});
			EngineHost.Run(() => chatButton.OnButtonPressChat());
		}

		static void BuildPanel(GameObject root)
		{
			// Anchors at 0 and 1 with a zero size delta make the panel fill its parent canvas.
			var rt = root.AddComponent<RectTransform>();
			rt.anchorMin = Vector2.zero;
			rt.anchorMax = Vector2.one;
			rt.sizeDelta = Vector2.zero;
			var chat = root.AddComponent<ChatManager>();
			// Each channel gets its own panel and "InitialMessage" text, written straight into the
			// manager's fields through out.
			chat.globalChatPanel = Channel(root, "globalChatPanel", out chat.globalInitialMessage);
			chat.season1ChatPanel = Channel(root, "season1ChatPanel", out chat.season1InitialMessage);
			chat.season2ChatPanel = Channel(root, "season2ChatPanel", out chat.season2InitialMessage);
			chat.mainScrollRect = Make.Add<ScrollRect>("scrollRect", root);
			chat.textInputField = Make.Add<InputField>("textInputField", root);
			chat.sendButton = Make.Button("sendButton", root, chat.SendChatMessage);
			chat.activeTabSprite = Resources.Load<Sprite>("tabActive");
			chat.inactiveTabSprite = Resources.Load<Sprite>("tabInactive");
			// The tab list is in the order global, season 1, season 2, matching the three channels
			// above.
			chat.tabButton = new System.Collections.Generic.List<Button> {
				Tab(root, "globalTab", chat.GlobalTab), Tab(root, "season1Tab", chat.Season1Tab), Tab(root, "season2Tab", chat.Season2Tab) };
			Make.Button("closeButton", root, chat.CloseChatPanel);
		}

		static GameObject Channel(GameObject root, string name, out Text initial)
		{
			var panel = Make.Obj(name, root);
			panel.AddComponent<RectTransform>();
			initial = Make.Text("InitialMessage", panel);
			return panel;
		}

		static Button Tab(GameObject root, string name, UnityEngine.Events.UnityAction onClick)
		{
			var b = Make.Button(name, root, onClick);
			Make.Text("label", b.gameObject, name);
			return b;
		}
	}
}
