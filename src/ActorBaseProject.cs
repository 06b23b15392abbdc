/*
 * A Unity component for one battle unit that extends ActorBase with per-type rules for animation,
 * pooled equipment, damage, dismemberment and death, targeting, attack range and spear throwing.
 * Initialise runs from both Start and OnEnable, so a pooled unit resets its flags, animator
 * parameters and equipment each time it is reused. The UpdateMovement override detects stuck
 * units, drives the attack boost effect and pushes the default move and attack behaviours back
 * onto the brain. Animation events raise the flags and create the projectiles that brain
 * behaviours act on. Lethal hits in TakeDamage go to InflictDeathBlow, which ends either in a
 * pushed death behaviour or in SilentlyRemove, while markers, equipment, severed parts and effects
 * are taken from and returned to PrepopulatedObjectPool.
 */
using UnityEngine;

public class ActorBaseProject : ActorBase {

#region enum
	/// <summary>
	/// The type decides target search, forced barbarian equipment, footfall sound, spawn marker
	/// creation and which death path is taken; INVALID also skips the animator setup in Initialise.
	/// </summary>
	public enum EActorType
	{
		INVALID = 0,
		SOLIDER,
		BARBARIAN,
		CATO,
		MACRO, 
		ARCHER, 
		AQUILIFER, 
		BALLISTA, 
		ONAGER, 
		BURNINGPIG, 
	}
#endregion

#region consts
	/// <summary>
	/// Both near distances are compared against sqrMagnitude, so 3.0 means a radius of about 1.73
	/// units.
	/// </summary>
	public const float SPAWN_NEAR_DISTANCE			= 3.0f;
	public const float FORMATION_NEAR_DISTANCE		= 3.0f;
	/// <summary>
	/// All *_SQR constants are squared distances compared with
	/// sqrMagnitude: 20 is about 4.5 units, 80 about 8.9, 1000 about 31.6, 2500 is 50.
	/// </summary>
	public const float MELEE_RANGE_SQR				= 20.0f;
	public const float SPEAR_MELEE_RANGE_SQR		= 80.0f;
	public const float SPEAR_THROW_RANGE_SQR		= 1000f;
	public const float RANGED_RANGE_SQR				= 2500f;
	/// <summary>
	/// Pool name of the blood particle that InflictDeathBlow places at a severed part.
	/// </summary>
	public const string	BLOOD_PARTICLE_NAME			= "Blood1";

	// Animation
	public const string ANIM_PARAM_RAISE_STAFF 		= "IsRaisingStaff";
	/// <summary>
	/// Of these names, only DEAD, MELEE, IDLE_TYPE and DEATH_TYPE are set by this class; the others
	/// are read by whatever animator graph uses them.
	/// </summary>
	public const string ANIM_PARAM_MELEE 			= "IsMelee";
	public const string ANIM_PARAM_SPEAR_MELEE 		= "IsSpearMelee";
	public const string ANIM_PARAM_SPEAR_RANGED 	= "IsSpearRanged";
	public const string ANIM_PARAM_RANGED 			= "IsRanged";
	public const string ANIM_PARAM_DEAD				= "IsDead";
	public const string ANIM_PARAM_MOVING			= "IsMoving";
	public const string ANIM_PARAM_SWIRL_ATTACK		= "IsSwirlAttack";
	public const string ANIM_PARAM_IDLE_TYPE		= "IdleType";
	public const string ANIM_PARAM_DEATH_TYPE		= "DeathType";

	// Equipment
	public const string OBJ_SHIELD					= "Shield";
	/// <summary>
	/// Pool object names fetched by AttachEquipment and AnimEventStartThrowSpear and returned to
	/// the same pool.
	/// </summary>
	public const string OBJ_SWORD					= "Sword";
	public const string OBJ_BOW						= "Bow";
	public const string OBJ_STAFF					= "Aquilifer_Staff";
	public const string OBJ_SPEAR					= "Spear";
	public const string OBJ_SPEAR_PROJECTILE		= "SpearProjectile";
	public const string OBJ_SHIELD_ROUND			= "RoundRomanShield";
	public const string OBJ_SHIELD_BARBARIAN		= "BarbarianShield";
	public const string OBJ_AXE						= "Axe";

	// Big death effects
	public const string BALLISTA_DEATH_PREFAB		= "BallistaDeath";
	public const string ONAGER_DEATH_PREFAB			= "OnagerDeath";

	// Anti-stuck behaviour
	private const float STUCK_CHECK_TIME			= 1.5f;
	/// <summary>
	/// A unit counts as stuck when it has moved less than 1 unit (squared distance 1) across one
	/// 1.5 second window; the first window after a reset lasts 2 seconds.
	/// </summary>
	private const float INITIAL_STUCK_CHECK_TIME	= 2.0f;
	private const float STUCK_CHECK_DIST			= 1f;
#endregion

#region members (public)
		/// <summary>
		/// UpdateMovement pushes these back onto the brain whenever the current behaviour differs;
		/// the attack default also sets the range used by CheckIfInAttackRange and, for barbarians,
		/// whether AttachEquipment forces a bow or an axe and shield.
		/// </summary>
		public eBehaviourProject	defaultAttackBehaviour		= eBehaviourProject.WELRALIA_ATTACK_MELEE;
		public eBehaviourProject	defaultMoveBehaviour		= eBehaviourProject.WELRALIA_MOVE_MELEE_RANGE;
		public bool					isPraetorian				= false;
		public Material				normalMaterial;
		public Material				missingLeftArmMaterial;
		public Material				missingRightArmMaterial;
		public Material				missingHeadMaterial;
		public Transform			headSeverMarkerPoint;
		public Transform			leftArmSeverMarkerPoint;
		public Transform			rightArmSeverMarkerPoint;
		public Transform			attachPointShield;
		public Transform			attachPointSword;
		public Transform			attachPointBow;		// Roman Archers and Barbarian Archers
		public Transform			attachPointOnagerRock;
		public string 				severedHeadPrefabName		= "RedHeadSeverd";
		public string 				severedLeftArmPrefabName	= "LeftArmSeverd";
		public string 				severedRightArmPrefabName	= "RightArmSeverd";
		public string 				deathSoundGroup				= "BanditDie";
		public string 				takeHitSoundGroup			= string.Empty;
		public string				onMeleeSoundGroup			= string.Empty;
		public GameObject 			meleeSoundAnchor;
		public GameObject 			takeHitSoundAnchor;
		public GameObject 			footfallSoundAnchor;
		// Attack Boost
		public GameObject			pfxAttackBoost;
		// Heal effect
		public ParticleSystem		pfxHealParticle;
		public MeleeWeaponTrail 	weaponTrail;
		public bool					canBleed					= true;
		// Additive damage for when certain powerups are active
		public float				baseDamage					= 10.0f;
#endregion

#region members (private)
		/// <summary>
		/// Only stored and exposed here; Initialise sets it back to true.
		/// </summary>
		private bool 						_automaticRetarget	= true;
		protected bool						_isDying			= false;
		protected ActorBaseProject 			_targetActor;
		protected NavMeshAgent				_agent;
		protected EActorType				_actorType;
		private GameObject 					_swordObj;
		private GameObject 					_shieldObj;
		private GameObject 					_bowObj;
		private GameObject 					_staffObj;
		private GameObject 					_spearObj;
		private GameObject 					_spearProjectileObj;
		private GameObject 					_axeObj;
		private GameObject 					_roundShieldObj;
		private GameObject 					_barbarianShieldObj;
		private GameObject 					_arrowObj;
		/// <summary>
		/// Pooled ground marker at the spawn position, released when the spawn point is reached,
		/// when a formation slot is assigned, in PostDeathSequence and in SilentlyRemove.
		/// </summary>
		private GameObject					_targetMarker;
		private Quaternion					_attackBoostRotation;
		private TroopData					_troopData;
		private bool						_hasReachedSpawnLocation 	= false;
		private bool						_silentlyRemoving			= false;
		private float						_lastTakeDamageSoundTime	= 0.0f;
		/// <summary>
		/// Seconds left until the next stuck test; CheckIfUnitStuck counts it down.
		/// </summary>
		private float						_antiStuckLastCheckTime 	= 0.0f;
		/// <summary>
		/// Position sampled at the previous stuck test; after a reset it is set far away so the
		/// first test sees a large displacement and cannot report stuck.
		/// </summary>
		private Vector3						_antiStuckLastCheckPos 		= Vector3.zero;

