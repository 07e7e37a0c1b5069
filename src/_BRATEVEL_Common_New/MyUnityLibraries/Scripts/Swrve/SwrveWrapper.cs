/*
 * Static wrapper that stores credentials for a remote analytics and A/B-testing service, fetches
 * item resources over HTTP and caches them by each resource's uid. Initialize records the user id
 * and keys and starts one background fetch on the shared helper's coroutine runner. That fetch
 * saves the raw response as an encrypted field, parses it into the shared resource dictionary and
 * raises ItemsConfigurationUpdated. LoadCachedConfig fills the same dictionary from the saved
 * field, so GetItemParams can answer before or without a network reply. The event, user-data and
 * currency methods only write to the Unity log, and each logs an error first when no user is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A wrapper around the Swrve API for this game including fetching AB test params.
/// Warning:  This class is written on the assumption that the Swrve API client will be loaded
/// before this class but may be more safely logged in at the Game object's entry 
/// point.  It also depends on the BRATEVELUnityHelper.  Be sure to load that prior.
/// </summary>
public class SwrveWrapper
{
    private const string URLGetItem = "https://tenant.swrve.example/api/1/items";
    private const string URLABTestResources = "https://tenant.abtest.swrve.example/api/1/user_resources";
    /// <summary>
    /// Storage key for the last accepted raw response, written after a successful full fetch and
    /// read back by LoadCachedConfig.
    /// </summary>
    private const string CACHED_CONFIG_KEY = "SWRVE.AB_RESOURCES.DATA";

    public delegate void ItemParamsDelegate(string itemId, JSONObject data);
    public delegate void ItemUpdatedDelegate();

    /// <summary>
    /// Starts with an empty delegate, so it can be invoked with no null check even when nothing has
    /// subscribed. It is raised only after a full fetch has been accepted and parsed.
    /// </summary>
    public static event ItemUpdatedDelegate ItemsConfigurationUpdated = delegate() {};

    public SwrveWrapper() {}

    /// <summary>
    /// Set by Initialize and cleared by Close. The fetch URLs embed APIKey and PersonalKey as they
    /// stand when the request is built.
    /// </summary>
    private static string UserId = null;
    private static string APIKey = null;
    private static string PersonalKey = null;
    /// <summary>
    /// Shared cache keyed by resource uid. A later entry with the same uid overwrites an earlier
    /// one, and nothing removes entries, so Close leaves the cache filled.
    /// </summary>
    private static Dictionary<string, JSONObject> swrveResources = new Dictionary<string, JSONObject>();
    /// <summary>
    /// Prevents overlapping full fetches. Initialize sets it when it starts one, and each exit path
    /// of GetAllResourcesWithABTests resets it.
    /// </summary>
    private static bool isFetchingABParams = false;

    public static void LoadCachedConfig()
    {
        // An absent or empty saved value leaves the cache as it is.
        string rawdata = BRATEVELSaveLoadUtils.Instance.LoadEncryptedField(CACHED_CONFIG_KEY, null);

        if (String.IsNullOrEmpty(rawdata))
        {
            return;
        }

        // The saved text is a raw response from an earlier fetch, so it parses into the array
        // shape ParseResources expects.
        JSONObject resources = new JSONObject(rawdata);
        ParseResources(resources);
    }

    public static void Initialize(int gameId, string apiKey, string userId, string personalKey)
    {
        UserId = userId;
        APIKey = apiKey;
        PersonalKey = personalKey;

        if (Application.isEditor)
        {
        }
        else
        {
            Debug.Log("Swrve is not supported on this platform.");
        }

        // A second Initialize while a fetch is running updates the stored keys but starts no new
        // request. The running request built its URL before its first yield, using the earlier
        // keys.
        if (!isFetchingABParams)
        {
            isFetchingABParams = true;
            // The coroutine runs on the shared helper's MonoBehaviour, so that object must stay
            // active until the request finishes.
            BRATEVELUnityHelper.Instance.StartCoroutine(GetAllResourcesWithABTests());
        }
    }

    public static void Close()
    {
        UserId = null;
        APIKey = null;
        PersonalKey = null;

        if (Application.isEditor)
        {
        }
        else
        {
            Debug.Log("Swrve is not supported on this platform.");
        }
    }

    public static void LogEvent(string eventName)
    {
        // A missing user only produces an error log; the method carries on.
        if (UserId == null)
        {
            Debug.LogError("No current swrve user logged in!");
        }

        if (Application.isEditor)
        {
            Debug.Log("Cannot log swrve events in the editor!");
        }
        else
        {
            Debug.Log("Swrve is not supported on this platform.");
        }
    }
    public static void LogEvent(string eventName, JSONObject json)
    {
        if (UserId == null)
        {
            Debug.LogError("No current swrve user logged in!");
        }

        if (Application.isEditor)
        {
            // print() is called on json, so this editor path needs a non-null argument.
            Debug.Log(String.Format("Cannot log swrve events in editor.\nName: {0}\nParams: {1}", eventName, json.print()));
        }
        else
        {
            Debug.Log("Swrve is not supported on this platform.");
        }
    }

    public static void LogEvent(string eventName, StringTable data)
    {
        if (UserId == null)
        {
            Debug.LogError("No current swrve user logged in!");
        }

        // Converts the table to a JSONObject and delegates, so when no user is set the
        // missing-user error is logged twice.
        LogEvent(eventName, new JSONObject(data));
    }

    public static void SetUserData(JSONObject json)
    {
        if (UserId == null)
        {
            Debug.LogError("No current swrve user logged in!");
        }

        if (Application.isEditor)
        {
            Debug.Log(String.Format("Cannot update swrve user data in editor.\nParams: {0}", json.print()));
        }
        else
        {
            Debug.Log("Swrve is not supported on this platform");
        }
    }

    public static void GivenCurrency(string currencyId, int amount)
    {
        if (UserId == null)
        {
            Debug.LogError("No current swrve user logged in!");
        }

        if (Application.isEditor)
        {
            Debug.Log(String.Format("Cannot update swrve currency in editor.\nCurrency Id: {0}\nAmount: {1}", currencyId, amount));
        }
        else
        {
            Debug.Log("Swrve is not supported on this platform");
        }
    }

    public static void PurchaseCurrency(string currencyId, int amount, double price, string localeCode)
    {
        if (UserId == null)
        {
            Debug.LogError("No current swrve user logged in!");
        }

        if (Application.isEditor)
        {
            Debug.Log(String.Format("Cannot update swrve currency in editor.\nCurrency Id: {0}\nAmount: {1}\nPrice: {2}\nLocale: {3}", currencyId, amount, price, localeCode));
        }
        else
        {
            Debug.Log("Swrve is not supported on this platform");
        }
    }

    public static void PurchaseItem(string item, string currencyId, int perItemCost, int quantity)
    {
        if (UserId == null)
        {
            Debug.LogError("No current swrve user logged in!");
        }

        if (Application.isEditor)
        {
            Debug.Log(String.Format("Cannont update swrve purchase in editor.\nItem: {0}\nCurrency: {1}\nPer Item Cost: {2}\nQuantity: {3}", item, currencyId, perItemCost, quantity));
        }
        else
        {
            Debug.Log("Swrve is not supported on this platform");
        }
    }

    /// <summary>
    /// Builds the request from the stored keys, waits for the download, then validates the
    /// response, saves it, applies it to the cache and raises the update event.
    /// </summary>
    private static IEnumerator GetAllResourcesWithABTests()
    {
        string swrveURLRequest = null;

        swrveURLRequest = String.Format("{0}?api_key={1}&personal_key={2}",
                                URLGetItem, APIKey, PersonalKey
                        );

        Debug.Log("Fetching all resources plus A/B Test data from " + URLGetItem);

        WWW itemRequest = new WWW(swrveURLRequest);
        // Yielding a WWW resumes the coroutine once the download completes or fails.
        yield return itemRequest;

        // On a network error the cache and the saved copy are left unchanged and no update event
        // fires.
        if (itemRequest.error != null)
        {
            Debug.LogWarning("Error attempting to fetch Swrve A/B Resource data.");
            isFetchingABParams = false;
            yield break;
        }

        JSONObject resources = new JSONObject(itemRequest.text);

        // A response that parses to a JSON null is rejected before it can overwrite the saved
        // copy.
        if (resources == null || resources.type == JSONObject.Type.NULL)
        {
            Debug.LogError("Bad A/B resource data from swrve!");
            isFetchingABParams = false;
            yield break;
        }

        // The response is saved before it is parsed. A body that is valid JSON but not an array is
        // still stored, and LoadCachedConfig later rejects it the same way.
        BRATEVELSaveLoadUtils.Instance.SaveEncryptedField(CACHED_CONFIG_KEY, itemRequest.text);

        ParseResources(resources);
        // Fires even if ParseResources rejected the data or skipped every entry.
        ItemsConfigurationUpdated();
        isFetchingABParams = false;
    }

    /// <summary>
    /// Reads only the local cache and makes no request. Returns null for an unknown id or before
    /// any data has loaded.
    /// </summary>
    public static JSONObject GetItemParams(string itemId)
    {
        JSONObject result = null;
        swrveResources.TryGetValue(itemId, out result);
        return result;
    }

    /// <summary>
    /// Unlike the full fetch, this has no in-flight guard and does not touch the cache; the result
    /// goes only to the callback.
    /// </summary>
    public static void FetchItemParams(string itemId, ItemParamsDelegate callback)
    {
        BRATEVELUnityHelper.Instance.StartCoroutine(FetchItemParams_Impl(itemId, callback));
    }

    private static void ParseResources(JSONObject resources)
    {
        // Anything but a JSON array is rejected whole and leaves the cache unchanged.
        if (resources == null || resources.type != JSONObject.Type.ARRAY)
        {
            Debug.LogError("Could not parse resource data, unexpected format!");
            return;
        }

        foreach (JSONObject resource in resources.list)
        {
            JSONObject id = resource.GetField("uid");

            // Each entry needs a non-empty string uid; other entries are skipped with a warning.
            // For example, a numeric uid 5 is skipped rather than stored as "5".
            if (id == null || id.type != JSONObject.Type.STRING || String.IsNullOrEmpty(JSONObject.GetString(id)))
            {
                Debug.LogWarning("Bad item, no property 'uid' in " + resource.print());
                continue;
            }

            // Entries are merged rather than replaced, so ids missing from this response keep
            // their older entries.
            swrveResources[JSONObject.GetString(id)] = resource;
        }
    }

    private static IEnumerator FetchItemParams_Impl(string itemId, ItemParamsDelegate callback)
    {
        string swrveURLRequest = String.Format("{0}?api_key={1}&personal_key={2}",
                                URLGetItem, APIKey, PersonalKey
                        );
        // A null itemId leaves off the item parameter, giving the same URL as the full fetch.
        if (itemId != null)
        {
            swrveURLRequest += "&item=" + itemId;
        }

        WWW itemRequest = new WWW(swrveURLRequest);
        yield return itemRequest;

        // The error is only logged, so execution continues and the callback still learns of the
        // failure.
        if (itemRequest.error != null)
        {
            Debug.LogError("Error attempting to fetch Swrve item data for item '" + itemId + "' from URL '" + URLGetItem + "'.");
        }

        // On failure the callback receives a JSON null object, not a null reference, so callers
        // check data.type to detect it. A null callback drops the result.
        if (callback != null)
        {
            if (itemRequest.error == null)
            {
                // The body is parsed without checking its type; callers get whatever structure
                // came back.
                JSONObject data = new JSONObject(itemRequest.text);
                callback(itemId, data);
            }
            else
            {
                callback(itemId, new JSONObject(JSONObject.Type.NULL));
            }
        }
    }
}
