/*
 * Carries the Parameter that a UseParameter handler supplies back to a rule.
 */
using System;

namespace Prometheus.Binding.Validation.Rules {
	public class RuleParameterEventArgs : EventArgs {
		public object Parameter { get; set; }
	}
}
