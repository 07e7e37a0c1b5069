/*
 * Creates and drives a car's nitrous animation and two smoke particle effects. Init must run
 * before Update or any other method, because it instantiates the prefabs under the car, caches
 * their emitters and subscribes to the nosPressed event. While smoke is emitting, emitSmoke scales
 * its size with speed. After stopEmit, Update keeps shifting the leftover particles left so they
 * drift behind the car.
 */
using UnityEngine;

public class ParticleController : MonoBehaviour
{
    public GameObject nitrousAnimationPrefab;
    public GameObject carSmokeLeaveBehindPrefab;
    public GameObject carSmokeOnWheelPrefab;
    public GameObject carSmokeTrailPrefab;

    private GameObject nitrousAnimationInstance;
    private GameObject carSmokeLeaveBehindInstance;
    private GameObject carSmokeOnWheelInstance;
    private GameObject carSmokeTrailInstance;

    private ParticleEmitter smokeLeaveBehindParticleEmitter;
    private ParticleEmitter smokeOnWheelParticleEmitter;
    private ParticleEmitter smokeTrailParticleEmitter;

    private Sprite nitrousAnimation;

    private bool smokeEmitting;
    public bool SmokeEmitting
    {
        get
        {
            return smokeEmitting;
        }
    }

    private bool smokeTrailEmitting;
    public bool SmokeTrailEmitting
    {
        get
        {
            return smokeTrailEmitting;
        }
    }

    void Awake()
    {
       
    }

	public void Init()  
    {
        // The nitrous sprite is placed 30 units left of the car's "nitrous" marker and parented to
        // its "body", so it moves with the body.
        nitrousAnimationInstance = (GameObject)Instantiate(nitrousAnimationPrefab, transform.GetComponentInChildren<CarSprite>().transform.FindChild("nitrous").position - new Vector3(30, 0, 0), Quaternion.identity);
        nitrousAnimationInstance.transform.parent = transform.GetComponentInChildren<CarSprite>().transform.FindChild("body").transform;

        carSmokeLeaveBehindInstance = (GameObject)Instantiate(carSmokeLeaveBehindPrefab, transform.FindChild("smokeLeaveBehindObj").position, Quaternion.identity);
        carSmokeLeaveBehindInstance.transform.parent = transform;
        // Each smoke animation is stopped until both emitters are switched on below, and then both
        // are played together.
        carSmokeLeaveBehindInstance.animation.Stop();

        carSmokeOnWheelInstance = (GameObject)Instantiate(carSmokeOnWheelPrefab, transform.FindChild("smokeOnWheelObj").position, Quaternion.identity);
        carSmokeOnWheelInstance.transform.parent = transform;
        carSmokeOnWheelInstance.animation.Stop();

        smokeLeaveBehindParticleEmitter = carSmokeLeaveBehindInstance.animation.particleEmitter;
        smokeLeaveBehindParticleEmitter.emit = true;
        smokeOnWheelParticleEmitter = carSmokeOnWheelInstance.animation.particleEmitter;
        smokeOnWheelParticleEmitter.emit = true;

        carSmokeLeaveBehindInstance.animation.Play();
        carSmokeOnWheelInstance.animation.Play();
        
        // The sprite stays hidden and stopped until the nosPressed event or playNitrousAnimation
        // shows it.
        nitrousAnimation = nitrousAnimationInstance.GetComponent<Sprite>();
        nitrousAnimation.StopAnim();
        nitrousAnimation.Hide(true);

        smokeEmitting = true;
        smokeTrailEmitting = false;
        
        BRATEVELEventManager.Instance.AddListener(nosPressed, "nosPressed");
    }

	void OnDestroy()
    {
        BRATEVELEventManager.Instance.DetachListener(nosPressed, "nosPressed");
    }

    void Update()
    {
        // Each emitter's particles are moved only after its emission has been switched off.
        if (smokeLeaveBehindParticleEmitter.emit == false)
        {
            moveParticles(smokeLeaveBehindParticleEmitter);
        }

        if (smokeOnWheelParticleEmitter.emit == false)
        {
            moveParticles(smokeOnWheelParticleEmitter);
        }
    }

    /// <summary>
    /// Both smoke effects sit at the bottom of the left wheel, found by lowering the wheel's
    /// position by its radius.
    /// </summary>
    public void setParticlesPosition(Vector3 leftWheelPos, float wheelRadius)
    {
        Vector3 particlePos = leftWheelPos;
        particlePos.y -= wheelRadius;
        carSmokeLeaveBehindInstance.transform.position = particlePos;
        carSmokeOnWheelInstance.transform.position = particlePos;
    }

    /// <summary>
    /// Shifts each particle 40 units per second to the left, so a 0.02 s frame moves it by 0.8. The
    /// edited array is assigned back through emitter.particles.
    /// </summary>
    private void moveParticles(ParticleEmitter emitter)
    {
        Particle[] particles = emitter.particles;

        if (particles.Length > 0)
        {
            for (int p = 0; p < particles.Length; p++)
            {
                particles[p].position += new Vector3(-40 * Time.deltaTime, 0, 0);
            }

            emitter.particles = particles;
        }
    }

    /// <summary>
    /// Only the player's car reacts, and only while its RacerScript reports nitrous as unused.
    /// </summary>
    bool nosPressed(object player)
    {
        if (gameObject.tag.Equals("playerSprite"))
        {
            RacerScript rs = GetComponent<RacerScript>();
            if (!rs.IsNosUsed)
            {
                nitrousAnimation.Hide(false);
                nitrousAnimation.PlayAnim("nitrousAnimation");
            }
        }
        return false;
    }

    public void playNitrousAnimation()
    {
        nitrousAnimation.Hide(false);
        nitrousAnimation.PlayAnim("nitrousAnimation");
    }

    /// <summary>
    /// Scales both emitters' particle sizes with speed. At speed 2, leave-behind smoke ranges from
    /// 18 to 20 and wheel smoke from 20 to 40.
    /// </summary>
    public void emitSmoke(float speed)
    {
        smokeLeaveBehindParticleEmitter.minSize = 9 * speed;
        smokeLeaveBehindParticleEmitter.maxSize = 10 * speed;

        smokeOnWheelParticleEmitter.minSize = 10 * speed;
        smokeOnWheelParticleEmitter.maxSize = 20 * speed;
    }

    /// <summary>
    /// Turns off both emitters and the smokeEmitting flag, after which Update moves the leftover
    /// particles.
    /// </summary>
    public void stopEmit()
    {
        smokeLeaveBehindParticleEmitter.emit = false;
        smokeOnWheelParticleEmitter.emit = false;
        smokeEmitting = false;
    }
}
