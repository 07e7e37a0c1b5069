/*
 * Holds XP and CR bonuses from paint, rims and wing, with each total summing the three parts, e.g.
 * paint 0.1 + rim 0.05 + wing 0 gives an XPBonus of 0.15. Serialize writes all six part values
 * under protocol keys; the totals are never stored and are recomputed on read.
 */
using System;

[Serializable]
public class CarBonuses : JSONSerializable
{
	public CarBonuses()
	{
	}
	
	public float RimXPBonus { get; set; }
	public float RimCRBonus { get; set; }
	public float WingXPBonus { get; set; }
	public float WingCRBonus { get; set; }
	public float PaintXPBonus { get; set; }
	public float PaintCRBonus { get; set; }
	public float XPBonus { get { return PaintXPBonus + RimXPBonus + WingXPBonus; } }
	public float CRBonus { get { return PaintCRBonus + RimCRBonus + WingCRBonus; } }
	
	#region Serialization and Deserialization

	public JSONObject Serialize()
	{
		JSONObject jCarBonuses = new JSONObject( JSONObject.Type.OBJECT );

		jCarBonuses.AddField( DRWProtocol.PAINT_XP_BONUS, this.PaintXPBonus );
		jCarBonuses.AddField( DRWProtocol.PAINT_CR_BONUS, this.PaintCRBonus );
		jCarBonuses.AddField( DRWProtocol.RIM_XP_BONUS, this.RimXPBonus );
		jCarBonuses.AddField( DRWProtocol.RIM_CR_BONUS, this.RimCRBonus );
		jCarBonuses.AddField( DRWProtocol.WING_XP_BONUS, this.WingXPBonus );
		jCarBonuses.AddField( DRWProtocol.WING_CR_BONUS, this.WingCRBonus );

		return jCarBonuses;
	}
	
	/// <summary>
	/// Only keys present in the JSON overwrite values, so missing keys keep whatever the object
	/// already held, which is 0 on a new instance.
	/// </summary>
	public void Deserialize( JSONObject jContainer )
	{
		if( jContainer.HasField( DRWProtocol.PAINT_XP_BONUS ) )
		{
			PaintXPBonus = (float)JSONObject.GetNumber( jContainer.GetField( DRWProtocol.PAINT_XP_BONUS ) );
		}
		
		if( jContainer.HasField( DRWProtocol.PAINT_CR_BONUS ) )
		{
			PaintCRBonus = (float)JSONObject.GetNumber( jContainer.GetField( DRWProtocol.PAINT_CR_BONUS ) );
		}
		
		if( jContainer.HasField( DRWProtocol.RIM_XP_BONUS ) )
		{
			RimXPBonus = (float)JSONObject.GetNumber( jContainer.GetField( DRWProtocol.RIM_XP_BONUS ) );
		}
		
		if( jContainer.HasField( DRWProtocol.RIM_CR_BONUS ) )
		{
			RimCRBonus = (float)JSONObject.GetNumber( jContainer.GetField( DRWProtocol.RIM_CR_BONUS ) );
		}
		
		if( jContainer.HasField( DRWProtocol.WING_XP_BONUS ) )
		{
			WingXPBonus = (float)JSONObject.GetNumber( jContainer.GetField( DRWProtocol.WING_XP_BONUS ) );
		}
		
		if( jContainer.HasField( DRWProtocol.WING_CR_BONUS ) )
		{
			WingCRBonus = (float)JSONObject.GetNumber( jContainer.GetField( DRWProtocol.WING_CR_BONUS ) );
		}
	}
	#endregion
}
