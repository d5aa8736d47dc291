/*
 * Tracks the player's health, maximum health and sprint stamina, and saves and loads the player
 * along with its inventories. Every change made through the health setter is capped at maxHealth
 * and broadcast; the damage paths then run a death check that broadcasts PLAYER_DEAD. Update
 * counts sprint stamina only while the game state is active. Stat listeners registered in Start
 * push sprint speed, walk speed and regen rate into the CharacterMover. Save writes a PlayerData
 * record and then calls each sub-inventory; Load reads them back in the same order.
 */
using UnityEngine;
using GALRANIA.Entities.Followers;
using GALRANIA.Items;
using GALRANIA.LookObjects;
using MEC;
using GALRANIA.Animations;
using GALRANIA.Interactables;
using GALRANIA.Messages;
using GALRANIA.Audio;
using GALRANIA;
using GALRANIA.Movement;

public class Player : MonoBehaviour, IDamageReceiver, ISaveable
{
    private PlayerCamera playerCamera;
    /// <summary>
    /// Searches the children again on each read until a PlayerCamera is found, then returns the
    /// cached one; LookCamera and Mover work the same way.
    /// </summary>
    public PlayerCamera PlayerCamera
    {
        get
        {
            if (playerCamera == null)
            {
                playerCamera = GetComponentInChildren<PlayerCamera>();
            }

            return playerCamera;
        }
    }

    private LookCamera lookCamera;
    public LookCamera LookCamera
    {
        get
        {
            if (lookCamera == null)
            {
                lookCamera = GetComponentInChildren<LookCamera>();
            }

            return lookCamera;
        }
    }

    private CharacterMover mover;
    /// <summary>
    /// UpdateSprint and the stat listeners read the mover field directly, so they rely on Start
    /// having assigned it rather than on this property.
    /// </summary>
    public CharacterMover Mover
    {
        get
        {
            if (mover == null)
            {
                mover = GetComponent<CharacterMover>();
            }

            return mover;
        }
    }

    //fields & properties
    [SerializeField]
    private PlayerStats _playerStats;
    public PlayerStats playerStats { get { return _playerStats; } }

    [SerializeField]
    private ItemInventory _items;
    public ItemInventory items { get { return _items; } }

    [SerializeField]
    private EquipmentInventory _equipment;
    public EquipmentInventory equipment { get { return _equipment; } }

    [SerializeField]
    private PlayerComplexEffects _playerComplexEffects;
    public PlayerComplexEffects playerComplexEffects { get { return _playerComplexEffects; } }

    [SerializeField]
    private PlayerAnimator _playerAnimator;
    public PlayerAnimator playerAnimator { get { return _playerAnimator; }}

    public Codex codex { get; private set; }

    public KeyInventory keyInventory { get; private set; }

    public bool IsBlinking
    {
        get
        {
            return _playerBlink.IsBlinking;
        }
    }

    [SerializeField]private PlayerBlink _playerBlink;
    public PlayerBlink playerBlink { get { return _playerBlink; } }

    [SerializeField]
    private PlayerFollowers _playerFollowers;
    public PlayerFollowers playerFollowers { get { return _playerFollowers; } }

    [SerializeField]
    private ListenerRaycastManager _raycastManager;
    public ListenerRaycastManager raycastManager { get { return _raycastManager; } }

    /// <summary>
    /// sprintTimer is the stamina left, in seconds: it counts down from maxSprintTime while
    /// running, and sprintExhaustTime is the rest, with run released, needed before running is
    /// allowed again.
    /// </summary>
    public float maxSprintTime = 6f;
    public float sprintExhaustTime = 1f;
    private float staminaRegenMultiplier = 1f;
    public float sprintTimer;
    private float sprintExhaustTimer;
    private bool sprintExhausted;
    private bool sprintDisabled;
    public bool godMode;
    public bool sanicMode;
    /// <summary>
    /// godMode lets the player run even when exhausted or when the sprint speed stat has disabled
    /// sprinting.
    /// </summary>
    public bool CanRun { get { return ((!sprintExhausted && !sprintDisabled) || godMode); } }

    private float _defaultMaxHealth = 100f;
    private float _health;

