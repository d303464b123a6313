using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	/// <summary>The card collections screen: the "Script" object (CardCollectionsManager, OpenCardDetail),
	/// the canvas with the tabs, the scrolled list the rows go into, the card detail panel and the blocker;
	/// the row prefab and the reward window the claim opens.</summary>
	[Scene("collection", "CardCollection")]
	public static class CollectionScene
	{
		public static void Build(Host host)
		{
			EngineHost.SetLoadedLevel(Values.scenes[Values.scn_cardCollection]);
			Make.Camera();
			RowPrefab();
			RewardWindowPrefab();

			var canvas = Make.Obj("Canvas");
			canvas.AddComponent<Canvas>();
			var scroll = Make.Add<ScrollRect>("Collections", canvas);
			var content = Make.Obj("Content", scroll.gameObject);
			var detail = Make.Obj("cardDetailPanel", canvas);
			detail.SetActive(false);
			var blocker = Make.Obj("blocker", canvas);
			blocker.SetActive(false);

			var script = Make.Obj("Script");
			var ccm = script.AddComponent<CardCollectionsManager>();
			ccm.collectionPanel = content.transform;
			ccm.blocker = blocker;
			script.AddComponent<OpenCardDetail>().cardDetailPanel = detail;
			Make.Button("tabCreatures", canvas, () => ccm.OnButtonPressTab((int)cardType.character));
			Make.Button("tabArtifacts", canvas, () => ccm.OnButtonPressTab((int)cardType.artifact));
		}

		static Text Txt(string name, GameObject parent) { return Make.Text(name, parent); }

		static Image CardSlot(string name, GameObject parent)
		{
			var img = Make.Add<Image>(name, parent);
			img.gameObject.AddComponent<CardInfo>();
			return img;
		}

		static void RowPrefab()
		{
			Make.Prefab("Prefabs/Collections/CollectionDetail", root =>
			{
				var row = root.AddComponent<CollectionDetail>();
				row.claimSprite = Resources.Load<Sprite>("Sprites/Collections/claim");
				row.notCompletedSprite = Resources.Load<Sprite>("Sprites/Collections/notCompleted");
				row.collectionName = Txt("collectionName", root);
				row.cardPanel = Make.Add<HorizontalLayoutGroup>("cardPanel", root);
				row.cards = new Image[4];
				row.cardCountText = new Text[4];
				for (int i = 0; i < 4; i++)
				{
					row.cards[i] = CardSlot("card" + i, row.cardPanel.gameObject);
					row.cardCountText[i] = Txt("count", row.cards[i].gameObject);
				}
				row.rewardCard = CardSlot("rewardCard", root);
				row.rewardGoldText = Txt("rewardGold", root);
				row.rewardSilverText = Txt("rewardSilver", root);
				row.claimButton = Make.Button("claimButton", root);
				row.claimButton.interactable = false;
				row.buttonImage = row.claimButton.GetComponent<Image>();
				var lockBtn = Make.Button("lockPanel", root, row.OpenLockedCard);
				row.lockPanel = lockBtn.gameObject;
				row.levelReqText = Txt("levelReqText", row.lockPanel);
				row.lockPanel.SetActive(false);
				row.collectedText = Txt("collectedText", root);
				row.collectedText.gameObject.AddComponent<TimerScript>();
				row.subMenuPanel = Make.Obj("subMenuPanel", root);
				for (int i = 0; i < 3; i++) Make.Obj("slot" + i, row.subMenuPanel);
				row.subMenuPanel.transform.GetChild(2).gameObject.SetActive(false);
				row.subMenuPanel.SetActive(false);
			});
		}

		/// <summary>The reward window RewardsPF.init fills (a claim here, a card reward on the home screen):
		/// reward card, currency texts, buttons, particles and the "levelUp" show.</summary>
		public static void RewardWindowPrefab()
		{
			Make.Prefab("Prefabs/ParticleSmokeReward", root =>
			{
				root.AddComponent<ParticleSystem>();
				root.AddComponent<Renderer>();
				root.AddComponent<ParticleSortingFix>();
			});
			Make.Prefab("Prefabs/RewardWindow", root =>
			{
				root.AddComponent<SpriteRenderer>();
				var w = root.AddComponent<RewardsPF>();
				w.rewardCard = Make.Add<SpriteRenderer>("rewardCard", root).gameObject.AddComponent<CardObj>();
				w.cardObjCollider = w.rewardCard.gameObject.AddComponent<BoxCollider2D>();
				w.cardParticlesTop = Particles("particlesTop", root);
				w.cardParticleBottom = Particles("particlesBottom", root);
				w.cardGlare = Make.Add<SpriteRenderer>("cardGlare", root);
				w.silverAmt = Make.TextMesh("silverAmt", root);
				w.goldAmt = Make.TextMesh("goldAmt", root);
				w.congratsText = Make.TextMesh("congratsText", root);
				w.windowSilver = w.silverAmt.transform;
				w.windowGold = w.goldAmt.transform;
				w.replayBtn = Make.Obj("replayBtn", root);
				w.bMessageButton = Make.Obj("bMessageButton", root);
				w.nextButton = Make.Obj("nextButton", root);
				w.nextButton.AddComponent<BoxCollider2D>();
				w.speedUpButton = Make.Obj("speedUpButton", root);
				w.myCardButton = Make.Obj("myCardButton", root);
				w.myCardButton.AddComponent<BoxCollider2D>();
				w.starObjs = new GameObject[0];
				var levelUp = Make.Add<LevelUp>("levelUp", root);
				levelUp.glare = Make.Add<SpriteRenderer>("glare", levelUp.gameObject);
				levelUp.levelText = Make.TextMesh("levelText", levelUp.gameObject);
			});
		}

		static ParticleSortingFix Particles(string name, GameObject parent)
		{
			var p = Make.Add<ParticleSortingFix>(name, parent);
			p.gameObject.AddComponent<ParticleSystem>();
			p.gameObject.AddComponent<Renderer>();
			return p;
		}
	}
}
