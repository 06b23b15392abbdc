/*
 * Keeps a paintable blood mask for each scene material listed in sceneBloodMaterials. Start swaps
 * each material's _Mask texture for a render texture of the same size and copies the original mask
 * into it; OnDestroy puts the originals back. Each fixed step drains splatManager's list of splat
 * centres, finds which material's world XZ extent holds each point, and stamps random splats into
 * that render texture by blitting it onto itself. BurnBespokeHole stamps one scorch mark the same
 * way, and ResetBlood recopies the original masks. The first enabled instance serves as the static
 * Instance.
 */
using UnityEngine;	
	
public class BloodManager : MonoBehaviour
	{
		public BloodMaterialInfo[] sceneBloodMaterials;		
		private RenderTexture[] _renderTextures;
		private int _numMaterials;
		private Texture[] _originalTextureReferences;
		private Rect[] _extentRects;
		private bool _initialized = false;
		public bool doUpdates = true;
		public bool visualizeQuadtree = true;
		public Material bloodRenderTextureScorch;
		public Material bloodRenderTextureMaterial;		
		public float mowerFalloffCircleSize = 304.43f;		
		public float maxMowDepth = 0.3f;
		public Material blitFlipMaterial;
		public float mowRate = 5.0f;
		public float bladeSeperation;

		[System.Serializable]
		public class BloodMaterialInfo
		{
			public Material material;
			public bool flipBlit;
		}
	
		private static BloodManager _instance;
		/// <summary>
		/// Countdown set to 1 in Start; Update recopies the original masks when it reaches 0, which
		/// happens on the second Update, then it stops at -1.
		/// </summary>
		private int initBlit;
		/// <summary>
		/// the Singleton instance
		/// </summary>
		public static BloodManager Instance
		{
			get
			{
				return _instance;
			}
		}

		public static bool DoUpdates
		{
			get
			{
				// Reads false when there is no instance; the setter does nothing in that case.
				return _instance != null && _instance.doUpdates;
			}
			set
			{
				if (_instance != null)
				{
					_instance.doUpdates = value;
				}
			}
		}
		
		public float _pRunningTotal
		{
			get
			{
				return _runningTotal;
			}
		}
		
		void OnEnable () 
		{
			// Only the first enabled instance registers; later ones leave Instance as it is.
			if (_instance == null) 
			{
				_instance = this;
			}
		}
		
		/// <summary>
		/// unregister the Singleton instance on disable
		/// </summary>
		void OnDisable () 
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}
		
	// Use this for initialization
	void Start () 
	{
		_numMaterials = sceneBloodMaterials.Length;
		
		_renderTextures = new RenderTexture[_numMaterials];
		_originalTextureReferences = new Texture[_numMaterials];
		_extentRects = new Rect[_numMaterials];
		
		for (int i = 0; i < _numMaterials; i++)
		{
			Texture maskTexture = sceneBloodMaterials[i].material.GetTexture("_Mask");
			Vector4 sceneExtents = sceneBloodMaterials[i].material.GetVector("_SceneExtents");
			
			// The _SceneExtents vector holds the world X and Z of one corner in x and y and the
			// width and depth in z and w, matching how the gizmo corners below read it.
			_extentRects[i] = new Rect(sceneExtents.x, sceneExtents.y, sceneExtents.z, sceneExtents.w);
	
			_originalTextureReferences[i] = maskTexture;
			
			// Same pixel size as the source mask, with a 16-bit depth buffer.
			_renderTextures[i] = new RenderTexture(maskTexture.width,maskTexture.height,16);
			
			_renderTextures[i].Create();
			sceneBloodMaterials[i].material.SetTexture("_Mask",_renderTextures[i]);
		}
		
		_initialized = true;
		
		initBlit = 1;
		
		ResetRenderTextures();
		
	}
	
	/// <summary>
	/// Gives the materials back their original masks so the shared assets are not left pointing at
	/// the render textures, and frees those render textures.
	/// </summary>
	void OnDestroy()
	{
		for (int i = 0; i < _numMaterials; i++)
		{
			sceneBloodMaterials[i].material.SetTexture("_Mask",_originalTextureReferences[i]);
			Destroy(_renderTextures[i]);
		}
		
	}
	
	void Update()
	{	
		if(initBlit >= 0)
		{
			if(initBlit == 0)
			{
				ResetRenderTextures();
			}
			initBlit--;
		}
	}
    	
	void FixedUpdate () 
	{
		DoUpdate(Time.fixedDeltaTime);
	}
	
	public float _runningTotal;
	
	private void DoUpdate(float dt)
	{		
		if (!doUpdates)
		{
			return;
		}
		if (!_initialized)
		{
			return;
		}

		if (splatManager.Instance == null)
		{
			return;
		}

		if (splatManager.Instance.centreCoords == null)
		{
			return;
		}
		
		// Holds the index found for the last point only; if that point lay outside every extent,
		// no texture is marked below, even when earlier points hit one.
		int current = -1;
		
		foreach (Vector3 centreCoords in splatManager.Instance.centreCoords)
		{
			Vector2 pos2D = new Vector2(centreCoords.x, centreCoords.z);
				
			current = GetCurrentMaterialIndex(pos2D);
			
			if (current != -1)
			{
				renderSplats(current, centreCoords);
			}
		}
		
		if (current != -1)
		{
			_renderTextures[current].MarkRestoreExpected();
		}
		
		// Clearing the shared list means each splat centre is drawn in one fixed step only; points
		// outside every extent are dropped as well.
		splatManager.Instance.centreCoords.Clear();
}
	
	float RadiusAtPositionToShaderFalloff(Vector3 position, float radius)
	{
		int materialIndex = GetCurrentMaterialIndex(position);
		
		if (materialIndex == -1)
		{
			return 0.0f;
		}
		
		return RadiusAtPositionToShaderFalloff(materialIndex, radius);
	}
	
	float RadiusAtPositionToShaderFalloff(int materialIndex, float radius)
	{
		if (materialIndex == -1)
		{
			return 0.0f;
		}
		
		// Normalises the radius by the larger extent side and returns 0.1 / r², so smaller radii
		// give larger falloff values: a 0.2 radius on a 100 by 50 extent gives r = 0.002 and a
		// falloff of 25000.
		float biggestSize = Mathf.Max(_extentRects[materialIndex].width, _extentRects[materialIndex].height);
		
		radius /= biggestSize;
		
		return 0.1f / (radius * radius);
	}
	
	public void BurnBespokeHole(Vector3 position, float radius)
	{
		int currentMaterialIndex = GetCurrentMaterialIndex(position);
		
		if (currentMaterialIndex == -1)
		{
			return;
		}
		
		Vector2 pos2D = new Vector2(position.x, position.z);
		// Converts world XZ into 0..1 coordinates across the extent: with extent corner (-50, -50)
		// and size 100 by 100, a point at X 0, Z 0 becomes (0.5, 0.5).
		pos2D.x -= _extentRects[currentMaterialIndex].x;
		pos2D.y -= _extentRects[currentMaterialIndex].y;
		pos2D.x /= _extentRects[currentMaterialIndex].width;
		pos2D.y /= _extentRects[currentMaterialIndex].height;
		
		Debug.Log("The extents = " + _extentRects[currentMaterialIndex].width +  "/" + _extentRects[currentMaterialIndex].height);
		
		float falloff = RadiusAtPositionToShaderFalloff(position, radius);
	
		// Depth is the radius as a fraction of the extent width.
		float depth = (1.0f/_extentRects[currentMaterialIndex].width) * radius;
			
		Vector4 playerPos = new Vector4 (pos2D.x,pos2D.y,falloff,depth);
		
		bloodRenderTextureScorch.SetVector ("_PlayerPos", playerPos);
		
		_renderTextures[currentMaterialIndex].MarkRestoreExpected();
		
		// Source and destination are the same texture, so the shader reads the current mask and
		// writes the burned result over it.
		Graphics.Blit(_renderTextures[currentMaterialIndex], _renderTextures[currentMaterialIndex], bloodRenderTextureScorch);	
	}
		
	int GetCurrentMaterialIndex()
	{
		if (sceneBloodMaterials == null)
		{
			return -1;
		}
		
		if (_extentRects == null)
		{
			return -1;
		}

		// A zero vector, so this overload always tests the world origin.
		Vector3 bespokeTransform = new Vector3();
		Vector2 pos2D = new Vector2(bespokeTransform.x, bespokeTransform.z);
		
		for (int i = 0; i < _extentRects.Length; i++)
		{
			if (_extentRects[i].Contains(pos2D))
			{
				// This is the one!
				return i;
			}
		}
		
		return -1;
	}
	
	int GetCurrentMaterialIndex(Vector2 pos2D)
	{
		if (sceneBloodMaterials == null)
		{
			return -1;
		}
		
		if (_extentRects == null)
		{
			return -1;
		}

		// Returns the first extent that contains the point, so where extents overlap the lower
		// index wins; -1 means no material covers it.
		for (int i = 0; i < _extentRects.Length; i++)
		{	
			if (_extentRects[i].Contains(pos2D))
			{
				// This is the one!
				return i;
			}
		}
		
		return -1;
	}
	
	int GetCurrentMaterialIndex(Vector3 bespokePos)
	{
		if (sceneBloodMaterials == null)
		{
			return -1;
		}
		
		if (_extentRects == null)
		{
			return -1;
		}

		Vector2 pos2D = new Vector2(bespokePos.x, bespokePos.z);
		
		for (int i = 0; i < _extentRects.Length; i++)
		{	
			if (_extentRects[i].Contains(pos2D))
			{
				// This is the one!
				return i;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	///  Display gizmos at the corners of each material's scene extents.
	/// </summary>
	void OnDrawGizmos()
	{
		if (!doUpdates)
		{
			return;
		}
		if (sceneBloodMaterials == null)
		{
			return;
		}
		
		
		for (int i = 0; i < sceneBloodMaterials.Length; i++)
		{
			if (sceneBloodMaterials[i] != null && sceneBloodMaterials[i].material != null && sceneBloodMaterials[i].material.HasProperty("_SceneExtents"))
			{
				Vector4 elem = sceneBloodMaterials[i].material.GetVector("_SceneExtents");
				Rect extentRect = new Rect(elem.x, elem.y, elem.z, elem.w);
				
				Gizmos.color = Color.white;
				
				Vector3 bespokeTransform = new Vector3();
				Vector2 pos2D = new Vector2(bespokeTransform.x, bespokeTransform.z);
			
				// Corners turn green when the extent contains the world origin.
				if (extentRect.Contains(pos2D))
				{
					Gizmos.color = Color.green;
				}
				
				Gizmos.DrawSphere(new Vector3(elem.x, 0, elem.y), 0.5f);
				Gizmos.DrawSphere(new Vector3(elem.x + elem.z, 0, elem.y), 0.5f);
				Gizmos.DrawSphere(new Vector3(elem.x + elem.z, 0, elem.y + elem.w), 0.5f);
				Gizmos.DrawSphere(new Vector3(elem.x , 0, elem.y + elem.w), 0.5f);
				
			}
		}
	}
	
	public void ResetBlood()
	{
		ResetRenderTextures();
	}
	
	// Get all the render textures back on track.
	void ResetRenderTextures()
	{
		for (int i = 0; i < _numMaterials; i++)
		{
			if (sceneBloodMaterials[i].flipBlit)
			{
				// Materials flagged flipBlit copy their original mask through blitFlipMaterial;
				// the others copy it unchanged.
				Graphics.Blit(_originalTextureReferences[i],_renderTextures[i], blitFlipMaterial);
			}else{
				Graphics.Blit(_originalTextureReferences[i],_renderTextures[i]);
			}
		}
		bloodRenderTextureMaterial.SetFloat("_EffectMultiplier",0.1f);
	}
		
	// render a splat effect for each point.
	void renderSplats(int materialIndex, Vector3 splatPos3)
	{
		
		Vector3 bespokePosition = new Vector3();
		
		// Integer Random.Range excludes its maximum, so each point yields 4 to 7 splats.
		int splatCount = Random.Range(4, 8);
		
		
		
		for (int i = 0; i < splatCount; i++)
		{
			float randomPositionVariance = 1.0f;
			// Each offset lies between -0.5 and 0.5 world units, jittering the splat around the
			// centre on X and Z.
			float randomX = 0.5f - Random.Range(0.0f, randomPositionVariance);
			float randomZ = 0.5f - Random.Range(0.0f, randomPositionVariance);
			
			Vector2 pos2D = new Vector2(splatPos3.x + randomX, splatPos3.z + randomZ);
			
			Vector2 originalPos = pos2D;
			
			
			pos2D.x -= _extentRects[materialIndex].x;
			pos2D.y -= _extentRects[materialIndex].y;
			pos2D.x /= _extentRects[materialIndex].width;
			pos2D.y /= _extentRects[materialIndex].height;
			
			// Radius runs from 0.1 to 0.35 world units before conversion to a falloff.
			float splatRadius = 0.1f + Random.Range(0.0f, 0.25f);
				
			float falloff = RadiusAtPositionToShaderFalloff(materialIndex, splatRadius);
			
			Vector4 playerPos = new Vector4 (pos2D.x,pos2D.y,falloff,maxMowDepth);
			
			bloodRenderTextureMaterial.SetVector ("_PlayerPos", playerPos);				
			
			if (bloodRenderTextureMaterial.HasProperty("_ExtraInfo"))
			{
				// bespokePosition is a zero vector, so this passes 0, 0, bladeSeperation and 0.
				Vector4 extraInfo = new Vector4(bespokePosition.x, bespokePosition.z, bladeSeperation, 0);
				
				bloodRenderTextureMaterial.SetVector("_ExtraInfo", extraInfo);
			}

			Graphics.Blit(_renderTextures[materialIndex], _renderTextures[materialIndex], bloodRenderTextureMaterial);	
		}
	}
	
}
