using UnityEngine;

namespace Play
{
	/// <summary>The debug screen: DebugPlayerLoader with its output and cards texts, the player and card
	/// panels, and the inactive button (Button, Text child, DebugPlayerButton) it clones for each entry.</summary>
	[Scene("debug")]
	public static class DebugScene
	{
		public static void Build(Host host)
		{
			var canvas = Make.Add<Canvas>("Canvas").gameObject;
			var loader = Make.Add<DebugPlayerLoader>("DebugPlayerLoader", canvas);
			loader.outputText = Make.Text("outputText", canvas);
			loader.cardsText = Make.Text("cardsText", canvas);
			loader.playerPanel = Make.Obj("playerPanel", canvas).transform;
			loader.cardPanel = Make.Obj("cardPanel", canvas).transform;
			var button = Make.Button("buttonTemplate", canvas).gameObject;
			Make.Text("Text", button);
			button.AddComponent<DebugPlayerButton>();
			button.SetActive(false);
			loader.buttonTemplate = button;
		}
	}
}
