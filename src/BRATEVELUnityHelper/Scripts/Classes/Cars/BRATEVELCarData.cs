/*
 * Binds a car's CarStats to its scene model: the rim and wing ids stored in the stats' custom
 * parts are applied by swapping rim prefabs under both wheel transforms and toggling the
 * MeshRenderer of one wing transform. Awake builds the wing-name-to-index map and loads the
 * default rim "00"; OnEnable hides every wing and reapplies the stored wing id. Deserialize first
 * copies the catalog model for the real car name, then overlays saved JSON and reapplies rim and
 * wing so the model matches the data. The bonus properties pass straight through to the stats'
 * CarBonuses.
 */
using Com.BRATEVEL.Utility;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CarData : MonoBehaviour
{
    [SerializeField]
    CarStats carStats;

    [SerializeField]
    CustomCarParts customCarParts;

    string carName;
    string rimId;
    string wingId;
    /// <summary>
    /// Maps each wing transform's GameObject name to its index in WingTransforms; filled in
    /// Initialize and used as the valid set of wing ids.
    /// </summary>
    IDictionary<string, int> wingIdToIndexMapping;
    Transform wingTypeTransform;
    Transform rimTypeTransform;

    public CarStats CarStats
    {
        get
        {
            return carStats;
        }
    }

    public string FakeName { get { return carName; } set { carName = value; } }

    /// <summary>
    /// Reads from carStats, not the local rimId field; the setter updates both.
    /// </summary>
    public string RimId
    {
        get
        {
            return carStats.CarCustomParts.RimId;
        }
        set
        {
            // The prefab path is the resource folder plus the id, e.g. "Rims/00" with the default
            // folder.
            string pathToPrefabs = customCarParts.RimPrefabResourcePath;
            string rimTypePrefabPath = pathToPrefabs + "/" + value;
            Object rimTypePrefab = Resources.Load( rimTypePrefabPath );
            // A missing prefab leaves the wheels and the stored id unchanged.
            if( rimTypePrefab == null )
            {
                DebugUtils.Assert( false, "Rim type prefab cannot be found!" );
                return;
            }

            Transform leftWheelParentTransform = customCarParts.LeftWheelTransform;
            // Existing rim children are destroyed first so the wheels never hold two rims.
            UnitySceneUtility.DestroyChildren( leftWheelParentTransform );
            UnitySceneUtility.InstantiatePrefabAtTransfrom( rimTypePrefab, leftWheelParentTransform );

            Transform rightWheelParentTransform = customCarParts.RightWheelTransform;
            UnitySceneUtility.DestroyChildren( rightWheelParentTransform );
            UnitySceneUtility.InstantiatePrefabAtTransfrom( rimTypePrefab, rightWheelParentTransform );

            rimId = value;

            carStats.CarCustomParts.RimId = value;
        }
    }

    public string WingId
    {
        get
        {
            return carStats.CarCustomParts.WingId;
        }
        set
        {
            // Null is ignored so an unset id leaves the current wing as is.
            if( value == null )
            {
                return;
            }

            Transform[] wingTransforms = customCarParts.WingTransforms;
            if( wingTransforms.Length == 0 )
            {
                return;
            }

            // Hides the currently shown wing before choosing the new one; wingId must already be a
            // key of the mapping here.
            if( HasWing )
            {
                int currentWingIndex = wingIdToIndexMapping[wingId];
                Transform currentWingTransform = wingTransforms[currentWingIndex];
                MeshRenderer currentMeshRenderer = currentWingTransform.gameObject.GetComponent<MeshRenderer>();
                currentMeshRenderer.enabled = false;
            }
            if( value.Equals( string.Empty ) )
            {
                // Special value that is used to mark this car as wingless car.
                wingId = value;
                carStats.CarCustomParts.WingId = value;
                return;
            }

            // Ids are GameObject names of the wing transforms; an unknown id asserts and returns
            // without storing it.
            if( !wingIdToIndexMapping.ContainsKey( value ) )
            {
                DebugUtils.Assert( false, "CarData's wingTypeToIndexMapping does not have the key \"" + value + "\"" );
                return;
            }

            // Found what you're looking for? Good, time to make that wing visible.
            int newWingIndex = wingIdToIndexMapping[value];
            Transform newWingTransform = wingTransforms[newWingIndex];
            MeshRenderer newMeshRenderer = newWingTransform.gameObject.GetComponent<MeshRenderer>();
            newMeshRenderer.enabled = true;
            wingId = value;
            carStats.CarCustomParts.WingId = value;

        }
    }

    #region Car Bonus Properties

    /// <summary>
    /// Uses the local wingId field, so it reflects what the setter last applied; null and empty
    /// both count as no wing.
    /// </summary>
    public bool HasWing
    {
        get
        {
            return !( wingId == null || wingId.Equals( string.Empty ) );
        }
    }

    public float RimXPBonus
    {
        get
        {
            return carStats.CarBonuses.RimXPBonus;
        }
        set
        {
            carStats.CarBonuses.RimXPBonus = value;
        }
    }

    public float RimCRBonus
    {
        get
        {
            return carStats.CarBonuses.RimCRBonus;
        }
        set
        {
            carStats.CarBonuses.RimCRBonus = value;
        }
    }

    public float WingXPBonus
    {
        get
        {
            return carStats.CarBonuses.WingXPBonus;
        }
        set
        {
            carStats.CarBonuses.WingXPBonus = value;
        }
    }

    public float WingCRBonus
    {
        get
        {
            return carStats.CarBonuses.WingCRBonus;
        }
        set
        {
            carStats.CarBonuses.WingCRBonus = value;
        }
    }

    public float PaintXPBonus
    {
        get
        {
            return carStats.CarBonuses.PaintXPBonus;
        }
        set
        {
            carStats.CarBonuses.PaintXPBonus = value;
        }
    }

    public float PaintCRBonus
    {
        get
        {
            return carStats.CarBonuses.PaintCRBonus;
        }
        set
        {
            carStats.CarBonuses.PaintCRBonus = value;
        }
    }

    public float XPBonus
    {
        get
        {
            return carStats.CarBonuses.XPBonus;
        }
    }

    public float CRBonus
    {
        get
        {
            return carStats.CarBonuses.CRBonus;
        }
    }

    #endregion

    /// <summary>
    /// Must run before any WingId assignment, because the setter reads wingIdToIndexMapping.
    /// </summary>
    void Initialize()
    {
        VerifySerializedFields();
        wingIdToIndexMapping = new Dictionary<string, int>();

        RimId = "00";

        for( int i = 0; i < customCarParts.WingTransforms.Length; i++ )
        {
            Transform wingTransform = customCarParts.WingTransforms[i];
            string gameObjectName = wingTransform.gameObject.name;
            // On duplicate names the first transform keeps the id.
            if( !wingIdToIndexMapping.ContainsKey( gameObjectName ) )
            {
                wingIdToIndexMapping.Add( gameObjectName, i );
            }
        }
    }
    
    void VerifySerializedFields()
    {
        DebugUtils.Assert( carStats != null, "CarData does not have its carStats set!" );
        DebugUtils.Assert( customCarParts != null, "CarData does not have its customCarParts set!" );
        DebugUtils.Assert( customCarParts.WheelPrefab != null, "CarData's customCarParts does not have its WheelPrefab set!" );
        DebugUtils.Assert( customCarParts.LeftWheelTransform != null, "CarData's customCarParts does not have its LeftWheelTransform set!" );
        DebugUtils.Assert( customCarParts.RightWheelTransform != null, "CarData's customCarParts does not have its RightWheelTransform set!" );
        DebugUtils.Assert( customCarParts.WingTransforms != null, "CarData's customCarParts does not have its WingTransforms set!" );
        DebugUtils.Assert( customCarParts.WingTransforms.Length > 0, "WingTransforms are empty in CarData's customCarParts!" );
    }

    void Awake()
    {
        Initialize();
    }

    void OnEnable()
    {
        // Awake runs before OnEnable, so the mapping exists by the time LoadWing reapplies the
        // wing.
        LoadWing();
    }

    public Transform[] GetWingTransforms()
    {
        return customCarParts.WingTransforms;
    }

    // When you call this method, the resulting JSONObject does not have the proper structure for you to parse/deserialize. Use this for getting JSONObject for transmission to the server for now
    public JSONObject Serialize()
    {
        JSONObject jContainer = carStats.Serialize();
        return jContainer;
    }

    /// <summary>
    /// Overlays saved data on the catalog defaults; with a null j only catalog stats are copied and
    /// the visible rim and wing stay as they were.
    /// </summary>
    public void Deserialize( JSONObject j, string realCarName )
    {
        CarDataModel carDataModel = ManagerFactory.Instance.CarDatabase.GetCarDataModelByRealName( realCarName );
        CopyData( carDataModel );
        if( j != null )
        {
            carStats.Deserialize( j );
            // Reassigning rebuilds the visuals from the ids just read into carStats.
            RimId = carStats.CarCustomParts.RimId;
            WingId = carStats.CarCustomParts.WingId;
        }
    }

    /// <summary>
    /// Creates CarStats on demand, then copies the model's stats into it; FakeName takes the
    /// model's car name.
    /// </summary>
    public void CopyData( CarDataModel carDataModel )
    {
        FakeName = carDataModel.CarName;

        if( carStats == null )
        {
            carStats = new CarStats();
        }

        carStats.CopyStats( carDataModel.carStats );
    }

    void HideAllWings()
    {
        Transform[] wingTransforms = customCarParts.WingTransforms;
        for( int i = 0; i < wingTransforms.Length; i++ )
        {
            Transform wingTransform = wingTransforms[i];
            MeshRenderer unchosenWingMeshRenderer = wingTransform.gameObject.GetComponent<MeshRenderer>();
            unchosenWingMeshRenderer.enabled = false;
        }
    }

    /// <summary>
    /// Hides every wing first so only the one chosen by WingId stays visible.
    /// </summary>
    void LoadWing()
    {
        HideAllWings();
        WingId = wingId;
    }
}
