/*
 * Builds the card collection level. The row and reward window prefabs are registered first, so
 * that CardCollectionsManager can create rows under the scroll view's Content. The "Script" object
 * holds the manager, which gets the Content transform and the blocker, and OpenCardDetail, which
 * gets the hidden detail panel. The two tab buttons switch the manager to creature or artifact
 * cards.
 */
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
			// Sets the level name that Show prints and that the scripts compare with
			// Values.scenes.
			EngineHost.SetLoadedLevel(Values.scenes[Values.scn_cardCollection]);
			Make.Camera();
			RowPrefab();
			RewardWindowParts.Prefab();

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
			// The tabs pass the cardType as an int, which is what OnButtonPressTab takes.
			Make.Button("tabCreatures", canvas, () => ccm.OnButtonPressTab((int)cardType.character));
			Make.Button("tabArtifacts", canvas, () => ccm.OnButtonPressTab((int)cardType.artifact));
		}

		static Text Txt(string name, GameObject parent) { return Make.Text(name, parent); }

		/// <summary>
		/// A card image that also carries a CardInfo component.
		/// </summary>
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
				// Four card slots, each with a "count" text child; cards[i] and cardCountText[i]
				// refer to the same slot.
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
				// The claim button starts disabled and its Image is kept in buttonImage, so the
				// claim and not-completed sprites have a target.
				row.claimButton.interactable = false;
				row.buttonImage = row.claimButton.GetComponent<Image>();
				var lockBtn = Make.Button("lockPanel", root, row.OpenLockedCard);
				row.lockPanel = lockBtn.gameObject;
				row.levelReqText = Txt("levelReqText", row.lockPanel);
				row.lockPanel.SetActive(false);
				row.collectedText = Txt("collectedText", root);
				row.collectedText.gameObject.AddComponent<TimerScript>();
				row.subMenuPanel = Make.Obj("subMenuPanel", root);
				// subMenuPanel is new, so these three slots are its only children; GetChild(2) is
				// therefore "slot2", which starts hidden.
				for (int i = 0; i < 3; i++) Make.Obj("slot" + i, row.subMenuPanel);
				row.subMenuPanel.transform.GetChild(2).gameObject.SetActive(false);
				row.subMenuPanel.SetActive(false);
			});
		}
	}
}
