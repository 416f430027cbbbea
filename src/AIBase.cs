/// <summary>
/// Wraps a main thinking routine and an optional substitute. Run forwards to the substitute when
/// one is set and enabled, and otherwise to the main routine, returning false if the main routine
/// is null. Enabling the substitute while none is set stores false.
/// </summary>
public class AIBase<ObjectType>
{
	#region
	private ThinkingBase<ObjectType>	m_main;
	private ThinkingBase<ObjectType>	m_sub;
	private bool	m_isSubEnable;
	#endregion

	#region
	public	AIBase( ThinkingBase<ObjectType> a_main )
	{
		m_main			= a_main;
		m_sub			= null;
		m_isSubEnable	= false;
	}
	#endregion

	#region
	public bool isSubEnable
	{
		get{ return ( m_sub == null ) ? false : m_isSubEnable; }
		set{ m_isSubEnable = ( m_sub == null ) ? false : value; }
	}
	protected ThinkingBase<ObjectType> thinking
	{
		get{ return ( m_isSubEnable ) ? m_sub : m_main; }
	}

	public bool Run()
	{
		if( isSubEnable )
		{
			return m_sub.Run();
		}

		if( m_main == null ) { return false; }

		return m_main.Run();
	}

	public void SetSub( ThinkingBase<ObjectType> a_sub, bool a_isSubEnable )
	{
		m_sub			= a_sub;
		isSubEnable	= a_isSubEnable;
	}
	#endregion
};
