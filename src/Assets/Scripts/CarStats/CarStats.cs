/*
 * Holds a car's performance stats, prices and unlock level, along with its tuning, upgrade levels,
 * bonuses and custom parts. Base and max values are copied in through CopyStats. The current hp,
 * tq, wt and accelCoefficient are then derived by DeserializeUpgrades, which resets them to base
 * and adds, for each upgrade type, a share of the base-to-limit range scaled by the saved level.
 * RValue and the letter-rank methods turn the weight-to-power ratios into a rank through the car
 * database. The cost methods pick a currency and add level-gap surcharges against the active
 * player's level.
 */
using UnityEngine;
using System;
using Com.BRATEVEL.BRATEVELLib.Networking;

[System.Serializable]
public class CarStats{
    public string carClass;
    public float hp;
    public float baseHp;
    public float maxHp;
    public float tq;
    public float baseTq;
    public float maxTq;
    public float cl;
    public float wt;
    public float baseWt;
    public float minWt;
    [SerializeField]
    public int cost;
    [SerializeField]
    public int costDRP;
    public int levelUnlocked;
    public float accelCoefficient;
    public float baseAccelCoefficient;
    public float maxAccelCoefficient;
    public string promo_image;
    public CarTuning carTuning = new CarTuning();
    /// <summary>
    /// One level per UpgradeType, reached through the upgrade-level methods below.
    /// </summary>
    private UpgradeLevels upgradeLevels;
    public CarBonuses CarBonuses{get;private set;}
    public CarCustomParts CarCustomParts{get;private set;}

    
    public CarStats(){
        upgradeLevels = new UpgradeLevels();
        CarBonuses = new CarBonuses();
        CarCustomParts = new CarCustomParts();
    }

    /// <summary>
    /// Deserialize does not set levelUnlocked, and a fresh instance has 0, so this sets it to 1.
    /// </summary>
    public CarStats( JSONObject j, string carName ) : this(){
        if(levelUnlocked<=0){
            levelUnlocked = 1;
        }
        Deserialize(j);
    }
    
    
    //rank functions - R-value, letter rank
    public float DeltaHP(){
        return (maxHp - baseHp);
    }
    public float DeltaTQ(){
        return (maxTq - baseTq);
    }
    //weight decreases, smaller is better
    public float DeltaWT(){
        return (baseWt - minWt);
    }
    public float DeltaAC(){
        return (maxAccelCoefficient - baseAccelCoefficient);
    }
    /// <summary>
    /// A weighted sum of weight/hp and weight/tq using the rank coefficients, rounded to two
    /// decimals: a raw 3.14159 becomes Round(314.159)/100 = 3.14.
    /// </summary>
    public float RValue{
        get{
            return Mathf.Round( (DRWProtocol.CAR_RANK_COEF_A*(wt / hp) + DRWProtocol.CAR_RANK_COEF_B*(wt / tq) )*100f )/100f;
        }
    }
    /// <summary>
    /// The same formula applied to base stats, so it ignores upgrades.
    /// </summary>
    public float BaseRValue{
        get{
            return Mathf.Round( (DRWProtocol.CAR_RANK_COEF_A*(baseWt / baseHp) + DRWProtocol.CAR_RANK_COEF_B*(baseWt / baseTq) ) *100f)/100f;
        }
    }
    /**
     * Every car should have cost or costDRP parameter. cost takes precedence.
     */
    public int Cost{
        get{
            if(cost==0){
                return costDRP;
            } else {
                return cost;
            }
        }
    }
    /// <summary>
    /// Matches Cost: a zero cost means the price is costDRP in Premium currency; otherwise the
    /// price is cost in Regular currency.
    /// </summary>
    public BRATEVELOnlineGameProfile.eCurrencyType CurrencyType{
        get{
            if(cost==0){
                return BRATEVELOnlineGameProfile.eCurrencyType.Premium;
            } else {
                return BRATEVELOnlineGameProfile.eCurrencyType.Regular;
            }
        }
    }
    
