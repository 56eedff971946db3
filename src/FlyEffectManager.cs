/*
 * Pools and animates short-lived effects: sprites and particle systems that fly by tween, by
 * straight interpolation, or under a simulated pull toward a target point. One instance exists,
 * made by CheckInit or the constructor, which builds its panels in OnCreate and keeps hidden
 * sample objects for later clones. The Add methods take a record from a free list through
 * GetFreeFlyEffect and append it to m_effectList. Update must run regularly to move, expire and
 * recycle them, and FixedUpdate returns finished standalone particles to the per-name pools in
 * m_freeParticleMap.
 */
using UnityEngine;
using System.Collections.Generic;


public class FlyEffectManager
{

	/// <summary>
	/// Samples located in OnCreate and kept inactive; GetFreeFlyEffect clones them and uses their
	/// parents as the parents of the clones, and the parent of m_effectSampleOnUICamera also
	/// receives new particle records.
	/// </summary>
	GameObject m_effectSampleOnUICamera ;
	GameObject m_effectSampleOnUICameraUIBoard ;
	
	GameObject m_gameElemOnGameCamera;
	GameObject m_singleOnGameCamera ;
	/// <summary>
	/// Set true by the sprite attractor adds and false by the particle attractor adds; no other
	/// code in this class reads or resets it.
	/// </summary>
	public bool NeedWaitFlyingToCheckStageFinish =false;
	
	public static FlyEffectManager Singleton{get;private set;}
	/// <summary>
	/// A second construction throws, so callers go through CheckInit; OnCreate runs here and needs
	/// UIWindowManager.Singleton and the named scene objects to exist already.
	/// </summary>
	public FlyEffectManager()
	{
		if( Singleton == null )
		{
			Singleton = this;
			OnCreate ();
		}
		else
			throw new System.Exception() ;
		
	}
	
	/// <summary>
	/// Counts only records in m_effectList; standalone particles started by AddPartile are tracked
	/// in m_particleMap and are not included.
	/// </summary>
	public int GetFlyingEffectCount()
	{
		return m_effectList.Count ;
	}
	
	public static void CheckInit()
	{
		if( Singleton == null )
		{
			new FlyEffectManager();
		}
	}
	/// <summary>
	/// Records that Update walks. The sprite free list only ever receives GameElemSprite records,
	/// because RemoveData destroys other sprites; the particle free list holds records whose
	/// particle was already returned, so reuse fetches a new one.
	/// </summary>
	List<FlyEffectData> m_effectList = new List<FlyEffectData>() ;
	List<FlyEffectData> m_freeSpriteEffectList = new List<FlyEffectData>(); 
	List<FlyEffectData> m_freePartileEffectList = new List<FlyEffectData>(); 


	/// <summary>
	/// Standalone particles that have started, keyed by effect name, waiting for FixedUpdate to see
	/// them stopped.
	/// </summary>
	Dictionary<string,List<DelayParticle>> m_particleMap = 
		new Dictionary<string, List<DelayParticle>>() ;
	/// <summary>
	/// Idle systems per effect name, inactive and stopped when added here by this class.
	/// </summary>
	Dictionary<string,List<ParticleSystem>> m_freeParticleMap = new Dictionary<string, List<ParticleSystem>>() ;
	/// <summary>
	/// First instance created for each name; it is cloned when the free list is empty, and is
	/// itself also handed out or pooled like any other instance.
	/// </summary>
	Dictionary<string,GameObject> m_partilceSamples = new Dictionary<string, GameObject>();

	/// <summary>
	/// Standalone particles whose delay has not yet passed; Update moves them into m_particleMap
	/// once they start.
	/// </summary>
	List<DelayParticle> m_delayStartParticles = new List<DelayParticle>() ;

	public GameObject overlayWindow = null ;
	
	/// <summary>
	/// Stops, hides and pools every delayed and every playing standalone particle at once; flying
	/// records in m_effectList are left alone. The name lists always exist here because GetAPartile
	/// registers them before any particle is handed out.
	/// </summary>
	public void ReleasePartilePool()
	{
		for( int i = 0 ; i < m_delayStartParticles.Count ; i++ )
		{
			DelayParticle p = m_delayStartParticles[i];
			p.par.Stop();
			p.par.gameObject.SetActive( false );
			m_freeParticleMap[p.name].Add(p.par) ;
		}
		m_delayStartParticles.Clear() ;
		foreach(KeyValuePair<string,List<DelayParticle>> kv in m_particleMap)
		{
			List<DelayParticle> list = kv.Value ;
			foreach( DelayParticle p in list )
			{
				p.par.Stop() ;
				p.par.gameObject.SetActive( false );
				m_freeParticleMap[kv.Key].Add(p.par) ;
			}
			list.Clear() ;
		}
	}
	/// <summary>
	/// Pools an existing system, creating the list the first time a name is seen.
	/// </summary>
	public void	AddParticleToFreeList(string name,ParticleSystem par)
	{
		List<ParticleSystem> freeParticlelist = null ;
		if( !m_freeParticleMap.TryGetValue(name,out freeParticlelist))
		{
			freeParticlelist = new List<ParticleSystem>() ;
			m_freeParticleMap.Add(name,freeParticlelist);
		}
		freeParticlelist.Add(par);
	}
	
