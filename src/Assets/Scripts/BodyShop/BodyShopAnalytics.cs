/*
 * Turns body shop screen visits and purchases into analytics. Visits become screen-visit events
 * named by dotted menu paths. Each purchase emits a general and an item-specific named event and
 * appends the item id to the matching purchase history on the player profile. It then sends that
 * whole history as a JSON user update through the analytics manager's SwrveComponent.
 */
using System;

using Com.BRATEVEL.DRW.BodyShop;

namespace Com.BRATEVEL.DRW.BodyShop {
    /// <summary>
    /// Keeps no purchase state itself; the histories it appends to and reports live on the profile
    /// passed to the constructor.
    /// </summary>
    public class BodyShopAnalytics {

        private AnalyticsManager analyticsManager;
        private DRWProfile playerProfile;
        private SwrveComponent swrveComponent;

        public BodyShopAnalytics(AnalyticsManager analyticsManagerScript, DRWProfile playerProfileScript) {
            analyticsManager = analyticsManagerScript;
            playerProfile = playerProfileScript;
            // The component reference is captured once at construction and reused by every
            // Send*History call.
            swrveComponent = analyticsManager.SwrveComponent;
        }

        /// <summary>
        /// The BodyShop has just started.
        /// </summary>
        public void VisitedBodyShopMenu() {
            // Screen names form a dotted path matching menu nesting, e.g.
            // "BodyShop.RimsAndWings.Rims" for the rims menu under rims and wings.
            analyticsManager.ScreenVisitEvent("BodyShop");
        }

        /// <summary>
        /// Paint menu selected by user.
        /// </summary>
        public void VisitedPaintMenu() {
            analyticsManager.ScreenVisitEvent("BodyShop.Paint");
        }

        /// <summary>
        /// Rims and Wings menu selected by user.
        /// </summary>
        public void VisitedRimsAndWingsMenu() {
            analyticsManager.ScreenVisitEvent("BodyShop.RimsAndWings");
        }

        /// <summary>
        /// The rims menu selected by user.
        /// </summary>
        public void VisitedRimsMenu() {
            analyticsManager.ScreenVisitEvent("BodyShop.RimsAndWings.Rims");
        }

        /// <summary>
        /// The wings menu was selected by user.
        /// </summary>
        public void VisitedWingsMenu() {
            analyticsManager.ScreenVisitEvent("BodyShop.RimsAndWings.Wings");
        }

        /// <summary>
        /// The rim purchase was sucessful.
        /// </summary>
        public void PurchasedRim(string rimId) {
            // For rimId "r7", this logs "Purchase.Rims" and then "Purchase.Rims.r7".
            analyticsManager.AddNamedEvent("Purchase.Rims");
            analyticsManager.AddNamedEvent("Purchase.Rims." + rimId);
            // History is saved before sending so the uploaded list and total already include this
            // purchase.
            playerProfile.RimPurchaseHistory.SaveToHistory(rimId);
            SendRimHistory(playerProfile.RimPurchaseHistory);
        }

        /// <summary>
        /// The wing purchase was successful.
        /// </summary>
        public void PurchasedWing(string wingId) {
            analyticsManager.AddNamedEvent("Purchase.Wings");
            analyticsManager.AddNamedEvent("Purchase.Wings." + wingId);
            playerProfile.WingPurchaseHistory.SaveToHistory(wingId);
            SendWingHistory(playerProfile.WingPurchaseHistory);
        }

        /// <summary>
        /// The paint purchase was sucessful.
        /// </summary>
        public void PurchasedPaint(string swatchId) {
            analyticsManager.AddNamedEvent("Purchase.Paint");
            analyticsManager.AddNamedEvent("Purchase.Paint." + swatchId);
            playerProfile.PaintPurchaseHistory.SaveToHistory(swatchId);
            SendPaintHistory(playerProfile.PaintPurchaseHistory);
        }

        /// <summary>
        /// Builds a JSON object with the history's Total under one key and its History under
        /// another; the paint, wing and rim senders differ only in these key names.
        /// </summary>
        private void SendPaintHistory(Com.BRATEVEL.BRATEVELLib.Networking.BRATEVELSwrvePurchaseHistory paintHistory) {
            JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
            obj.AddField("Total_BodyShop_Paint", paintHistory.Total);
            obj.AddField("BodyShop_Paint_Swatch_Ids", paintHistory.History);
            // Each call sends the full history rather than just the newly bought id.
            swrveComponent.Swrve_AddUserUpdateEvent(obj.ToString());
        }

        private void SendWingHistory(Com.BRATEVEL.BRATEVELLib.Networking.BRATEVELSwrvePurchaseHistory wingHistory) {
            JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
            obj.AddField("Total_BodyShop_Wing", wingHistory.Total);
            obj.AddField("BodyShop_Wing_Ids", wingHistory.History);
            swrveComponent.Swrve_AddUserUpdateEvent(obj.ToString());
        }

        private void SendRimHistory(Com.BRATEVEL.BRATEVELLib.Networking.BRATEVELSwrvePurchaseHistory rimHistory) {
            JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
            obj.AddField("Total_BodyShop_Rim", rimHistory.Total);
            obj.AddField("BodyShop_Rim_Ids", rimHistory.History);
            swrveComponent.Swrve_AddUserUpdateEvent(obj.ToString());
        }
    }
}