    public BRATEVELOnlineGameProfile.eCurrencyType PurchaseCurrencyType{
        get{
            // Reports Premium when the car's unlock level is above the active player's level.
            // Otherwise it follows the same zero-cost rule as CurrencyType.
            if(this.levelUnlocked> PlayerManager.ActiveProfile.PlayerLevel){
                return BRATEVELOnlineGameProfile.eCurrencyType.Premium;
            }
            if(cost==0){
                return BRATEVELOnlineGameProfile.eCurrencyType.Premium;
            } else {
                return BRATEVELOnlineGameProfile.eCurrencyType.Regular;
            }
        }
    }
    //serialize to car_stats_entry json object
    public JSONObject Serialize(){
        // Only tuning, upgrade levels, bonuses and custom parts are written. CarListEntry restores
        // base stats, prices and unlock level from the car database on load.
        JSONObject jBasic = new JSONObject(JSONObject.Type.OBJECT);
        jBasic.AddField(DRWProtocol.CAR_TUNING, carTuning.Serialize());
        jBasic.AddField(DRWProtocol.CAR_UPGRADE_LEVELS_CONTAINER, upgradeLevels.Serialize());
        jBasic.AddField(DRWProtocol.CAR_BONUSES, CarBonuses.Serialize());
        jBasic.AddField(DRWProtocol.CAR_CUSTOM_PARTS, CarCustomParts.Serialize());
        return jBasic;
    }
    
    public void Deserialize( JSONObject jData){
        // The tuning and upgrade-level fields are read unconditionally. Bonuses and custom parts
        // are optional and keep their current values when absent.
        carTuning.Deserialize(jData.GetField(DRWProtocol.CAR_TUNING));
        upgradeLevels.Deserialize(jData.GetField(DRWProtocol.CAR_UPGRADE_LEVELS_CONTAINER));
        // Runs right after the levels are read so that the current stats reflect them. Base and
        // max values must already be set, as CarListEntry does with CopyStats.
        DeserializeUpgrades();
        if(jData.HasField(DRWProtocol.CAR_BONUSES)){
            CarBonuses.Deserialize(jData.GetField(DRWProtocol.CAR_BONUSES));
        }
        if(jData.HasField(DRWProtocol.CAR_CUSTOM_PARTS)){
            CarCustomParts.Deserialize(jData.GetField(DRWProtocol.CAR_CUSTOM_PARTS));
        }
    }
    /// <summary>
    /// Copies scalar stats and prices, then copies the tuning values into this instance's own gear
    /// array.
    /// </summary>
    public void CopyStats(CarStats passedCarStats){
        this.carClass = passedCarStats.carClass;
        this.hp = passedCarStats.hp;
        this.baseHp = passedCarStats.baseHp;
        this.maxHp = passedCarStats.maxHp;
        this.tq  = passedCarStats.tq;
        this.baseTq = passedCarStats.baseTq;
        this.maxTq = passedCarStats.maxTq;
        wt = passedCarStats.wt;
        baseWt = passedCarStats.baseWt;
        minWt = passedCarStats.minWt;
        levelUnlocked = passedCarStats.levelUnlocked;
        accelCoefficient = passedCarStats.accelCoefficient;
        baseAccelCoefficient = passedCarStats.baseAccelCoefficient;
        maxAccelCoefficient = passedCarStats.maxAccelCoefficient;
        cost = passedCarStats.cost;
        costDRP = passedCarStats.costDRP;
        promo_image = passedCarStats.promo_image;
        //make copy of car tuning
        this.carTuning.downForce = passedCarStats.carTuning.downForce;
        this.carTuning.stabilizer = passedCarStats.carTuning.stabilizer;
        this.carTuning.tireCompound = passedCarStats.carTuning.tireCompound;
        this.carTuning.boostPressure = passedCarStats.carTuning.boostPressure;
        // The element-wise copy keeps the two gear arrays separate. Both arrays must hold at least
        // NUM_GEARS entries.
        for(int i=0; i<GameParameters.NUM_GEARS; ++i){
            this.carTuning.gearRatios[i] = passedCarStats.carTuning.gearRatios[i];
        }
        // Upgrade levels are rebuilt in a fresh array from the source's JSON form, so the array is
        // not shared. Bonuses are rebuilt from their JSON form in the same way.
        this.upgradeLevels = new UpgradeLevels();
        this.upgradeLevels.Deserialize(passedCarStats.upgradeLevels.Serialize());
        CarBonuses = new CarBonuses();
        CarBonuses.Deserialize(passedCarStats.CarBonuses.Serialize());
    }
    
