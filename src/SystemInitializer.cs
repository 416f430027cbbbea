using System.Collections;
using UnityEngine;

/// <summary>
/// Makes every system manager under _System from its prefab, then registers itself in the
/// Toolbox once each manager has registered itself (Boot waits for that).
/// </summary>
public class SystemInitializer : MonoBehaviour
{
	private const string PrefabPath = "System/";

	private void Awake()
	{
		Create<SceneManager>();
		Create<DebugManager>();
		Create<GarbezaSystemText>();
		SystemTextUtility.Initialize();

		Create<TimeManager>();
		Create<MobileSuspend>();
		Create<GarbezaScreenManager>();
		Create<MessageBoxManager>();
		Create<LoadIndicatorManager>();
		Create<ServerConnectManager>();

		Create<GarbezaAssetManager>();

		Create<AssetBundleManager>();
		Create<WwiseManager>();
		Create<SoundManager>();
		Create<ModelCreator>();
		Create<TapjoyManager>();
		Create<GcmEvents>();
		Create<DescriptionViewManager>();
		Create<RubyPurchaseManager>();
		Create<WarehouseExtensionManager>();
		Create<WebViewManager>();
		Create<PartytrackManager>();

		// The tap effect lives in the system scene; Boot makes it only where a scene lacks it.
		Create<TapEffectManager>();
	}

	private IEnumerator Start()
	{
		while (!IsAllRegistered())
		{
			yield return null;
		}

		Toolbox.Set(this);
	}

	private bool IsAllRegistered()
	{
		return Toolbox.IsExist<SceneManager>()
			&& Toolbox.IsExist<TapEffectManager>()
			&& Toolbox.IsExist<DebugManager>()
			&& Toolbox.IsExist<GarbezaSystemText>()
			&& Toolbox.IsExist<TimeManager>()
			&& Toolbox.IsExist<MobileSuspend>()
			&& Toolbox.IsExist<GarbezaScreenManager>()
			&& Toolbox.IsExist<MessageBoxManager>()
			&& Toolbox.IsExist<LoadIndicatorManager>()
			&& Toolbox.IsExist<ServerConnectManager>()
			&& Toolbox.IsExist<GarbezaAssetManager>()
			&& Toolbox.IsExist<GarbezaAssetBundleLoadSystem>()
			&& Toolbox.IsExist<AssetBundleManager>()
			&& Toolbox.IsExist<WwiseManager>()
			&& Toolbox.IsExist<SoundManager>()
			&& Toolbox.IsExist<ModelCreator>()
			&& Toolbox.IsExist<TapjoyManager>()
			&& Toolbox.IsExist<GcmEvents>()
			&& Toolbox.IsExist<DescriptionViewManager>()
			&& Toolbox.IsExist<RubyPurchaseManager>()
			&& Toolbox.IsExist<WarehouseExtensionManager>()
			&& Toolbox.IsExist<WebViewManager>()
			&& Toolbox.IsExist<PartytrackManager>();
	}

	/// <summary>
	/// Instantiates the manager's prefab as a child named after it.
	/// </summary>
	private T Create<T>() where T : Component
	{
		string managerName = typeof(T).Name;
		T prefab = Resources.Load<T>(PrefabPath + managerName);
		T manager = (T)Instantiate(prefab);
		manager.gameObject.name = managerName;
		manager.transform.parent = transform;
		return manager;
	}
}