	/// <summary>
	/// Tops the pool for a name up to count, e.g. 3 held and count 5 loads the prefab once and
	/// creates 2; nothing is created if the pool already holds count or more, or in low-memory
	/// mode.
	/// </summary>
	public void	AddParticleToFreeList(string name,Transform trans,int count,bool resetScale = false)
	{
		if(GlobalVars.LowMemMode)
			return ;
		List<ParticleSystem> freeParticlelist = null ;
		if( !m_freeParticleMap.TryGetValue(name,out freeParticlelist))
		{
			freeParticlelist = new List<ParticleSystem>() ;
			m_freeParticleMap.Add(name,freeParticlelist);
		}
		int addNum = 0 ;
		if( freeParticlelist.Count < count )
			addNum = count - freeParticlelist.Count ;
		if( addNum == 0 )
			return ;
		GameObject particleObj = null ;
		ParticleSystem particle = null ;
		
		// Loaded once per call, outside the loop, so each extra instance costs only an
		// Instantiate.
		Object EffectsPrefab = Resources.Load("Effects/"+name);
		for( int i = 0 ; i < addNum ; i++ ) 
		{
			
			particleObj = Object.Instantiate(EffectsPrefab) as GameObject;
			particleObj.transform.parent = trans ;
			if( resetScale )
			particleObj.transform.localScale = Vector3.one ;
			GameObject existingSample = null ;
			// Only the first new instance can become the sample, and only if the name has none
			// yet; it still goes into the free list below.
			if(i==0 && !m_partilceSamples.TryGetValue(name,out existingSample))
			{
				m_partilceSamples.Add(name,particleObj);
			}
			ParticleSystem[] allPars = particleObj.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem ps in allPars) {
				// Size and speed are scaled by Factor3D once at creation, so clones of this
				// instance must not scale again.
				ps.startSize = ps.startSize*BaseApplication.BaseSingleton.Factor3D ;
				ps.startSpeed = ps.startSpeed*BaseApplication.BaseSingleton.Factor3D ;
			}
			particle = particleObj.GetComponent<ParticleSystem>();
			// Stopped with its children and deactivated so a pooled system shows nothing until a
			// caller activates it.
			particle.Stop(true) ;
			particleObj.SetActive(false);
			freeParticlelist.Add(particle) ;
		}
	}
	/// <summary>
	/// Returns a stopped root system for the name, trying the front of the pool, then a clone of
	/// the sample, then a runtime resource load; returns null only when that load finds nothing.
	/// Objects from the clone and load paths are returned inactive.
	/// </summary>
	public ParticleSystem GetAPartile(string name,Transform trans)
	{
		
		List<ParticleSystem> freeParticlelist = null ;
		if( !m_freeParticleMap.TryGetValue(name,out freeParticlelist))
		{
			freeParticlelist = new List<ParticleSystem>() ;
			m_freeParticleMap.Add(name,freeParticlelist);
		}
		GameObject firstPar = null ;
		ParticleSystem firstSys = null ;
		if( freeParticlelist.Count > 0 )
		{
			firstSys = freeParticlelist[0];
			firstSys.Stop(true) ;
			firstPar = freeParticlelist[0].gameObject;
			// A null trans keeps the pooled object under its current parent.
			if( trans != null )
				firstPar.transform.parent = trans ;
			freeParticlelist.RemoveAt(0) ;
		}
		else
		{
			GameObject effectSample = null ;
			if( m_partilceSamples.TryGetValue(name,out effectSample))
			{
				firstPar = GameObject.Instantiate(effectSample);
				if( trans != null )
					firstPar.transform.parent = trans ;
			}
			else
			{
				// Runtime load path: the new instance becomes the sample, so later misses clone it
				// instead of loading again, and the same instance is also returned to the caller.
				Object EffectsPrefab = Resources.Load("Effects/"+name);
				Debug.Log("Load Effect "+name +" In Runtime, will case lag!!!!!");
				if( EffectsPrefab == null )
				{
					Debug.LogError("缺少效果:"+name) ;
					return null;
				}
				firstPar = Object.Instantiate(EffectsPrefab) as GameObject;
				// Here the parent is set even when trans is null, which in Unity moves the object
				// to the scene root.
				firstPar.transform.parent = trans ;
				m_partilceSamples.Add(name,firstPar);
			}
			firstSys = firstPar.GetComponent<ParticleSystem>();
			ParticleSystem[] allPars = firstPar.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem ps in allPars) {
				ps.Stop() ;
				// A clone of the sample keeps the sample's already scaled size and speed.
				if( effectSample != null )
					continue ;
				ps.startSize = ps.startSize*BaseApplication.BaseSingleton.Factor3D ;
				ps.startSpeed = ps.startSpeed*BaseApplication.BaseSingleton.Factor3D ;
			}
			firstPar.SetActive(false);
		}
		return firstSys ;
	}
	
	/// <summary>
	/// Default scale is 580 times Factor3D on x and y, e.g. Factor3D 0.5 gives (290, 290, 1).
	/// </summary>
	public ParticleSystem AddPartile(string name,string audio,int x ,int y,Transform trans,float delay = 0.0f ,int layer = 1)
	{
		var scale = new Vector3( 580 * BaseApplication.BaseSingleton.Factor3D, 580 * BaseApplication.BaseSingleton.Factor3D, 1);
		return AddPartileWithScale(name,audio,x,y,trans,delay,layer,scale);
	}
	
	/// <summary>
	/// Places a standalone particle at (x, -y), so y grows downward, at depth -200 or -150 for
	/// layer 0. Started now it gets startTime 0 and joins m_particleMap; delayed it stays hidden
	/// with an absolute game-time start and waits in m_delayStartParticles for Update.
	/// </summary>
	public ParticleSystem AddPartileWithScale(string name,string audio,int x ,int y,Transform trans,float delay , int layer, Vector3 scale)
	{
		ParticleSystem ps = GetAPartile(name,trans) ;
		if( ps == null )
			return null;
		var emissoin = ps.emission ;
		emissoin.enabled = true;
		ps.gameObject.SetActive(true);
		float layerZDepth = -200;
		if (layer == 0)
			layerZDepth = -150;

		ps.transform.localPosition = new Vector3(x ,-y,layerZDepth) ;
		ps.transform.localScale = scale ;
		
		//删除工作，交给更新函数做
		List<DelayParticle> parList = null ;
		if( !m_particleMap.TryGetValue(name,out parList))
		{
			parList = new List<DelayParticle>() ;
			m_particleMap.Add(name,parList);
		}
		DelayParticle delayPar = new DelayParticle() ;
		delayPar.name = name  ;
		delayPar.par = ps ;
		if( delay == 0.0f )
		{
			ps.gameObject.SetActive(true);
			ps.Play();
			if( !string.IsNullOrEmpty(audio))
				AudioController.Play(audio);
			delayPar.startTime = 0;
			parList.Add( delayPar) ;
		}
		else
		{
			ps.gameObject.SetActive(false);
			delayPar.startTime = Timer.GetGameTimeSinceStartUp() + delay;
			
			delayPar.audio = audio ;
			m_delayStartParticles.Add(delayPar);
		}
		return ps ;
	}
	
	/// <summary>
	/// System time of the last sweep; starting at 0, the first sweep runs once system time passes 3
	/// seconds.
	/// </summary>
	float  lastRemoveTime ;
	/// <summary>
	/// Sweeps at most once per more than 3 seconds of system time, pooling every started particle
	/// that has stopped playing. Each list is walked from the back so RemoveAt does not skip the
	/// next item.
	/// </summary>
	public void FixedUpdate()
	{	
		if( Timer.GetSysTimeSinceStartUp() - lastRemoveTime > 3 )
		{
			lastRemoveTime = Timer.GetSysTimeSinceStartUp() ;
		}
		else
			return ;
		var enu = m_particleMap.GetEnumerator() ;
		while( enu.MoveNext())
		{
			List<DelayParticle> list = enu.Current.Value ;
			for( int i = list.Count -1; i >= 0 ;i--)
			{
				DelayParticle par = list[i] ;
				if( par.startTime == 0.0f && par.par.isStopped )
				{
					m_freeParticleMap[par.name].Add(par.par) ;
					par.par.Stop() ;
					par.par.gameObject.SetActive( false );
					list.RemoveAt(i) ;
				}
			}
		}
	}
	
	
	
	/// <summary>
	/// Advances m_effectList, then removes the records it collected, then starts delayed standalone
	/// particles. Removal is deferred to dataToRemoveList because RemoveData takes records out of
	/// the list this loop is walking.
	/// </summary>
	public void	Update()
	{
		if( m_effectList.Count > 0 )
		{
			for( int i = 0 ; i < m_effectList.Count; i ++ )
			{
				FlyEffectData data = m_effectList[i] ;
				if( data.moveCase == FlyMoveCase.Attractor )
				{
					//当前在广播点滞留过程中,计时会自动进行
					if( data.m_waitForEnd > 0.0f && Timer.GetGameTimeSinceStartUp() > data.m_waitForEnd)
					{
						data.m_waitForEnd = 0.0f ;
						dataToRemoveList.Add(data) ;
					}
					else{
						Vector2 pos = new Vector2(data.trans.localPosition.x,data.trans.localPosition.y) ;
						//刚开始起跳了减速
						//如果已经进入广播点力场,减速
						if( Time.realtimeSinceStartup > data.attractor.startTime + data.attractor.startAttractWaitTime )
						{
							// Velocity is damped by 2*dt per step and pulled toward the target
							// with force 1.5 beyond 1500 units, or (1500 - distance)/300 inside,
							// e.g. 600 away gives 3 and 0 away gives 5.
							data.curSpeed *= (1 - Time.deltaTime*2) ;
							float force = 1.5f ;
							if( (data.attractor.attractor - pos).magnitude < 1500)
							{
								force = ((1500f - (data.attractor.attractor - pos).magnitude)/300f) ;
							}
							
							
							data.curSpeed += (data.attractor.attractor - pos).normalized*force*(data.attractor.attractorAcc)*Time.deltaTime*2;
						}
						//离广播点力场还很远,并且刚开始起跳了,受重力
						else
						{
							// Before the wait ends, gravity pushes the velocity down, scaled by
							// the share of the wait still left: full at launch, fading to 0 at the
							// switch.
							data.curSpeed -= Vector2.up * ( data.attractor.gravity * ((data.attractor.startTime + data.attractor.startAttractWaitTime - Time.realtimeSinceStartup)/data.attractor.startAttractWaitTime)) * Time.deltaTime*3 ;
						}
						// Speed is clamped to 600 units, and position moves by velocity times
						// 2*dt.
						if( data.curSpeed.magnitude > 600 )
						{
							data.curSpeed = data.curSpeed.normalized*600;
						}
						data.trans.localPosition = new Vector3(
							data.trans.localPosition.x + data.curSpeed.x*Time.deltaTime*2,
							data.trans.localPosition.y + data.curSpeed.y*Time.deltaTime*2,
							data.trans.localPosition.z) ;
						pos = new Vector2(data.trans.localPosition.x,data.trans.localPosition.y) ;
						// Arrival is judged on y alone: passing above the target ends the flight
						// whatever x is.
						if( pos.y > data.attractor.attractor.y )
						{
							//这里的特效结束事件,由另外一个部分发动,如Avatar,CommonEffect都统一着一个动画
							//但是其他自己结束倒计时的就做不到了
							//加入一个延时两至三帧的计时，能达到平滑的效果
							if( data.effectCase == FlyEffectCase.Particle)
							{
								// A particle hides and stops emitting at once, then is removed
								// after 0.8 s of game time; a sprite is removed immediately.
								if(data.m_waitForEnd == 0.0f)
								{
									data.m_waitForEnd = Timer.GetGameTimeSinceStartUp()+0.8f;
									var emissoin = data.particle.emission ;
									emissoin.enabled = false ;
									data.particle.gameObject.SetActive(false);
								}
								
							}
							else
							{
								dataToRemoveList.Add(data) ;
							}
						}
					}
				}
				
				else if( data.moveCase == FlyMoveCase.AttractorReverse )
				{
					//当前在广播点滞留过程中,计时会自动进行
					if( data.m_waitForEnd > 0.0f && Timer.GetGameTimeSinceStartUp() > data.m_waitForEnd)
					{
						data.m_waitForEnd = 0.0f ;
						dataToRemoveList.Add(data) ;
					}
					else{
						Vector2 pos = new Vector2(data.trans.localPosition.x,data.trans.localPosition.y) ;
						//刚开始起跳了减速
						//如果已经进入广播点力场,减速
						if( Time.realtimeSinceStartup > data.attractor.startTime + data.attractor.startAttractWaitTime )
						{
							// Same pull, gravity and clamp as the forward case.
							data.curSpeed *= (1 - Time.deltaTime*2) ;
							float force = 1.5f ;
							if( (data.attractor.attractor - pos).magnitude < 1500)
							{
								force = ((1500f - (data.attractor.attractor - pos).magnitude)/300f) ;
							}
							
							
							data.curSpeed += (data.attractor.attractor - pos).normalized*force*(data.attractor.attractorAcc)*Time.deltaTime*2;
						}
						//离广播点力场还很远,并且刚开始起跳了,受重力
						else
						{
							data.curSpeed -= Vector2.up * ( data.attractor.gravity * ((data.attractor.startTime + data.attractor.startAttractWaitTime - Time.realtimeSinceStartup)/data.attractor.startAttractWaitTime)) * Time.deltaTime*3 ;
						}
						if( data.curSpeed.magnitude > 600 )
						{
							data.curSpeed = data.curSpeed.normalized*600;
						}
						data.trans.localPosition = new Vector3(
							data.trans.localPosition.x + data.curSpeed.x*Time.deltaTime*2,
							data.trans.localPosition.y + data.curSpeed.y*Time.deltaTime*2,
							data.trans.localPosition.z) ;
						pos = new Vector2(data.trans.localPosition.x,data.trans.localPosition.y) ;
						// The reverse case arrives when it drops below the target y.
						if( pos.y < data.attractor.attractor.y )
						{
							//这里的特效结束事件,由另外一个部分发动,如Avatar,CommonEffect都统一着一个动画
							//但是其他自己结束倒计时的就做不到了
							//加入一个延时两至三帧的计时，能达到平滑的效果
							if( data.effectCase == FlyEffectCase.Particle)
							{
								if(data.m_waitForEnd == 0.0f)
								{
									data.m_waitForEnd = Timer.GetGameTimeSinceStartUp()+0.8f;
									var emissoin = data.particle.emission ;
									emissoin.enabled = false ;
									data.particle.gameObject.SetActive(false);
								}
								
							}
							else
							{
								dataToRemoveList.Add(data) ;
							}
						}
					}
				}
				else
				{
					// The clock must match the one the Add method used for startTime: system time
					// for the two UI-on-UI sprite cases, game time otherwise.
					float currentTime ; 
					if(data.effectCase == FlyEffectCase.UIBoardSpriteOnUI || data.effectCase == FlyEffectCase.UISingleSpriteOnUI)
					{
						currentTime = Timer.GetSysTimeSinceStartUp() ;
					}
					else
					{
						currentTime = Timer.GetGameTimeSinceStartUp() ;
					}
					if( currentTime > data.startTime )
					{
						// A delayed particle is shown and played only once its start time passes.
						if( data.particle != null && !data.particle.gameObject.activeSelf )
						{
							data.particle.gameObject.SetActive(true);
							data.particle.Play();
						}
						float destroyPartileDelay = 0;
						if( data.effectCase == FlyEffectCase.Particle )
							destroyPartileDelay = 0.3f ;
						// Removed once lifeTime has passed after the start, plus 0.3 s for
						// particles; tweened cases only wait here, since their tweens move them.
						if( currentTime  > data.startTime + data.lifeTime + destroyPartileDelay)
						{ 
							dataToRemoveList.Add(data) ;
						}
						else if( data.moveCase == FlyMoveCase.Straight )
						{
							// Lerp clamps the fraction, so a lifeTime longer than duration holds
							// the end point; e.g. duration 0.5 with 0.25 elapsed is halfway with
							// alpha 0.5.
							data.trans.localPosition = Vector3.Lerp(data.start,data.end,(currentTime - data.startTime)/data.duration) ;
							if( data.sprite != null )
								data.sprite.alpha = 1-(currentTime - data.startTime)/data.duration;
						}
						
					}
				}
			}
			
		}
		if( dataToRemoveList.Count > 0 )
		{
			for( int i = 0 ; i < dataToRemoveList.Count ; i ++ )
			{
				RemoveData(dataToRemoveList[i]);
			}
			dataToRemoveList.Clear() ;
		}
		// Walked from the back because started entries are removed in place; startTime 0 lets
		// FixedUpdate recycle them later.
		for( int i = m_delayStartParticles.Count -1 ; i >= 0 ; i --  )
		{
			DelayParticle p = m_delayStartParticles[i];
			if( Timer.GetGameTimeSinceStartUp() > p.startTime )
			{
				p.par.gameObject.SetActive(true);
				p.par.Play();
				p.startTime = 0 ;
				if( !string.IsNullOrEmpty(p.audio))
					AudioController.Play(p.audio);
				m_delayStartParticles.RemoveAt(i);
				// The name list exists because AddPartileWithScale created it when the particle
				// was queued.
				m_particleMap[p.name].Add(p) ;
			}
		}
	}
	
	/// <summary>
	/// Scratch list filled and emptied within each Update call.
	/// </summary>
	List<FlyEffectData>  dataToRemoveList = new List<FlyEffectData>() ;
	
	/// <summary>
	/// Recycles a finished record: tween callbacks are cleared and tweens disabled so a reused
	/// record fires none of the old handlers. Particle records return both record and system to
	/// their pools, in-game sprites are hidden and pooled, and other sprites are destroyed. The
	/// callback runs last and is cleared so it runs once.
	/// </summary>
	void RemoveData(FlyEffectData data)
	{
		data.startTime = 0 ;
		if( data.scaleTweener != null )
		{
			data.scaleTweener.onFinished.Clear() ;
			data.scaleTweener.enabled = false ; 
		}
		if( data.posTweener != null )
		{
			data.posTweener.onFinished.Clear() ;
			data.posTweener.enabled = false ;
		}
		if( data.particle != null )
		{
			m_freePartileEffectList.Add(data) ;
			data.particle.Stop() ;
			data.particle.gameObject.SetActive(false);
			m_freeParticleMap[data.partileName].Add(data.particle);
			data.particle = null;
		}
		else if( data.sprite != null )
		{
			if( data.effectCase == FlyEffectCase.GameElemSprite )
			{
				data.sprite.gameObject.SetActive(false);
				m_freeSpriteEffectList.Add(data) ;
			}
			else
			{
				GameObject.Destroy(data.sprite.gameObject);
			}
		}
		for( int i = 0 ; i < m_effectList.Count ; i ++ )
		{
			if( m_effectList[i] == data )
			{
				m_effectList.RemoveAt(i) ;
			}
		}
		if( data.action != null )
		{
			data.action() ;
			data.action = null ;
		}
		
	}
	
	/// <summary>
	/// Holds the start and end position and scale, sprite name, duration and callback for one
	/// collect animation.
	/// </summary>
	public struct CollectWaittingAnim
	{
		public Vector3 posfrom ;
		public Vector3 posto ;
		public Vector3 scalefrom;
		public Vector3 scaleto ;
		public string spname ;
		public float duration;
		public System.Action aciton ;
	}
	
	/// <summary>
	/// Builds the overlay under UI anchor 1 and the fly panel under game anchor 1, then finds the
	/// samples by name and hides them so only clones appear. GameObject.Find only returns active
	/// objects, so FlyEffect and FlyEffectInGame must be active in the scene; the board and single
	/// samples are optional.
	/// </summary>
	public void 	OnCreate()
	{
		overlayWindow = Object.Instantiate(Resources.Load ("StartObjects/OverLayWindow")) as GameObject;
		overlayWindow.transform.parent =  UIWindowManager.Singleton.UIAnchorObject[1].transform;
		overlayWindow.name = "OverLayWindow";
		overlayWindow.transform.localPosition = Vector3.zero;
		overlayWindow.transform.localScale = Vector3.one;
		
		GameObject flyPanel = Object.Instantiate(Resources.Load ("StartObjects/FlyPanel")) as GameObject;
		flyPanel.transform.parent = UIWindowManager.Singleton.GameAnchorObject[1].transform ;
		flyPanel.name = "FlyPanel";
		flyPanel.transform.localPosition = Vector3.zero;
		flyPanel.transform.localScale = Vector3.one;
		
		m_effectSampleOnUICamera = GameObject.Find("FlyEffect");
		m_effectSampleOnUICamera.SetActive(false);
		if(overlayWindow.transform.Find("FlyEffectUIBoard") != null)
		{
		m_effectSampleOnUICameraUIBoard = overlayWindow.transform.Find("FlyEffectUIBoard").gameObject;
		m_effectSampleOnUICameraUIBoard.SetActive(false);
		}
		m_gameElemOnGameCamera = GameObject.Find("FlyEffectInGame");
		m_gameElemOnGameCamera.SetActive(false);
		m_singleOnGameCamera = GameObject.Find("FlyEffectInSingleUI") ;
		if( m_singleOnGameCamera != null )
		{
			m_singleOnGameCamera.SetActive(false);
		}
	}
	
	/// <summary>
	/// Prewarms the sprite pool with num in-game sprite records cloned from the in-game sample and
	/// placed under that sample's parent.
	/// </summary>
	public void AddFreeFlySprite(int num ,Transform parent)
	{
		for( int i = 0 ; i < num ; i++ )
		{
			FlyEffectData data = new FlyEffectData() ;
			GameObject go = GameObject.Instantiate(m_gameElemOnGameCamera) ;
			go.transform.parent = m_gameElemOnGameCamera.transform.parent ;
			go.transform.localScale = Vector3.one ;
			data.sprite = go.GetComponent<UISprite>() ;
			data.posTweener = go.GetComponent<TweenPosition>();
			data.scaleTweener = go.GetComponent<TweenScale>() ;
			data.alphaTweener = go.GetComponent<TweenAlpha>() ;
			data.trans = data.sprite.transform ;
			data.effectCase = FlyEffectCase.GameElemSprite ;
			m_freeSpriteEffectList.Add(data) ;
		}
	}
	
	/// <summary>
	/// Reuses a pooled record from the end of its list for GameElemSprite and Particle, clearing
	/// the old callback; every other case, or an empty pool, builds a new record. New sprites clone
	/// a sample chosen by case: UISIngleSprite stays beside its sample, UISingleSpriteOnUI clones
	/// the single sample under the UI sample's parent, and any other sprite case clones the board
	/// sample there. Returned records are not yet activated.
	/// </summary>
	FlyEffectData GetFreeFlyEffect(FlyEffectCase flyCase,string name , Transform parent)
	{
		if( flyCase == FlyEffectCase.GameElemSprite )
		{
			if(m_freeSpriteEffectList.Count != 0 )
			{
				FlyEffectData firstData = m_freeSpriteEffectList[m_freeSpriteEffectList.Count-1] ;
				firstData.action = null ;
				m_freeSpriteEffectList.RemoveAt(m_freeSpriteEffectList.Count -1 ) ;
				firstData.sprite.spriteName = name;
				return firstData;
			}
		}
		else if( flyCase == FlyEffectCase.Particle)
		{
			if( m_freePartileEffectList.Count != 0 )
			{
				FlyEffectData firstData = m_freePartileEffectList[m_freePartileEffectList.Count -1 ] ;
				firstData.action = null ;
				m_freePartileEffectList.RemoveAt(m_freePartileEffectList.Count -1);
				
				// A pooled record keeps the parent passed in, whereas a new particle record is
				// moved under the UI sample's parent below.
				firstData.particle = GetAPartile(name,parent);
				firstData.trans = firstData.particle.transform ;
				firstData.partileName = name ;
				
				return firstData ;
			}
		}
		FlyEffectData newData = new FlyEffectData() ;
		
		if( flyCase != FlyEffectCase.Particle )
		{
			GameObject go = null ;
			if( flyCase == FlyEffectCase.GameElemSprite)
			{
				go = GameObject.Instantiate(m_gameElemOnGameCamera);
				go.transform.parent = m_gameElemOnGameCamera.transform.parent ;
			}
			else if( flyCase == FlyEffectCase.UISIngleSprite)
			{
				go = GameObject.Instantiate(m_singleOnGameCamera);
				go.transform.parent = m_singleOnGameCamera.transform.parent;
			}
			else if(flyCase == FlyEffectCase.UISingleSpriteOnUI)
			{
				go = GameObject.Instantiate(m_singleOnGameCamera);
				go.transform.parent = m_effectSampleOnUICamera.transform.parent;
			}
			else
			{
				go = GameObject.Instantiate(m_effectSampleOnUICameraUIBoard);
				go.transform.parent = m_effectSampleOnUICamera.transform.parent ;

			}
			go.transform.localScale = Vector3.one ;
			newData.sprite = go.GetComponent<UISprite>() ;
			newData.posTweener = go.GetComponent<TweenPosition>();
			newData.scaleTweener = go.GetComponent<TweenScale>() ;
			newData.alphaTweener = go.GetComponent<TweenAlpha>() ;
			newData.sprite.spriteName = name;
			newData.trans = newData.sprite.transform ;
		}
		else if( flyCase == FlyEffectCase.Particle )
		{
			
			newData.particle = GetAPartile(name,parent);
			newData.trans = newData.particle.transform ;
			newData.partileName = name ;
			newData.trans.parent = m_effectSampleOnUICamera.transform.parent ;
			newData.trans.localScale = Vector3.one ;
			
		}
		newData.effectCase = flyCase ;
		return newData ;
	}
	
	//广播点动画
	public void		AddFlyEffectWithAttractor(FlyAttractor attractor,FlyEffectCase flyEffectCase,string name,Vector2 startPos,System.Action action,float scale = 1f)
	{	
		// Needs a sprite case, since the record's sprite is used directly; startPos is in the
		// local space of the sprite's parent and startSpeed is the launch velocity.
		FlyEffectData data = GetFreeFlyEffect(flyEffectCase , name ,null) ;
		data.sprite.gameObject.SetActive(true);
		data.sprite.MakePixelPerfect() ;
		data.sprite.transform.localPosition = new Vector3(startPos.x,startPos.y,0);
		data.sprite.transform.localScale = new Vector3(scale,scale,1);
		data.attractor = attractor ;
		data.curSpeed = attractor.startSpeed ;
		data.action = action ;
		data.moveCase = FlyMoveCase.Attractor ;
		m_effectList.Add(data) ;
		NeedWaitFlyingToCheckStageFinish = true;
	}
	//广播点动画
	public void		AddFlyEffectWithAttractor(FlyAttractor attractor,string name,Vector2 startPos,System.Action action,float scale = 1f)
	{	
		AddFlyEffectWithAttractor(attractor,FlyEffectCase.GameElemSprite,name,startPos,action,scale);
	}
	
	//广播点动画
	public void		AddFlyEffectOnSingleUIWithAttractor(FlyAttractor attractor,string name,Vector2 startPos,System.Action action,float scale = 1f)
	{	
		AddFlyEffectWithAttractor(attractor,FlyEffectCase.UISIngleSprite,name,startPos,action,scale);
	}
	
	/// <summary>
	/// Particle form of the attractor flight, scaled to 580 times Factor3D on x and y and 200 on z.
	/// </summary>
	public void		AddFlyPartileWithAttractor(FlyAttractor attractor,string name,Vector2 startPos,System.Action action)
	{
		FlyEffectData data = GetFreeFlyEffect(FlyEffectCase.Particle , name ,null) ;
		data.particle.gameObject.SetActive(true);
		var emission = data.particle.emission ;
		emission.enabled = true;
		data.particle.transform.localScale = new Vector3(580*BaseApplication.BaseSingleton.Factor3D,580*BaseApplication.BaseSingleton.Factor3D,200);
		data.particle.transform.localPosition = new Vector3(startPos.x,startPos.y,0);
		data.attractor = attractor ;
		data.curSpeed = attractor.startSpeed;
		data.action = action ;
		data.moveCase = FlyMoveCase.Attractor ;
		m_effectList.Add(data) ;
		
		NeedWaitFlyingToCheckStageFinish = false;
	}
	
	/// <summary>
	/// Pixel-perfect sizing is optional here, unlike the game-camera form, which always applies it.
	/// </summary>
	public void		AddFlyEffectWithAttractorOnUI(FlyAttractor attractor,string name,Vector2 startPos,System.Action action,bool isPixelPerfect = false)
	{
	
		FlyEffectData data = GetFreeFlyEffect(FlyEffectCase.UIBoardSpriteOnUI , name ,null) ;
		data.sprite.gameObject.SetActive(true);
		if( isPixelPerfect == true )
		{
			data.sprite.MakePixelPerfect() ;
		}
		data.sprite.transform.localPosition = new Vector3(startPos.x,startPos.y,0);
		data.attractor = attractor ;
		data.curSpeed = attractor.startSpeed ;
		data.action = action ;
		data.moveCase = FlyMoveCase.Attractor ;
		m_effectList.Add(data) ;
		
		NeedWaitFlyingToCheckStageFinish = true;
	}
	
	public void		AddFlyEffectWithAttractorOnUIReverse(FlyAttractor attractor,string name,Vector2 startPos,System.Action action,bool isPixelPerfect = false)
	{
		AddFlyEffectWithAttractorReverse(attractor,FlyEffectCase.UIBoardSpriteOnUI,name,startPos,action,isPixelPerfect);
	}
	
	public void AddFlyEffectWithAttractorOnUISingleReverse(FlyAttractor attractor,string name,Vector2 startPos,System.Action action,bool isPixelPerfect = false)
	{
		
		AddFlyEffectWithAttractorReverse(attractor,FlyEffectCase.UISingleSpriteOnUI,name,startPos,action,isPixelPerfect);
	}
	
	/// <summary>
	/// Flies like the forward attractor but ends once the sprite falls below the target y.
	/// </summary>
	public void		AddFlyEffectWithAttractorReverse(FlyAttractor attractor,FlyEffectCase flyEffectCase,string name,Vector2 startPos,System.Action action,bool isPixelPerfect = false)
	{
		
		FlyEffectData data = GetFreeFlyEffect(flyEffectCase , name ,null) ;
		data.sprite.gameObject.SetActive(true);
		if( isPixelPerfect == true )
		{
			data.sprite.MakePixelPerfect() ;
		}
		data.sprite.transform.localPosition = new Vector3(startPos.x,startPos.y,0);
		data.attractor = attractor ;
		data.curSpeed = attractor.startSpeed ;
		data.action = action ;
		data.moveCase = FlyMoveCase.AttractorReverse ;
		m_effectList.Add(data) ;
		
		NeedWaitFlyingToCheckStageFinish = true;
	}
	
	public void		AddFlyPartileWithAttractorReverse(FlyAttractor attractor,string name,Vector2 startPos,System.Action action = null)
	{
		
		// A pooled record's particle ends up under the overlay window, while a new record's
		// particle is moved under the UI sample's parent.
		FlyEffectData data = GetFreeFlyEffect(FlyEffectCase.Particle , name ,overlayWindow.transform) ;
		data.particle.gameObject.SetActive(true);
		var emission = data.particle.emission ;
		emission.enabled = true;
		data.particle.transform.localScale = new Vector3(580*BaseApplication.BaseSingleton.Factor3D,580*BaseApplication.BaseSingleton.Factor3D,200);
		data.particle.transform.localPosition = new Vector3(startPos.x,startPos.y,0);
		data.attractor = attractor ;
		data.curSpeed = attractor.startSpeed;
		data.action = action ;
		data.moveCase = FlyMoveCase.AttractorReverse;
		m_effectList.Add(data) ;
		NeedWaitFlyingToCheckStageFinish = false;
	}
	
	/// <summary>
	/// Rises 100 units over 0.5 s while fading out, timed on system time to match Update for this
	/// case.
	/// </summary>
	public void AddFloatEffect(string spriteName , Vector2 pos)
	{
		FlyEffectData data = GetFreeFlyEffect(FlyEffectCase.UISingleSpriteOnUI,spriteName,null);
		data.sprite.MakePixelPerfect() ;
		data.sprite.gameObject.SetActive(true);
		data.start = pos;
		data.end = new Vector2(pos.x, pos.y + 100);
		data.effectCase = FlyEffectCase.UISingleSpriteOnUI;
		data.startTime = Timer.GetSysTimeSinceStartUp() ;
		data.moveCase = FlyMoveCase.Straight;
		data.duration = 0.5f;
		data.lifeTime = 0.5f;
		data.attractor = null;
		m_effectList.Add(data) ;
	}
	
	//飘过屏幕的
	public void AddFlyEffect(FlyEffectCase flyCase ,string name ,Vector2 from ,Vector2 to ,float duration ,float startDelay = 0 , System.Action callback = null)
	{
		 AddFlyEffectWithScale(flyCase,name , from,  to ,duration,Vector3.one, startDelay, callback);
	}
	
	/// <summary>
	/// The position tween does the moving; the record only expires lifeTime after the start delay,
	/// using the clock Update picks for the case, and the callback runs then.
	/// </summary>
	public void AddFlyEffectWithScale(FlyEffectCase flyCase ,string name ,Vector2 from ,Vector2 to ,float duration,Vector3 scale ,float startDelay = 0 , System.Action callback = null)
	{
		FlyEffectData data = GetFreeFlyEffect(flyCase,name,null) ;
		data.sprite.MakePixelPerfect() ;
		data.sprite.gameObject.SetActive(true);
		data.sprite.transform.localScale = scale;		
		data.posTweener.from =from ;
		data.posTweener.to = to ;
		data.posTweener.delay = startDelay ;
		data.posTweener.ResetToBeginning(); 
		data.posTweener.Play(true);
		data.posTweener.duration = duration ;
		data.effectCase = flyCase ;
		data.action = callback ;
		data.duration = duration ;
		// The lifetime counts from the end of the start delay.
		if(flyCase == FlyEffectCase.UIBoardSpriteOnUI || flyCase == FlyEffectCase.UISingleSpriteOnUI)
			data.startTime = Timer.GetSysTimeSinceStartUp() + startDelay;
		else
			data.startTime = Timer.GetGameTimeSinceStartUp() + startDelay;
		data.moveCase = FlyMoveCase.Tweener;
		
		data.lifeTime = duration ;
		data.attractor = null ; 
		m_effectList.Add(data) ;
		
	}
	
	/// <summary>
	/// Runs position, scale and alpha tweens together with the same duration and delay; the record
	/// expires with them the same way.
	/// </summary>
	public void AddFlyEffectWithScale(FlyEffectCase flyCase ,string name ,Vector2 posFrom ,Vector2 posTo,
	Vector2 scaleFrom ,Vector2 scaleTo,float fromAlhpa, float toAlpha,
	float duration ,float startDelay = 0 , System.Action callback = null)
	{
		FlyEffectData data = GetFreeFlyEffect(flyCase,name,null) ;
		data.sprite.gameObject.SetActive(true);
		data.sprite.MakePixelPerfect() ;
		data.posTweener.from =posFrom ;
		data.posTweener.to = posTo ;
		data.posTweener.duration = duration ;
		data.posTweener.delay = startDelay ;
		data.posTweener.ResetToBeginning(); 
		data.posTweener.PlayForward();
		
		data.scaleTweener.from =scaleFrom ;
		data.scaleTweener.to = scaleTo ;
		data.scaleTweener.duration = duration ;
		data.scaleTweener.ResetToBeginning(); 
		data.scaleTweener.delay = startDelay ;
		data.scaleTweener.PlayForward();
		
		data.alphaTweener.duration = duration ;
		data.alphaTweener.from = fromAlhpa ;
		data.alphaTweener.to = toAlpha ;
		data.alphaTweener.delay = startDelay ;
		data.alphaTweener.ResetToBeginning();
		data.alphaTweener.PlayForward();
		
		data.effectCase = flyCase ;
		data.action = callback ;
		data.duration = duration ;
		if(flyCase == FlyEffectCase.UISingleSpriteOnUI || flyCase == FlyEffectCase.UIBoardSpriteOnUI)
			data.startTime = Timer.GetSysTimeSinceStartUp() + startDelay;
		else
			data.startTime = Timer.GetGameTimeSinceStartUp() + startDelay;
		data.moveCase = FlyMoveCase.SacleAndPosTweener;
		
		data.lifeTime = duration ;
		data.attractor = null ; 
		m_effectList.Add(data) ;
		
	}
	
	/// <summary>
	/// Always builds a new record rather than taking a pooled one, though RemoveData pools it
	/// afterwards. With a start delay the particle is not played here; Update shows it when the
	/// start time passes. A lifeTime of 0 means the same as duration.
	/// </summary>
	public void AddFlyPartile(string name ,Vector3 from ,Vector3 to ,float duration ,Transform parent ,Vector3 scale ,float startDelay = 0 , float lifeTime = 0 )
	{
		FlyEffectData data = new FlyEffectData() ;
		data.particle = GetAPartile(name,parent)  ;
		data.trans = data.particle.transform ;
		data.partileName = name ;
		data.trans.parent = m_effectSampleOnUICamera.transform.parent ;
		data.trans.localScale = Vector3.one ;
		data.effectCase = FlyEffectCase.Particle ;
		if( startDelay == 0.0f )
		{
			data.particle.gameObject.SetActive(true);
			data.particle.Play() ;
		}
		if( lifeTime == 0.0f )
		{
			lifeTime = duration ;
		}
		data.duration = duration ;
		data.startTime = Timer.GetGameTimeSinceStartUp() + startDelay;
		data.start = from ;
		data.end = to ;
		data.lifeTime = lifeTime;
		data.trans.localScale = scale;
		data.moveCase = FlyMoveCase.Straight ;
		m_effectList.Add(data) ;
	}
	
	/// <summary>
	/// The audio plays at once, even when the particle itself is delayed.
	/// </summary>
	public void AddFlyPartile(string name ,Vector3 from ,Vector3 to ,float duration ,Transform parant ,float startDelay = 0 , float lifeTime = 0 , string audio="")
	{
		FlyEffectData data = GetFreeFlyEffect(FlyEffectCase.Particle,name,parant  ) ;
		
		if( startDelay == 0.0f )
		{
			data.particle.gameObject.SetActive(true);
			data.particle.Play() ;
		}
		if( lifeTime == 0.0f )
		{
			lifeTime = duration ;
		}
		if( !string.IsNullOrEmpty(audio))
		{
			AudioController.Play(audio);
		}
		data.duration = duration ;
		data.startTime = Timer.GetGameTimeSinceStartUp() + startDelay;
		data.start = from ;
		data.end = to ;
		data.lifeTime = lifeTime;
		data.moveCase = FlyMoveCase.Straight ;
		m_effectList.Add(data) ;
	}
	
	/// <summary>
	/// Starts at once at from and calls the callback when the flight's lifetime ends.
	/// </summary>
	public void AddFlyPartile(string name ,Vector3 from ,Vector3 to ,float duration ,Transform parant , System.Action callback)
	{
		FlyEffectData data = GetFreeFlyEffect(FlyEffectCase.Particle , name ,parant) ;
		data.particle.gameObject.SetActive(true);
		data.particle.Play() ;
		data.duration = duration ;
		data.startTime = Timer.GetGameTimeSinceStartUp();
		data.start = from ;
		data.end = to ;
		data.lifeTime = duration ;
		data.action = callback ;
		data.moveCase = FlyMoveCase.Straight ;
		data.particle.transform.localPosition = from ;
		data.particle.transform.localScale = Vector3.one ;
		m_effectList.Add(data) ;
	}
	
	/// <summary>
	/// Splits an amount into flying sprites that copy the target's sprite name: above 100 it uses
	/// addnum/10 capped at 20 (150 gives 15, 500 gives 20), otherwise addnum/2 but at least 1 (7
	/// gives 3, 0 gives 1). Move cases other than the two attractor ones add nothing.
	/// </summary>
	public void PlayFlyEffectWithCount(Camera camera, Transform from,Transform to,int addnum, System.Action<int,int> callback , FlyMoveCase moveCase,FlyEffectCase flyCase = FlyEffectCase.UIBoardSpriteOnUI)
	{
		Vector2 bombPos = UIToolkits.GetUIObjectScreenPos(from,camera);
		int flyCount = 0 ;
		
		Vector2 posTarget = UIToolkits.GetUIObjectScreenPos(to,camera);
		UISprite effectTarget = to.GetComponent<UISprite>();
		
		if( addnum > 100 )
		{	
			flyCount = System.Math.Min(addnum/10 , 20);
		}
		else
		{
			flyCount = System.Math.Max(1,addnum/2);
		}
		string sprite = effectTarget.spriteName ;
		int half = BaseApplication.BaseSingleton.Width/2;
		float tempStart = 0;
		float tempInterval=0;
		// Launch x speeds spread over 500 units toward the other side, e.g. flyCount 5 and
		// bombPos.x 100 on the left half give -100, 0, 100, 200, 300.
		if(bombPos.x > half)
		{
			tempStart = bombPos.x;
			tempInterval = -500.0f;
		}
		else
		{
			tempStart = -bombPos.x;
			tempInterval = 500.0f;
		}
		
		float interval = tempInterval / flyCount;
		
		for( int i = 0 ; i < flyCount ; i++ )
		{
			// Copied per iteration so each callback reports its own piece number.
			int index = i ;
			FlyAttractor attractor = new FlyAttractor();
			
			if(moveCase == FlyMoveCase.Attractor)
			{
				attractor.attractor = posTarget    ;
				attractor.attractorAcc = 400;
				attractor.gravity = 100 ;
				attractor.startTime = Time.realtimeSinceStartup ;
				attractor.startAttractWaitTime = Random.Range(0.2f,0.4f);
				attractor.startSpeed = new Vector2(tempStart+i*interval,-100);
			
				
				AddFlyEffectWithAttractor(attractor,flyCase,sprite,bombPos,
					delegate(){
						// Each arrival reports (total, piece number) and replays the target's
						// animation from the start.
						if(callback != null)
							callback(flyCount,index+1) ;
						if( effectTarget == null )
							return ;
						var animation = effectTarget.GetComponent<Animation>() ;
						if( animation != null )
						{
							animation.Rewind() ;
							animation.Play() ;
						}
				});
			}
			else if(moveCase == FlyMoveCase.AttractorReverse)
			{
				float tempY = 200;
				
				if(bombPos.x > half)
					tempY = 300.0f;
				attractor.attractor = posTarget    ;
				attractor.attractorAcc = 500;
				attractor.gravity = 100 ;
				attractor.startTime = Time.realtimeSinceStartup ;
				attractor.startAttractWaitTime = Random.Range(0.2f,0.4f);
				// The int Random.Range excludes its maximum, so x falls in -150 to 149; pieces
				// starting on the right half launch upward faster.
				attractor.startSpeed = new Vector2(Random.Range(-150,150),tempY);
				
				AddFlyEffectWithAttractorReverse(attractor,flyCase,sprite,bombPos,
					delegate(){
						if(callback != null)
							callback(flyCount,index+1) ;
						if( effectTarget == null )
							return ;
						var animation = effectTarget.GetComponent<Animation>() ;
						if( animation != null )
						{
							animation.Rewind() ;
							animation.Play() ;
						}
				},false);
			}
		}
	}
}
