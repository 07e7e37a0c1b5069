/*
 * Tracks every game profile loaded on the device and which one is active, all in static state
 * shared by the whole program. At startup GetAccountsFromPrefs reads the stored profile list; with
 * none it ensures a guest SWRVID exists and returns false, otherwise it collects unique user
 * names, deserializes each profile and activates the one recorded as last active. Creating an
 * account takes two steps: CreateNewRealAccount or RecoverOnlineAccount sets Status and the
 * pending info, then CreateProfile reads Status to decide whether a guest's data moves into the
 * new real account. Switches of the active profile made through the ActiveUser setter notify the
 * old and new profiles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions; 

using static Com.BRATEVEL.BRATEVELLib.Networking.BRATEVELOnlineGameProfile;

// Class for monitoring account and player information.
public sealed class PlayerManager
{
		#region static
		/// <summary>
		/// Pending account info stored by CreateNewRealAccount and RecoverOnlineAccount; it is read
		/// only through NewPlayerInfo.
		/// </summary>
		private static BRATEVELAccountInfo newPlayerInfo;

		/// <summary>
		/// Starts at Loading; CreateProfile moves a guest's data into a new real account only while
		/// this is Creating.
		/// </summary>
		private static ProfileStatusEnum profileStatus = ProfileStatusEnum.Loading;
		/// <summary>
		/// The profile last written by Save; SwitchAccount sends it to the server, and it keeps its
		/// old value when Save finds no active profile.
		/// </summary>
		private static BRATEVELOnlineGameProfile userToSave  = null;
		
		private PlayerManager()
		{
			// Static fields initialize in text order, so this constructor runs while instance is
			// still null and the check passes; the field initializer then stores the same object
			// again.
			if(instance != null)
			{
				Debug.LogError("PlayerProfile - Cannot have two instances of singleton.");
				return;
			}
			instance = this;
		}
		
		/// <summary>
		/// Profiles held in memory; HasUserInList, DeleteProfile and the Facebook lookups scan it,
		/// and Save passes it along with each profile.
		/// </summary>
		private static ArrayList onlineGameProfilesList = new ArrayList();
		private static string noActiveProfileSWRVID = string.Empty;
		private static BRATEVELOnlineGameProfile activeUser = null;
		/// <summary>
		/// User names read from the stored list; it only grows, and ProfileExists keeps it free of
		/// repeats.
		/// </summary>
		private static ArrayList profilesNameList = new ArrayList();
		private static PlayerManager instance = new PlayerManager();
		
		public static string NoActiveProfileSWRVID
		{
			get
			{
				return noActiveProfileSWRVID;
			}
			set
			{
				// Each assignment is written to PlayerPrefs at once, so the guest ID survives a
				// restart even before any profile exists.
				noActiveProfileSWRVID = value;	
				PlayerPrefs.SetString("NoActiveProfileSWRVID", NoActiveProfileSWRVID);
			}
		}
		
		public static string SwrveID
		{
			get
			{
				// With no active profile the guest SWRVID is returned instead, so this getter
				// never dereferences a null profile.
				if(activeUser == null)
				{
					return NoActiveProfileSWRVID;
				}
				return ActiveUser.SWRVID;
			}
		}
		static BRATEVELOnlineGameProfile ActiveUser
		{
			get
			{
				return activeUser;
			}
			set
			{
				// A switch made through this setter, including one to or from null, notifies the
				// profiles; assigning the profile that is already active calls
				// BecameInactiveProfile and then BecameActiveProfile on that same object.
				Debug.LogWarning("Setting active user. Is Replacing user: " + (activeUser != null) + " And logging in with new user: " + (value != null));
				
				// Mark the player's profile as inactive.
				if(activeUser != null)
				{
					activeUser.BecameInactiveProfile();
				}
				
				activeUser = value;
				if(activeUser != null)
				{
					activeUser.BecameActiveProfile();
				}
			}
		}
		
		public static PlayerManager Instance
		{
			get
			{
				return instance;
			}
		}
		
		public static ProfileStatusEnum Status
		{
			get 
			{ 
				return profileStatus; 
			}
			set
			{
				profileStatus = value;
			}
		}
		
		public static BRATEVELAccountInfo NewPlayerInfo
		{
			get 
			{ 
				return newPlayerInfo; 
			}
		}

		public static ArrayList OnlineProfilesList 
		{ 
			get 
			{ 
				return onlineGameProfilesList; 
			} 
		} 
	
		private static string LastActiveUser
		{
			get
			{
				// Read from encrypted storage on every access, giving an empty string when nothing
				// has been saved.
				return BRATEVELSaveLoadUtils.Instance.LoadEncryptedField(BRATEVELOnlineProtocol.LAST_ACTIVE_USER, string.Empty);
			}
		}
		
		public static int NumAccounts
		{
			get
			{
				return onlineGameProfilesList.Count;
			}
		}
		
		public static DRWProfile ActiveProfile
		{
			
			get
			{
				if(activeUser == null)
					Debug.LogWarning("Null active user");
				
				// The as cast yields null both when no profile is active and when the active one
				// is not a DRWProfile, so Save skips either case.
				return activeUser as DRWProfile;
			}
			set
			{
				// Goes through ActiveUser so that the activation callbacks run.
				ActiveUser = value;
			}
		}
		
		public static bool HasActiveProfile
		{
			get
			{
				return activeUser != null;
			}
		}
		
		// Called when game prefs are cleared.
		public static void PrefsCleared()
		{
			// Writes the field directly rather than through ActiveUser, so no activation callbacks
			// run here.
			activeUser = null;
			onlineGameProfilesList.Clear();
			
			BRATEVELOnlineGameProfile.HasAccountsOnDevice = false;
		}

		public static void AddFacebookFriends()
		{
			// ActiveProfile must be non-null here, or this line throws.
			bool hasAddedAlready = ActiveProfile.HasAddedFacebookFriends;
			
			if(BRATEVELFacebookManager.Instance.HasValidSession && !hasAddedAlready)
			{
				// The friend list arrives later in a callback; the flag is set only after a
				// non-null list has been sent, so a failed fetch leaves the call repeatable.
				BRATEVELFacebookManager.Instance.GetFriends(
				delegate(ArrayList friendList) 
				{
					if(friendList == null) 
					{
						Debug.LogWarning("Problem adding facebook friends to the account.");
						return;
					}
					
					ArrayList idList = new ArrayList();
					// Each friend entry is a Hashtable; only its "id" goes to the server, and
					// "name" is only logged.
					foreach(Hashtable friend in friendList)
					{
						idList.Add(friend["id"]);
						Debug.Log("FB ---- Adding  friend " + friend["name"] + " with id " + friend["id"]);
					}
					
					BRATEVELUnityHelper.Instance.NetworkManager.AddFacebookFriends(idList);
					
					// Set active profile friend count.
					ActiveProfile.HasAddedFacebookFriends = true;
				});
			}
		}

		public static bool GetAccountsFromPrefs()
		{
			string jsonProfiles = BRATEVELSaveLoadUtils.Instance.LoadEncryptedField(BRATEVELOnlineProtocol.PROFILE_LIST, string.Empty);
			// No stored profile list means no accounts on the device: a saved guest SWRVID is
			// reused, and a new one is created only when none exists, which the setter then
			// persists.
			if(jsonProfiles.Equals(string.Empty))
			{
				BRATEVELOnlineGameProfile.HasAccountsOnDevice = false; 
				NoActiveProfileSWRVID = PlayerPrefs.GetString("NoActiveProfileSWRVID", string.Empty);
				
				if(string.IsNullOrEmpty(NoActiveProfileSWRVID))
					NoActiveProfileSWRVID = BRATEVELOnlineConnection.CreateSWRVID("firstGuest");
				return false;
			}
			
			BRATEVELOnlineGameProfile.HasAccountsOnDevice = true; 
			
			// Order matters: the name list must be filled before the profiles can be loaded by
			// name.
			instance.DeserializeProfileNameList(jsonProfiles); // Create profile list of user names from prefs.
			instance.LoadAllProfilesFromDeviceStorage(); // Load all profiles from device storage.
			
			return true;
		}

		public static void CreateProfile(BRATEVELAccountInfo info, AccountTypeEnum accountType, int defaultCredits, bool setActiveUser)
		{
			// A user name already in memory skips creation and goes to the else branch below,
			// which only reactivates and updates that profile.
			if(!instance.HasUserInList(info.UserName))
			{
				// Creating over active guest. Transfer all info.
				if(activeUser != null && !activeUser.IsReal && accountType == AccountTypeEnum.eReal && Status == ProfileStatusEnum.Creating)
				{
					// Guest-to-real transfer, taken only while Status is Creating and a guest is
					// active: the guest's stored profile is reloaded, renamed and given the
					// Facebook ID if present, or else the password and email, while XMGID, SWRVID
					// and FirstPlay come from the in-memory guest. Example: a guest with 100
					// credits ends with 100 plus GameParameters.BONUS_CREDITS.
					string oldGuestUser = activeUser.UserName;
					// Expects the guest profile to be in encrypted storage; a missing entry comes
					// back null and the next line throws.
					BRATEVELOnlineGameProfile userToChange = instance.DeserializeProfileFromPrefs(oldGuestUser);
					userToChange.UserName = info.UserName;
					if(!string.IsNullOrEmpty(info.FBId))
					{
						userToChange.FacebookID = info.FBId;
					}else{
						userToChange.Password = info.Password;
						userToChange.Email = info.Email;
					}
						
					userToChange.AccountType = accountType;
					userToChange.XMGID = activeUser.XMGID;
					
					userToChange.GameCredits += GameParameters.BONUS_CREDITS;
					
					Debug.LogWarning("Transfering swrve id: " + activeUser.SWRVID);
					
					userToChange.SWRVID = activeUser.SWRVID;
					userToChange.FirstPlay = activeUser.FirstPlay;
					
					// Move car data.
					activeUser.TransferGameSpecificData<BRATEVELOnlineGameProfile>(userToChange);
					
					// The guest is dropped from the in-memory list before the renamed profile is
					// activated; the check at the end of this method then adds the new profile to
					// the list.
					ClearGuestUser(oldGuestUser);
					ActiveUser = userToChange;
				}else{       // Default creation of the profiles
					BRATEVELOnlineGameProfile newProfile = ProfileCreatorFactory.Instance.Create(info.UserName, info.Password, info.Email, accountType, defaultCredits);
					if(!string.IsNullOrEmpty(info.FBId))
					{
						newProfile.FacebookID = info.FBId;
					}
					
					// A different user already active means the account is being recovered.
					if(activeUser != null)
					{
						// An active user with no name, or with a different name, counts as a
						// recovery; the same name leaves Status unchanged.
						if(string.IsNullOrEmpty(activeUser.UserName) || !activeUser.UserName.Equals(newProfile.UserName))
						{
							Status = ProfileStatusEnum.Recovering;
						}
					}
					
					if(setActiveUser)
					{
						ActiveUser = newProfile;
					}else{
						// When the new profile is not activated, it is listed and saved at once,
						// and the current active profile is saved as well, so both are stored with
						// the updated list.
						onlineGameProfilesList.Add(newProfile);
						BRATEVELSaveLoadUtils.Instance.Save(newProfile, onlineGameProfilesList);
						if(activeUser != null)
						{
							BRATEVELSaveLoadUtils.Instance.Save(ActiveUser, onlineGameProfilesList);
						}
					}
				}
				
				// Covers both branches above: whichever profile ended up active is added to the
				// list if its name is missing.
				if(activeUser != null && !instance.HasUserInList(activeUser.UserName))
				{
					onlineGameProfilesList.Add(activeUser);
				}
			}
			else //user has already been created
			{
				// There is no break, so every profile with this name is activated in turn and the
				// last match wins; credentials follow the same Facebook-ID-or-password rule as the
				// transfer.
				foreach(BRATEVELOnlineGameProfile profile in onlineGameProfilesList)
				{
					if(profile.UserName == info.UserName)
					{
						ActiveUser = profile;
						if(string.IsNullOrEmpty(info.FBId))
						{
							activeUser.Password = info.Password;
							activeUser.Email = info.Email;
						}else{
							activeUser.FacebookID = info.FBId;
						}
						
						activeUser.AccountType = accountType;
					}
				}
				// Logged on every pass through this branch, even when a match was found.
				Debug.Log("FAIL " + info.UserName);
			}
		}
		
		private static void ClearGuestUser(string guestUserName)
		{
			// Only removes the guest from the in-memory list; ReCreateNewGuestAccount then asks
			// the network manager for a replacement guest.
			DeleteProfile(guestUserName);
			BRATEVELUnityHelper.Instance.NetworkManager.ReCreateNewGuestAccount();
		}
		
		private static void DeleteProfile(string username)
		{
			foreach(BRATEVELOnlineGameProfile profile in onlineGameProfilesList)
			{
				if(profile.UserName == username)
				{
					onlineGameProfilesList.Remove(profile);
					// The break is required: removing an item from an ArrayList inside its own
					// foreach makes the next step of the loop throw.
					break;
				}
			}
		}
		
		public static void RecoverAccount(BRATEVELAccountInfo obj)
		{
			// Saves the current profile before CreateProfile can replace it as the active one.
			Save();
			
			// Always requests a real account that becomes active immediately; the credit amount is
			// used only if a new profile is created rather than an existing one reactivated.
			CreateProfile(obj, AccountTypeEnum.eReal, 777, true);
		}

		public static void Save()
		{
			// When ActiveProfile is null nothing is saved, and userToSave keeps its previous
			// value.
			if(ActiveProfile != null)
			{
				userToSave = activeUser;
				BRATEVELSaveLoadUtils.Instance.Save(userToSave, onlineGameProfilesList);
			}
		}
		
		// Switch non logged-in guest account to already established online account with username and password.
		public static void SwitchAccount(string userName)
		{
			// Order matters: save locally, push that same saved profile to the server, log out of
			// Facebook, then load the target profile from storage and start Facebook
			// authentication for it.
			Save();
				
			// Save the current account.
			BRATEVELUnityHelper.Instance.NetworkManager.SaveProfileToServerWithProfile(userToSave);
			BRATEVELFacebookManager.Instance.Logout();
			
			// A name missing from storage yields null here, which leaves no active profile.
			ActiveUser = instance.DeserializeProfileFromPrefs(userName);
			BRATEVELUnityHelper.Instance.NetworkManager.PerformFacebookAuthentication();
		}
		
		public static void SwitchToGuestAccountNoSave()
		{
			// Changes to the current profile are not written first; if no guest is listed, the
			// lookup uses an empty name.
			ActiveUser = instance.DeserializeProfileFromPrefs(GetGuestUserName());
		}

		public static bool HasAccountWithFacebookID(string fbid)
		{
			foreach(BRATEVELOnlineGameProfile profile in onlineGameProfilesList)
			{
				// Profiles without a Facebook ID are skipped, so a null or empty fbid never
				// matches.
				if(!string.IsNullOrEmpty(profile.FacebookID) && profile.FacebookID == fbid)
					return true;
			}
			
			return false;
		}
		
		public static BRATEVELOnlineGameProfile AccountWithFacebookId(string fbid)
		{
			foreach(BRATEVELOnlineGameProfile profile in onlineGameProfilesList)
			{
				if(!string.IsNullOrEmpty(profile.FacebookID) && profile.FacebookID == fbid)
					return profile;
			}
			
			return null;
		}
		
		public static string GetGuestUserName()
		{
			// The first non-real profile in list order wins; the result is an empty string when
			// every listed profile is real or the list is empty.
			foreach(BRATEVELOnlineGameProfile profile in onlineGameProfilesList)
			{
				if(!profile.IsReal)
				{
					return profile.UserName;
				}
			}
			
			return string.Empty;
		}
		#endregion
		
		#region nonstatic
		private void LoadAllProfilesFromDeviceStorage()
		{
			// A name whose stored data parses as null is skipped, and a duplicate name is logged
			// instead of added.
			foreach(string profileName in profilesNameList)
			{
				BRATEVELOnlineGameProfile newProfile = DeserializeProfileFromPrefs(profileName);
				if(newProfile != null)
				{
					if(!instance.HasUserInList(profileName))
					{
						onlineGameProfilesList.Add(newProfile);
					}
					else{
						Debug.LogWarning("ERROR: Trying to add duplicate user " + profileName);
					}
					
					// LastActiveUser is read from storage again on each iteration.
					if(LastActiveUser.Equals(profileName))
					{
						Debug.Log("active user is " + profileName);
						ActiveUser = newProfile;
					}
				}
			}
			
			// Reached with activeUser still null when no stored name matched the last active user.
			if(activeUser == null)
			{
				Debug.LogWarning("FATAL ERROR in last profile retrieval");
			}
		}
		
		private string CleanInput(string strIn)
		{
			// Removes every newline and tab: "a\tb\n" becomes "ab"; carriage returns and spaces
			// stay.
			return Regex.Replace(strIn, @"[\n\t]", string.Empty);
		}
		
		private bool HasUserInList(string name)
		{
			foreach(BRATEVELOnlineGameProfile profile in onlineGameProfilesList)
			{
				// Case-sensitive comparison; a listed profile with a null UserName throws here.
				if(profile.UserName.Equals(name))
					return true;
			}
			return false;
		}
		
		private bool ProfileExists(string name)
		{
			// Checks the name list read from storage, not the loaded profiles that HasUserInList
			// checks.
			foreach(string profileName in profilesNameList)
			{
				if(name == profileName)
				{
					return true;
				}
			}
			return false;
		}
		
		private void DeserializeProfileNameList(string profileList)
		{
			// The stored value is an object whose PROFILE_LIST field holds an array of entries,
			// each carrying a USERNAME_PARAM field.
			JSONObject js = new JSONObject(profileList);
			JSONObject profileJSONList = js.GetField(BRATEVELOnlineProtocol.PROFILE_LIST);

			if(profileJSONList == null)
			{
				Debug.LogWarning(" ERROR null profile array ");
				return;
			}

			foreach(JSONObject profile in profileJSONList.list)
			{
				string username = JSONObject.GetString(profile.GetField(BRATEVELOnlineProtocol.USERNAME_PARAM));
				
				if(!ProfileExists(username))
				{
					profilesNameList.Add(username);
				}
			}
		}
		
		private BRATEVELOnlineGameProfile DeserializeProfileFromPrefs(string profileName)
		{
			// Returns null, with a warning, whenever the parsed JSON has type NULL; among the
			// callers, only LoadAllProfilesFromDeviceStorage checks for that.
			string profileData = BRATEVELSaveLoadUtils.Instance.LoadEncryptedField(profileName, null);
			JSONObject jsonProfile = new JSONObject(profileData);
			BRATEVELOnlineGameProfile newProfile = null;
			if(jsonProfile.type != JSONObject.Type.NULL)
			{
				newProfile = ProfileCreatorFactory.Instance.Load(jsonProfile);
			}
			else{
				
				Debug.LogWarning(" Empty json profile " + profileName + profileData);
			}
			return newProfile;
		}
		
		// Create a new account with the temporary name, password, and email provided.
		public void CreateNewRealAccount(BRATEVELAccountInfo basicInfo )
		{
			// Status Creating is what lets a later CreateProfile move the active guest's data into
			// the new real account.
			Status = ProfileStatusEnum.Creating;
			newPlayerInfo = basicInfo;
		}
		  
		public void ValidatedLastSession()
		{
			// Puts Status back to Loading, which keeps CreateProfile off the guest-transfer
			// branch.
			Status = ProfileStatusEnum.Loading;
		}
		
		public void RecoverOnlineAccount(BRATEVELAccountInfo basicInfo)
		{
			// Like CreateNewRealAccount, but with Recovering, so CreateProfile takes its default
			// creation branch.
			Status = ProfileStatusEnum.Recovering;
			newPlayerInfo = basicInfo;
		}
	
		#endregion
}
