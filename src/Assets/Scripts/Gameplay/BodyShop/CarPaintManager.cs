/*
 * Keeps a snapshot of each car part's starting sprite colour and a list of the parts, by name,
 * that carry a bonus colour. It recolours a part by setting the colour of the tk2dSprite found
 * under that part's scene object. Parts are located with GameObject.Find by their enum name,
 * except the wing, which uses the car data's wing id. The constructor takes the first snapshot,
 * later Save calls overwrite entries, and RestorePaintToPart repaints from them, so a preview can
 * be undone. Any colour other than white counts as a bonus colour.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Com.BRATEVEL.DRW.BodyShop {
public class CarPaintManager {
    private CarData carData;
    /// <summary>
    /// Indexed by the part enum's integer value and sized one larger than the part count, so an
    /// index equal to the part count is also in range.
    /// </summary>
    private Color[] partInitialColour;
    private int totalPartCount;
    /// <summary>
    /// Holds part enum names, not scene object ids; AddPaintedPart refuses duplicates.
    /// </summary>
    private IList<string> paintedParts;
    
    public CarPaintManager(CarData theCarData) {
        paintedParts = new List<string>();
        carData = theCarData;
        // TotalPartCount is read once here, and the snapshot loop below covers indices 0 to count
        // minus one.
        totalPartCount = ManagerFactory.Instance.CarManager.TotalPartCount;
        partInitialColour = new Color[totalPartCount + 1];
        for (int i = 0; i < totalPartCount; i++) {
            SaveInitialPartColour((CarPartsEnum) i);
        }
    }

	/// <summary>
	/// For wholeCar every slot, including the extra one, gets the same colour; otherwise only the
	/// part's own slot is written.
	/// </summary>
	public void SaveInitialPartColour(CarPartsEnum part, Color colour) {
	    if (part == CarPartsEnum.wholeCar) {
	        for (int i = 0; i < partInitialColour.Length; i++) {
                partInitialColour[i] = colour;
	        }
	        return;
	    }
        int partId = (int)part;
        partInitialColour[partId] = colour;
	}
    
    /// <summary>
    /// Reads the part's current sprite colour into the snapshot, and records white if the object or
    /// sprite is missing. A non-white colour also marks the part as painted; if the part is already
    /// listed, AddPaintedPart only logs a warning.
    /// </summary>
    public void SaveInitialPartColour(CarPartsEnum part) {
        GameObject partObject = GameObject.Find(GetPartId(part));
        int partId = (int) part;
        if (partObject != null) {
            tk2dSprite partSprite = partObject.GetComponentInChildren<tk2dSprite>();
            if (partSprite == null) {
                partInitialColour[partId] = Color.white;
            } else {
                partInitialColour[partId] = partSprite.color;
                if (IsBonusColour(partSprite.color)) {
                    AddPaintedPart(part.ToString());
                }
            }
        } else {
            partInitialColour[partId] = Color.white;
        }
    }

    /// <summary>
    /// Returns false without painting when the part's object or sprite is not found.
    /// </summary>
    public bool PaintPart(Color colour, CarPartsEnum part) {
        tk2dSprite partSprite = GetPartSprite(part);
        if (partSprite == null) { return false; }
        PaintPart(colour, partSprite);
        return true;
    }
    
    public bool PaintPart(Color colour, string partId) {
        tk2dSprite partSprite = GetPartSprite(partId);
        if (partSprite == null) { return false; }
        PaintPart(colour, partSprite);
        return true;
    }
    
    /// <summary>
    /// Removes all paints for a provided part.
    /// </summary>
    /// <param name="partId">The Id of the part</param>
    public void RemovePaintFromPart(string partId) {
        PaintPart(Color.white, partId); 
    }

    public void RestorePaintToPart(CarPartsEnum part) {
        int partCount = (int) part;
        // Guards the array index; an out-of-range part asserts and nothing is repainted.
        if (partCount >= partInitialColour.Length || partCount < 0) {
            DebugUtils.Assert(false, "Cannot restore paint to part: " + part.ToString());
            return;
        }
        
	    // For wholeCar, every stored slot except wholeCar's own index is repainted through the
	    // enum overload, so parts missing from the scene are skipped silently.
	    if (part == CarPartsEnum.wholeCar) {
	        for (int i = 0; i < partInitialColour.Length; i++) {
	            if (i == partCount) { continue; }
                PaintPart(partInitialColour[i], (CarPartsEnum) i);
	        }
	    } else {
            PaintPart(partInitialColour[partCount], part);
	    }
	}

    /// <summary>
    /// Covers indices 0 to TotalPartCount minus one.
    /// </summary>
    public void PaintCar(Color colour) {
		for (int i = 0; i < totalPartCount; i++) {
		    PaintPart(colour, (CarPartsEnum) i);
		}
	}
    
	public Color GetPartColour(CarPartsEnum part) {
	    // if user has selected the whole car, just return the car frame colour for the entire car.
	    if (part == CarPartsEnum.wholeCar) {
	        part = CarPartsEnum.frame;
	    }
	    tk2dSprite partSprite = GetPartSprite(part);
	    if (partSprite == null) {
	        DebugUtils.Assert(false, "Could not find part colour.");
	        return Color.magenta;
	    }
	    return partSprite.color;
	}
    
    /// <summary>
    /// Example: Color.white is not a bonus colour, while any other colour, even one close to white,
    /// is.
    /// </summary>
    public bool IsBonusColour(Color colour) {
        return !colour.Equals(Color.white);
    }
    
    public bool IsPainted(CarPartsEnum part) {
        return paintedParts.Contains(part.ToString());
    }
    
    public void AddPaintedPart(string partId) {
        if (paintedParts.Contains(partId)) {
            Debug.LogWarning("CarPaintManager: Attempting to add a duplicate painted part!");
            return;
        }
	    paintedParts.Add(partId);
	}
	
	public void RemoveAllPaintedParts() {
	    // The list is replaced with a fresh one rather than cleared.
	    paintedParts = new List<string>();
	}
	
	public void RemovePaintedPart(CarPartsEnum part) {
        string partId = part.ToString();
        if (!paintedParts.Contains(partId)) {
            Debug.LogWarning("CarPaintManager: Attempting to remove a non-existed part from the painted parts list!");
            return;
        }
        paintedParts.Remove(partId);
	}
    
    
    
	private void PaintPart(Color colour, tk2dSprite partSprite) {
		partSprite.color = colour;
	}

	private string GetPartId(CarPartsEnum part) {
	    string partId = part.ToString();
	    // The wing's scene object has a per-car name taken from CarData.WingId, not the enum name.
	    if (part == CarPartsEnum.wing) { partId = carData.WingId; }
		return partId;
	}
	
	private tk2dSprite GetPartSprite(CarPartsEnum part) {
	    return GetPartSprite(GetPartId(part));
	}
	
	private tk2dSprite GetPartSprite(string partId) {
        GameObject carPart = GameObject.Find(partId);
        // A missing object returns null quietly; only a found object without a sprite asserts.
        if (carPart == null) { return null; }
        tk2dSprite result = carPart.GetComponentInChildren<tk2dSprite>();
		if (result == null) {
			DebugUtils.Assert(false, "Could not find the car sprite.");
			return null;
		}
		return result;
	}

}
}