    private float _maxHealth;
    /// <summary>
    /// A stored zero counts as unset: a fresh component reads 100 and stores it, so a maximum of
    /// exactly 0 cannot be held.
    /// </summary>
    public float maxHealth
    {
        get
        {
            if (_maxHealth == 0f)
            {
                _maxHealth = _defaultMaxHealth;
            }

            return _maxHealth;
        }
        private set
        {
            _maxHealth = value;
            Messenger.Broadcast<float>(GameEvents.PlayerMaxHealthChanged, _maxHealth);
        }
    }

    public float health
    {
        get
        {
            return _health;
        }
        // Caps at maxHealth but not at zero, so health can go negative. valueDif uses the
        // requested value, not the capped one: health 90, max 100, heal 30 gives health 100 and a
        // reported change of +30. Reading maxHealth in the cap sets _maxHealth before the
        // broadcast reads the field.
        private set
        {
            float oldValue = _health;
            _health = value;

            if (_health > maxHealth)
                _health = maxHealth;

            float valueDif = value - oldValue;
            Messenger.Broadcast<HealthChangeEvent>(GameEvents.PlayerHealthChanged, new HealthChangeEvent(_health, _maxHealth, valueDif));
        }
    }

    public bool IsDead
    {
        get { return health <= 0; }
    }

    public bool CanBeAttacked { get { return !godMode && !IsDead; } }

    public string Name { get { return "Player"; } }
    public bool IsPlayer { get { return true; } }

    public Transform receiverTransform { get { return transform; } }

    [SerializeField]
    private InteractionHandler _interactionHandler;
    public InteractionHandler interactionHandler
    {
        get
        {
            return _interactionHandler;
        }
    }

    private CoroutineHandle _updateGraphRoutine;


    void Awake()
    {
        Messenger.AddListener(WorldEvents.BeginDimensionSwitch, OnBeginDimensionSwitch);
        Messenger.AddListener(WorldEvents.EndDimensionSwitch, OnEndDimensionSwitch);
        Messenger.AddListener(LoadEvents.GameLoadComplete, OnGameLoadComplete);

        codex = GetComponentInChildren<Codex>();
        keyInventory = GetComponentInChildren<KeyInventory>();

        playerStats.Initialize();
        // Assigned to the field, not the property, so no PlayerHealthChanged event fires at
        // startup.
        _health = 100f;
    }

    void Start()
    {
        sprintTimer = maxSprintTime;
        mover = GetComponent<CharacterMover>();

        _playerStats.AddStatListener("SprintSpeed", delegate(float f)
        {
            mover.runSpeed = f;
            // A SprintSpeed stat below 4 turns off sprinting; CanRun then reports false unless
            // godMode is on.
            sprintDisabled = mover.runSpeed < 4f;
        });

        _playerStats.AddStatListener("SprintRegenSpeed", delegate(float f)
        {
            staminaRegenMultiplier = f;
        });

        _playerStats.AddStatListener("WalkSpeed", delegate(float f)
        {
            mover.walkSpeed = f;
        });
    }

    void OnGameLoadComplete()
    {

    }

    private void OnDrawGizmos()
    {
        CharacterController controller = GetComponent<CharacterController>();

        Gizmos.DrawWireCube(transform.position, new Vector3(controller.bounds.size.x, controller.bounds.size.y, controller.bounds.size.z));
    }

    void Update()
    {
        if (Engine.GameState == GameState.active)
        {
            UpdateSprint();
        }
    }

    /// <summary>
    /// When exhausted, holding run resets the rest timer each frame, so run must be released for
    /// more than sprintExhaustTime to recover. Stamina only regenerates in the non-exhausted
    /// branch, so right after recovery sprintTimer is still at or below zero. Running again at once
    /// exhausts the player on the next frame.
    /// </summary>
    private void UpdateSprint()
    {
        if (!sanicMode)
        {
            if (sprintExhausted)
            {
                if (mover.runIntent)
                {
                    sprintExhaustTimer = 0f;
                }

                sprintExhaustTimer += Time.deltaTime;
                if (sprintExhaustTimer > sprintExhaustTime)
                {
                    sprintExhausted = false;
                }
            }
            else
            {
                if (mover.runIntent && !mover.isCrouching && !sprintDisabled)
                {
                    // The check comes before the decrement, so stamina can dip below zero by one
                    // frame's time before exhaustion triggers.
                    if (sprintTimer <= 0)
                    {
                        sprintExhausted = true;
                        sprintExhaustTimer = 0f;
                        return;
                    }
                    sprintTimer -= Time.deltaTime;


                }
                else
                {
                    // Not clamped, so it can overshoot maxSprintTime by one frame's increment.
                    // With a multiplier of 1, a drained 6-second bar refills in 6 seconds of not
                    // running.
                    if (sprintTimer < maxSprintTime)
                    {
                        sprintTimer += Time.deltaTime * staminaRegenMultiplier;
                    }
                }
            }
        }

        else {
            sprintTimer = maxSprintTime;
        }
    }

