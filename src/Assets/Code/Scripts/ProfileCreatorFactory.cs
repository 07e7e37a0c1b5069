/*
 * A single shared factory that builds every profile as a DRWProfile, whether new or loaded from
 * JSON, and chooses which network manager to create. gameType starts at DRW and has no setter, so
 * CreateNetworkManager returns a DRWNetworkManager. The two-argument Create passes only a user
 * name and an account type, while the longer overload also passes a password, an email and
 * starting credits.
 */
using UnityEngine;

using static Com.BRATEVEL.BRATEVELLib.Networking.BRATEVELOnlineGameProfile;

public sealed class ProfileCreatorFactory
{
	private static ProfileCreatorFactory instance = new ProfileCreatorFactory();
	
	private eGameType gameType = eGameType.DRW;
	
	public eGameType GameType
	{
		get
		{
			return gameType;
		}
	}
	
	public static ProfileCreatorFactory Instance 
	{ 
		get 
		{ 
			return instance; 
		} 
	} 
	
	private ProfileCreatorFactory() 
	{ 
	}
	
	public BRATEVELOnlineGameProfile Create(string inUsername, int inAccountType)
	{
		Debug.LogWarning("Create No password profile" + inUsername);
		return new DRWProfile(inUsername, inAccountType);
	}
	
	public BRATEVELOnlineGameProfile Create(string inUsername, string inPassword, string inEmail, AccountTypeEnum inAccountType, int inGameCredits)
	{
		Debug.LogWarning("Create full profile: " + inUsername);
		return new DRWProfile(inUsername, inPassword, inEmail, inAccountType, inGameCredits);
	}

	public BRATEVELOnlineGameProfile Load(JSONObject jProfile)
	{
		return new DRWProfile(jProfile);
	}
	
	public BRATEVELNetworkManager CreateNetworkManager()
	{
		if(gameType == eGameType.DRW)
		{
			return new DRWNetworkManager();
		}
		
		return new BRATEVELNetworkManager();
	}
}
