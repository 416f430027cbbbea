/*
 * Makes a full input blocker from a sprite, a box collider and an InputPartsUI, and fetches all
 * three in Awake. Each property reads or writes one component, and returns zero or false when that
 * component is missing.
 */
using UnityEngine;

[RequireComponent(typeof(InputPartsUI))]
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(UISprite))]
public class InputShieldUI : MonoBehaviour 
{
	UISprite m_sprite = null;
	BoxCollider m_collider = null;
	InputPartsUI m_input = null;

	public Vector3 ShieldSize 
	{
		set 
		{
			if (m_collider != null) 
			{
				m_collider.size = value;
			}
		}
		get 
		{
			if (m_collider != null) 
			{
				return m_collider.size;
			} 
			else 
			{
				return Vector3.zero;
			}
		}
	}
	public bool ShieldEnable 
	{
		set 
		{
			if (m_collider != null) 
			{
				m_collider.enabled = value;
			}
		}
		get 
		{
			if (m_collider != null) 
			{
				return m_collider.enabled;
			} 
			else 
			{
				return false;
			}
		}
	}
	public bool SpriteEnable
	{
		set
		{
			if (m_sprite != null) 
			{
				m_sprite.enabled = value;
			}
		}
		get
		{
			if (m_sprite != null) 
			{
				return m_sprite.enabled;
			}
			else 
			{
				return false;
			}
		}
	}

	public float SpriteAlpha {
		set
		{
			if (m_sprite != null) 
			{
				m_sprite.alpha = value;
			}
		}
		get
		{
			if (m_sprite != null) 
			{
				return m_sprite.alpha;
			}
			else 
			{
				return 0f;
			}
		}
	}

	public InputPartsUI InputParts 
	{
		get 
		{
			return m_input;
		}
	}

	// Use this for initialization
	void Awake ()
	{
		m_sprite = Utility.SetComponent<UISprite> (gameObject);
		m_collider = Utility.SetComponent<BoxCollider> (gameObject);
		m_input = Utility.SetComponent<InputPartsUI> (gameObject);
	}

	public void SetEnable(bool isShield, bool isSprite) 
	{
		ShieldEnable = isShield;
		SpriteEnable = isSprite;
	}

	/// <summary>
	/// Turns blocking and the visible sprite on or off together.
	/// </summary>
	public void SetEnable(bool isEnable) 
	{
		SetEnable (isEnable, isEnable);
	}
}
