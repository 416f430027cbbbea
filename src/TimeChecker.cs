using System.Diagnostics;

/// <summary>
/// Starts timing when made; Stop logs the time since then under the given name.
/// </summary>
public class TimeChecker
{
	private string m_name;
	private Stopwatch m_stopwatch;

	public TimeChecker(string name)
	{
		m_name = name;
		m_stopwatch = Stopwatch.StartNew();
	}

	public void Stop()
	{
		m_stopwatch.Stop();
		Console.Log(m_name + ": " + m_stopwatch.ElapsedMilliseconds + " ms", true);
	}
}
