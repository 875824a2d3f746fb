/*
 * Pools particle effects by effect number and attribute, and places them in the scene on request.
 * StartPrepareObjectPool loads the effect settings and runs a coroutine. That coroutine creates an
 * "Effect" root object and, for each configured effect number, an AttributeEffect that pre-creates
 * PoolNum inactive instances per attribute. The static CreateEffect methods take an instance from
 * the pool, growing it when it runs dry, then parent, position and activate it. DestroyEffect puts
 * pooled instances back, reparented and inactive, and destroys the others. The pooled create calls
 * need the pool to have been prepared first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// エフェクトマネージャー
/// </summary>
public class IngameEffectManager : IngameSingletonBase<IngameEffectManager>
{
    /// <summary>このクラスが管理するエフェクトのレイヤー名</summary>
    public const string EffectDefaultLayer = "Race_Effect";
    /// <summary>このクラスが管理するオーバーレイエフェクトのレイヤー名</summary>
    public const string EffectOverlayLayer = "Race_Overlay";
    /// <summary>このクラスが管理するエフェクトの中で、UIに描画するので、UIレイヤーに設定するものレイヤー名</summary>
    public const string EffectUILayer = "UI";

    /// <summary>エフェクトの設定</summary>
    private SO_IngameEffect effectSettings;

    /// <summary>属性毎エフェクト</summary>
    private AttributeEffect[] effectPrefabs;

    /// <summary>
    /// Initialized is set when preparation starts. The coroutine never yields before finishing, so
    /// Pooling is already true when StartPrepareObjectPool returns.
    /// </summary>
    public bool Initialized{get;private set;}
    public bool Pooling{get;private set;}

    Transform effectRoot{
        get;set;
    }

    /// <summary>
    /// オブジェクトプーリングの準備
    /// </summary>
    IEnumerator PrepareObjectPool()
    {
        // Idle pooled instances live under this root. It is also the default parent when a create
        // call passes no parent.
        var obj = new GameObject();
        obj.name = "Effect";
        obj.transform.SetParent(this.transform);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localScale = Vector3.one;
        effectRoot = obj.transform;

        // Slots for effects with no setting stay null; creating one of those types gives null.
        effectPrefabs = new AttributeEffect[(int)IngameDefs.IngameEffectNo.Num];
        for (int i = 0; i < (int)IngameDefs.IngameEffectNo.Num; i++) {
            var param = effectSettings.Get((IngameDefs.IngameEffectNo)i);
            if (param == null) {
                continue;
            }
            // The same PoolNum is used for all four pooled attributes of this effect.
            int num = param.PoolNum;      
            effectPrefabs[i] = new AttributeEffect();
            effectPrefabs[i].PrepareObjectPool(param, num, num, num, num);       
        }

        Pooling = true;
        yield break;
    }

    /// <summary>
    /// Prepare is called on the settings before the coroutine, which reads them through Get.
    /// </summary>
    public Coroutine StartPrepareObjectPool()
    {
        effectSettings = IngameResourceManager.EffectResource.IngameEffect;
        effectSettings.Prepare();
        Initialized = true;
        Pooling = false;
        return StartCoroutine(PrepareObjectPool());
    }

    /// <summary>
    /// GameObjectに対してレイヤー以下の子にもレイヤーを反映させるメソッド
    /// </summary>
    /// <param name="_transform">対象Transform</param>
    /// <param name="_layer">レイヤー番号</param>
    public static void ChangeLayersRecursively(Transform _transform, int _layer)
    {
        // Sets the layer on the object and on every descendant, depth first.
        _transform.gameObject.layer = _layer;

        foreach (Transform child in _transform)
        {
            ChangeLayersRecursively(child, _layer);
        }
    }

    /// <summary>
    /// Returns null for None or for an effect number with no pool. The position and rotation given
    /// are local to the parent, and scale is reset to one.
    /// </summary>
    private ParticleEffect CreateEffectBase(IngameDefs.IngameEffectNo no, Defs.Attribute atr, Transform parent, Vector3 pos, Quaternion rot, float delay)
    {
        if (no == IngameDefs.IngameEffectNo.None || effectPrefabs[(int)no] == null) {
            return null;
        }
        var p = effectPrefabs[(int)no].GetInstance(atr, delay);
        if(p != null) {
            var t = p.transform;

            if(parent == null){
                parent = IngameSingletonBase<IngameEffectManager>.Instance.effectRoot;
            }

            t.SetParent(parent);
            t.localPosition = pos;
            t.localRotation = rot;
            t.localScale = Vector3.one;
            p.gameObject.SetActive(true);
        }
        return p;
    }

    /// <summary>
    /// Reads the settings directly, so it works even for effect numbers that have no pool. If the
    /// setting disables attributes, the attribute falls back to None. The instance is marked
    /// non-pooling, so DestroyEffect destroys it.
    /// </summary>
    private ParticleEffect CreateEffectBaseNoPool(IngameDefs.IngameEffectNo no, Defs.Attribute atr, Transform parent, Vector3 pos, Quaternion rot, float delay)
    {
        var param = effectSettings.Get(no);
        if (param == null) {
            return null;
        }

        if(atr != Defs.Attribute.None && !param.EnableAttribute){
            atr = Defs.Attribute.None;
        }
        var p = AttributeEffect.InstantiateEffect(param, false, atr);
        if(p != null) {
            p.SetParam(param.IsAutoDestroy, true, delay);
            var t = p.transform;

            if(parent == null){
                parent = IngameSingletonBase<IngameEffectManager>.Instance.effectRoot;
            }

            t.SetParent(parent);
            t.localPosition = pos;
            t.localRotation = rot;
            t.localScale = Vector3.one;
            p.gameObject.SetActive(true);
        }
        return p;
    }

    /// <summary>
    /// Pooled instances move from the used list to the unused list of their attribute, then are
    /// detached, reparented under the root and deactivated, ready for reuse.
    /// </summary>
    private void DestroyEffectBase(ParticleEffect effect)
    {
        if (effect.IsPooling) {
            effectPrefabs[(int)effect.EffectNo].ReturnInstance(effect);
            effect.DetachSelf();
            effect.transform.SetParent(IngameSingletonBase<IngameEffectManager>.Instance.effectRoot);
            effect.gameObject.SetActive(false);
        } else {
            Destroy(effect.gameObject);
        }
    }

    public static ParticleEffect CreateEffect(IngameDefs.IngameEffectNo no, Defs.Attribute atr, Transform parent, Vector3 pos, Quaternion rot, float delay = 0)
    {
        return IngameSingletonBase<IngameEffectManager>.Instance.CreateEffectBase(no, atr, parent, pos, rot, delay);
    }

    public static ParticleEffect CreateEffect(IngameDefs.IngameEffectNo no, Defs.Attribute atr, Transform parent, Vector3 pos, float delay = 0)
    {
        return IngameSingletonBase<IngameEffectManager>.Instance.CreateEffectBase(no, atr, parent, pos, Quaternion.identity, delay);
    }

    public static ParticleEffect CreateEffect(IngameDefs.IngameEffectNo no, Defs.Attribute atr, Transform parent, float delay = 0)
    {
        return IngameSingletonBase<IngameEffectManager>.Instance.CreateEffectBase(no, atr, parent, Vector3.zero, Quaternion.identity, delay);
    }

    public static ParticleEffect CreateEffectAttachActor(IngameDefs.IngameEffectNo no, Defs.Attribute atr, ActorPlayer parent, Vector3 pos, Quaternion rot, float delay = 0)
    {
        // The AttachActor variants also register the effect with the actor through AttachEffect.
        var e = IngameSingletonBase<IngameEffectManager>.Instance.CreateEffectBase(no, atr, parent.transform, pos, rot, delay);
        parent.AttachEffect(e);
        return e;
    }

    public static ParticleEffect CreateEffectAttachActor(IngameDefs.IngameEffectNo no, Defs.Attribute atr, ActorPlayer parent, Vector3 pos, float delay = 0)
    {
        var e = IngameSingletonBase<IngameEffectManager>.Instance.CreateEffectBase(no, atr, parent.transform, pos, Quaternion.identity, delay);
        parent.AttachEffect(e);
        return e;
    }

    public static ParticleEffect CreateEffectAttachActor(IngameDefs.IngameEffectNo no, Defs.Attribute atr, ActorPlayer parent, Transform trans, Vector3 pos, float delay = 0)
    {
        // Parents the effect under the given transform but still registers it with the actor.
        var e = IngameSingletonBase<IngameEffectManager>.Instance.CreateEffectBase(no, atr, trans, pos, Quaternion.identity, delay);
        parent.AttachEffect(e);
        return e;
    }

    public static ParticleEffect CreateEffectAttachActor(IngameDefs.IngameEffectNo no, Defs.Attribute atr, ActorPlayer parent, float delay = 0)
    {
        var e = IngameSingletonBase<IngameEffectManager>.Instance.CreateEffectBase(no, atr, parent.transform, Vector3.zero, Quaternion.identity, delay);
        parent.AttachEffect(e);
        return e;
    }

    public static void DestroyEffect(ParticleEffect effect)
    {
        IngameSingletonBase<IngameEffectManager>.Instance.DestroyEffectBase(effect);
    }

    public static ParticleEffect CreateEffectNoPool(IngameDefs.IngameEffectNo no, Defs.Attribute atr, Transform trans, Vector3 pos, Quaternion rot, float delay = 0)
    {
        return IngameSingletonBase<IngameEffectManager>.Instance.CreateEffectBaseNoPool(no, atr, trans, pos, rot, delay);
    }

	/// <summary>
	/// One per effect number. Each array holds one list per attribute, indexed by its integer
	/// value: used lists track handed-out instances, unused lists hold idle ones.
	/// </summary>
	private class AttributeEffect
	{
		SO_IngameEffect.EffectSetting setting;
		List<ParticleEffect>[] usedObjectPool;
		List<ParticleEffect>[] unusedObjectPool;

		/// <summary>
		/// エフェクトインスタンスの生成
		/// </summary>
		/// <returns>インスタンス化したエフェクト</returns>
		/// <param name="set">エフェクト設定</param>
		/// <param name="pooling">プール管理するか</param>
		/// <param name="atr">属性</param>
		public static ParticleEffect InstantiateEffect(SO_IngameEffect.EffectSetting set, bool pooling, Defs.Attribute atr)
		{
			// Returns null when the setting has no prefab for the attribute. Layers are changed
			// only for the three listed use types; other types keep the prefab's layers. Each
			// instance starts inactive and is tagged with the pooling flag, effect number and
			// attribute that DestroyEffect later reads.
			var prefab = set.GetEffect(atr);
			if (prefab == null) {
				return null;
			}
			var effect = GameObject.Instantiate(prefab) as GameObject;

			var particle = effect.AddComponent<ParticleEffect>();
            switch(set.UseType){
            case IngameDefs.IngameEffectUse.Normal:
                IngameEffectManager.ChangeLayersRecursively(particle.transform, LayerMask.NameToLayer(IngameEffectManager.EffectDefaultLayer));
                break;
            case IngameDefs.IngameEffectUse.UI:
                IngameEffectManager.ChangeLayersRecursively(particle.transform, LayerMask.NameToLayer(IngameEffectManager.EffectUILayer));
                break;
            case IngameDefs.IngameEffectUse.Overlay:
                IngameEffectManager.ChangeLayersRecursively(particle.transform, LayerMask.NameToLayer(IngameEffectManager.EffectOverlayLayer));
                break;
            }
			particle.gameObject.SetActive(false);
            particle.Initialize(set.IsAutoDestroy, true, set.AutoDestroyTime);
            particle.SetAttribute(pooling, set.EffectNo, atr);
			return particle;
		}

		ParticleEffect InstantiateEffect(bool pooling, Defs.Attribute atr)
		{
			return InstantiateEffect(setting, pooling, atr);
		}

		void CreateObjectsForPool(Defs.Attribute atr, int num)
		{
			var prefab = setting.GetEffect(atr);
			// A count of zero or less, or a missing prefab, leaves both lists null for that
			// attribute.
			if (num <= 0 || prefab == null) {
				usedObjectPool[(int)atr] = null;
				unusedObjectPool[(int)atr] = null;
				return;
			}
			
			usedObjectPool[(int)atr] = new List<ParticleEffect>(num);
			unusedObjectPool[(int)atr] = new List<ParticleEffect>(num);
			for (int i = 0; i < num; i++) {
				var effect = InstantiateEffect(true, atr);

				effect.transform.SetParent(IngameSingletonBase<IngameEffectManager>.Instance.effectRoot);
				unusedObjectPool[(int)atr].Add(effect);
			}
		}

		public void PrepareObjectPool(SO_IngameEffect.EffectSetting set, int normalNum, int heatNum, int pulseNum, int shockWaveNum)
		{
			setting = set;
			// Arrays are sized to Attribute.Max, but only None, Heat, Pulse and Blow are filled
			// here; other slots stay null until GetInstance creates them.
			usedObjectPool = new List<ParticleEffect>[(int)Defs.Attribute.Max];
			unusedObjectPool = new List<ParticleEffect>[(int)Defs.Attribute.Max];

			CreateObjectsForPool(Defs.Attribute.None, normalNum);
			CreateObjectsForPool(Defs.Attribute.Heat, heatNum);
			CreateObjectsForPool(Defs.Attribute.Pulse, pulseNum);
			CreateObjectsForPool(Defs.Attribute.Blow, shockWaveNum);
		}

		public ParticleEffect GetInstance(Defs.Attribute atr, float delay)
		{
			// The attribute falls back to None when the setting disables attributes. The returned
			// instance, and the one ReturnInstance later files, therefore use the same slot.
			if(atr != Defs.Attribute.None && !setting.EnableAttribute){
				atr = Defs.Attribute.None;
			}
			var pool = unusedObjectPool[(int)atr];
			// Takes the oldest idle instance. With PoolNum 3 and four in use at once, a fourth is
			// instantiated; once all are returned, the unused list holds 4.
			if (pool != null && pool.Count > 0) {
				var obt = pool[0];
				pool.RemoveAt(0);
				usedObjectPool[(int)atr].Add(obt);
                obt.SetParam(setting.IsAutoDestroy, true, delay);
				return obt;
			}

			var prefab = setting.GetEffect(atr);
			if (prefab == null) {
				return null;
			}
			// Lists missing for this attribute are created on demand, so a later ReturnInstance
			// has lists to use.
			if(pool == null){
				usedObjectPool[(int)atr] = new List<ParticleEffect>();
				unusedObjectPool[(int)atr] = new List<ParticleEffect>();
			}
			var neweffect = InstantiateEffect(true, atr);
			usedObjectPool[(int)atr].Add(neweffect);
            neweffect.SetParam(setting.IsAutoDestroy, true, delay);
			return neweffect;
		}

        public static ParticleEffect GetInstanceNoPool(SO_IngameEffect.EffectSetting set, Defs.Attribute atr, float delay)
        {
            // Uses the same attribute fallback, but the instance is marked non-pooling.
            if(atr != Defs.Attribute.None && !set.EnableAttribute){
                atr = Defs.Attribute.None;
            }
            return InstantiateEffect(set, false, atr);
        }

		/// <summary>
		/// Uses the attribute stored on the effect, so it must be an instance this pool created.
		/// </summary>
		public void ReturnInstance(ParticleEffect effect)
		{
			usedObjectPool[(int)effect.EffectAttribute].Remove(effect);
			unusedObjectPool[(int)effect.EffectAttribute].Add(effect);
		}
	}
}