		// Components
		private SkinnedMeshRenderer 	_skinnedMesh;
		private Animator				_animator;

		// Tribe variables
		private bool				_inAttackRange			= false;
		private bool				_swirlAttack			= false;
		private bool				_holdingFormation 		= false;
		private bool				_hasReachedFormationLocation 	= false;
		private bool				_isJoiningFormation 	= false;
		/// <summary>
		/// This class raises it on a sword impact and lowers it only when a spear throw starts.
		/// </summary>
		private bool				_wantMeleeAttackDamage 	= false;
		/// <summary>
		/// Raised by AnimEventWantFirebow and never lowered within this class.
		/// </summary>
		private bool				_wantFireBow 			= false;
		private Vector3				_formationLocation 		= Vector3.zero;
		private Vector3				_spawnPos 				= Vector3.zero;
#endregion

#region properties
		public bool _pIsDying
		{
			get{ return _isDying;}
		}

		/// <summary>
		/// Cached on first use; the child lookup repeats on each read while no SkinnedMeshRenderer
		/// has been found.
		/// </summary>
		private SkinnedMeshRenderer _pSkinnedMesh
		{
			get
			{
				if( null == _skinnedMesh )
				{
					_skinnedMesh = GetComponentInChildren<SkinnedMeshRenderer>();
				}
				return _skinnedMesh;
			}
		}

		/// <summary>
		/// Cached the same way as the skinned mesh; Initialise, UpdateMovement and InflictDeathBlow
		/// all go through this property.
		/// </summary>
		public Animator _pAnimator
		{
			get
			{
				if( null == _animator )
				{
					_animator = GetComponentInChildren<Animator>();
				}

				return _animator;
			}
		}

		public bool _pAutomaticRetarget
		{
			get{ return _automaticRetarget;}
			set{ _automaticRetarget = value;}
		}

		public GameObject _pArrowObj
		{
			get{ return _arrowObj;}
			set{ _arrowObj = value;}
		}

		/// <summary>
		/// Recomputes the range against the current target on every read, so it reflects positions
		/// at the time of the call rather than a stored result.
		/// </summary>
		public bool _pInAttackRange
		{
			get
			{
				CheckIfInAttackRange();
				return _inAttackRange;
			}
		}

		public bool _pSwirlAttack
		{
			get{ return _swirlAttack;}
			set{ _swirlAttack = value;}
		}

#region Tribe Properties
		/// <summary>
		/// Any assignment, even of the same value, clears the reached and holding flags, so a
		/// reassigned unit must reach and hold its slot again.
		/// </summary>
		public bool _pIsJoiningFormation
		{
			get{ return _isJoiningFormation;}
			set
			{
				_isJoiningFormation = value;
				_hasReachedFormationLocation = false;
				_holdingFormation = false;
			}
		}

		/// <summary>
		/// Latches: once in range it stays true until set false or Initialise runs, and the marker
		/// is released on the first read that finds the unit in range. Example: 1.5 units away
		/// gives 2.25, under 3, so it counts as reached.
		/// </summary>
		public bool _pHasReachedSpawnLocation
		{
			get
			{
				if( _hasReachedSpawnLocation ) return _hasReachedSpawnLocation;

				float squareLength = (transform.position - _pSpawnPos).sqrMagnitude;
				_hasReachedSpawnLocation = squareLength < SPAWN_NEAR_DISTANCE;

				if( null != _targetMarker &&  _hasReachedSpawnLocation )
				{
					PrepopulatedObjectPool.Instance.disposeOfObject( _targetMarker );
					_targetMarker = null;
				}

				return _hasReachedSpawnLocation;
			}
			set{ _hasReachedSpawnLocation = value;}
		}

		public bool _pWantMeleeAttackDamage
		{
			get{ return _wantMeleeAttackDamage;}
			set{ _wantMeleeAttackDamage = value;}
		}

		public bool _pWantFireBow
		{
			get{ return _wantFireBow;}
			set{ _wantFireBow = value;}
		}

		/// <summary>
		/// Latches like the spawn check but has no setter; only the _pIsJoiningFormation setter and
		/// Initialise clear it.
		/// </summary>
		public bool _pHasReachedFormationLocation
		{
			get
			{
				if( _hasReachedFormationLocation ) return _hasReachedFormationLocation;

				float squareLength = (transform.position - _formationLocation).sqrMagnitude;
				_hasReachedFormationLocation = squareLength < FORMATION_NEAR_DISTANCE;

				return _hasReachedFormationLocation;
			}
		}

		public bool _pHoldingFormation
		{
			get{ return _holdingFormation;}
			set{ _holdingFormation = value;}
		}

		// This is the slot awarded to the unit by the battle formation
		// Not where the unit currently is navigating
		public Vector3 _pFormationLocation
		{
			get{ return _formationLocation;}
			set
			{ 
				_formationLocation = value;
				// A new slot restarts the stuck test with a 2 second window measured from a
				// far-off position, so the unit is not judged stuck before it starts moving toward
				// the slot.
				_antiStuckLastCheckTime = INITIAL_STUCK_CHECK_TIME;
				_antiStuckLastCheckPos = transform.position + new Vector3( 999, 999, 99 );

				// Hide this marker
				if( null != _targetMarker )
				{
					PrepopulatedObjectPool.Instance.disposeOfObject( _targetMarker );
					_targetMarker = null;
				}
			}
		}

		public Vector3 _pSpawnPos
		{
			get{ return _spawnPos;}
			set
			{ 
				// _actorType must already hold the unit's type when this is set, because the
				// marker filter below reads it; at most one marker exists until it is released.
				_spawnPos = value;

				// Creating a marker object for valid actors
				if( _pActorType != EActorType.BARBARIAN
					&& _pActorType != EActorType.CATO
					&& _pActorType != EActorType.MACRO
					&& _pActorType != EActorType.AQUILIFER
					&& null == _targetMarker )
				{	
					_targetMarker = PrepopulatedObjectPool.Instance.getObject( "TargetMarker", value );
				}
			}
		}
#endregion

