using UnityEngine;

/// <summary>
/// Helper class that makes it possible to select the desired language by adding it to the list of items that needs to be populated.
/// To make use of it, simply attach this script next to UIPopupList.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Language Selection")]
[RequireComponent(typeof(UIPopupList))]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;

	void Awake ()
	{
		mList = GetComponent<UIPopupList>();
		// Filled in Awake so the items exist before Start subscribes to changes.
		Refresh();
	}

	void Start ()
	{
		// Reads the selection through UIPopupList.current, which refers to the list that raised
		// the change.
		EventDelegate.Add(mList.onChange, delegate() { Localization.language = UIPopupList.current.value; });
	}

	/// <summary>
	/// Refresh the list of supported languages.
	/// </summary>

	public void Refresh ()
	{
		// Leaves the list untouched if no languages are known.
		if (mList != null && Localization.knownLanguages != null)
		{
			// Clearing first keeps repeated refreshes from duplicating entries.
			mList.Clear();

			for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i)
				mList.items.Add(Localization.knownLanguages[i]);

			mList.value = Localization.language;
		}
	}
}
