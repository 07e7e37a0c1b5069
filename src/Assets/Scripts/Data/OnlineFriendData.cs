/// <summary>
/// Plain holder for one leaderboard row: a friend's name, car name, and time and speed as text.
/// </summary>
public class OnlineFriendData
{
    public string time;
    public string speed;
    public string name;
    public string carName;

    public OnlineFriendData(string name, string carName, string time, string speed)
    {
        this.name = name;
        this.carName = carName;
        this.time = time;
        this.speed = speed;
    }
}
