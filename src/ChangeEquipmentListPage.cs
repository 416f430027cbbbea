/*
 * Page prefab holding three character anchor objects, Character_1 to Character_3. Awake finds them
 * and GetCharacterPoint hands them out by zero-based index.
 */
using UnityEngine;

public class ChangeEquipmentListPage : MonoBehaviour
{
	private bool m_isCanInitialize;

	private GameObject[] m_goCharacterPoints = new GameObject[3];

	public const int NumOfCharacter = 3;

	private void Awake()
	{
		for (int i = 0; i < 3; i++)
		{
			string name = $"Character_{i + 1}";
			// Any missing anchor leaves m_isCanInitialize false, so every later GetCharacterPoint
			// call logs an error and returns null.
			if (!Utility.FindChildNullCheck(base.transform, name, out m_goCharacterPoints[i]))
			{
				return;
			}
		}
		m_isCanInitialize = true;
	}

	public static ChangeEquipmentListPage Create(GameObject parent, string objName)
	{
		GameObject gameObject = GarbezaUIUtility.CreateGameObject(objName, parent, "2D/Parts/ScrollMenu/ChangeEquipmentPage_Org");
		if (gameObject == null)
		{
			Console.LogError("Miss ChangeEquipmentListPage Create");
			return null;
		}
		return Utility.SetComponent<ChangeEquipmentListPage>(gameObject);
	}

	public GameObject GetCharacterPoint(int index)
	{
		if (!m_isCanInitialize)
		{
			Console.LogError("Not Initialize");
			return null;
		}
		// Index 0 maps to Character_1 and index 2 maps to Character_3.
		if (index < 0 || index >= 3)
		{
			Console.LogError("Out Of Range index = " + index);
			return null;
		}
		return m_goCharacterPoints[index];
	}
}
