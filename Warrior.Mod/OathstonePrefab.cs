/*
 * Builds a networked Oathstone prefab from the vanilla meadows runestone model, and tracks the
 * world ZDO that stands for the stone. Tick calls Build on a timer until ZNetScene maps Name to
 * the prefab. CreatePrefab and BuildLocal both load the runestone location asset, clone its model
 * under a new object and release their own load. SpawnAuthority creates the stone's ZDO and keeps
 * its id in _authorityStone. FindAuthorityStone tries that id first, then scans the world, and
 * MaintainAuthority and DescribeAbsence build on that lookup. ResetSession clears the per-session
 * state but keeps the built prefab for reuse.
 */
using System;
using System.Linq;
using Jotunn.Managers;
using UnityEngine;

namespace Warrior.Mod
{
    /// <summary>
    /// The client needs vanilla runestone assets for the stone's model, so a
    /// visual copy can stay client-local. The world's one authority is a direct
    /// ZDO identified by the stable hash of the prefab name.
    /// </summary>
    internal static class OathstonePrefab
    {
        internal const string Name = "WarriorOathstone";
        private const string HolderName = "OathboundPrefabs";
        /// <summary>
        /// Tick waits this many seconds of unscaled time between Build attempts, so a build that
        /// keeps failing runs at most once every 30 seconds.
        /// </summary>
        private const float BuildRetrySeconds = 30f;
        /// <summary>
        /// Height gap in world units below which MaintainAuthority leaves the stone alone; a stone
        /// at y 30.1 over ground at 30.0 differs by 0.1 and is not moved.
        /// </summary>
        private const float GroundTolerance = .25f;
        /// <summary>
        /// Upper bound on GetAllZDOsWithPrefabIterative calls in one scan; the loop stops earlier
        /// as soon as a call returns true.
        /// </summary>
        private const int ScanPasses = 512;
        /// <summary>
        /// Inactive object kept across scene loads; a prefab parented under it is inactive in the
        /// hierarchy, so its components do not start on their own.
        /// </summary>
        private static GameObject _holder;
        private static GameObject _prefab;
        private static float _buildRetryAt;
        private static bool _buildReported;
        private static string _buildError;
        /// <summary>
        /// Id of the stone ZDO this session created or adopted; it stays None until SpawnAuthority
        /// or a successful scan sets it.
        /// </summary>
        private static ZDOID _authorityStone = ZDOID.None;
        /// <summary>
        /// Null until registration succeeds, and again whenever ZNetScene is gone or maps Name to
        /// some other object.
        /// </summary>
        internal static GameObject Ready => Registered ? _prefab : null;
        private static bool Registered => _prefab != null && ZNetScene.instance != null && ZNetScene.instance.GetPrefab(Name) == _prefab;
        internal static string BuildError => _buildError;

        internal static bool AuthorityStoneExists() => FindAuthorityStone() != null;

        /// <summary>
        /// Reports the first of its checks that fails, in order: no ZDOMan, no held id, held id
        /// missing, held id now carrying another prefab hash.
        /// </summary>
        internal static string DescribeAbsence()
        {
            if (ZDOMan.instance == null) return "ZDOMan is not running";
            if (_authorityStone.IsNone()) return "no stone id is held for this session";
            var zdo = ZDOMan.instance.GetZDO(_authorityStone);
            if (zdo == null) return $"the ZDO {_authorityStone} this session created is gone from ZDOMan";
            var hash = Name.GetStableHashCode();
            if (zdo.GetPrefab() != hash) return $"the ZDO {_authorityStone} was recycled to prefab hash {zdo.GetPrefab()}";
            return $"the ZDO {_authorityStone} is live but the world scan missed it";
        }

        /// <summary>
        /// The held id is only trusted while its ZDO still carries the Oathstone prefab hash.
        /// Otherwise every ZDO of that prefab is collected and the first match is adopted as the
        /// authority.
        /// </summary>
        private static ZDO FindAuthorityStone()
        {
            if (ZDOMan.instance == null) return null;
            var hash = Name.GetStableHashCode();
            if (!_authorityStone.IsNone())
            {
                var known = ZDOMan.instance.GetZDO(_authorityStone);
                if (known != null && known.GetPrefab() == hash) return known;
            }
            var found = new System.Collections.Generic.List<ZDO>();
            // Cursor passed by ref, so each pass continues the iteration where the previous call
            // stopped.
            var cached = 0;
            for (var pass = 0; pass < ScanPasses; pass++)
                if (ZDOMan.instance.GetAllZDOsWithPrefabIterative(Name, found, ref cached)) break;
            var zdo = found.FirstOrDefault(z => z != null && z.GetPrefab() == hash);
            if (zdo == null) return null;
            // Logs only when the adopted id changes, so repeated lookups of the same stone stay
            // quiet.
            if (_authorityStone != zdo.m_uid)
                Plugin.Instance?.StoneInfo($"Oathstone: adopted the stone already standing in this world at {zdo.GetPosition()}.");
            _authorityStone = zdo.m_uid;
            return zdo;
        }

