/*
 * Checks two multi-value converters by calling Convert directly with object arrays, with no
 * binding involved: one combines booleans under And or Or, the other picks a maximum.
 */
using Prometheus.Binding.ReadOnly;
using Xunit;

namespace Prometheus.Binding.WPF.Tests
{
    public class MultiConverterTests
    {
        [Fact]
        public void BooleansConverterCombinesWithItsOperator()
        {
            var converter = new proBooleansMultiConverter { OperatorType = proBooleanOperatorType.And };
            Assert.Equal(true, converter.Convert(new object[] { true, true }));
            Assert.Equal(false, converter.Convert(new object[] { true, false, true }));

            converter.OperatorType = proBooleanOperatorType.Or;
            Assert.Equal(true, converter.Convert(new object[] { false, "x", true }));
            Assert.Equal(false, converter.Convert(new object[] { false, null }));

            converter.DefaultValue = true;
            // An empty array has nothing to combine, so the result here comes from DefaultValue.
            Assert.Equal(true, converter.Convert(new object[0]));
        }

        [Fact]
        public void MaxConverterGivesTheMaximumOrNull()
        {
            var converter = new MaxMultiConverter();
            Assert.Equal(7, converter.Convert(new object[] { 3, 7, 5 }));
            // A string among the values, even one reading "7", makes the result null rather than
            // 7.
            Assert.Null(converter.Convert(new object[] { 3, "7" }));
            Assert.Null(converter.Convert(new object[0]));
        }
    }
}
