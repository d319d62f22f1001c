using System;

namespace Prometheus.TypeUtility
{
    /// <summary>
    /// Carries one value; a handler may also set Parameter to hand a value back to the sender.
    /// </summary>
    public class GenericEventArgs<T> : EventArgs
    {
        public GenericEventArgs()
        {
        }

        public GenericEventArgs(T parameter)
        {
            Parameter = parameter;
        }

        public T Parameter { get; set; }
    }

    /// <summary>
    /// Carries two values, such as a validated value and its data context.
    /// </summary>
    public class GenericEventArgs2<T1, T2> : EventArgs
    {
        public GenericEventArgs2(T1 parameter1, T2 parameter2)
        {
            Parameter1 = parameter1;
            Parameter2 = parameter2;
        }

        public T1 Parameter1 { get; private set; }

        public T2 Parameter2 { get; private set; }
    }
}
