// The answer to a friend request.
public enum FriendConfirmResponseEnum
{
	eAccept,
	eReject
}
