/*
 * Progress handle that callers poll while a queued task runs.
 */
namespace Base
{
    public class AsyncRequest
    {
        public bool IsDone;
        public float Progress;
        public float ProgressRadio;
    }
}
