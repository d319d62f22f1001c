/*
 * Four group update choices: none, either single direction, or both.
 */
namespace Prometheus.Binding.ReadOnly {
    public enum GroupUpdateMode {
        None,
        UpdateTargetWhenGroupFromData,
        UpdateTargetWhenGroupToData,
        Both
    }
}
