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

		/// <summary>The home screen's top bar: currency texts, blocker and message panel.</summary>
		public static TopBar_Canvas TopBar()
		{
			TopBar_Canvas bar = Make.Add<TopBar_Canvas>("TopBar_Canvas");
			GameObject b = bar.gameObject;
			bar.goldText = Make.Text("Gold", b);
			bar.silverText = Make.Text("Silver", b);
			bar.energyText = Make.Text("Energy", b);
			bar.energyTimerText = Make.Text("EnergyTimer", b);
			bar.xpText = Make.Text("XP", b);
			bar.blocker = Make.Obj("Blocker", b);
			bar.blocker.SetActive(false);
			bar.messagePanel = Make.Obj("MessagePanel", b);
			bar.messageText = Make.Text("MessageText", bar.messagePanel);
			Make.Button("CloseMessage", bar.messagePanel, bar.OnButtonPressCloseMessage);
			bar.messagePanel.SetActive(false);
			return bar;
		}

		public static void Build(Host host)
		{
			EngineHost.SetLoadedLevel(Values.scenes[Values.scn_homeScreen]);
			StartBilling();
			TopBar_Canvas bar = TopBar();
			GameObject b = bar.gameObject;

			StoreMessage sm = Make.Add<StoreMessage>("StoreMessage", b);
			bar.storeMessage = sm;
			sm.text = Make.Text("StoreText", sm.gameObject);
			sm.altText = Make.Text("StoreAltText", sm.gameObject);
			sm.itemImage = Make.Add<Image>("ItemImage", sm.gameObject);
			string[] kinds = Enum.GetNames(typeof(storePackType));
			sm.itemSprites = Array.ConvertAll(kinds, k => Resources.Load<Sprite>("Sprites/Store/" + k));
			Button go = Make.Button("StoreButton", sm.gameObject, sm.OnButtonPressStore);
			sm.buttonText = Make.Text("StoreButtonText", go.gameObject);
			Make.Button("CloseStoreMessage", sm.gameObject, sm.OnButtonPressClose);
			sm.gameObject.SetActive(false);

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
			foreach (string k in kinds)
			{
				storePackType kind = (storePackType)Enum.Parse(typeof(storePackType), k);
				Make.Button("Need_" + k, home, () => bar.LoadStoreMessage(kind, 1));
			}
		}
	}
}
