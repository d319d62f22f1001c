/*
 * Contract that turns an array of values into a single result.
 */
namespace Prometheus.Binding.ReadOnly
{
    public interface IMultiConverter
    {
        object Convert(object[] values);
    }
}
