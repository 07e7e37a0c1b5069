/*
 * Pairs a starter pack's purchase data with the car it grants. The car is loaded by its fake name
 * when the pack is constructed, so ManagerFactory must be ready by then.
 */
using UnityEngine;

[System.Serializable]
public class StarterPack
{
    [SerializeField]
    private StarterPackIAP iapData;

    public StarterPack(StarterPackIAP iapData)
    {
        this.IAPData = iapData;
        this.Car = ManagerFactory.Instance.CarManager.LoadCarByFakeName(this.IAPData.carName);
    }

    public GameObject Car
    {
        get;
        private set;
    }

    public StarterPackIAP IAPData
    {
        get 
        {
            return iapData;
        }
        private set
        {
            this.iapData = value;
        }
    }
}
