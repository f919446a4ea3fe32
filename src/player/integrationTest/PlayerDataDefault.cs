/*
 * Supplies a freshly constructed PlayerData for tests that need a profile.
 */
namespace player.integrationTest
{
	public static class PlayerDataDefault
	{
		public static PlayerData GetDefault()
		{
			return new PlayerData();
		}
	}
}
