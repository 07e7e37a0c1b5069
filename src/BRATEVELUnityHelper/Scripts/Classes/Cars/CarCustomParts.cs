/*
 * Holds the selected rim and wing ids and converts them to and from JSON under protocol keys; both
 * start as empty strings, which CarData reads as wingless for the wing.
 */
using System;

[Serializable]
public class CarCustomParts : JSONSerializable
{
	private string wingId = string.Empty;
	private string rimId = string.Empty;
	
	public CarCustomParts()
	{
	}
	
	public string WingId { get { return wingId; } set { wingId = value; } }
	public string RimId { get { return rimId; } set { rimId = value; } }

	#region Serialization and Deserialization
	
	public JSONObject Serialize()
	{
		JSONObject jCarCustomParts = new JSONObject( JSONObject.Type.OBJECT );
		
		jCarCustomParts.AddField( DRWProtocol.CAR_CUSTOM_PART_RIM, this.RimId );
		jCarCustomParts.AddField( DRWProtocol.CAR_CUSTOM_PART_WING, this.WingId );
		
		return jCarCustomParts;
	}
	
	/// <summary>
	/// Absent keys leave the current ids unchanged.
	/// </summary>
	public void Deserialize( JSONObject jContainer )
	{
		if( jContainer.HasField( DRWProtocol.CAR_CUSTOM_PART_RIM ) )
		{
			RimId = JSONObject.GetString( jContainer.GetField( DRWProtocol.CAR_CUSTOM_PART_RIM ) );
		}

		if( jContainer.HasField( DRWProtocol.CAR_CUSTOM_PART_WING ) )
		{
			WingId = JSONObject.GetString( jContainer.GetField( DRWProtocol.CAR_CUSTOM_PART_WING ) );
		}
	}
	#endregion
}