        /// <summary>
        /// Keeps the authority stone on the ground. If the ground under the
        /// stone has settled to a different height since it spawned, the stone
        /// is moved to meet it.
        /// </summary>
        internal static void MaintainAuthority()
        {
            var zdo = FindAuthorityStone();
            if (zdo == null || ZoneSystem.instance == null) return;
            var p = zdo.GetPosition();
            // When no ground height is known at that point, the stone keeps its position.
            if (!ZoneSystem.instance.GetGroundHeight(p, out var ground)) return;
            // Example: stone at y 12.0 over ground at 12.4 gives a gap of 0.4, which is at least
            // 0.25, so y becomes 12.4.
            if (Mathf.Abs(ground - p.y) < GroundTolerance) return;
            p.y = ground;
            zdo.SetPosition(p);
            Plugin.Instance?.StoneInfo($"Oathstone: the ground under the stone settled to {ground:0.00}; moved the stone to meet it.");
        }

        /// <summary>
        /// _prefab and _holder are kept, so in a later session Build can register the existing
        /// prefab with a new ZNetScene instead of creating another.
        /// </summary>
        internal static void ResetSession()
        {
            _authorityStone = ZDOID.None;
            _buildError = null;
            _buildReported = false;
            _buildRetryAt = 0f;
        }

        /// <summary>
        /// The next attempt is scheduled before Build runs, so a throw still waits the full
        /// interval. _buildError is refreshed on each failure, but the log is written once per
        /// session.
        /// </summary>
        internal static void Tick()
        {
            if (Registered || Time.unscaledTime < _buildRetryAt) return;
            _buildRetryAt = Time.unscaledTime + BuildRetrySeconds;
            try { Build(); }
            catch (Exception e)
            {
                _buildError = e.Message;
                if (_buildReported) return;
                _buildReported = true;
                Plugin.Instance?.StonePrefabError("Oathbound could not register the Oathstone prefab; the stone will use a client-local copy instead. " + e);
            }
        }

        /// <summary>
        /// Without ZNetScene or ZoneSystem it returns quietly and Tick tries again later;
        /// ZoneSystem is needed because SourceReference reads its locations.
        /// </summary>
        private static void Build()
        {
            var scene = ZNetScene.instance;
            if (scene == null || ZoneSystem.instance == null) return;
            var registered = scene.GetPrefab(Name);
            // A prefab already registered under this name is adopted rather than registering a
            // second one.
            if (registered != null)
            {
                _prefab = registered;
                _buildError = null;
                return;
            }
            // Reuses the object from an earlier attempt, so a failed Register is retried without
            // rebuilding the model.
            if (_prefab == null) _prefab = CreatePrefab();
            Register(scene, _prefab);
            _buildError = null;
        }

        /// <summary>
        /// Loads the source asset before cloning and releases this load in finally, whether the
        /// clone succeeds or throws.
        /// </summary>
        private static GameObject CreatePrefab()
        {
            var reference = SourceReference();
            reference.Load();
            GameObject prefab = null;
            try
            {
                if (_holder == null)
                {
                    _holder = new GameObject(HolderName);
                    UnityEngine.Object.DontDestroyOnLoad(_holder);
                    _holder.SetActive(false);
                }
                prefab = new GameObject(Name);
                prefab.transform.SetParent(_holder.transform, false);
                prefab.HoldReferenceTo(reference);
                var view = prefab.AddComponent<ZNetView>();
                // Marked non-persistent, as is the ZDO that SpawnAuthority creates.
                view.m_persistent = false;
                view.m_distant = false;
                view.m_type = ZDO.ObjectType.Default;
                view.m_syncInitialScale = false;
                CloneModel(reference, prefab.transform);
                prefab.AddComponent<Oathstone>();
                return prefab;
            }
            catch
            {
                // A partly built prefab is destroyed and the exception rethrown for Tick to
                // report; _prefab stays null, so the next attempt starts over.
                if (prefab != null) UnityEngine.Object.Destroy(prefab);
                throw;
            }
            finally { reference.Release(); }
        }

