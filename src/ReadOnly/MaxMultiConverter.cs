/*
 * Returns the largest value as an int. It returns null when the array is empty or any element is
 * not a boxed int.
 */
using System;
using System.Linq;

namespace Prometheus.Binding.ReadOnly
{
    public class MaxMultiConverter : IMultiConverter
    {

        public object Convert(object[] values)
        {
            try
            {
                return values.Cast<int>().Max(i => i);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
