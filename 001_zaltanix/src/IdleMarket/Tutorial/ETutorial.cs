namespace Zaltanix.IdleMarket.Tutorial
{
	/// <summary>
	/// The market's tutorials in the order they are played. Basic through Evolution are
	/// consecutive (TutorialSystem loops from Basic upwards and numbers steps as id * 1000 + step);
	/// None, before them, marks no tutorial.
	/// </summary>
	public enum ETutorial
	{
		None = 0,
		Basic = 1,
		UpgradeShop = 2,
		UpgradeParking = 3,
		UpgradeCheckout = 4,
		MoneyVans = 5,
		BuildBackery = 6,
		Evolution = 7,
	}
}
