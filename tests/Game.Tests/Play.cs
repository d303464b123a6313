using System.IO;
using System.Reflection;
using Play;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Starts a scene of the host as `dotnet run --project play -- SCENE` does and feeds it commands.</summary>
	public class PlayRun
	{
		public readonly StringWriter Output = new StringWriter();
		public readonly Host Host;

		public PlayRun(string scene, int seed = 0)
		{
			Host = new Host(Output);
			Host.Start(scene, null, seed);
		}

		public PlayRun Do(params string[] commands)
		{
			foreach (var c in commands) Host.Exec(c);
			return this;
		}
	}

	/// <summary>What the tests read of the running scene: the player, and the match-3 round with its board and opponents.</summary>
	public static class InScene
	{
		public static PlayerData Me { get { return ServerData.Instance.my_player; } }
		public static Match3Mode M3 { get { return (Match3Mode)UnityEngine.Object.FindObjectOfType(typeof(Match3Mode)); } }
		public static T Field<T>(string name) { return (T)typeof(Match3Mode).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(M3); }
		public static ItemScript[,] Board { get { return Field<ItemScript[,]>("itemsArray"); } }
		public static CardObj[] Enemies { get { return Field<CardObj[]>("enemyCards"); } }
	}
}
