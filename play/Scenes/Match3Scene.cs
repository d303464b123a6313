using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	/// <summary>The match-3 battle: the 6x6 board, the user's card against two opponents, the tutorial's
	/// message box and arrows, the reward window, the power-up menu and the prefabs Match3Mode loads; what the round
	/// finds on start (music, sound, billing and the quest record).</summary>
	[Scene("match3", "Match3")]
	public static class Match3Scene
	{
		public static void Build(Host host)
		{
			EngineHost.SetLoadedLevel(Values.scenes[Values.scn_match3]);
			Make.Camera();
			Prefabs();
			RoundStart();

			var m3 = Make.Add<Match3Mode>("Match3Mode");
			m3.startPos = Make.Obj("startPos", null, -2.25f, 2.25f);
			m3.boardBG = Make.Obj("boardBG");
			m3.userCard = Card(Make.Obj("userCard", null, -4.5f, 0));
			m3.enemyCardSample = new[] { Make.Obj("enemySlot1", null, 6, 2), Make.Obj("enemySlot2", null, 6, -2) };
			m3.enemyNumText = Make.Text("enemyNum", null);
			m3.youWin = Hidden("youWin");
			m3.youLose = Hidden("youLose");
			m3.instructionText = Make.TextMesh("instruction", null, 0, 3.2f);
			m3.instructionText.gameObject.AddComponent<Renderer>();
			m3.noAvatar = Make.TextMesh("noAvatar", null);
			m3.noAvatar.gameObject.SetActive(false);
			m3.comboTextFade = Make.Add<ComboTextFade>("comboText", null, 0, 0.5f);
			m3.comboTextFade.gameObject.AddComponent<TextMesh>();
			m3.backDrop = Make.Obj("backDrop");
			m3.backDrop.SetActive(false);
			m3.powerUpHintDialog = Make.Obj("powerUpHint");
			m3.powerUpHintDialog.SetActive(false);
			m3.powerUpBG = Make.Obj("powerUpBG");
			Make.Add<Image>("bg", m3.powerUpBG).color = new Color(1, 1, 1, .4f);	// the hint flashes it up to full

			// tutorial
			m3.genericMessage = Message("genericMessage", 0, 3.6f);
			m3.yourHealthBG = Make.Add<SpriteRenderer>("yourHealthBG").gameObject;
			Make.Add<SpriteRenderer>("label", m3.yourHealthBG);
			m3.yourHealthBG.SetActive(false);
			m3.opponentHealthBG = Make.Obj("opponentHealthBG");
			m3.opponentHealthBG.SetActive(false);
			m3.arrow = Make.Add<SpriteRenderer>("arrow").gameObject;
			m3.arrow.SetActive(false);
			m3.familyArrow = Make.Add<SpriteRenderer>("familyArrow").gameObject;
			m3.familyArrow.SetActive(false);

			var back = Make.Add<SpriteRenderer>("backBtn", null, -8, 4.4f).gameObject;
			back.AddComponent<BoxCollider2D>();
			back.AddComponent<BackButton>();
			m3.rewardWindow = RewardWindowParts.Build();	// the reward window, "levelUp" and their prefabs

			PowerUpParts.Build(m3);	// the power-up menu, its list window and offer
		}

		/// <summary>What a round finds on start: music, sound and billing kept from the earlier scenes of the game,
		/// and the quest record of the player's sub-location, made as the quest list makes it before it loads a round.</summary>
		public static void RoundStart()
		{
			Make.Audio(true);
			StoreScene.StartBilling();
			EngineHost.Run(() => ServerData.Instance.my_player.saveOrCreatePlayerQuestDataOnStart(ServerData.Instance.getCurSubLocation().questMapObjectId));
		}

		static void Prefabs()
		{
			Make.Prefab("Prefabs/matchObj", o =>
			{
				o.AddComponent<SpriteRenderer>();
				o.AddComponent<BoxCollider>();
				o.AddComponent<ItemScript>();
				o.AddComponent<CellName>();
				o.transform.localScale = new Vector3(.9f, .9f, 1);
			});
			Make.Prefab("Prefabs/cardObj", o => Card(o));
			Make.Prefab("Prefabs/hitAmount", o => { o.AddComponent<TextMesh>(); o.AddComponent<HitRising>(); });
			foreach (var p in new[] { "explosion", "particleHealth", "particleDeath" })
				Make.Prefab("Prefabs/" + p, o => RewardWindowParts.Particles(o));
			foreach (var p in new[] { "trailEffect", "trailEffectEnemy" })
				Make.Prefab("Prefabs/" + p, o => { o.AddComponent<TrailRenderer>(); o.AddComponent<ArcShot>(); });
			Make.Prefab("Prefabs/matchEffect", o => { o.AddComponent<SpriteRenderer>(); o.AddComponent<TrailRenderer>(); o.AddComponent<SymbolParticles>(); });
			Make.Prefab("Prefabs/Utilities/2BtnGenericMessage", o => Message(o, 0));
		}

		/// <summary>A card: its art, child 0 its symbol, child 1 its health.</summary>
		static CardObj Card(GameObject o)
		{
			o.AddComponent<SpriteRenderer>();
			var card = o.AddComponent<CardObj>();
			card.symbol = Make.Add<SpriteRenderer>("symbol", o, -0.6f, 0.8f).gameObject;
			card.healthText = Make.TextMesh("health", o, 0.6f, 0.8f);
			return card;
		}

		static SpriteRenderer Hidden(string name)
		{
			var sr = Make.Add<SpriteRenderer>(name);
			sr.enabled = false;
			return sr;
		}

		static GenericMsgScr Message(string name, float x, float y)
		{
			var msg = Message(Make.Obj(name, null, x, y), -1);
			msg.gameObject.SetActive(false);
			return msg;
		}

		/// <summary>A message box in front of the board: its text and the OK, No and Yes buttons.</summary>
		static GenericMsgScr Message(GameObject o, float z)
		{
			o.AddComponent<SpriteRenderer>();
			o.transform.position = new Vector3(o.transform.position.x, o.transform.position.y, z);
			var msg = o.AddComponent<GenericMsgScr>();
			msg.msgText = Make.TextMesh("msgText", o);
			msg.okButton = Make.Sprite("okButton", o, 0, -0.8f).gameObject;
			msg.okText = Make.TextMesh("okText", msg.okButton);
			msg.noButton = Make.Sprite("noButton", o, -1.2f, -0.8f).gameObject;
			msg.noText = Make.TextMesh("noText", msg.noButton);
			msg.yesButton = Make.Sprite("yesButton", o, 1.2f, -0.8f).gameObject;
			msg.yesText = Make.TextMesh("yesText", msg.yesButton);
			return msg;
		}
	}

	/// <summary>Host side only: keeps a board symbol's object named after its cell, "[i j]" as
	/// Match3Mode names it when it makes the symbol, so the commands can name a cell after falls and swaps.</summary>
	public class CellName : MonoBehaviour
	{
		void Update()
		{
			ItemScript s = GetComponent<ItemScript>();
			name = "[" + s.i + " " + s.j + "]";
		}
	}
}
