// Stand-in for the SpriteStudio sprite player (SsSprite, SsPart): keeps state and plays the animation's frames over game time; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SsSprite : MonoBehaviour
{
	public delegate void AnimationCallback(SsSprite sprite);

	public bool PlayAtStart = true;
	// 0 plays in a loop without end; N plays the range N times, then stops and calls AnimationFinished.
	public int PlayCount;
	public float Speed = 1f;
	public SsAnimePlayDirection PlayDirection = SsAnimePlayDirection.Forward;
	public bool DestroyAtEnd;
	public AnimationCallback AnimationFinished;

	public int _startAnimeFrame;
	public int _endAnimeFrame;
	public float _animeFrame;
	public Material[] _materials;
	public Dictionary<string, Material> mChangeMaterialList = new Dictionary<string, Material>();

	private static SsAnimation s_empty;
	private SsAnimation m_animation;
	private SsPart[] m_parts = new SsPart[0];
	private bool m_isPlaying;
	private int m_playedCount;
	private bool m_updateAlways;

	public SsAnimation Animation
	{
		get { return m_animation; }
		set
		{
			m_animation = value;
			SetUp();
		}
	}

	// The animation in use; with none set, a blank one of 0 frames.
	public SsAnimation _animation
	{
		get
		{
			if (m_animation != null)
			{
				return m_animation;
			}
			if (s_empty == null)
			{
				s_empty = new SsAnimation();
			}
			return s_empty;
		}
	}

	public SsPartRes[] PartResList
	{
		get { return _animation.PartList; }
	}

	public float AnimFrame
	{
		get { return _animeFrame; }
		set { _animeFrame = value; }
	}

	void Awake()
	{
		if (GetComponent<Renderer>() == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}
	}

	void Start()
	{
		if (PlayAtStart)
		{
			Play();
		}
	}

	public void Play()
	{
		if (!m_isPlaying)
		{
			m_playedCount = 0;
		}
		if (PlayDirection == SsAnimePlayDirection.Reverse && _animeFrame <= _startAnimeFrame)
		{
			_animeFrame = _endAnimeFrame;
		}
		m_isPlaying = true;
	}

	public void Pause()
	{
		m_isPlaying = false;
	}

	public bool IsPlaying()
	{
		return m_isPlaying;
	}

	public void UpdateAlways(bool always)
	{
		m_updateAlways = always;
	}

	public void updateBoundingBox()
	{
	}

	public SsPart GetPart(int index)
	{
		if (index < 0 || index >= m_parts.Length)
		{
			return null;
		}
		return m_parts[index];
	}

	public SsPart GetPart(string name)
	{
		foreach (SsPart part in m_parts)
		{
			if (part._res.Name == name)
			{
				return part;
			}
		}
		return null;
	}

	public void DestroyMaterialList()
	{
		foreach (Material material in mChangeMaterialList.Values)
		{
			if (material != null)
			{
				UnityEngine.Object.Destroy(material);
			}
		}
		mChangeMaterialList.Clear();
	}

	// Advances the frame by game time at the animation's frame rate. Passing the end of the range
	// counts one play; after PlayCount plays the sprite stops on the last frame and reports the end.
	// With no animation there are no frames, so a counted play ends on the first update.
	void Update()
	{
		if (!m_isPlaying)
		{
			return;
		}
		bool reverse = PlayDirection == SsAnimePlayDirection.Reverse;
		bool passedEnd;
		if (m_animation == null)
		{
			passedEnd = true;
		}
		else
		{
			float step = Time.deltaTime * m_animation.FPS * Speed;
			_animeFrame += reverse ? -step : step;
			passedEnd = reverse ? _animeFrame < _startAnimeFrame : _animeFrame > _endAnimeFrame;
		}
		if (!passedEnd)
		{
			return;
		}
		if (PlayCount <= 0)
		{
			if (m_animation != null)
			{
				_animeFrame = reverse ? _endAnimeFrame : _startAnimeFrame;
			}
			return;
		}
		m_playedCount++;
		if (m_playedCount < PlayCount)
		{
			_animeFrame = reverse ? _endAnimeFrame : _startAnimeFrame;
			return;
		}
		_animeFrame = reverse ? _startAnimeFrame : _endAnimeFrame;
		m_isPlaying = false;
		m_playedCount = 0;
		if (AnimationFinished != null)
		{
			AnimationFinished(this);
		}
		if (DestroyAtEnd)
		{
			UnityEngine.Object.Destroy(gameObject);
		}
	}

	private void SetUp()
	{
		SsPartRes[] list = _animation.PartList;
		m_parts = new SsPart[list.Length];
		for (int i = 0; i < list.Length; i++)
		{
			m_parts[i] = new SsPart(this, list[i]);
		}
		_startAnimeFrame = 0;
		_endAnimeFrame = _animation.EndFrame;
		_animeFrame = 0f;
		if (m_animation == null)
		{
			_materials = null;
			return;
		}
		List<Material> materials = new List<Material>();
		foreach (SsImageFile image in m_animation.ImageList)
		{
			if (image != null && image.materials != null)
			{
				materials.AddRange(image.materials);
			}
		}
		_materials = materials.ToArray();
	}
}

// One part of a playing sprite: the material it draws with and its UV settings.
public class SsPart
{
	public SsSprite _mgr;
	public SsPartRes _res;
	public Func<string, Material> GetRenderQueueMaterial { get; set; }

	private Material m_material;
	private bool m_fixedHide;
	private int m_imageWidth;
	private int m_imageHeight;
	private Rect m_uv;

	public SsPart(SsSprite mgr, SsPartRes res)
	{
		_mgr = mgr;
		_res = res;
	}

	// A part tests true when it exists, as callers write `if (part)`.
	public static implicit operator bool(SsPart part)
	{
		return part != null;
	}

	public Matrix4x4 RootToPartMatrix
	{
		get { return Matrix4x4.identity; }
	}

	public Material GetMaterial()
	{
		return m_material;
	}

	public void ChangeMaterial(Material material)
	{
		m_material = material;
	}

	public void SetImageSize(int width, int height)
	{
		m_imageWidth = width;
		m_imageHeight = height;
	}

	public void SetPartsFixedHide(bool hide)
	{
		m_fixedHide = hide;
	}

	public void SetUVDirectly(int x, int y, int width, int height, bool autoUpdate)
	{
		m_uv = new Rect(x, y, width, height);
	}
}
