/*
 * Records the rim values (_RimPower, _RimOffset, _RimColor) of each material on the renderers
 * under a GameObject, then overwrites them, restores them or fades between them over time. The
 * colour requests only store their arguments in phase and rimColorValue, and Update carries them
 * out on the next frame. Setup must therefore run after Awake, and it must record materials before
 * any request can change anything. Timed fades lerp between each material's recorded value and the
 * requested one, then write the exact endpoint one frame later.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChangeMaterialColor : MonoBehaviour
{
	/// <summary>
	/// Reset and Set are applied in one frame; ChangeFrom and ChangeTo repeat each frame until the
	/// timer runs out, then pass through their LastOne step.
	/// </summary>
	enum Phase
	{
		None,
		Reset,
		Set,
		ChangeFrom,
		ChangeTo,
		LastOneChangeFrom,
		LastOneChangeTo,
	};
	
	/// <summary>
	/// tint is the full fade length and tintTime what remains; a negative rimPower or rimOffset
	/// leaves that property untouched.
	/// </summary>
	struct ColorValue
	{
		public float tintTime;
		public float tint;
		public float rimPower;
		public float rimOffset;
		public Color rimColor;
	};
	
	struct MaterialValue
	{
		public Material material;
		public float rimPower;
		public float rimOffset;
		public Color rimColor;
	};
	
	class ListSTL<T>:List<T>
	{
		public void    PushBack( T item )
		{
			Add( item );
		}
		
		public void    PopBack()
		{
			if ( Count > 0 ) {
				RemoveAt( Count-1 );
			}
		}
		
		public bool Empty()
		{
			return Count <= 0;
		}
	};

	Phase				phase;
	
	ColorValue			  rimColorValue;
	
	bool				isPlaying;
	
	/// <summary>
	/// Setup appends and nothing clears it, so calling Setup twice records each material twice.
	/// </summary>
	ListSTL<MaterialValue> defaultMaterialValueStack;
	
	public bool IsPlaying{ get{ return isPlaying; } }
	
	void Awake()
	{
		defaultMaterialValueStack = new ListSTL<MaterialValue>();
		defaultMaterialValueStack.Clear();
	}
	
	public void	Setup()
	{
		Setup( gameObject );
	}
	
	public void	Setup( GameObject go )
	{
		if ( go == null ) return;
		
		// Inactive children are skipped, and renderer.materials yields per-renderer material
		// instances, so changes do not reach other renderers sharing the asset.
		Renderer[] renderers = go.GetComponentsInChildren<Renderer>(false);		
		foreach( Renderer renderer in renderers ) {
			foreach( Material mat in renderer.materials ) {
				MaterialValue materialValue;
				
				materialValue.material = mat;
				
				// A missing property stores a neutral value that is never written back, since
				// every setter checks HasProperty again.
				if ( mat.HasProperty("_RimPower") ){
					materialValue.rimPower = mat.GetFloat( "_RimPower" );
				} else {
					materialValue.rimPower = 0f;
				}
				if ( mat.HasProperty("_RimOffset") ){
					materialValue.rimOffset = mat.GetFloat( "_RimOffset" );
				} else {
					materialValue.rimOffset = 0f;
				}
				
				if ( mat.HasProperty("_RimColor") ){
					materialValue.rimColor = mat.GetColor( "_RimColor" );
				} else {
					materialValue.rimColor = Color.black;
				}
				
				defaultMaterialValueStack.PushBack( materialValue );
			}
		}
	}
	
	public void	ResetColor()
	{
		phase = Phase.Reset;
	}
	
	void	SetResetColor()
	{
		if ( defaultMaterialValueStack.Empty() ) return;
		
		foreach( MaterialValue  mv in defaultMaterialValueStack ) {
			if ( mv.material.HasProperty("_RimPower") ){
				mv.material.SetFloat( "_RimPower", mv.rimPower );
			}
			if ( mv.material.HasProperty("_RimOffset") ){
				mv.material.SetFloat( "_RimOffset", mv.rimOffset );
			}
			if ( mv.material.HasProperty("_RimColor") ){
				mv.material.SetColor( "_RimColor", mv.rimColor );
			}
		}
	}
	
	public void	SetColor( Color col, float rimPower = -1, float rimOffset = -1  )
	{
		rimColorValue.tintTime = 0;
		rimColorValue.rimPower = rimPower;
		rimColorValue.rimOffset = rimOffset;
		rimColorValue.rimColor = col;
		phase = Phase.Set;
	}
	
	void	SetColor( ColorValue colorValue )
	{
		if ( defaultMaterialValueStack.Empty() ) return;
		
		foreach( MaterialValue  mv in defaultMaterialValueStack ) {
			if ( mv.material.HasProperty("_RimPower") && colorValue.rimPower >= 0 ){
				mv.material.SetFloat( "_RimPower", colorValue.rimPower );
			}
			if ( mv.material.HasProperty("_RimOffset") && colorValue.rimOffset >= 0 ){
				mv.material.SetFloat( "_RimOffset", colorValue.rimOffset );
			}
			if ( mv.material.HasProperty("_RimColor") ){
				mv.material.SetColor( "_RimColor", colorValue.rimColor );
			}
		}
	}
	
	public void	StartColorChangeFrom( float tintTime, Color col, float rimPower = -1, float rimOffset = -1 )
	{
		rimColorValue.tintTime = tintTime;
		rimColorValue.tint = tintTime;
		rimColorValue.rimPower = rimPower;
		rimColorValue.rimOffset = rimOffset;
		rimColorValue.rimColor = col;
		phase = Phase.ChangeFrom;
	}
	
	bool	ColorChange( bool inverse )
	{
		if ( defaultMaterialValueStack.Empty() ) return true;
		float lpValue;
		
		// inverse true (ChangeTo) starts at lpValue 1, the recorded values, and falls toward 0,
		// the requested ones; false (ChangeFrom) runs the other way. With tint 2 and tintTime 0.5,
		// ChangeFrom gives lpValue 0.75, three quarters of the way back to the recorded values.
		if ( inverse ) {
			lpValue = rimColorValue.tintTime / rimColorValue.tint;
		}else{
			lpValue = 1 - rimColorValue.tintTime / rimColorValue.tint;
		}
		
		foreach( MaterialValue  mv in defaultMaterialValueStack ) {
			if ( mv.material.HasProperty("_RimPower") && rimColorValue.rimPower >= 0 ){
				float wHp = Mathf.Lerp( rimColorValue.rimPower, mv.rimPower, lpValue );
				mv.material.SetFloat( "_RimPower", wHp );
			}
			if ( mv.material.HasProperty("_RimOffset") && rimColorValue.rimOffset >= 0 ){
				float wOs = Mathf.Lerp( rimColorValue.rimOffset, mv.rimOffset, lpValue );
				mv.material.SetFloat( "_RimOffset", wOs );
			}
			if ( mv.material.HasProperty("_RimColor") ){
				Color wCol = Color.Lerp( rimColorValue.rimColor, mv.rimColor, lpValue );
				mv.material.SetColor( "_RimColor", wCol );
			}
		}
		
		// The timer drops after the values are written, so the first frame shows the starting
		// endpoint exactly.
		rimColorValue.tintTime -= Toolbox.Get<TimeManager>().Dt();
		// The frame that crosses zero reports done; the LastOne phase then writes the exact
		// endpoint.
		if ( rimColorValue.tintTime < 0 ) {
			rimColorValue.tintTime = 0;
			return true;
		}
		return false;
	}
	
	public void	StartColorChangeTo( float tintTime, Color col, float rimPower = -1, float rimOffset = -1 )
	{
		rimColorValue.tintTime = tintTime;
		rimColorValue.tint = tintTime;
		rimColorValue.rimPower = rimPower;
		rimColorValue.rimOffset = rimOffset;
		rimColorValue.rimColor = col;
		phase = Phase.ChangeTo;
	}
	
	void Update()
	{
		// isPlaying turns false only here, one frame after a fade's final step; Reset and Set
		// never raise it.
		if ( phase == Phase.None ) {
			isPlaying = false;
			return;
		}
		
		switch( phase ){
			case Phase.Reset:
				SetResetColor();
				phase = Phase.None;
				break;
			case Phase.Set:
				SetColor( rimColorValue );
				phase = Phase.None;
				break;
			
			case Phase.ChangeFrom:
				isPlaying = true;
				if ( ColorChange( false ) ) {
					phase = Phase.LastOneChangeFrom;
				}
				break;
			case Phase.LastOneChangeFrom:
				SetResetColor();
				isPlaying = true;
				phase = Phase.None;
				break;
			
			case Phase.ChangeTo:
				isPlaying = true;
				if ( ColorChange( true ) ) {
					phase = Phase.LastOneChangeTo;
				}
				break;
			case Phase.LastOneChangeTo:
				SetColor( rimColorValue );
				isPlaying = true;
				phase = Phase.None;
				break;
		}
	}
}