	        /// <summary>
	        /// A throw here leaves _prefab set, so the next Tick retries only the registration.
	        /// </summary>
	        private static void Register(ZNetScene scene, GameObject prefab)
	        {
	            PrefabManager.Instance.AddPrefab(prefab);
	            PrefabManager.Instance.RegisterToZNetScene(prefab);
	            if (scene.GetPrefab(Name) == null)
	                throw new InvalidOperationException("ZNetScene did not accept the Oathstone prefab.");
	        }

        /// <summary>
        /// Needs only _prefab to exist, not that it is registered. The ZDO is owned by this session
        /// and turned to face away from the temple centre. Example: centre (0,0,0) and site (3,5,4)
        /// give facing (3,0,4); y is zeroed so the stone stays upright.
        /// </summary>
        internal static void SpawnAuthority(Vector3 templeCenter, Quaternion templeRotation, out Vector3 position)
        {
            if (_prefab == null) throw new InvalidOperationException("Oathstone prefab is not registered.");
            if (ZDOMan.instance == null) throw new InvalidOperationException("ZDOMan is not running yet.");
            var prefabHash = Name.GetStableHashCode();
            if (!OathstoneSite.TryPosition(templeCenter, templeRotation, out position))
                throw new InvalidOperationException("No clear ground beside the sacrificial stones.");
            var facing = position - templeCenter; facing.y = 0f;
            var zdo = ZDOMan.instance.CreateNewZDO(position, prefabHash);
            zdo.SetPrefab(prefabHash);
            zdo.Persistent = false;
            zdo.SetOwner(ZDOMan.GetSessionID());
            zdo.SetRotation(Quaternion.LookRotation(facing));
            _authorityStone = zdo.m_uid;
        }

        /// <summary>
        /// Builds a copy with no ZNetView, placed and turned the same way as SpawnAuthority. It is
        /// created inactive and activated only after the model and Oathstone are added, so
        /// Oathstone starts with the model already in place.
        /// </summary>
        internal static GameObject BuildLocal(Transform parent, Vector3 templeCenter, Quaternion templeRotation)
        {
            var reference = SourceReference();
            reference.Load();
            GameObject stone = null;
            try
            {
                if (!OathstoneSite.TryPosition(templeCenter, templeRotation, out var position))
                    throw new InvalidOperationException("No clear ground beside the sacrificial stones.");
                var facing = position - templeCenter; facing.y = 0f;
                stone = new GameObject(Name);
                stone.SetActive(false);
                stone.transform.SetParent(parent, false);
                stone.transform.position = position;
                stone.transform.rotation = Quaternion.LookRotation(facing);
                stone.HoldReferenceTo(reference);
                CloneModel(reference, stone.transform);
                stone.AddComponent<Oathstone>();
                stone.SetActive(true);
                return stone;
            }
            catch
            {
                if (stone != null) UnityEngine.Object.Destroy(stone);
                throw;
            }
            finally { reference.Release(); }
        }

        /// <summary>
        /// Single throws unless exactly one RuneStone child has that name. Model is copied only if
        /// it holds nothing but transforms, mesh filters, renderers and colliders; otherwise this
        /// throws. Point light is copied only when it holds just lights and transforms, and is
        /// otherwise skipped without error.
        /// </summary>
        private static void CloneModel(SoftReferenceableAssets.SoftReference<GameObject> reference, Transform parent)
        {
            Component runestone = reference.Asset.GetComponentsInChildren<RuneStone>(true)
                .Single(r => r.name == "RuneStone_Meadows");
            var model = runestone.transform.Find("Model");
            if (model == null || model.GetComponentsInChildren<Component>(true)
                .Any(c => !(c is Transform) && !(c is MeshFilter) && !(c is MeshRenderer) && !(c is MeshCollider)))
                throw new InvalidOperationException("Rune stone model hierarchy changed.");
            UnityEngine.Object.Instantiate(model.gameObject, parent, false).name = "Model";
            var light = runestone.transform.Find("Point light");
            if (light != null && light.GetComponentsInChildren<Component>(true).All(c => c is Transform || c is Light))
                UnityEngine.Object.Instantiate(light.gameObject, parent, false);
        }

        /// <summary>
        /// Throws when ZoneSystem is missing or no location has a valid prefab with that name.
        /// </summary>
        private static SoftReferenceableAssets.SoftReference<GameObject> SourceReference()
        {
            var location = ZoneSystem.instance?.m_locations.FirstOrDefault(l => l.m_prefab.IsValid && l.m_prefab.Name == "Runestone_Meadows");
            return location?.m_prefab ?? throw new InvalidOperationException("Runestone_Meadows asset unavailable.");
        }
    }
}
