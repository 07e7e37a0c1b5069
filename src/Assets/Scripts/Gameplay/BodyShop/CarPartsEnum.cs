/// <summary>
/// The paintable parts of a car; each name is also the name of the part's GameObject in the car prefab.
/// wholeCar stays last: the parts before it are counted as the car's parts.
/// </summary>
public enum CarPartsEnum
{
	bkit,
	fkit,
	frame,
	hood,
	skit,
	wing,
	window,
	wholeCar
}
