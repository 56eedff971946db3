using UnityEngine;

/// <summary>
/// The application's state machine: one State runs at a time; a change asked for with
/// ChangeStateNextFrame happens at the start of the next frame. Width and Height are the design
/// size of the UI.
/// </summary>
public class BaseApplication : MonoBehaviour
{
	public static BaseApplication BaseSingleton;
	public State mCurGameState;
	public int Width = 640;
	public int Height = 1136;
	public float Factor3D = 1f;
	protected State[] m_states;
	private int m_nextState = -1;

	/// <summary>
	/// True when the screen is wider, for its height, than the design size.
	/// </summary>
	public bool IsWideMode
	{
		get { return Screen.width * Height > Screen.height * Width; }
	}

	/// <summary>
	/// Seconds played since the start.
	/// </summary>
	public float GetPlayTime()
	{
		return Timer.GetSysTimeSinceStartUp();
	}

	public void ChangeStateNextFrame(int index)
	{
		m_nextState = index;
	}

	protected void ChangeState(int index)
	{
		if (mCurGameState != null)
			mCurGameState.DoDeInitState();
		mCurGameState = m_states[index];
		if (!mCurGameState.Created)
			mCurGameState.OnCreate();
		mCurGameState.DoInitState();
	}

	protected void UpdateState()
	{
		if (m_nextState >= 0)
		{
			int index = m_nextState;
			m_nextState = -1;
			ChangeState(index);
		}
		mCurGameState.Update();
	}
}
