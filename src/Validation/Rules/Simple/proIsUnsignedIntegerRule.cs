/*
 * Accepts only values whose text parses as a uint greater than zero. For example, "-5" fails the
 * parse, "0" parses but fails the last check, and "7" passes.
 */
namespace Prometheus.Binding.Validation.Rules.Simple {
	public class proIsUnsignedIntegerRule : proValidationRuleBase {
		public proIsUnsignedIntegerRule() {
			this.ErrorText = "Value must be positive and integer";
		}

		public override void Validate( object value, object dataContext ) {
			if( value == null )
				this.ThrowInvalid();

			uint res = 0;
			if( value != null && !uint.TryParse( value.ToString(), out res ) )
				this.ThrowInvalid();

			// res is unsigned, so this check fails only when the value is zero.
			if( res <= 0 )
				this.ThrowInvalid();
		}
	}
}
