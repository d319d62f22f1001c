using System;

namespace Prometheus.TypeUtility
{
    /// <summary>
    /// Thrown when there is no valid value to work with: no data context, no element property, or a
    /// value that cannot be converted. CustomData tells the callers which case it was.
    /// </summary>
    public class SomethingInvalidException : Exception
    {
        public SomethingInvalidException()
        {
        }

        public SomethingInvalidException(int customData)
        {
            CustomData = customData;
        }

        /// <summary>
        /// Keeps the original exception, so a caller can rethrow it after passing it on.
        /// </summary>
        public SomethingInvalidException(Exception inner)
            : base(inner.Message, inner)
        {
        }

        public int CustomData { get; private set; }
    }
}
