/*
 * Drives the chat scene through scripted PlayRun commands and compares what the global panel shows
 * with the "chat" records in ParseStore. The tests cover sending and blank input, closing the
 * dialog, switching tabs, the touch-keyboard path, and a player whose chat is disabled.
 */
using System.Linq;
using System.Reflection;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class ChatTests
	{
		/// <summary>
		/// Reads the message text of each ChatObject under globalChatPanel in hierarchy order, so
		/// it can be compared line for line with stored records.
		/// </summary>
		static string[] Lines()
		{
			return GameObject.Find("globalChatPanel").GetComponentsInChildren<ChatObject>().Select(o => o.messageText.text).ToArray();
		}

		[Fact]
		public void SentMessageShowsAfterTheHistoryAndIsSavedAndClosingGivesBackTheButtons()
		{
			// The second send is two quoted spaces; the later asserts expect it to be neither
			// stored nor shown, since the history still ends with "Hello there".
			var run = new PlayRun("chat").Do("wait 5", "type textInputField Hello there", "press sendButton", "frames 2",
				"type textInputField \"  \"", "press sendButton", "frames 2");
			// Only global-channel records count, ordered by creation time, because the panel shows
			// just that channel.
			var global = ParseStore.All("chat").Where(c => c.Get<string>("channel") == Values.globalChannel).OrderBy(c => c.CreatedAt);
			Assert.Equal(global.Select(c => c.Get<string>("message")), Lines());
			Assert.Equal("Hello there", global.Last().Get<string>("message"));
			var mine = GameObject.Find("globalChatPanel").GetComponentsInChildren<ChatObject>().Last();
			// The last row is the player's own message; the test pins its half-transparent
			// background and the avatar texture width.
			Assert.Equal(0.5f, mine.textBackground.color.a);
			Assert.Equal(92, mine.avatarImage.sprite.texture.width);

			// Closing must destroy the ChatManager, make chatButton interactable again and clear
			// Util.closeDialogCallback.
			run.Do("press closeButton", "frames 1");
			Assert.Null(Object.FindObjectOfType(typeof(ChatManager)));
			Assert.True(GameObject.Find("chatButton").GetComponent<Button>().interactable);
			Assert.Null(Util.closeDialogCallback);
		}

		[Fact]
		public void TheUserCanGoBackToATabLeftForTheGlobalOne()
		{
			// Going season1 → global → season1 must leave only the season1 panel, so returning to
			// a tab rebuilds its panel and drops the global one.
			new PlayRun("chat").Do("wait 5", "press season1Tab", "wait 2", "press globalTab", "wait 2", "press season1Tab", "wait 2");
			Assert.NotNull(GameObject.Find("season1ChatPanel"));
			Assert.Null(GameObject.Find("globalChatPanel"));
		}

		[Fact]
		public void WhatIsTypedOnTheTouchKeyboardIsSentOnce()
		{
			var run = new PlayRun("chat").Do("wait 5");
			var chat = (ChatManager)Object.FindObjectOfType(typeof(ChatManager));
			EngineHost.Run(() => chat.OnTextClicked());
			// The keyboard is private, so it is read by reflection after OnTextClicked opens it;
			// setting text and then done simulates the user finishing on the touch keyboard.
			var keyboard = (TouchScreenKeyboard)typeof(ChatManager).GetField("keyboard", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(chat);
			int saved = ParseStore.All("chat").Count;
			keyboard.text = "Typed on the keyboard";
			keyboard.done = true;
			run.Do("frames 5");
			// Exactly one new record after five frames shows that the done flag sends once and not
			// once per frame.
			Assert.Equal(saved + 1, ParseStore.All("chat").Count);
			Assert.Equal("Typed on the keyboard", ParseStore.All("chat").OrderBy(c => c.CreatedAt).Last().Get<string>("message"));
		}

		[Fact]
		public void DisabledPlayerSeesTheNoticeAndSendsNothing()
		{
			var run = new PlayRun("chat");
			// Chat is turned off before the first "wait", so the scene starts up already disabled.
			ServerData.Instance.my_player.canUseChat = false;
			run.Do("wait 5");
			var field = GameObject.Find("textInputField").GetComponent<InputField>();
			Assert.StartsWith("Your chat has been disabled", field.text);
			Assert.False(field.interactable);
			Assert.False(GameObject.Find("sendButton").GetComponent<Button>().interactable);
			int saved = ParseStore.All("chat").Count, shown = Lines().Length;
			run.Do("type textInputField Hi", "press sendButton", "frames 2");
			Assert.Equal(saved, ParseStore.All("chat").Count);
			Assert.Equal(shown, Lines().Length);
		}
	}
}
