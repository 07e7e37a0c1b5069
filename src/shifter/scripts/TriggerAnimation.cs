/*
 * Keeps the sprite hidden until the named triggerEvent fires, then shows it and plays
 * animationClip. When the clip completes, finishEvent is fired if one is set. Empty event names
 * skip the subscribing or the firing.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dAnimatedSprite))]
public class TriggerAnimation : MonoBehaviour {

    public string triggerEvent;
    public string animationClip = string.Empty;
    public string finishEvent;
    tk2dAnimatedSprite animation;
	// Use this for initialization
	void Awake () {
        // Hidden from the start so nothing shows before the trigger fires.
        renderer.enabled = false;
        
	}	

    void Start()
    {
        if (!string.IsNullOrEmpty(triggerEvent))
        {
            BRATEVELEventManager.Instance.AddListener(AnimationTrigger, triggerEvent);
        }
        
        animation = GetComponent<tk2dAnimatedSprite>();
        animation.animationCompleteDelegate += AnimationComplete;
    }

    void OnDestroy()
    {
        if (!string.IsNullOrEmpty(triggerEvent))
        {
            BRATEVELEventManager.Instance.DetachListener(AnimationTrigger, triggerEvent);
        }
    }

    bool AnimationTrigger(object sender)
    {
        renderer.enabled = true;
        // Relies on Start having fetched the animated sprite, which RequireComponent guarantees
        // exists.
        animation.Play(animationClip);
        return false;
    }

    void AnimationComplete(tk2dAnimatedSprite sprite, int clipId)
    {
        if (!string.IsNullOrEmpty(finishEvent))
        {
            Debug.Log("Triggering race complete");
            BRATEVELEventManager.Instance.TriggerEvent(finishEvent);
        }
    }
}
