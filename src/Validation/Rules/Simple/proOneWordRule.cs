/*
 * Accepts only text made entirely of word characters, with no spaces.
 */
namespace Prometheus.Binding.Validation.Rules.Simple
{
    public class proOneWordRule : proRegexMatchRule
    {
        public proOneWordRule()
        {
            AboutFormatText = "one word";
            Pattern = @"\A\w+\z";
        }
    }
}
