/*
 * Declares a popup contract of two argument-free methods, Activate and Deactivate.
 */
namespace Com.BRATEVEL.DRW.BodyShop
{
	public interface IPopup
	{
		void Activate();
		void Deactivate();
	}
}
