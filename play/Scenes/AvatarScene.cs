/*
 * Builds the main menu's avatar screen. Each UI object is created and stored in a ChooseAvatar
 * field, and its buttons call ChooseAvatar's handlers. Panels that the flow opens later (the name
 * panel, the logged-in panel, the reward cards and the begin and share buttons) start inactive, as
 * do the name-taken note and the tutorial message, so the script starts from the login window.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	/// <summary>The first screen of a new player (the game's first level): ChooseAvatar with the login panel
	/// (Guest, Facebook), the avatar cards, the register and name panels, the load window, the starter pack's
	/// reward cards and frame, the begin button, the Facebook objects and the tutorial message.</summary>
	[Scene("avatar", "MainMenu")]
	public static class AvatarScene
	{
		public static void Build(Host host)
		{
			// Sets the level name that Show prints and that the scripts compare with
			// Values.scenes.
			EngineHost.SetLoadedLevel(Values.scenes[Values.scn_mainMenu]);
			Make.Camera();
			Make.Audio(false);
			var canvas = Rect(Make.Add<Canvas>("Canvas").gameObject);
			var ca = Make.Add<ChooseAvatar>("ChooseAvatar");

			ca.openingLoginObject = Rect(Make.Obj("LoginWindow", canvas));
			ca.loginPanel = Make.Add<Image>("LoginPanel", ca.openingLoginObject).gameObject;
			Make.Text("LoginTitle", ca.loginPanel, "Welcome, traveller").color = new Color(0.2f, 0.1f, 0f);
			Labelled("GuestButton", ca.loginPanel, "Guest", ca.OnButtonGuestButton);
			ca.facebookButtons = new[] { Labelled("FacebookButton", ca.loginPanel, "Connect", ca.OnButtonFacebookConnect).gameObject };

			ca.loginPanelBackgroundImage = Make.Add<Image>("AvatarBackground", canvas);
			ca.avatarSelectObject = Make.Obj("AvatarSelect", canvas);
			ca.chooseAvatarText = Make.Text("ChooseAvatarText", ca.avatarSelectObject, "Choose your avatar");
			// Both images start fully transparent, so nothing shows until the script sets a
			// colour.
			ca.loginPanelBackgroundImage.color = ca.chooseAvatarText.color = Color.clear;
			ca.cardsPanelObject = Make.Obj("CardsPanel", ca.avatarSelectObject);
			// Eight avatar cards tagged "Card". img is declared inside the loop, so each listener
			// captures its own card's Image and passes it to OnButtonSelectAvatar.
			for (int i = 0; i < 8; i++)
			{
				var card = Make.Button("Card" + i, ca.cardsPanelObject);
				Rect(card.gameObject).tag = "Card";
				var img = card.GetComponent<Image>();
				img.color = Color.clear;
				card.onClick.AddListener(() => ca.OnButtonSelectAvatar(img));
			}

			ca.registerObject = Make.Obj("RegisterPanel", canvas);
			ca.cardImage = Make.Add<Image>("CardImage", ca.registerObject);
			ca.cardNameText = Make.Text("CardName", ca.registerObject);
			ca.flavorText = Make.Text("FlavorText", ca.registerObject);
			ca.cardSymbolSprite = Make.Add<Image>("CardSymbol", ca.registerObject);
			Labelled("AvatarYesButton", ca.registerObject, "Yes", ca.OnAvatarButtonYes);
			Labelled("AvatarNoButton", ca.registerObject, "No", ca.OnButtonNo);

			ca.nameObject = Make.Obj("NamePanel", canvas);
			Make.Text("NameTitle", ca.nameObject, "Pick a name");
			ca.nameInputField = Make.Add<InputField>("NameInput", ca.nameObject);
			ca.nameYesButton = Labelled("NameYesButton", ca.nameObject, "Yes", ca.OnNameButtonYes);
			// The name-taken note and the whole name panel start hidden until the name step.
			ca.nameTakenObject = Make.Text("NameTaken", ca.nameObject, "That name is taken").gameObject;
			ca.nameTakenObject.SetActive(false);
			ca.nameObject.SetActive(false);

			ca.facebookLoggedIn = Make.Obj("FacebookLoggedIn", canvas);
			Make.Text("WelcomeText", ca.facebookLoggedIn);
			ca.loggedInImage = Make.Add<Image>("LoggedInImage", ca.facebookLoggedIn);
			ca.loggedInImageFrame = Make.Add<Image>("LoggedInImageFrame", ca.facebookLoggedIn);
			ca.loggedInImage.color = ca.loggedInImageFrame.color = Color.clear;
			ca.facebookLoggedIn.SetActive(false);

			ca.rewardFrameImg = Make.Add<Image>("RewardFrame", canvas);
			// Eight reward slots. Each one has a Store_Card whose hidden image shows the dealt
			// card, and the button itself starts hidden.
			ca.rewardCards = new Store_Card[8];
			for (int i = 0; i < ca.rewardCards.Length; i++)
			{
				var b = Make.Button("RewardCard" + i, ca.rewardFrameImg.gameObject);
				Rect(b.gameObject);
				var sc = ca.rewardCards[i] = b.gameObject.AddComponent<Store_Card>();
				sc.cardRewardImage = Make.Add<Image>("CardRewardImage", b.gameObject);
				sc.cardRewardImage.gameObject.SetActive(false);
				b.onClick.AddListener(sc.OnButtonPressCard);
				b.gameObject.SetActive(false);
			}
			var begin = Labelled("BeginButton", canvas, "Begin", ca.OnButtonPressClaim);
			ca.beginButton = begin.gameObject;
			// The begin button has no Text of its own, so this finds its "BeginButtonText" label
			// child.
			ca.claimButtonText = begin.GetComponentInChildren<Text>();
			ca.beginButton.SetActive(false);
			ca.rewardsFacebookButton = Labelled("RewardsFacebookButton", canvas, "Share", ca.OnButtonFBNewAvatar).gameObject;
			ca.rewardsFacebookButton.SetActive(false);
			ca.rewardText = Make.Text("RewardText", ca.rewardFrameImg.gameObject, "Your first card pack").gameObject;

			ca.loadWindow = Make.Add<Image>("LoadWindow", canvas).gameObject;
			Make.Text("LoadText", ca.loadWindow, "Loading...");

			// OkMessage leaves the box inactive until the script opens it.
			var msg = Make.OkMessage("TutorialMessage");
			ca.tutorialMsg = msg;
		}

		/// <summary>
		/// Adds a RectTransform and returns the same object so that calls can be chained.
		/// </summary>
		static GameObject Rect(GameObject go)
		{
			go.AddComponent<RectTransform>();
			return go;
		}

		/// <summary>
		/// A button with a Text child named after it plus "Text", which carries the label.
		/// </summary>
		static Button Labelled(string name, GameObject parent, string label, UnityEngine.Events.UnityAction onClick)
		{
			var b = Make.Button(name, parent, onClick);
			Make.Text(name + "Text", b.gameObject, label);
			return b;
		}
	}
}
