using System.Collections.Generic;

/// <summary>
/// Event parameters for Swrve: names to values, both strings.
/// </summary>
public class StringTable : Dictionary<string, string>
{
}