    /// <summary>
    /// The death check runs on every non-godMode hit, so a hit while health is already at or below
    /// zero broadcasts PLAYER_DEAD again.
    /// </summary>
    public void Attack(float damage, AttackerData attackerData)
    {
        if (!godMode)
        {
            health -= damage;
            CheckForPlayerDeath(attackerData);
        }
    }

    public void InstaKill(AttackerData attackerData)
    {
        if (!godMode)
        {
            health = 0;
            CheckForPlayerDeath(attackerData);
        }
    }

    private void CheckForPlayerDeath(AttackerData attackerData)
    {
        if (health <= 0)
        {
            Debug.LogWarning("Player is dead!");

            Messenger.Broadcast<AttackerData>(GameEvents.PLAYER_DEAD, attackerData);
        }
    }
    
    void OnBeginDimensionSwitch()
    {

    }

    void OnEndDimensionSwitch()
    {
        
    }

    public void Heal(float amount)
    {
        health += amount;
    }

    /// <summary>
    /// Raises only the maximum; current health is unchanged until healed.
    /// </summary>
    public void BuffHealth(float amount)
    {
        maxHealth += amount;
    }

    /// <summary>
    /// The maxHealth setter already broadcasts, so PlayerMaxHealthChanged fires twice here. Health
    /// is lowered to the new maximum directly, without a PlayerHealthChanged event.
    /// </summary>
    public void NerfHealth(float amount)
    {
        maxHealth -= amount;
        if(_health > _maxHealth)
        {
            _health = _maxHealth;
        }

        Messenger.Broadcast<float>(GameEvents.PlayerMaxHealthChanged, _maxHealth);
    }

    public void TeleportPlayer(Transform target)
    {
        transform.position = target.position;
        // Only the target's yaw is kept, so the player stays upright even if the target is tilted.
        transform.rotation = Quaternion.Euler(0, target.rotation.eulerAngles.y, 0);
    }

    [System.Serializable]
    public class PlayerData
    {
        public Vector3 position;
        public Quaternion rotation;
        public float maxPlayerHealth;
        public float currentHealth;

        /// <summary>
        /// Reads the raw backing fields, so an unset maximum of 0 is saved as 0 and read as 100
        /// after loading.
        /// </summary>
        public static PlayerData Create(Player player)
        {
            return new PlayerData()
            {
                position = player.transform.position,
                rotation = player.transform.rotation,
                maxPlayerHealth = player._maxHealth,
                currentHealth = player._health
            };
        }
    }

    public void Save(string saveFile)
    {
        ES3.Save("player", PlayerData.Create(this), saveFile);
        items.Save(saveFile);
        equipment.Save(saveFile);
        _playerComplexEffects.Save(saveFile);
        codex.Save(saveFile);
        keyInventory.Save(saveFile);
    }

    /// <summary>
    /// Health and maximum are written to the fields directly, so no health events are broadcast on
    /// load. Mouse look is pointed along the restored rotation's pitch and yaw so the camera
    /// matches the loaded facing. The sub-loads use the codex and keyInventory found in Awake.
    /// </summary>
    public void Load(string saveFile)
    {
        PlayerData data = ES3.Load<PlayerData>("player", saveFile);

        _health = data.currentHealth;
        _maxHealth = data.maxPlayerHealth;
        transform.position = data.position;
        transform.rotation = data.rotation;
        Engine.playerInput.mouseLook.LookInDirection(new Vector2(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y));

        items.Load(saveFile);
        equipment.Load(saveFile);
        _playerComplexEffects.Load(saveFile);
        codex.Load(saveFile);
        keyInventory.Load(saveFile);
    }
}
