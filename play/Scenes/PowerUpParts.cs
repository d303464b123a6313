using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	/// <summary>The match-3 power-up menu: its button and side panel of power-ups, the list window with its
	/// tabs, the replay-tutorial button, the offer when none are left, the dropdown list of the player's
	/// power-ups, and the prefabs PowerUpMenu loads.</summary>
	public static class PowerUpParts
	{
		public static void Build(Match3Mode m3)
		{
			Prefabs();
			var canvas = Make.Add<Canvas>("PowerUpCanvas").gameObject;
			var menu = Make.Add<PowerUpMenu>("PowerUpMenu", canvas);
			menu.match3 = m3;
			menu.backDrop = m3.backDrop;
			// the menu's first button, the one EnableDisableAllButton locks with the power-ups
			m3.powerUpButton = Make.Button("powerUpButton", menu.gameObject, menu.OpenPowerUp);
			menu.powerUpSidePanel = Make.Add<HorizontalLayoutGroup>("sidePanel", menu.gameObject).gameObject;
			menu.powerUpSidePanel.GetComponent<HorizontalLayoutGroup>().spacing = 10;
			menu.typePanel = Make.Obj("typePanel", menu.gameObject);
			m3.backDrop.AddComponent<Button>().onClick.AddListener(menu.BackdropButton);

			// the list window (the menu shuts it once filled) and the replay button beside it
			m3.powerUpPanel = Make.Obj("powerUpWindow", canvas);
			menu.powerUpPanel = Make.Obj("powerUpList", m3.powerUpPanel);
			menu.tabButtons.Add(Make.Button("eliteTab", m3.powerUpPanel, () => menu.SwitchTab(0)));
			menu.tabButtons.Add(Make.Button("commonTab", m3.powerUpPanel, () => menu.SwitchTab(1)));
			menu.tutReplayButton = Make.Button("tutReplayButton", canvas, menu.ShowReplayTutConfirmation).gameObject;
			menu.tutReplayButton.SetActive(false);

			var offer = Make.Add<PurchasePowerUp>("powerUpOffer", canvas);
			offer.messageText = Make.Text("offerText", offer.gameObject);
			offer.priceText = Make.Text("offerPrice", offer.gameObject);
			offer.totalGoldOwned = Make.Text("goldOwned", offer.gameObject);
			Make.Button("buyButton", offer.gameObject, offer.OnButtonPressBuy);
			Make.Button("offerClose", offer.gameObject, offer.OnButtonPressClose);
			offer.gameObject.SetActive(false);
			menu.storeMessage = offer;

			// the dropdown copies its hidden divider and button into its list
			var drop = Make.Add<powerUpsDropdown>("powerUpsDropdown", canvas);
			drop.rectPanel = Make.Obj("dropList", drop.gameObject);
			drop.dividerPanel = Make.Text("dropDivider", drop.gameObject).gameObject;
			drop.dividerPanel.SetActive(false);
			drop.itemButton = Make.Button("dropItem", drop.gameObject).gameObject;
			Make.Text("label", drop.itemButton);
			drop.itemButton.SetActive(false);
		}

		static void Prefabs()
		{
			Make.Prefab("Prefabs/PowerUps/PowerUpDivider", o => Make.Text("divider", o));
			// a row of the list: child 0 its description, 1 its icon, 2 its count
			Make.Prefab("Prefabs/PowerUps/PowerUpButton", o =>
			{
				o.AddComponent<Image>();
				o.AddComponent<Button>();
				Make.Text("desc", o);
				IconName.Add(o, Make.Add<Image>("icon", o), "PowerUp ");
				Make.Text("listCount", o);
			});
			Make.Prefab("Prefabs/PowerUps/PU Button", o =>
			{
				IconName.Add(o, o.AddComponent<Image>(), "PU ");
				o.AddComponent<Button>();
				Make.Text("count", o);
				o.AddComponent<LayoutElement>().minWidth = 60;
			});
			Make.Prefab("Prefabs/PowerUps/PowerUpType Panel", o =>
			{
				o.AddComponent<LayoutElement>();
				Make.Text("typeTitle", Make.Obj("header", o));
			});
			Make.Prefab("Prefabs/UI_Utilities/Confirmation Panel", o =>
			{
				var c = o.AddComponent<ConfirmationManager>();
				c.titleText = Make.Text("title", o);
				c.messageText = Make.Text("message", o);
				c.costText = Make.Text("cost", o);
				c.confirmButtonText = Make.Text("confirmText", Make.Button("confirmButton", o, c.OnButtonPressConfirm).gameObject);
				c.closeButton = Make.Button("closeButton", o, c.OnButtonPressClose);
				c.closeButton.gameObject.SetActive(false);
			});
		}
	}

	/// <summary>Host side only: names a power-up button after its icon ("PU hammer"), so the commands can
	/// name it; the menu's copies of a prefab are all named alike.</summary>
	public class IconName : MonoBehaviour
	{
		public Image icon;
		public string prefix;

		public static void Add(GameObject o, Image icon, string prefix)
		{
			var n = o.AddComponent<IconName>();
			n.icon = icon;
			n.prefix = prefix;
		}

		void Update()
		{
			if (icon.sprite != null) name = prefix + icon.sprite.name.Substring(icon.sprite.name.LastIndexOf('/') + 1);
		}
	}
}