		public EActorType _pActorType
		{
			get{ return _actorType;}
		}

		public NavMeshAgent _pNavMeshAgent
		{
			get{ return _agent;}
		}

		public ActorBaseProject _pTargetActor
		{
			get{ return _targetActor;}
			set{ _targetActor = value;}
		}

		public bool _pUsesSpear
		{
			// True only while a spear is held; after ReturnEquipment or losing the right arm it
			// turns false, which shrinks the melee range from 80 to 20 squared.
			get{ return _spearObj != null;}
		}

		public TroopData _pTroopData
		{
			get{ return _troopData;}
			set{ _troopData = value;}
		}

		public bool _pSilentlyRemoving
		{
			get{ return _silentlyRemoving;}
		}

		public GameObject _pSpear
		{
			get{ return _spearObj;}
		}
#endregion

#region public methods
		// Public Methods
		public virtual void PostDeathSequence()
		{
			// Clears the dead flag, then OnDeath disables the agent, and the marker and all held
			// items go back to the pool.
			_pAnimator.SetBool( ANIM_PARAM_DEAD, false );

			OnDeath();

			if( null != _targetMarker )
			{
				PrepopulatedObjectPool.Instance.disposeOfObject( _targetMarker );
				_targetMarker = null;
			}

			ReturnEquipment();
		}
#endregion

#region unity methods
		// Unity methods
		protected override void Start()
		{
			// Unity calls OnEnable before Start, so on first activation Initialise runs twice; its
			// steps tolerate this because AttachEquipment only fetches items that are missing.
			Initialise();
		}

		protected virtual void OnEnable()
		{
			// On each reactivation of a pooled object this is the call that resets the unit.
			Initialise();
		}

		protected override void LateUpdate()
		{
			// While the projectile is still in the hand it is re-aimed at the target each frame
			// after animation, so at release in AnimEventReleaseSpear it already faces the target.
			if( null != _spearProjectileObj )
			{
				if( null != _pTargetActor )
				{
					// Point forward towards the target
					Vector3 directionToTarget = (_pTargetActor.transform.position - _spearProjectileObj.transform.position ).normalized;
					_spearProjectileObj.transform.forward = directionToTarget;
				}
			}

			if( pfxAttackBoost != null && pfxAttackBoost.activeInHierarchy )
			{
				// Overwrites any rotation the effect has picked up with the fixed one set in
				// Initialise, so it does not turn with the unit.
				pfxAttackBoost.transform.rotation = _attackBoostRotation;
			}

			// Calls base.Update, not base.LateUpdate; ActorBase runs that step once a frame, so here
			// it only runs if the Update message has not already run it.
			base.Update();
		}
#endregion

#region Initialisation
		public override void Initialise()
		{
			// A pooled unit arrives with the values from its previous life, so every per-life flag
			// is reset before anything reads it.
			_isJoiningFormation				= false;
			_hasReachedFormationLocation	= false;
			_holdingFormation 				= false;
			_swirlAttack					= false;
			_automaticRetarget				= true;
			_hasReachedSpawnLocation		= false;
			_silentlyRemoving				= false;
			// A pooled unit's last life must not judge it stuck at the offscreen spawn point, as
			// the slot setter does for a new slot.
			_antiStuckLastCheckTime			= INITIAL_STUCK_CHECK_TIME;
			_antiStuckLastCheckPos			= transform.position + new Vector3( 999, 999, 99 );

			if(null != _pSkinnedMesh)
			{
				_pSkinnedMesh.material 	= normalMaterial;
			}

			_isDying						= false;

			// Setup Animation values
			if(_pActorType != EActorType.INVALID &&
				_pActorType != EActorType.BURNINGPIG &&
				_pActorType != EActorType.BALLISTA &&
				_pActorType != EActorType.ONAGER)
			{
				// Skipped for INVALID and the three machine types, which this class never drives
				// through these animator parameters.
				_pAnimator.SetBool( ANIM_PARAM_DEAD, false );
				_pAnimator.SetBool( ANIM_PARAM_MELEE, false );

				// Idle
				float idleType = Random.Range( 0.0f, 100f );
				// Three roughly equal buckets: a roll of 20 gives 0, 50 gives 0.5 and 80 gives 1.
				if( idleType < 33f )
				{
					idleType = 0.0f;
				}
				else if( idleType < 66f )
				{
					idleType = 0.5f;
				}
				else
				{
					idleType = 1f;
				}

				_pAnimator.SetFloat(ANIM_PARAM_IDLE_TYPE, idleType );

				// Death
				float deathType = Random.Range( 0.0f, 100f );
				// Rolled independently of the idle type, using the same thirds.
				if( deathType < 33f )
				{
					deathType = 0.0f;
				}
				else if( deathType < 66f )
				{
					deathType = 0.5f;
				}
				else
				{
					deathType = 1f;
				}

				_pAnimator.SetFloat( ANIM_PARAM_DEATH_TYPE, deathType );
				// A speed between 0.95 and 1.05 keeps units of one type from animating in
				// lockstep.
				_pAnimator.speed = Random.Range(0.95f, 1.05f);
			}

			if( null != _agent )
			{
				// Re-enables the agent that OnDeath disabled during the unit's previous life.
				_agent.enabled = true;
				_agent.updatePosition = true;
				_agent.updateRotation = true;
			}

			// Brings held items in line with the troop data and actor type, returning any item the
			// previous life held but this one does not want.
			AttachEquipment();

			if(_pActorType != EActorType.BURNINGPIG &&
				_pActorType != EActorType.BALLISTA &&
				_pActorType != EActorType.ONAGER)
			{
				// Determine run type
				float runType = _pActorType == EActorType.BARBARIAN ? 1.0f : 0.5f;
				// Barbarians always run with 1, while others start at 0.5 and are lowered to 0 by
				// UpdateMovement once they reach their spawn point.
				_pAnimator.SetFloat( "RunType", runType );
				
				// Melee attack type
				_pAnimator.SetFloat( "MeleeAttackType", _pActorType == EActorType.BARBARIAN ? 1.0f : 0.0f );
			}

			// Attack Boost FX
			if( pfxAttackBoost != null )
			{
				// The effect starts hidden; UpdateMovement shows it while an attack bonus is
				// active.
				_attackBoostRotation = Quaternion.Euler( new Vector3( 0f, 204f, 0f ) );
				pfxAttackBoost.SetActive( false );
			}

			// ActorBase initialisation runs last, after this class has reset its own state.
			base.Initialise();
		}
#endregion

#region event handlers
		public override void OnHeal( float amount )
		{
			// Play healing effect
			if( null != pfxHealParticle )
			{
				pfxHealParticle.Play();
			}

			base.OnHeal( amount );
		}
#endregion

#region damage
		public override void TakeDamage( float amount, 
										Vector3 pos, 
										Vector3 normal, 
										int damagerActorId, 
										bool quiet = false, 
										int damageType = 0 )
		{
			// A unit that is already dying ignores further hits, so the kill is counted and the
			// death blow played only once.
			if(_isDying) return;

			float damageAmount = amount;

			// Check to see if rally is active and unit is close
			if(null != CombatSimulation.Instance._pCurrentRallyBanner && _pActorType != EActorType.BARBARIAN )
			{
				// 50 squared is a radius of about 7.07 units around the banner; inside it a 30
				// damage hit becomes 15. Barbarians never get the reduction.
				float squareLength = (CombatSimulation.Instance._pCurrentRallyBanner.transform.position - transform.position).sqrMagnitude;
				if( squareLength <= 50f )
				{
					damageAmount *= 0.5f;
				}
			}

			// A lethal hit never reaches base.TakeDamage, so health is not lowered here and the
			// death path runs instead. Example: 15 damage against 12 health kills; 15 against 20
			// takes the else branch.
			if(damageAmount >= _pHealth)
			{
				// Kill and loss counting and the troop-defeated report happen only when a
				// ChallengeManager exists.
				if(null != ChallengeManager._pInstance)
				{
					if(_pActorType == EActorType.BARBARIAN)
					{
						ChallengeManager._pInstance.OnEnemyDefeated();
						GameDefines.GlobalDefines.ENEMIES_KILLED.Add( this.name );
					}
					else
					{
						ChallengeManager._pInstance.OnSoldierLost();

						if(null != _troopData)
						{
							BattleGameplayController._pInstance.ReportTroopDefeated( _troopData._name );
							GameDefines.GlobalDefines.TROOPS_LOST.Add( _troopData._name );
						}
					}
				}

				if(_pActorType == EActorType.BARBARIAN)
				{
					BattleModeHUD._pInstance.GiveRandomResourceAtLocation( transform.position );
				}

				// Set before InflictDeathBlow so any damage arriving during the death sequence
				// returns at the top.
				_isDying = true;
				InflictDeathBlow();
				// The camera is told both the attacker id and this unit's id.
				CameraManager.Instance.killInProgress(damagerActorId,_pIdActor);
			}
			else
			{
				// Hit sounds need a non-empty group and play at most once per second per unit.
				if(takeHitSoundGroup != string.Empty &&
					Time.time - _lastTakeDamageSoundTime > 1.0f && null != SFXTriggerManager.Instance )
				{
					_lastTakeDamageSoundTime = Time.time;
					SFXTriggerManager.Instance.Fire( takeHitSoundGroup, takeHitSoundAnchor );
				}

				// The possibly halved amount is passed on, so the rally reduction applies to
				// health as well.
				base.TakeDamage( damageAmount, pos, normal, damagerActorId, quiet, damageType);

				//	process blood splats
				if( canBleed )
				{
					// Splat size follows the reduced amount.
					splatManager.Instance.createSplats(pos,damageAmount);
				}
			}
		}

