// How a friend is named when added: by BRATEVEL user name or by Facebook id.
public enum FriendServiceTypeEnum
{
	eUsername = 0,
	eFacebook = 1
}
