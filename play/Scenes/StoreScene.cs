using System;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	/// <summary>The home screen's purchase parts: billing started as the game's start-up starts it, the top
	/// bar with its message and store prompt, the yes/no dialog with its loading overlay, an offer button
	/// per store pack (as the home screen's offer opens the dialog) and a button per prompt kind (as the
	/// screens that run short open the store prompt).</summary>
	[Scene("store")]
	public static class StoreScene
	{
		/// <summary>Billing started as the game's start-up starts it.</summary>
		public static void StartBilling()
		{
			Make.Prefab("Prefabs/unibillObject", root => root.AddComponent<uniBillData>());
			EngineHost.Run(() => uniBillData.Instance.InitUnibill());
		}

		/// <summary>The game's top bar (also the TopBar_Canvas prefab) built on o: currency texts on its fading
		/// panel, the blocker, the message panel, the store prompt and the inventory-full window.</summary>
		public static TopBar_Canvas TopBar(GameObject o)
		{
			TopBar_Canvas bar = o.AddComponent<TopBar_Canvas>();
			bar.panel = Make.Add<CanvasGroup>("Panel", o).gameObject;
			bar.goldText = Make.Text("Gold", bar.panel);
			bar.silverText = Make.Text("Silver", bar.panel);
			bar.energyText = Make.Text("Energy", bar.panel);
			bar.energyTimerText = Make.Text("EnergyTimer", bar.panel);
			bar.xpText = Make.Text("XP", bar.panel);
			bar.blocker = Make.Obj("Blocker", o);
			bar.blocker.SetActive(false);
			bar.messagePanel = Make.Obj("MessagePanel", o);
			bar.messageText = Make.Text("MessageText", bar.messagePanel);
			Make.Button("CloseMessage", bar.messagePanel, bar.OnButtonPressCloseMessage);
			bar.messagePanel.SetActive(false);

			StoreMessage sm = bar.storeMessage = Make.Add<StoreMessage>("StoreMessage", o);
			sm.text = Make.Text("StoreText", sm.gameObject);
			sm.altText = Make.Text("StoreAltText", sm.gameObject);
			sm.itemImage = Make.Add<Image>("ItemImage", sm.gameObject);
			sm.itemSprites = Array.ConvertAll(Enum.GetNames(typeof(storePackType)), k => Resources.Load<Sprite>("Sprites/Store/" + k));
			sm.buttonText = Make.Text("StoreButtonText", Make.Button("StoreButton", sm.gameObject, sm.OnButtonPressStore).gameObject);
			Make.Button("CloseStoreMessage", sm.gameObject, sm.OnButtonPressClose);
			sm.gameObject.SetActive(false);

			CardMaxWindow max = bar.cardMaxWindow = Make.Add<CardMaxWindow>("CardMaxWindow", o);
			max.messageText = Make.Text("CardMaxText", max.gameObject);
			Make.Button("CardMaxMyCards", max.gameObject, max.OnButtonPressMyCards);
			Make.Button("CardMaxClose", max.gameObject, max.OnButtonPressClose);
			max.gameObject.SetActive(false);
			return bar;
		}

		public static void Build(Host host)
		{
			EngineHost.SetLoadedLevel(Values.scenes[Values.scn_homeScreen]);
			StartBilling();
			TopBar_Canvas bar = TopBar(Make.Obj("TopBar_Canvas"));

			GameObject home = Make.Obj("HomeScreen");
			YesNoButton dialog = Make.Add<YesNoButton>("YesNoWindow", home);
			GameObject d = dialog.gameObject;
			d.AddComponent<Image>();
			dialog.panelColor = new Color(0, 0, 0, 0.7f);
			dialog.yesColor = Color.green;
			dialog.noColor = Color.red;
			dialog.messageText = Make.Text("YesNoMessage", d);
			dialog.YesButton = Make.Button("Yes", d, dialog.OnButtonPressYes);
			dialog.NoButton = Make.Button("No", d, dialog.OnButtonPressNo);
			dialog.YesButton.interactable = dialog.NoButton.interactable = false;
			LoadingScript loading = Make.Add<LoadingScript>("Loading", d);
			loading.gameObject.AddComponent<Image>();
			Make.Text("LoadingText", loading.gameObject);
			loading.loadText = "LOADING...";
			loading.loadingTextColor = Color.white;
			loading.loadImageSprte = Resources.Load<Sprite>("Sprites/loading");
			dialog.loadScreen = loading;

			foreach (StoreData pack in ServerData.Instance.store.storeData)
			{
				PurchasableItem item = uniBillData.Instance.unibillItems.Find(i => i.Id == pack.packId);
				if (item == null) continue;
				Make.Button("Offer_" + pack.packId, home, () => dialog.CreateButton("Buy " + pack.packName + " for $" + pack.price + "?", () => {
					Store_Canvas.purchasedStoreData = pack;
					Store_Canvas.BeginUnibill(item, pack);
				}));
			}
			foreach (storePackType kind in Enum.GetValues(typeof(storePackType)))
				Make.Button("Need_" + kind, home, () => bar.LoadStoreMessage(kind, 1));
		}
	}
}