		// This function is called at the end of play dead
		public void SilentlyRemove()
		{
			// InflictDeathBlow also calls this for the onager and ballista, which skip the death
			// animation and death behaviour.
			if( null != _targetMarker )
			{
				PrepopulatedObjectPool.Instance.disposeOfObject( _targetMarker );
				_targetMarker = null;
			}

			// Set before OnDeath so UpdateMovement stops at its guard for this unit.
			_silentlyRemoving 	= true;

			// Passes quiet as true to ActorBase.OnDeath.
			OnDeath( true );
			ReturnEquipment();
		}

		// Actor base overides this
		protected override void OnDeath( bool quiet = false )
		{
			// Null agent
			_alive = false;
			// Stopping and disabling the agent ends path following; Initialise enables it again
			// when the unit is reused.
			_agent.Stop();
			_agent.enabled = false;

			base.OnDeath(quiet);
		}
#endregion

#region brain map
		// Brain Map
		protected override void CreateBrainForActorTypeClass()
		{
			// Each actor gets its own brain bound to this instance.
			_brain = new BrainActorProjectBase( this );
		}
#endregion

#region behaviour
		/// <summary>
		/// The formation controller is told first, even for a burning pig, which then returns with
		/// no effect, sound, equipment change or death behaviour.
		/// </summary>
		protected virtual void InflictDeathBlow()
		{
			// Notify battle gameplay controller if it's a formation joiner
			if( _pIsJoiningFormation )
			{
				BattleGameplayController._pInstance.OnFormationJoinerSlain( this );
			}

			// Game concept wants head off
			int whichType = Random.Range( 0, 3 );

			// Whirlwind replace Decap power up
			if(BattleGameplayController._pInstance._pMacroRef != null &&
				BattleGameplayController._pInstance._pMacroRef._pSwirlAttack)
			{
				// The int overload of Random.Range excludes 3, so whichType is 0, 1 or 2; an
				// active whirlwind on the macro reference forces 0, the head.
				whichType = 0;
			}

			// Burning pig doesnt need to be flashed, he is a very important pig
			if(_pActorType == EActorType.BURNINGPIG)
			{
				return;
			}

			// Onager death
			if(_pActorType == EActorType.ONAGER)
			{
				// The effect is grounded at y 0 and copies the unit's facing, then SilentlyRemove
				// takes the place of a death animation.
				GameObject deathEffect = PrepopulatedObjectPool.Instance.getObject( ONAGER_DEATH_PREFAB );
				Vector3 deathPos = transform.position;
				deathPos.y = 0;
				deathEffect.transform.position = deathPos;
				deathEffect.transform.rotation = transform.rotation;

				if(deathSoundGroup != string.Empty )
				{
					Debug.Log("firing: "+deathSoundGroup);
					if(null != SFXTriggerManager.Instance)
					{
						SFXTriggerManager.Instance.Fire( deathSoundGroup, deathEffect );
					}
				}
				
				SilentlyRemove();
				return;
			}

			// Ballista has no head
			if(_pActorType == EActorType.BALLISTA)
			{
				// Same path as the onager with a different prefab, and the sound plays without the
				// debug log.
				GameObject deathEffect = PrepopulatedObjectPool.Instance.getObject( BALLISTA_DEATH_PREFAB );
				Vector3 deathPos = transform.position;
				deathPos.y = 0;
				deathEffect.transform.position = deathPos;
				deathEffect.transform.rotation = transform.rotation;

				if(deathSoundGroup != string.Empty && null != SFXTriggerManager.Instance)
				{
					SFXTriggerManager.Instance.Fire(deathSoundGroup, deathEffect);
				}
				
				SilentlyRemove();
				return;
			}

			if( deathSoundGroup != string.Empty && null != SFXTriggerManager.Instance )
			{
				SFXTriggerManager.Instance.Fire( deathSoundGroup, gameObject );
			}

			_pAnimator.SetBool( ANIM_PARAM_DEAD, true );

			// Praetorian and BarbarianAlpha has NO severed limbs
			if(_pActorType != EActorType.CATO && _pActorType != EActorType.MACRO)
			{
				// CATO and MACRO play the dead animation but keep all their limbs.
				GameObject severedPart;

				// 1 takes the left arm, 2 the right arm, anything else the head; each arm case
				// returns only the items that arm holds, while losing the head keeps every item
				// until ReturnEquipment runs.
				switch( whichType )
				{
					// Left Arm
					case 1:
						_pSkinnedMesh.material 	= missingLeftArmMaterial;
						severedPart 			= PrepopulatedObjectPool.Instance.getObject( severedLeftArmPrefabName );
						// When the pool has no limb, the break leaves severedPart null, so the held
						// items are not returned and no blood is positioned, though the material
						// already shows the missing part.
						if( null == severedPart ) break;
						ReturnLeftHandItems();
						severedPart.transform.position 	= leftArmSeverMarkerPoint.position;
						severedPart.transform.rotation 	= leftArmSeverMarkerPoint.rotation;
					break;

					// Right Arm
					case 2:
						_pSkinnedMesh.material 	= missingRightArmMaterial;
						severedPart 			= PrepopulatedObjectPool.Instance.getObject( severedRightArmPrefabName );
						if( null == severedPart ) break;
						ReturnRightHandItems();
						severedPart.transform.position 	= rightArmSeverMarkerPoint.position;
						severedPart.transform.rotation 	= rightArmSeverMarkerPoint.rotation;
					break;

					default:
						_pSkinnedMesh.material 	= missingHeadMaterial;
						severedPart 			= PrepopulatedObjectPool.Instance.getObject( severedHeadPrefabName );
						if( null == severedPart ) break;
						severedPart.transform.position 	= headSeverMarkerPoint.position;
						severedPart.transform.rotation 	= headSeverMarkerPoint.rotation;
					break;
				}

				// Blood Particle
				GameObject particle = PrepopulatedObjectPool.Instance.getObject( BLOOD_PARTICLE_NAME );
				// The blood particle is fetched in every case but positioned only when a severed
				// part exists.
				if( null != particle && null != severedPart )
				{
					particle.transform.position = severedPart.transform.position;
					particle.transform.forward = severedPart.transform.forward;
				}
				
				// Set severd part inertia
				if(null != severedPart)
				{
					SeveredBodypart bodyPartComponent = severedPart.GetComponent< SeveredBodypart >();
					if( null != bodyPartComponent )
					{
						// The part is pushed backward from the unit's facing at a small scale.
						bodyPartComponent.SetSeverDirection( -transform.forward * 0.025f );
					}
				}
			}

			// Dispose of any arrow attached
			if( _pArrowObj != null )
			{
				// An arrow stuck in the unit goes back to the pool along with it.
				PrepopulatedObjectPool.Instance.disposeOfObject( _pArrowObj );
				_pArrowObj = null;
			}

			// A spear still held mid-throw is discarded so it cannot be released after death.
			DestroySpearProjectile();

			// Play dead
			_pBrain.PushBehaviour( (int)eBehaviourProject.WELRALIA_MISC_DEATH, eBType.MISC, false );
		}

