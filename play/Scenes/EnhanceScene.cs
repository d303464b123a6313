/*
 * Builds the enhancement screen. One object carries both EnhancementManager and
 * EnhancementTutorial. The manager gets the card panel, a hidden card template, the info button
 * and the ENHANCE button. The tutorial gets the OK message, a hidden bouncing arrow, the store top
 * bar, a back button and three hidden masks.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	/// <summary>The enhancement screen: EnhancementManager and EnhancementTutorial on one object, the card
	/// panel, the selected card's info, ENHANCE, and the tutorial's message, arrow, top bar, back button and masks.</summary>
	[Scene("enhance")]
	public static class EnhanceScene
	{
		public static void Build(Host host)
		{
			Make.Camera();

			var msg = Make.OkMessage("GenericMessage");

			var arrow = Make.Sprite("Arrow").gameObject.AddComponent<arrowBounce>();
			arrow.gameObject.SetActive(false);

			var bar = StoreScene.TopBar(Make.Obj("TopBar_Canvas"));

			var screen = Make.Obj("EnhancementScreen");
			var manager = screen.AddComponent<EnhancementManager>();
			var tutorial = screen.AddComponent<EnhancementTutorial>();
			manager.enhanceCardPanel = Make.Obj("EnhanceCardPanel", screen, 0, -4);
			// The card template starts inactive, so it never shows as a card by itself.
			manager.cardTemplate = Make.Button("EnhanceCard", screen).gameObject;
			manager.cardTemplate.SetActive(false);
			manager.enhanceCardInfo = Make.Button("EnhanceCardInfo", screen);
			manager.enhanceCardInfo.transform.localPosition = new Vector3(-4, 1, 0);
			manager.enhanceButton = Make.Button("EnhanceButton", screen, manager.OnButtonPressEnhance);
			manager.enhanceButton.transform.localPosition = new Vector3(4, -2, 0);

			tutorial.genericMessage = msg;
			tutorial.arrow = arrow;
			tutorial.topBar = bar;
			tutorial.backButton = Make.Button("BackButton", null);
			tutorial.tutorialMask = Make.Obj("TutorialMask");
			tutorial.tutorialMask2 = Make.Obj("TutorialMask2");
			tutorial.tutorialMask3 = Make.Obj("TutorialMask3");
			// All three tutorial masks start hidden.
			tutorial.tutorialMask.SetActive(false);
			tutorial.tutorialMask2.SetActive(false);
			tutorial.tutorialMask3.SetActive(false);
		}
	}
}
