/*
 * Pools hit effects per physics material. Start pairs each material in Resources/PhysicsMaterials
 * with an effect prefab in Resources/Effects whose name contains the material's name, reads the
 * pool size and scale from that prefab name, and fills a pool of instances for each pair.
 * InstantiateEffect takes a free instance from the surface's pool, places it and schedules PutBack
 * to return it after RecycleTime seconds. PutAllBack returns every outstanding instance at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EffectManager : Singleton<EffectManager>
{
    private const string TAG = "EffectManager ";

    [System.Serializable]
    public class EffectPooled
    {
        public PhysicMaterial PMaterial = null;
        public GameObject Reference = null;
        public List<GameObject> Pool = new List<GameObject>();
        public int PoolSize = 50;

        [Range(0.1f, 10)]
        public float Scale = 2;

        public EffectPooled(PhysicMaterial pmaterial, GameObject reference, int poolsize, float scale)
        {
            PMaterial = pmaterial;
            Reference = reference;
            PoolSize = poolsize;
            Scale = scale;
        }
    }

    /// <summary>
    /// Records an effect that is out in the level together with the pool list it must return to, so
    /// PutAllBack can restore it without knowing its material.
    /// </summary>
    [System.Serializable]
    public class EffectInLevel
    {
        public GameObject _effect;
        public List<GameObject> _list;

        public EffectInLevel(GameObject effect, ref List<GameObject> list)
        {
            _effect = effect;
            _list = list;
        }
    }

    public List<EffectPooled> Effects = new List<EffectPooled>();
    private List<EffectInLevel> EffectsInLevel = new List<EffectInLevel>();
    private ParticleSystem particles;

    private void Start()
    {
        List<Object> PM = new List<Object>();
        List<Object> EP = new List<Object>();

        PM.AddRange(Resources.LoadAll("PhysicsMaterials"));
        Debug.Log(TAG + "Loaded " + PM.Count + " physics materials");

        EP.AddRange(Resources.LoadAll("Effects"));
        Debug.Log(TAG + "Loaded " + EP.Count + " effect prefabs");

        // Any entries set in the inspector are discarded, and the list is rebuilt only from the
        // loaded assets.
        Effects.Clear();
        foreach (Object _pm in PM)
        {
            // Takes the first prefab whose name contains the material name. A material with no
            // match gets no pool, and when several prefabs match, their load order decides.
            GameObject reference = EP.Find(query => query.name.Contains(_pm.name)) as GameObject;
            if (reference != null)
            {
                // The prefab name must split on '_' into at least three parts: the second an
                // integer pool size and the third a scale in invariant-culture format. For
                // example, Metal_20_1.5 gives 20 instances at scale 1.5. Anything else makes
                // Convert throw.
                int poolsize = System.Convert.ToInt32(reference.name.Split('_')[1]);
                float scale = System.Convert.ToSingle(reference.name.Split('_')[2], System.Globalization.CultureInfo.InvariantCulture);
                Effects.Add(new EffectPooled(_pm as PhysicMaterial, reference, poolsize, scale));
            }
        }

        GenerateInstances();
    }

    private void GenerateInstances()
    {
        foreach (EffectPooled _effect in Effects)
        {
            GeneratePool(ref _effect.Reference, ref _effect.Pool, ref _effect.PoolSize, ref _effect.Scale);
        }
    }

    private void GeneratePool(ref GameObject master, ref List<GameObject> pool, ref int poolsize, ref float scale)
    {
        for (int i = 0; i < poolsize; i++)
        {
            GameObject generated = Instantiate<GameObject>(master);
            DontDestroyOnLoad(generated);
            generated.transform.SetParent(gameObject.transform);

            //| Rescale
            particles = generated.GetComponent<ParticleSystem>();
            if (particles != null)
            {
                // Particle effects are scaled through startSize on the root and on each direct
                // child, which must also carry a ParticleSystem. Other effects get a uniform
                // transform scale.
                particles.startSize *= scale;

                foreach (Transform child in generated.transform)
                {
                    particles = child.gameObject.GetComponent<ParticleSystem>();
                    particles.startSize *= scale;
                }
            }
            else
            {
                generated.transform.localScale = new Vector3(scale, scale, scale);
            }

            pool.Add(generated);
        }
    }

    private void InstantiateEffect(ref List<GameObject> list, Vector3 position, Vector3 normal, Transform parent, float RecycleTime = 3)
    {
        // An empty pool means every instance is in use, and the request is dropped rather than
        // growing the pool.
        if (list.Count > 0)
        {
            GameObject _effect = list[0];
            _effect.transform.position = position;
            // Points the effect's forward axis along the surface normal.
            _effect.transform.LookAt(normal + position, Vector3.up);
            _effect.transform.SetParent(parent);
            _effect.SetActive(true);

            list.Remove(_effect);
            if (_effect.transform.childCount > 0)
                _effect.transform.GetChild(0).localRotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));

            EffectInLevel instance = new EffectInLevel(_effect, ref list);
            EffectsInLevel.Add(instance);
            // The same list reference is passed on, so the instance returns to the pool it came
            // from.
            StartCoroutine(PutBack(_effect, list, RecycleTime, instance));
        }
    }

    private IEnumerator PutBack(GameObject Effect, List<GameObject> list, float RecycleTime, EffectInLevel instance)
    {
        yield return new WaitForSeconds(RecycleTime);

        Effect.SetActive(false);
        Effect.transform.SetParent(gameObject.transform);
        list.Add(Effect);
        EffectsInLevel.Remove(instance);
    }

    public void PutAllBack()
    {
        Debug.Log(TAG + "Cleanup " + EffectsInLevel.Count + " Effects");
        // The pending PutBack coroutines are stopped first, so none of them adds an instance a
        // second time after the loop below has returned it.
        StopAllCoroutines();

        for (int i = 0; i < EffectsInLevel.Count; i++)
        {
            EffectsInLevel[i]._effect.SetActive(false);
            EffectsInLevel[i]._effect.transform.SetParent(gameObject.transform);
            EffectsInLevel[i]._list.Add(EffectsInLevel[i]._effect);
        }

        EffectsInLevel.Clear();
    }

    /// <summary>
    /// Uses the default three-second recycle time; the overload below takes it explicitly. A null
    /// surface, or a material without a pool, does nothing.
    /// </summary>
    public void InstantiateEffect(PhysicMaterial surface, Vector3 position, Vector3 normal, Transform parent)
    {
        if (surface == null) return;

        for(int i=0;i < Effects.Count;i++)
        {
            if (Effects[i].PMaterial != null && surface == Effects[i].PMaterial)
            {
                InstantiateEffect(ref Effects[i].Pool, position, normal, parent);
                return;
            }
        }
    }

    public void InstantiateEffect(PhysicMaterial surface, Vector3 position, Vector3 normal, Transform parent, float RecycleTime)
    {
        if (surface == null) return;

        for (int i = 0; i < Effects.Count; i++)
        {
            if (Effects[i].PMaterial != null && surface == Effects[i].PMaterial)
            {
                InstantiateEffect(ref Effects[i].Pool, position, normal, parent, RecycleTime);
                return;
            }
        }
    }
}