		protected override void UpdateMovement()
		{
			// No movement logic runs while dying or being removed, or before the HUD and
			// controller exist and gameplay has started.
			if(_pIsDying) return;
			if(_silentlyRemoving) return;
			if(null == BattleModeHUD._pInstance) return;
			if(null == BattleGameplayController._pInstance) return;
			if(!BattleGameplayController._pInstance._pGameplayStarted) return;

			// Check anti stuck fall back
			if( _pIsJoiningFormation && !_pHasReachedFormationLocation )
			{
				// Only formation joiners that have not reached their slot are tested; a stuck
				// joiner is handed to the controller.
				if( CheckIfUnitStuck() )
				{
					BattleGameplayController._pInstance.OnFormationJoinerStuck( this );
				}
			}

			// Attack boost FX
			if( pfxAttackBoost != null )
			{
				// No attack power up is active
				if( pfxAttackBoost.activeInHierarchy && BattleGameplayController._pInstance._pCurrentAttackBonus == 0f )
				{
					// The effect is toggled only when its state disagrees with the bonus, so it is
					// not reset every frame.
					pfxAttackBoost.SetActive( false );
				}
				else if( !pfxAttackBoost.activeInHierarchy && BattleGameplayController._pInstance._pCurrentAttackBonus != 0f )
				{
					pfxAttackBoost.SetActive( true );

					// Force an on
					MeshRenderer meshRenderer = pfxAttackBoost.GetComponentInChildren<MeshRenderer>();
					if( null != meshRenderer ) meshRenderer.enabled = true;
				}

				// Attack boost timeout FX
				if( BattleGameplayController._pInstance._pCurrentAttackBonus != 0f &&
					BattleGameplayController._pInstance._pAttackBonusTimeRemaining < 2f )
				{
					// In the last 2 seconds of a bonus the mesh follows the controller's timeout
					// flag, so it blinks whenever that flag alternates.
					MeshRenderer meshRenderer = pfxAttackBoost.GetComponentInChildren<MeshRenderer>();
					if( null != meshRenderer )
					{
						meshRenderer.enabled = BattleGameplayController._pInstance._pAttackBonusTimeoutFX;
					}
				}
			}

			// Check current behaviour
			eBehaviourProject currentMoveBehaviour = (eBehaviourProject)_pBrain.GetCurrentBehaviourFromType( eBType.MOVE );
			// Both are read before any push, so the comparisons below use the behaviours active at
			// the start of this call.
			eBehaviourProject currentAttackBehaviour = (eBehaviourProject)_pBrain.GetCurrentBehaviourFromType( eBType.ATTACK );

			// Anti stuck fall back
			if( !_hasReachedSpawnLocation )
			{
				// A non-barbarian that barely moves during its spawn run is marked as arrived,
				// which drops it to the normal run and ends this test; it shares the stuck timer
				// with the formation test above.
				if( CheckIfUnitStuck() && _pActorType != EActorType.BARBARIAN )
				{
					// Forcefully mark this unit :(. He's had it :(
					_hasReachedSpawnLocation = true;
				}
			}

			// No_SPAWN_RUN
			float runType = _pHasReachedSpawnLocation ? 0.0f : 0.5f;
			// The value comes from the latching property above, so this read can also mark arrival
			// and release the marker.
			if( _pActorType != EActorType.BURNINGPIG &&
				_pActorType != EActorType.BALLISTA &&
				_pActorType != EActorType.ONAGER)
			{
				_pAnimator.SetFloat( "RunType", _pActorType == EActorType.BARBARIAN ? 1.0f : runType );
			}

			// Reorder the stack
			if( currentMoveBehaviour != defaultMoveBehaviour )
			{
				// Pushed only when the top differs, which keeps the default on top without pushing
				// every frame.
				_pBrain.PushBehaviour( (int)defaultMoveBehaviour, eBType.MOVE, false );
			}

			// A whirlwind decap attack is left running; any other non-default attack is replaced
			// and equipment reconciled with the troop data.
			if( currentAttackBehaviour != defaultAttackBehaviour &&
				currentAttackBehaviour != eBehaviourProject.WELRALIA_ATTACK_WHIRLWIND_DECAP )
			{
				_pBrain.PushBehaviour( (int)defaultAttackBehaviour, eBType.ATTACK, false );
				AttachEquipment();
			}
		}
#endregion

#region target
		/// <summary>
		/// Roman-side types search for the closest tribesman and barbarians for the closest Roman;
		/// AQUILIFER and INVALID have no case, so their target stays as it was.
		/// </summary>
		public virtual void FindNearestTarget()
		{
			switch( _actorType )
			{
				case EActorType.SOLIDER:
					_targetActor = TribeActorBase.getClosestTribesman( transform.position );
				break;
				
				case EActorType.BURNINGPIG:
					_targetActor = TribeActorBase.getClosestTribesman( transform.position );
				break;
				
				case EActorType.ONAGER:
					_targetActor = TribeActorBase.getClosestTribesman( transform.position );
				break;
				
				case EActorType.BALLISTA:
					_targetActor = TribeActorBase.getClosestTribesman( transform.position );
				break;
				
				case EActorType.ARCHER:
					_targetActor = TribeActorBase.getClosestTribesman( transform.position );
				break;
				
				case EActorType.CATO:
					_targetActor = TribeActorBase.getClosestTribesman( transform.position );
				break;
				
				case EActorType.MACRO:
					_targetActor = TribeActorBase.getClosestTribesman( transform.position );
				break;
				
				case EActorType.BARBARIAN:
					_targetActor = RomanActorBase.getClosestRoman( transform.position , null);
				break;
			}
		}

