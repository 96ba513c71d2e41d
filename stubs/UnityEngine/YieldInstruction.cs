// Stand-in for UnityEngine.YieldInstruction, WaitForSeconds and WaitForEndOfFrame (Unity engine): values a coroutine yields to wait.
namespace UnityEngine
{
    /// <summary>Base of the values a coroutine yields to be resumed later.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>Resumes the coroutine once the given scaled time has passed.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    /// <summary>Resumes the coroutine at the end of the current frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