    public void DeserializeUpgrades(){
        // Starting from base values means repeated calls give the same result instead of stacking
        // upgrades.
        hp = baseHp;
        tq = baseTq;
        wt = baseWt;
        accelCoefficient = baseAccelCoefficient;
        // Apply car upgrades manually
        for (int i = 0; i < CarUpgrade.GetUpgradeCount(); i++)
        {
            // Index i is cast to UpgradeType, so the enum's values are taken to run from 0 to
            // count-1, matching the levels array.
            UpgradeCategory category = ManagerFactory.Instance.UpgradeDatabase.GetUpgradeCategory((UpgradeType)i);
            ApplyUpgrade(category, upgradeLevels.GetValue(i));
        }
    }
    
    //Apply a single personal tuning upgrade to the car stats
    public void ApplyUpgrade( UpgradeCategory category, int upgradeLevel)
    {
        // Adds the increments to the current values. Called outside DeserializeUpgrades, it stacks
        // onto whatever the current values are.
        UpgradeIncrement upgradeIncrement = CalculateUpgradeIncrement(category, upgradeLevel);
        hp += upgradeIncrement.hpIncrement;
        tq += upgradeIncrement.tqIncrement;
        wt += upgradeIncrement.wtIncrement;
        accelCoefficient += upgradeIncrement.acIncrement;
    }
    public UpgradeIncrement CalculateUpgradeIncrement( UpgradeCategory category, int upgradeLevel)
    {
        int totalNumberOfUpgrades = category.numUpgradeLevels;
        float hpUpgradePercentage = category.categoryPercentage.hp / 100f;
        float tqUpgradePercentage = category.categoryPercentage.tq / 100f;
        float wtUpgradePercentage = category.categoryPercentage.wt / 100f;
        float accelerationCoefficientUpgradePercentage = category.categoryPercentage.ac / 100f;

        // Each level adds the range divided by numUpgradeLevels, times the category's percentage.
        // Example: baseHp 100, maxHp 200, 5 levels, category hp 50, level 2 gives 100 / 5 * 0.5 *
        // 2 = 20 extra hp.
        float deltaHp = DeltaHP() / totalNumberOfUpgrades * hpUpgradePercentage * upgradeLevel;
        float deltaTq = DeltaTQ() / totalNumberOfUpgrades * tqUpgradePercentage * upgradeLevel;
        float deltaWt = DeltaWT() / totalNumberOfUpgrades * wtUpgradePercentage * upgradeLevel;
        float deltaAc = DeltaAC() / totalNumberOfUpgrades * accelerationCoefficientUpgradePercentage * upgradeLevel;

        return new UpgradeIncrement(deltaHp, deltaTq, deltaWt, deltaAc);
    }
    
    /* Gets the string representation of the rank of this car. */
    public string LetterRank(int carRankIndex){
        string result;
        // Ranks up to 7 are the class letter plus the number. Above 7, the number stays 7 and one
        // '+' is added per extra step. For class B, index 5 gives B5 and index 9 gives B7++.
        if(carRankIndex<=7){
            result = carClass + carRankIndex;
        } else {
            result = carClass + "7";
            for(int i=0; i<(carRankIndex -7); i++){
                result +="+";
            }
        }
        return result;
    }
    public string LetterRank(bool useBaseStats){
        return LetterRank(CarRankIndex(useBaseStats));
    }
    public int CarRankIndex(bool useBaseCarStats, string curCarClass ){
        // The database maps an R value and a class to a rank index; using base stats gives the
        // car's stock rank.
        if(useBaseCarStats){
            return ManagerFactory.Instance.CarDatabase.CalculateCarRankIndex(BaseRValue, curCarClass);
        } else {
            return ManagerFactory.Instance.CarDatabase.CalculateCarRankIndex(RValue, curCarClass);
        }
    }
    public int CarRankIndex(bool useBaseCarStats){
        return CarRankIndex(useBaseCarStats, carClass);
    }
    
