/// <summary>
/// A data object that is saved to and read from JSON.
/// </summary>
public interface JSONSerializable
{
	JSONObject Serialize();
	void Deserialize(JSONObject jContainer);
}
