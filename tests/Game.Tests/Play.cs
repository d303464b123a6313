using System.IO;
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
}