    public int GetUpgradeValue(int upgradeType)
    {
        return upgradeLevels.GetValue(upgradeType);
    }
    
    public UpgradeIncrement CalculateUpgradeSingleIncrement( UpgradeCategory category )
    {
        return CalculateUpgradeIncrement(category, 1);
    }
    public int GetNumberOfUpgrades()
    {
        // The sum of the levels across all upgrade types; for example, levels 2, 0 and 3 give 5.
        int count = 0;
        foreach( int level in upgradeLevels.LevelsList )
        {
            count += level;
        }
        return count;
    }
    /// <summary>
    /// Changes only the stored level. The current stats change after the next DeserializeUpgrades.
    /// </summary>
    public void IncrementUpgradeLevel(int upgradeType)
    {
        int currentLevel = upgradeLevels.GetValue(upgradeType);
        upgradeLevels.SetValue(upgradeType, (currentLevel+1) );
    }
    public void SetUpgradeLevel(int upgradeType, int level)
    {
        upgradeLevels.SetValue(upgradeType, level);
    }
    
    public int GetCurrentUpgradeLevel( int upgradeType )
    {
        return upgradeLevels.GetValue(upgradeType);
    }
    
    public int GetCurrentUpgradeLevel( UpgradeType upgradeType )
    {
        return upgradeLevels.GetValue((int)upgradeType);
    }
    
    /**
     * If the car is locked, there's cost to unlock it, and cost to level it up.
     * 
     * CR_COST = (level - playerlevel) * basic_level_cost + unlock_cost
     * CR_COST = (level - playerlevel) * basic_level_cost + cr_cost
     * 
     * We still would like to compute costs of upgrade to the car level
     */
	public int CalculateDRPCostFromCR (int crCost, int carLevel)
    {
		// A car at or below the player's level adds no level surcharge, but CAR_LEVEL_COST_BASE is
		// still added. Example: car level 8 and player level 5 give crCost * CR_CONVERSION_FACTOR,
		// truncated to int, plus 3 * CAR_LEVEL_COST_MULTIPLIER plus CAR_LEVEL_COST_BASE.
		int levelsDiff = carLevel - PlayerManager.ActiveProfile.PlayerLevel;
		if(levelsDiff<0){
			levelsDiff=0;
		}
        return (int) (crCost * GameParameters.CR_CONVERSION_FACTOR) + levelsDiff * GameParameters.CAR_LEVEL_COST_MULTIPLIER + GameParameters.CAR_LEVEL_COST_BASE;
    }
	
	public int CalculateDRPCostFromDRP(int drpCost, int carLevel)
	{
        // The same level surcharge as above, but with no conversion and no base charge.
        int levelsDiff = carLevel - PlayerManager.ActiveProfile.PlayerLevel;
        if (levelsDiff < 0)
        {
            levelsDiff = 0;
        }
        return drpCost + levelsDiff * GameParameters.CAR_LEVEL_COST_MULTIPLIER ;
    }
    
    public int CalculateCostIfCarHigherLevelThanPlayer(){
        // With no level gap, the listed Cost is returned unchanged. Otherwise the level surcharge
        // is added, and the price is converted when the car is priced in cost rather than costDRP.
        int levelsDiff = levelUnlocked - PlayerManager.ActiveProfile.PlayerLevel;
        if(levelsDiff<=0){
            return Cost;
        }
        if(CurrencyType==BRATEVELOnlineGameProfile.eCurrencyType.Premium){
			return CalculateDRPCostFromDRP(Cost, levelUnlocked);
		} else {
			return CalculateDRPCostFromCR(Cost, levelUnlocked);
		}
    }
    
    //The cost of all cars is in DRP
	public int GetDRPCost()
	{
        // A zero cost means the price is already costDRP; any other value is converted from cost.
        // Unlike CalculateCostIfCarHigherLevelThanPlayer, the base charge applies here even with
        // no level gap.
        if(cost==0){
            return CalculateDRPCostFromDRP(costDRP, levelUnlocked);
        }
        //assume cr
        return CalculateDRPCostFromCR(cost, levelUnlocked);
    }
}