		/// <summary>
		/// Same split, but the barbarian case is empty, so barbarians keep their current target;
		/// the normal is passed through to the facing search.
		/// </summary>
		public virtual void FindNearestFacingTarget( Vector3 normal )
		{
			switch( _actorType )
			{
				case EActorType.SOLIDER:
					_targetActor = TribeActorBase.getClosestFacingTribesman( transform.position, normal );
				break;
				
				case EActorType.BURNINGPIG:
					_targetActor = TribeActorBase.getClosestFacingTribesman( transform.position, normal );
				break;
				
				case EActorType.ONAGER:
					_targetActor = TribeActorBase.getClosestFacingTribesman( transform.position, normal );
				break;
				
				case EActorType.BALLISTA:
					_targetActor = TribeActorBase.getClosestFacingTribesman( transform.position, normal );
				break;
				
				case EActorType.ARCHER:
					_targetActor = TribeActorBase.getClosestFacingTribesman( transform.position, normal );
				break;
				
				case EActorType.CATO:
					_targetActor = TribeActorBase.getClosestFacingTribesman( transform.position, normal );
				break;
				
				case EActorType.MACRO:
					_targetActor = TribeActorBase.getClosestFacingTribesman( transform.position, normal );
				break;
				
				case EActorType.BARBARIAN:
					
				break;
			}
		}
#endregion

#region utility
		// Utility
		// Pass in move behaviour or attack behaviour
		public float GetAttackRangeForBehaviour( eBehaviourProject behaviour )
		{
			// Returns a squared range for comparison with sqrMagnitude.
			switch( behaviour )
			{
				case eBehaviourProject.WELRALIA_ATTACK_BLOCKER:
					return MELEE_RANGE_SQR;
				case eBehaviourProject.WELRALIA_ATTACK_RANGED:
					return RANGED_RANGE_SQR;
				case eBehaviourProject.WELRALIA_ATTACK_ONAGER:
					return RANGED_RANGE_SQR;
				case eBehaviourProject.WELRALIA_ATTACK_BURNING_PIG:
					return MELEE_RANGE_SQR;
				case eBehaviourProject.WELRALIA_ATTACK_MELEE:
					return _pUsesSpear ? SPEAR_MELEE_RANGE_SQR : MELEE_RANGE_SQR;
				case eBehaviourProject.WELRALIA_ATTACK_SPEAR_THROWER:
					return SPEAR_THROW_RANGE_SQR;
			}

			// An unknown behaviour logs and returns 0, and because CheckIfInAttackRange uses a
			// strict less-than, such a unit is never in range.
			Debug.Log( "Unknown attack to determine range for: "+behaviour );

			return 0.0f;
		}
#endregion

#region equipment
		/// <summary>
		/// Returns all eight held item kinds but not the arrow or the spear projectile, which
		/// InflictDeathBlow handles.
		/// </summary>
		public void ReturnEquipment()
		{
			if( _roundShieldObj != null )
			{
				PrepopulatedObjectPool.Instance.disposeOfObject( _roundShieldObj );
				_roundShieldObj = null;
			}

			if( _barbarianShieldObj != null )
			{
				PrepopulatedObjectPool.Instance.disposeOfObject( _barbarianShieldObj );
				_barbarianShieldObj = null;
			}

			if( _bowObj != null )
			{
				PrepopulatedObjectPool.Instance.disposeOfObject( _bowObj );
				_bowObj = null;
			}

			if( _swordObj != null )
			{
				PrepopulatedObjectPool.Instance.disposeOfObject( _swordObj );
				_swordObj = null;
			}

			if( _shieldObj != null )
			{
				PrepopulatedObjectPool.Instance.disposeOfObject( _shieldObj );
				_shieldObj = null;
			}

			if( _axeObj != null )
			{
				PrepopulatedObjectPool.Instance.disposeOfObject( _axeObj );
				_axeObj = null;
			}

			if( _staffObj != null )
			{
				PrepopulatedObjectPool.Instance.disposeOfObject( _staffObj );
				_staffObj = null;
			}

			if( _spearObj != null )
			{
				PrepopulatedObjectPool.Instance.disposeOfObject( _spearObj );
				_spearObj = null;
			}
		}

