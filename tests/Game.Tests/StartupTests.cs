/*
 * Starts the host with no scene and checks, after five frames, that server data loaded every card
 * meta, the first stored player, that player's card total and some daily quests, each matched
 * against the store's own records.
 */
using System.Linq;
using Parse;
using Xunit;

namespace Game.Tests
{
	public class StartupTests
	{
		[Fact]
		public void ServerDataLoadsTheMetasAndThePlayerWithCardsAndQuests()
		{
			new PlayRun("none").Do("frames 5");
			ServerData srvr = ServerData.Instance;
			Assert.True(srvr.metaDataloaded);
			Assert.True(srvr.allStartupDataLoaded);
			Assert.Equal(ParseStore.All("cardMeta").Count, srvr.cardsMetaList.Count);
			var me = ParseStore.All("player").First();
			Assert.Equal(me.ObjectId, srvr.my_player.playerObjectId);
			int cards = ParseStore.All("playerCard").Count(c => c.Get<ParseObject>("playerId").ObjectId == me.ObjectId);
			Assert.Equal(cards, srvr.my_player.GetCardTotal());
			Assert.True(srvr.my_player.dailyQuestMeta.Count > 0);
		}
	}
}
