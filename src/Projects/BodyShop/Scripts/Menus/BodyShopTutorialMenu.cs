/*
 * Tutorial popup that registers with the body shop popup manager on Start and turns its child box
 * colliders on or off when activated or deactivated. When the close button is pressed it
 * unregisters, unsubscribes its handler and destroys itself.
 */
using Com.BRATEVEL.DRW.BodyShop;
using UnityEngine;

public class BodyShopTutorialMenu : MonoBehaviour, IPopup {
    [SerializeField] private UISimpleNGUIButton closeButton;
    
    private void Initialize() {
        closeButton.OnPressAction += OnCloseButtonPress;
        BSPopupManager.Instance.RegisterPopup(this);
    }
    
    private void VerifySerializedFields() {
        DebugUtils.Assert(closeButton != null, "BodyShopTutorialMenu does not have its closeButton set!");
    }

    void Start() {
        VerifySerializedFields();
        Initialize();
    }
    
    public void Activate() {
        EnableColliders(true);
    }
    
    public void Deactivate() {
        EnableColliders(false);
    }
    
    private void EnableColliders(bool isEnabled) {
        // The colliders are collected fresh on each call, so colliders added later are included.
        BoxCollider[] colliders = GetComponentsInChildren<BoxCollider>();
        foreach (BoxCollider collider in colliders) {
            collider.enabled = isEnabled;
        }
    }
    
    private void OnCloseButtonPress() {
        BSPopupManager.Instance.UnregisterPopup(this);
        // The press handler is removed before the object is destroyed.
        closeButton.OnPressAction -= OnCloseButtonPress;
        Destroy(gameObject);
    }
}