		/// <summary>
		/// Works as a reconcile: it builds the wanted set, fetches each missing item only if its
		/// attach point exists, then returns held items that are no longer wanted, so repeated
		/// calls leave held items in place.
		/// </summary>
		public void AttachEquipment()
		{
			bool 	wantsSword 			= false;
			bool 	wantsShield 		= false;
			bool 	wantsBow 			= false;
			bool 	wantsStaff 			= false;
			bool	wantsSpear 			= false;
			bool	wantsAxe			= false;
			bool	wantsRoundShield 	= false;
			bool	wantsBarbarianShield 	= false;

			// Without troop data only the barbarian forcing below can want anything, so a
			// non-barbarian without data ends up holding nothing.
			if( _troopData != null )
			{
				// Attach equipment
				int length = _troopData._combatStats.attachedItems.Length;
				// Duplicate entries just set the same flag again.
				for( int i = 0; i < length; i++ )
				{
					switch( _troopData._combatStats.attachedItems[i] )
					{
						case TroopData.eItems.BOW:
							wantsBow 			= true;
							break;

						case TroopData.eItems.SHIELD:
							wantsShield 		= true;
							break;

						case TroopData.eItems.SPEAR:
							wantsSpear			= true;
							break;

						case TroopData.eItems.STAFF:
							wantsStaff 			= true;
							break;

						case TroopData.eItems.AXE:
							wantsAxe			= true;
							break;

						case TroopData.eItems.ROUND_SHIELD:
							wantsRoundShield	= true;
							break;

						case TroopData.eItems.BARBARIAN_SHIELD:
							wantsBarbarianShield	= true;
							break;

						case TroopData.eItems.SWORD:
							wantsSword			= true;
							break;
					}
				}
			}

			// Force the equipment for barbarians
			if(_pActorType == EActorType.BARBARIAN)
			{
				// Forced items are added on top of the troop data items, since nothing here clears
				// a flag; a ranged default gives a bow, any other gives an axe and barbarian
				// shield.
				if(defaultAttackBehaviour == eBehaviourProject.WELRALIA_ATTACK_RANGED)
				{
					// Bow
					wantsBow = true;
				}
				else
				{
					// Axe
					wantsAxe = true;

					// Shield
					wantsBarbarianShield = true;
				}
			}

			// Sword, axe, staff and spear all parent to the sword point and the three shields to
			// the shield point, so several items share a point if the troop data asks for them.
			if( attachPointSword != null && _swordObj == null && wantsSword == true )
			{
				_swordObj = PrepopulatedObjectPool.Instance.getObject( OBJ_SWORD );
				if(_swordObj)
				{
					_swordObj.transform.parent 			= attachPointSword;
					_swordObj.transform.localScale 		= Vector3.one;
					_swordObj.transform.localRotation 	= Quaternion.identity;
					_swordObj.transform.localPosition 	= Vector3.zero;
				}
			}


			if( attachPointSword != null && _axeObj == null && wantsAxe == true )
			{
				_axeObj = PrepopulatedObjectPool.Instance.getObject( OBJ_AXE );
				if( _axeObj != null )
				{
					_axeObj.transform.parent 			= attachPointSword;
					_axeObj.transform.localScale 		= Vector3.one;
					_axeObj.transform.localRotation 	= Quaternion.identity;
					_axeObj.transform.localPosition 	= Vector3.zero;
				}
			}

			if( attachPointShield != null && _shieldObj == null && wantsShield == true )
			{
				_shieldObj = PrepopulatedObjectPool.Instance.getObject( OBJ_SHIELD );
				if( _shieldObj != null )
				{
					_shieldObj.transform.parent 			= attachPointShield;
					_shieldObj.transform.localScale 		= Vector3.one;
					_shieldObj.transform.localRotation 	= Quaternion.identity;
					_shieldObj.transform.localPosition 	= Vector3.zero;
				}
			}

			if( attachPointShield != null && _roundShieldObj == null && wantsRoundShield == true )
			{
				_roundShieldObj = PrepopulatedObjectPool.Instance.getObject( OBJ_SHIELD_ROUND );
				if( _roundShieldObj != null )
				{
					_roundShieldObj.transform.parent 			= attachPointShield;
					_roundShieldObj.transform.localScale 		= Vector3.one;
					_roundShieldObj.transform.localRotation 	= Quaternion.identity;
					_roundShieldObj.transform.localPosition 	= Vector3.zero;
				}
			}

			if( attachPointShield != null && _barbarianShieldObj == null && wantsBarbarianShield == true )
			{
				_barbarianShieldObj = PrepopulatedObjectPool.Instance.getObject( OBJ_SHIELD_BARBARIAN );
				if( _barbarianShieldObj != null )
				{
					_barbarianShieldObj.transform.parent 			= attachPointShield;
					_barbarianShieldObj.transform.localScale 		= Vector3.one;
					_barbarianShieldObj.transform.localRotation 	= Quaternion.identity;
					_barbarianShieldObj.transform.localPosition 	= Vector3.zero;
				}
			}

			// The bow alone uses its own attach point.
			if( attachPointBow != null && _bowObj == null && wantsBow == true )
			{
				_bowObj = PrepopulatedObjectPool.Instance.getObject( OBJ_BOW );
				if(_bowObj)
				{
					_bowObj.transform.parent 			= attachPointBow;
					_bowObj.transform.localScale 		= Vector3.one;
					_bowObj.transform.localRotation 	= Quaternion.identity;
					_bowObj.transform.localPosition 	= Vector3.zero;
				}
			}
			
			if( attachPointSword != null && _staffObj == null && wantsStaff == true )
			{
				_staffObj = PrepopulatedObjectPool.Instance.getObject( OBJ_STAFF );
				_staffObj.transform.parent 			= attachPointSword;
				_staffObj.transform.localScale 		= Vector3.one;
				_staffObj.transform.localRotation 	= Quaternion.identity;
				_staffObj.transform.localPosition 	= Vector3.zero;
			}

			if( attachPointSword != null && _spearObj == null && wantsSpear == true )
			{
				_spearObj = PrepopulatedObjectPool.Instance.getObject( OBJ_SPEAR );
				if(_spearObj)
				{
					_spearObj.transform.parent 			= attachPointSword;
					_spearObj.transform.localScale 		= Vector3.one;
					_spearObj.transform.localRotation 	= Quaternion.identity;
					_spearObj.transform.localPosition 	= Vector3.zero;
				}
			}

			// Check unwanted equipment
			if(!wantsSword && _swordObj != null){
				// Cleanup runs after attaching, so an item that is both wanted and held is kept,
				// and a wanted item whose attach point is missing simply stays absent.
				PrepopulatedObjectPool.Instance.disposeOfObject( _swordObj );
				_swordObj = null;
			}

			if(!wantsAxe && _axeObj != null){
				PrepopulatedObjectPool.Instance.disposeOfObject( _axeObj );
				_axeObj = null;
			}

			if(!wantsRoundShield && _roundShieldObj != null){
				PrepopulatedObjectPool.Instance.disposeOfObject( _roundShieldObj );
				_roundShieldObj = null;
			}

			if(!wantsBarbarianShield && _barbarianShieldObj != null){
				PrepopulatedObjectPool.Instance.disposeOfObject( _barbarianShieldObj );
				_barbarianShieldObj = null;
			}

			if(!wantsBow && _bowObj != null){
				PrepopulatedObjectPool.Instance.disposeOfObject( _bowObj );
				_bowObj = null;
			}
			
			if(!wantsShield && _shieldObj != null){
				PrepopulatedObjectPool.Instance.disposeOfObject( _shieldObj );
				_shieldObj = null;
			}

			if(!wantsStaff && _staffObj != null){
				PrepopulatedObjectPool.Instance.disposeOfObject( _staffObj );
				_staffObj = null;
			}

			if(!wantsSpear && _spearObj != null){
				PrepopulatedObjectPool.Instance.disposeOfObject( _spearObj );
				_spearObj = null;
			}
		}

		/// <summary>
		/// Items held by the left arm, returned when that arm is severed.
		/// </summary>
		private void ReturnLeftHandItems()
		{
			if( _roundShieldObj != null )
			{
				PrepopulatedObjectPool.Instance.disposeOfObject( _roundShieldObj );
				_roundShieldObj = null;
			}

			if( _barbarianShieldObj != null )
			{
				PrepopulatedObjectPool.Instance.disposeOfObject( _barbarianShieldObj );
				_barbarianShieldObj = null;
			}

			if( _bowObj != null )
			{
				PrepopulatedObjectPool.Instance.disposeOfObject( _bowObj );
				_bowObj = null;
			}
			
			if( _shieldObj != null )
			{
				PrepopulatedObjectPool.Instance.disposeOfObject( _shieldObj );
				_shieldObj = null;
			}
		}

		/// <summary>
		/// Items held by the right arm; returning the spear also turns _pUsesSpear false.
		/// </summary>
		private void ReturnRightHandItems()
		{
			if( _swordObj != null )
			{
				PrepopulatedObjectPool.Instance.disposeOfObject( _swordObj );
				_swordObj = null;
			}

			if( _axeObj != null )
			{
				PrepopulatedObjectPool.Instance.disposeOfObject( _axeObj );
				_axeObj = null;
			}
			
			if( _staffObj != null )
			{
				PrepopulatedObjectPool.Instance.disposeOfObject( _staffObj );
				_staffObj = null;
			}

			if( _spearObj != null )
			{
				PrepopulatedObjectPool.Instance.disposeOfObject( _spearObj );
				_spearObj = null;
			}
		}
#endregion

#region attacking
		/// <summary>
		/// Uses the range of defaultAttackBehaviour, not the behaviour currently on the brain.
		/// Example with a spear: a target 8 units away gives 64, under 80, in range; 9 units gives
		/// 81, out.
		/// </summary>
		protected virtual void CheckIfInAttackRange()
		{
			if( null != _targetActor )
			{
				// Burning pig
				if( _targetActor._pIsDying )
				{
					// A dying target counts as out of range.
					_inAttackRange = false;
					return;
				}

				float squareLength = (_targetActor.transform.position - transform.position).sqrMagnitude;
				if( squareLength < GetAttackRangeForBehaviour( defaultAttackBehaviour ) )
				{
					_inAttackRange = true;
				}
				else
				{
					_inAttackRange = false;
				}
			}
			else
			{
				_inAttackRange = false;
			}
		}

