using UnityEngine;

namespace Com.BRATEVEL.Utility
{
	/// <summary>
	/// The purchase button of one upgrade category in the upgrade screen.
	/// A press asks targetObject (the upgrade screen) to buy the next level of buttonType, passing this button.
	/// </summary>
	public class UpgradeButton : tk2dButton
	{
		public UpgradeType buttonType;
		public bool isMaxUpgradeLevel;

		protected override void Pressed()
		{
			if (targetObject != null)
			{
				targetObject.SendMessage("PurchaseUpgradeButtonPressed", this);
			}
		}
	}
}
