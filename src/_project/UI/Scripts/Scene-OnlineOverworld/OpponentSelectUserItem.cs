/*
 * Sets a leaderboard entry's car name and player name on their text meshes, then has the shared
 * leaderboard helper load that car's model at carPosition, passing defaultCarTexture.
 */
using UnityEngine;
using Com.BRATEVEL.UnityLib.Community;

public class OpponentSelectUserItem : MonoBehaviour {


    public tk2dTextMesh carNameMesh;
    public tk2dTextMesh playerNameMesh;

    public GameObject defaultCarTexture;
    public Transform carPosition;

    public void Init(string carName, string playerName)
    {

        this.carNameMesh.text = carName;
        this.carNameMesh.Commit();

        this.playerNameMesh.text = playerName;
        this.playerNameMesh.Commit();

        ScrollListLeaderboardHelper.Instance.LoadCar(carName, this.carPosition, this.defaultCarTexture);

    }
}
