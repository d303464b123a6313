using UnityEngine;

namespace Play
{
	/// <summary>The evolve animation: EvolveAnimationController with its hidden evolved card and two
	/// cards (AnimatingCard with a 2D body and box) left and right of the centre; and two title arrows.</summary>
	[Scene("evolve")]
	public static class EvolveScene
	{
		public static void Build(Host host)
		{
			Make.Camera();
			var anim = Make.Add<EvolveAnimationController>("EvolveAnimation");
			anim.evolvedCard = Card("evolvedCard", anim.gameObject, 0);
			anim.evolvedCard.SetActive(false);
			foreach (var x in new[] { -3f, 3f })
			{
				var card = Card(x < 0 ? "cardLeft" : "cardRight", anim.gameObject, x);
				card.AddComponent<Rigidbody2D>();
				card.AddComponent<BoxCollider2D>();
				card.AddComponent<AnimatingCard>();
			}
			Make.Add<ArrowMover>("titleArrowLeft", null, -4, 3).useScreenAdjuster = true;
			Make.Add<ArrowMover>("titleArrowRight", null, 4, 3).useScreenAdjuster = true;
		}

		static GameObject Card(string name, GameObject parent, float x)
		{
			var sr = Make.Add<SpriteRenderer>(name, parent, x, 0);
			sr.sprite = Resources.Load<Sprite>("cards/" + name);
			sr.gameObject.AddComponent<Watch>();
			return sr.gameObject;
		}
	}

	/// <summary>Host side only: prints when a card of the animation shows or goes.</summary>
	public class Watch : MonoBehaviour
	{
		void OnEnable() { Debug.Log(name + " shown at " + Time.time.ToString("0.00") + " s, x " + transform.position.x.ToString("0.00")); }
		void OnDestroy() { Debug.Log(name + " destroyed at " + Time.time.ToString("0.00") + " s, x " + transform.position.x.ToString("0.00")); }
	}
}
