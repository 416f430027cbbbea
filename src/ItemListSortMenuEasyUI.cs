using UnityEngine;

/// <summary>
/// ItemMenu並び替えポップアップに使用するクラス(簡易)(Attachedなし)
/// </summary>
public class ItemListSortMenuEasyUI : MonoBehaviour
{
}
