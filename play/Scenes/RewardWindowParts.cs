using System;
using UnityEngine;

namespace Play
{
	/// <summary>The reward window: RewardsPF with its card, texts, stars and sprite buttons, its tutorial message
	/// and arrow, the card detail (GetCard) its card opens and the "levelUp" show, built once as the prefab
	/// "Prefabs/RewardWindow" that the collections and home screens load and the rounds (match3, hidden) hold a
	/// copy of; and the prefabs RewardsPF loads. A round scene builds its own "backBtn".</summary>
	public static class RewardWindowParts
	{
		/// <summary>Registers the reward window and the prefabs it loads.</summary>
		public static void Prefab()
		{
			Prefabs();
			Make.Prefab("Prefabs/RewardWindow", Window);
		}

		/// <summary>A round's reward window, closed until RewardsPF.init.</summary>
		public static RewardsPF Build()
		{
			Prefab();
			var o = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/RewardWindow"));
			o.name = "rewardWindow";
			o.SetActive(false);
			return o.GetComponent<RewardsPF>();
		}

		static void Window(GameObject o)
		{
			o.AddComponent<SpriteRenderer>();
			var w = o.AddComponent<RewardsPF>();
			var taps = o.AddComponent<RewardWindowTaps>();
			taps.window = w;
			var levelUp = Make.Add<LevelUp>("levelUp", o);
			levelUp.glare = Make.Add<SpriteRenderer>("glare", levelUp.gameObject);
			levelUp.levelText = Make.TextMesh("levelText", levelUp.gameObject);

			w.bragMessage = "I just won a new card!";
			w.rewardCard = Make.Add<SpriteRenderer>("rewardCard", o).gameObject.AddComponent<CardObj>();
			w.cardParticlesTop = Particles(Make.Obj("particlesTop", o));
			w.cardParticleBottom = Particles(Make.Obj("particlesBottom", o));
			w.windowSilver = Make.Obj("windowSilver", o, 2, 0).transform;
			w.silverAmt = Make.TextMesh("silverAmt", w.windowSilver.gameObject);
			w.windowGold = Make.Obj("windowGold", o, -2, 0).transform;
			w.goldAmt = Make.TextMesh("goldAmt", w.windowGold.gameObject);
			w.congratsText = Make.TextMesh("congratsText", o, 0, 1);
			w.cardGlare = Make.Add<SpriteRenderer>("cardGlare", o);
			w.replayBtn = Make.Sprite("replayBtn", o, -1, -1).gameObject;	// RewardsPF raycasts for its tag
			w.replayBtn.tag = "replay";
			w.nextButton = Button2D("nextButton", o, 1, -2, w.CloseRewardsWindow);
			w.speedUpButton = Button2D("speedUpButton", o, 0, -2, null);
			Make.TextMesh("speedUpText", w.speedUpButton);
			w.myCardButton = Button2D("myCardButton", o, -2, -2, taps.MyCards);
			w.myCardButton.AddComponent<RewardMyCardButton>();
			w.bMessageButton = Button2D("bMessageButton", o, 2, -2, null);
			w.facebookButton = Button2D("facebookButton", o, -3, -2, null);
			w.twitterButton = Button2D("twitterButton", o, 3, -2, taps.Brag);
			w.twitterButton.AddComponent<TwitterUtil>();
			var stars = Make.Obj("stars", o, 0, 1.5f);
			w.starObjs = new GameObject[3];
			for (int i = 0; i < 3; i++) w.starObjs[i] = Make.Add<SpriteRenderer>("star" + i, stars).gameObject;
			w.tutorialArrow = Make.Add<arrowBounce>("rewardArrow", o);
			w.tutorialArrow.gameObject.AddComponent<SpriteRenderer>();
			w.tutorialArrow.gameObject.SetActive(false);
			w.genericMessage = Message(Make.Obj("rewardMessage", o));
			w.genericMessage.gameObject.SetActive(false);

			// the card detail the reward card opens: its tutorial arrow and its close button
			taps.detail = Make.Add<GetCard>("cardDetail", o).gameObject;
			taps.detail.GetComponent<GetCard>().tutorialArrow = Make.Add<SpriteRenderer>("detailArrow", taps.detail, 3, 2).gameObject;
			taps.detail.GetComponent<GetCard>().tutorialArrow.SetActive(false);
			taps.close = Make.Add<BackupCloseButton>("closeDetail", taps.detail, 3, 3);
			Tap(taps.close.gameObject, taps.CloseDetail);
			taps.detail.SetActive(false);
			// the card's tap area, on once the card has appeared (artifact cards replace the card object)
			w.cardObjCollider = Tap(Make.Obj("cardTap", o), taps.OpenDetail);
			w.cardObjCollider.enabled = false;
		}

