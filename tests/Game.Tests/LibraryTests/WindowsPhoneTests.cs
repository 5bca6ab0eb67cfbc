/*
 * Checks that starting the phone backend and registering for tile notifications leaves
 * ParseObjectId null.
 */
using BradaNo.WindowsPhone;
using Xunit;

namespace Game.Tests.LibraryTests
{
	public class WindowsPhoneTests
	{
		[Fact]
		public void BridgeStartsWithoutABackendObjectId()
		{
			WindowsPhoneInterface.InitializeParse();
			WindowsPhoneInterface.RegisterForTileNotifications();
			Assert.Null(WindowsPhoneInterface.ParseObjectId);
		}
	}
}
