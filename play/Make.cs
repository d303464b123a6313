using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Play
{
	/// <summary>Builds the objects a scene holds, as the editor would have placed them.</summary>
	public static class Make
	{
		public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0)
		{
			var go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent.transform, false);
			go.transform.localPosition = new Vector3(x, y, 0);
			return go;
		}

		public static T Add<T>(string name, GameObject parent = null, float x = 0, float y = 0) where T : Component
		{
			return Obj(name, parent, x, y).AddComponent<T>();
		}

		public static Text Text(string name, GameObject parent, string text = "")
		{
			var t = Add<Text>(name, parent);
			t.text = text;
			return t;
		}

		public static TextMesh TextMesh(string name, GameObject parent, float x = 0, float y = 0)
		{
			return Add<TextMesh>(name, parent, x, y);
		}

		public static Button Button(string name, GameObject parent, UnityAction onClick = null)
		{
			var b = Add<Button>(name, parent);
			b.gameObject.AddComponent<Image>();
			if (onClick != null) b.onClick.AddListener(onClick);
			return b;
		}

		/// <summary>A sprite with a box collider, hit by taps and raycasts.</summary>
		public static SpriteRenderer Sprite(string name, GameObject parent = null, float x = 0, float y = 0)
		{
			var sr = Add<SpriteRenderer>(name, parent, x, y);
			sr.sprite = Resources.Load<UnityEngine.Sprite>(name);
			sr.gameObject.AddComponent<BoxCollider>();
			return sr;
		}

		/// <summary>A message box (GenericMsgScr) with its text and a tappable OK button, closed until init.</summary>
		public static GenericMsgScr OkMessage(string name)
		{
			var msg = Add<GenericMsgScr>(name, null, 0, 1);
			msg.msgText = TextMesh("MessageText", msg.gameObject);
			var ok = Sprite("OkButton", msg.gameObject, 0, -1.2f);
			ok.GetComponent<BoxCollider>().size = new Vector3(2, 1, 1);
			msg.okButton = ok.gameObject;
			msg.okText = TextMesh("OkText", ok.gameObject);
			msg.gameObject.SetActive(false);
			return msg;
		}

		/// <summary>The "soundObj" (with music also the "musicObj") the scripts find, unless an earlier scene left one.</summary>
		public static void Audio(bool music)
		{
			if (music && GameObject.Find("musicObj") == null) Add<AudioSource>("musicObj").gameObject.AddComponent<GameMusic>();
			if (GameObject.Find("soundObj") == null) Add<AudioSource>("soundObj").gameObject.AddComponent<GameSound>();
		}

		public static Camera Camera()
		{
			var c = Add<Camera>("Main Camera", null, 0, 0);
			c.gameObject.tag = "MainCamera";
			c.transform.position = new Vector3(0, 0, -10);
			return c;
		}

		/// <summary>Builds an object with build(root) and registers it as the prefab Resources.Load(path) gives.</summary>
		public static GameObject Prefab(string path, Action<GameObject> build)
		{
			var root = Obj(path.Substring(path.LastIndexOf('/') + 1));
			build(root);
			EngineHost.RegisterPrefab(path, root);
			return root;
		}
	}
}