		static void Prefabs()
		{
			Make.Prefab("Prefabs/artifactCardObj", o => o.AddComponent<SpriteRenderer>().gameObject.AddComponent<CardObj>());
			Make.Prefab("Prefabs/ParticleSmokeReward", o => Particles(o));
			Make.Prefab("Prefabs/StartingPointForCardSpread", o => { o.AddComponent<TextMesh>(); o.AddComponent<CardSpread>(); });
			Make.Prefab("Prefabs/Utilities/GenericMessage", o => Message(o));
			Make.Prefab("Prefabs/TopBar/TopBar_Canvas", o => StoreScene.TopBar(o));
		}

		/// <summary>A particle effect with its renderer and sorting fix.</summary>
		public static ParticleSortingFix Particles(GameObject o)
		{
			o.AddComponent<ParticleSystem>();
			o.AddComponent<Renderer>();
			return o.AddComponent<ParticleSortingFix>();
		}

		/// <summary>A message box with its text and OK button, every part with a renderer (RewardsPF sets their layers).</summary>
		static GenericMsgScr Message(GameObject o)
		{
			o.AddComponent<SpriteRenderer>();
			var msg = o.AddComponent<GenericMsgScr>();
			msg.msgText = Make.TextMesh("msgText", o);
			msg.msgText.gameObject.AddComponent<Renderer>();
			msg.okButton = Make.Sprite("okButton", o, 0, -0.8f).gameObject;
			msg.okText = Make.TextMesh("okText", msg.okButton);
			msg.okText.gameObject.AddComponent<Renderer>();
			return msg;
		}

		static GameObject Button2D(string name, GameObject parent, float x, float y, Action onTap)
		{
			var b = Make.Add<SpriteRenderer>(name, parent, x, y).gameObject;
			if (onTap == null) b.AddComponent<BoxCollider2D>();
			else Tap(b, onTap);
			return b;
		}

		static BoxCollider2D Tap(GameObject o, Action onTap)
		{
			o.AddComponent<Tap2D>().onTap = onTap;
			return o.AddComponent<BoxCollider2D>();
		}
	}

	/// <summary>Host side only: what the reward window's sprite buttons and card do in the scene, as methods of the
	/// window so that a copy of it calls its own parts.</summary>
	public class RewardWindowTaps : MonoBehaviour
	{
		public RewardsPF window;
		public GameObject detail;
		public BackupCloseButton close;

		public void OpenDetail()
		{
			detail.SetActive(true);
			if (!ServerData.Instance.my_player.questTutDone) window.ShowOpenCardDetail();
		}

		public void CloseDetail()
		{
			close.Close();
			if (!ServerData.Instance.my_player.questTutDone) window.ShowTapOnMyCard();
		}

		public void MyCards() { Util.loadScene(Values.scenes[Values.scn_deckBuilder]); }

		public void Brag() { TwitterUtil.PostImageToTwitter(window.rewardCard.GetComponent<SpriteRenderer>().sprite, window.bragMessage); }
	}

	/// <summary>Host side only: what a sprite button's script does in the scene: a touch that ends inside
	/// the object's BoxCollider2D, while it is on, calls onTap.</summary>
	public class Tap2D : MonoBehaviour
	{
		public Action onTap;

		void Update()
		{
			var box = GetComponent<BoxCollider2D>();
			if (!box.enabled || Input.touchCount == 0 || Input.GetTouch(0).phase != TouchPhase.Ended) return;
			Vector3 p = Camera.main.ScreenToWorldPoint(Input.mousePosition), s = Vector3.Scale(box.size, transform.lossyScale);
			if (Math.Abs(p.x - transform.position.x) <= s.x / 2 && Math.Abs(p.y - transform.position.y) <= s.y / 2) onTap();
		}
	}
}
