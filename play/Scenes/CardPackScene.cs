using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	/// <summary>The home screen (HomeScreenManager with its mainPanel, the top bar with its inventory-full window)
	/// with billing started and the card pack panel prefab registered; its featured offer buys the featured pack,
	/// whose completed purchase opens the card pack panel.</summary>
	[Scene("cardpack")]
	public static class CardPackScene
	{
		public static void Build(Host host)
		{
			HomeScreenManager home = QuestsScene.Home();
			StoreScene.StartBilling();
			Make.Prefab("Prefabs/Store/CardPack_Panel_new", Panel);
			StoreData featured = ServerData.Instance.store.storeData.Find(d => d.storeType == storePackType.featured);
			Make.Button("FeaturedOffer", home.mainPanel, () => {
				uniBillData.Instance.specialPack = featured;
				Store_Canvas.BeginUnibill(Unibiller.GetPurchasableItemById(featured.packId), featured);
			});
		}

		/// <summary>CardPackPanel: seven face-down card slots (hidden until dealt), REVEAL/CLAIM and MY DECK,
		/// the power-up panel with its item template (image and count), the lock panel with its count.</summary>
		static void Panel(GameObject root)
		{
			CardPackPanel p = root.AddComponent<CardPackPanel>();
			GameObject cards = Make.Obj("Cards", root);
			for (int i = 0; i < p.storeCards.Length; i++)
			{
				Button card = Make.Button("Card" + i, cards);
				Store_Card sc = p.storeCards[i] = card.gameObject.AddComponent<Store_Card>();
				card.gameObject.AddComponent<RectTransform>();
				card.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Store/cardBack");
				card.onClick.AddListener(sc.OnButtonPressCard);
				sc.cardRewardImage = Make.Add<Image>("CardImage" + i, card.gameObject);
				sc.cardRewardImage.gameObject.SetActive(false);
				card.gameObject.SetActive(false);
			}
			p.revealClaimButton = Make.Button("RevealClaim", root, p.RevealClaimButton);
			p.revealClaimText = Make.Text("RevealClaimText", p.revealClaimButton.gameObject);
			p.myDeckButton = Make.Button("MyDeck", root, p.MyDeckButton);
			p.match3PowerUpPanel = Make.Obj("PowerUpPanel", root);
			p.powerUpObj = Make.Obj("PowerUp", p.match3PowerUpPanel);
			Make.Add<Image>("PowerUpImage", p.powerUpObj);
			Make.Text("PowerUpCount", p.powerUpObj);
			p.powerUpObj.SetActive(false);
			p.match3PowerUpPanel.SetActive(false);
			p.lockPanel = Make.Obj("LockPanel", root);
			Make.Add<Image>("LockImage", p.lockPanel);
			Make.Text("LockCount", p.lockPanel);
			p.lockPanel.SetActive(false);
		}
	}
}
