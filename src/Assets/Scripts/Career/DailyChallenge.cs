/*
 * Holds one daily challenge's car, color, description, reward and win condition, all fixed at
 * construction, plus its outcome. IsSuccessful stays false until Complete is called, and a later
 * call replaces the earlier result.
 */
using UnityEngine;

public class DailyChallenge {
    private string carName;
    private Color carColor;
    private string description;
    private int crReward;
    
    private eDailyChallengeWinCondition winCondition;
    private bool isSuccessful;
    public DailyChallenge(string carName, Color carColor, string description, int crReward, eDailyChallengeWinCondition winCond ){
        this.carName = carName;
        this.carColor = carColor;
        this.description = description;
        this.crReward = crReward;
        this.winCondition = winCond;
    }
    public string CarName{
        get{
            return carName;
        }
    }
    public Color CarColor{
        get{
            
            return carColor;
        }
    }
    public string Description{
        get{
            return description;
        }
    }
    public int CrReward{
        get{
            return crReward;
        }
    }
    public eDailyChallengeWinCondition WinCondition{
        get{
            return winCondition;
        }
    }
    public bool IsSuccessful {
        get{
            return isSuccessful;
        }
    }
    public void Complete( bool isWon ){
        isSuccessful = isWon;
    }
}
