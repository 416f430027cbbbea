// Stand-in for the Unity engine: a bundle manifest; no bundle of this stand-in holds one.
namespace UnityEngine
{
	public class AssetBundleManifest : Object
	{
		public string[] GetAllAssetBundles()
		{
			return new string[0];
		}

		public Hash128 GetAssetBundleHash(string assetBundleName)
		{
			return default(Hash128);
		}
	}
}