		// Utility
		public bool IsInMeleeRange()
		{
			// Always uses the plain melee range of 20, about 4.5 units, even for spear users.
			if( null == _targetActor )
			{
				return false;
			}
			if( _targetActor._pIsDying )
			{
				return false;
			}
			
			float squareLength = (_targetActor.transform.position - transform.position).sqrMagnitude;
			return squareLength < MELEE_RANGE_SQR;
		}
#endregion

#region spear
		/// <summary>
		/// Only a spear still held in the hand is referenced; a released one is not.
		/// </summary>
		public void DestroySpearProjectile()
		{
			if( null != _spearProjectileObj )
			{
				PrepopulatedObjectPool.Instance.disposeOfObject( _spearProjectileObj );
				_spearProjectileObj = null;
			}
		}
#endregion

#region animation events
		// Animation events
		public void AnimEventBeginMelee()
		{
			if(onMeleeSoundGroup != string.Empty && null != SFXTriggerManager.Instance )
			{
				SFXTriggerManager.Instance.Fire( onMeleeSoundGroup, meleeSoundAnchor );
			}
		}

		public void AnimEventOnFootfall()
		{
			// Heavy footfall is the default for every type other than barbarian and archer.
			string soundGroup = "FootfallPlayer_Heavy";
			
			// Which footfall sound does he need?
			switch( _pActorType )
			{
				case EActorType.BARBARIAN:
					soundGroup = "Footfall_Enemy";
					break;
				
				case EActorType.ARCHER:
					soundGroup = "FootfallPlayer_Light";
					break;
			}

			// Play a tick
			if(null != SFXTriggerManager.Instance)
			{
				SFXTriggerManager.Instance.Fire( soundGroup, footfallSoundAnchor );
			}
		}

		public void AnimEventSwordImpact()
		{
			if( null != _pTargetActor )
			{
				// The sound anchors on the first held weapon in the order sword, axe, spear; with
				// none held no sound plays, but damage is still flagged.
				GameObject weaponObj = null;
				if( _swordObj != null )
				{
					weaponObj = _swordObj;
				}
				else if( _axeObj != null )
				{
					weaponObj = _axeObj;
				}
				else if( _spearObj != null )
				{
					weaponObj = _spearObj;
				}

				// Pick up a sound?
				if(_pTargetActor._pActorType == EActorType.BALLISTA ||
					_pTargetActor._pActorType == EActorType.ONAGER)
				{
					// Hitting a ballisba
					if(null != SFXTriggerManager.Instance && null != weaponObj)
					{
						// Ballista and onager targets sound as wood, all others as flesh.
						SFXTriggerManager.Instance.Fire( "SwordImpactWood", weaponObj );
					}
				}
				else
				{
					// Hitting flesh
					if(null != SFXTriggerManager.Instance && null != weaponObj)
					{
						SFXTriggerManager.Instance.Fire( "SwordImpactFlesh", weaponObj );
					}
				}

				// Allow damage to fall through
				_wantMeleeAttackDamage = true;
			}
		}

		public void AnimEventWantFirebow()
		{
			_wantFireBow = true;
		}

		// Spear
		public void AnimEventStartThrowSpear()
		{
			// Already got one?
			if( null != _spearProjectileObj ) return;

			// Only one projectile can be held; it is parented to the sword point and aimed by
			// LateUpdate until released.
			_spearProjectileObj = PrepopulatedObjectPool.Instance.getObject( OBJ_SPEAR_PROJECTILE );
			_spearProjectileObj.transform.parent = attachPointSword;
			_spearProjectileObj.transform.localPosition = Vector3.zero;
			_spearProjectileObj.transform.localRotation = Quaternion.identity;
			_spearProjectileObj.transform.localScale = Vector3.one;

			// Undo any melee damage that was possibly set
			_wantMeleeAttackDamage = false;
		}
#endregion

#region
		/// <summary>
		/// Each call subtracts Time.deltaTime, so the timer runs down faster when it is called more
		/// than once in a frame; it returns true only on a call where the window ends with too
		/// little movement.
		/// </summary>
		private bool CheckIfUnitStuck()
		{
			// Displacement test
			_antiStuckLastCheckTime -= Time.deltaTime;
			// Example: 0.8 units moved in a window gives 0.64, under 1, so stuck; 1.2 units gives
			// 1.44, not stuck.
			if( _antiStuckLastCheckTime <= 0.0f )
			{
				_antiStuckLastCheckTime = STUCK_CHECK_TIME;

				float squareLength = (_antiStuckLastCheckPos - transform.position).sqrMagnitude;
				// The reference moves on every test, so each window measures only its own 1.5
				// seconds of movement.
				_antiStuckLastCheckPos = transform.position;
				if( squareLength < STUCK_CHECK_DIST )
				{
					return true;
				}
			}

			return false;
		}

		public void AnimEventReleaseSpear()
		{
			if( null == _pTargetActor )
			{
				return;
			}
			// Safe to release? Do we have a projectile spear?
			if( null == _spearProjectileObj ) return;

			// Detached from the hand so it travels in world space.
			_spearProjectileObj.transform.parent = null;
			// The throw aims one unit above the target's position and passes baseDamage and this
			// actor to the projectile.
			Projectile projectile = _spearProjectileObj.GetComponent<Projectile>();

			// Test distance
			float squareDistance = (projectile.transform.position - _pTargetActor.transform.position).sqrMagnitude;

			// Use g to extract speed
			const float g = 1 / 3000f;
			// Speed scales with squared distance: 30 units gives 900 / 3000 = 0.3, and Lerp gives
			// 0.1 + 0.8 × 0.3 = 0.34. Lerp clamps, so targets about 54.8 units or farther get 0.9
			// and very close ones get nearly 0.1.
			float travelSpeed = g * squareDistance;
			float normalisedSpeed = Mathf.Lerp( 0.1f, 0.9f, travelSpeed );

			// Start travelling
			projectile.BeginTravel( projectile.transform.position, 
				_pTargetActor.transform.position + Vector3.up, 
				normalisedSpeed, 
				_pTargetActor, 
				baseDamage,
				this );
			
			if( null != SFXTriggerManager.Instance )
			{
				SFXTriggerManager.Instance.Fire( "ThrowSpear", projectile.gameObject );
			}
			
			// Dropping the reference hands the spear to the projectile, so LateUpdate stops aiming
			// it and DestroySpearProjectile no longer returns it.
			_spearProjectileObj = null;
		}
#endregion
}
