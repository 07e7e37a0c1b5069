/*
 * Plays the upgrade clip each time the UpgradeMenuScript on the same object invokes the registered
 * delegate. Start registers the delegate and builds a non-looping, full-volume AudioSource that
 * does not play on awake.
 */
using UnityEngine;


public class UpgradeSoundController : SoundController {
	
	public AudioClip upgradeSoundClip;
	private AudioSource upgradeSoundSource;
	
	// Use this for initialization
	private void Start () {
		
		UpgradeMenuScript upgradeMenu = this.GetComponent<UpgradeMenuScript>();
		upgradeMenu.RegisterUpgradeSoundDelegate(UpgradeSoundDelegate);
		
		upgradeSoundSource = this.gameObject.AddComponent<AudioSource>();                    
        upgradeSoundSource.loop = false;
        upgradeSoundSource.clip = upgradeSoundClip;
        upgradeSoundSource.volume = 1;
        upgradeSoundSource.playOnAwake = false;
	}
	
	private void UpgradeSoundDelegate() {
		upgradeSoundSource.Play();
	}
}
