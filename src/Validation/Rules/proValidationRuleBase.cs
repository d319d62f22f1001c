/*
 * Base for validation rules. Subclasses implement Validate and report a failure by calling
 * ThrowInvalid, which throws proValidationException with InvalidResultType and ErrorText. A rule
 * gets its optional Parameter on demand: the UseParameter event is raised and the rule reads what
 * the handlers set. A new rule defaults to Error, AfterConvert and a two-placeholder ErrorText.
 */
using System;

namespace Prometheus.Binding.Validation.Rules {
	/// <summary>
	/// Defines when the validation is executed to a proBinding.
	/// </summary>
	public enum ValidationRuleOrder {
		/// <summary>
		/// The validation is executed on the raw value from the target, before the converter -> <see cref="IValidationRule"/>
		/// </summary>
		ValueFromTarget,

		/// <summary>
		/// The validation is executed after the converter -> <see cref="IValidationRule"/>
		/// </summary>
		AfterConvert
	}

	public abstract class proValidationRuleBase : IValidationRule {
		protected proValidationRuleBase() {
			this.InvalidResultType = proValidationResultType.Error;
			this.ErrorText = "{0}: Value can not be: {1}.";
			this.ValidationOrder = ValidationRuleOrder.AfterConvert;
		}

		public proValidationResultType InvalidResultType { get; set; }
		public string ErrorText { get; set; }

		private EventHandler<RuleParameterEventArgs> mUseParameterEvent;

		/// <summary>
		/// Fires to access the rule's Parameter-Property
		/// </summary>
		public event EventHandler<RuleParameterEventArgs> UseParameter {
			// The add and remove accessors work lock-free. They combine the delegate and swap it
			// in only if the field still holds the value that was read, and they retry when
			// another thread changed it in between.
			add {
				EventHandler<RuleParameterEventArgs> init;
				EventHandler<RuleParameterEventArgs> spyCurrent;
				do {
					init = mUseParameterEvent;
					var withValue = (EventHandler<RuleParameterEventArgs>)Delegate.Combine( init, value );
					spyCurrent = System.Threading.Interlocked.CompareExchange( ref mUseParameterEvent, withValue, init );
				} while( init != spyCurrent );
			}
			remove {
				EventHandler<RuleParameterEventArgs> init;
				EventHandler<RuleParameterEventArgs> spyCurrent;
				do {
					init = mUseParameterEvent;
					var withValue = (EventHandler<RuleParameterEventArgs>)Delegate.Remove( init, value );
					spyCurrent = System.Threading.Interlocked.CompareExchange( ref mUseParameterEvent, withValue, init );
				} while( init != spyCurrent );
			}
		}

		private RuleParameterEventArgs InvokeUseParameter() {
			// The local copy makes the null check and the invocation use the same delegate, even
			// if a handler is removed concurrently.
			var listener = mUseParameterEvent;
			if( listener != null ) {
				var eventParameter = new RuleParameterEventArgs();
				// All handlers share one args object, so the last handler to set Parameter decides
				// the value.
				listener( this, eventParameter );
				return eventParameter;
			}
			return null;
		}

		protected bool HasParameter {
			get {
				if( mUseParameterEvent != null )
					return true;
				return false;
			}
		}

		protected object Parameter {
			get {
				// Every read raises the event again, so the value can differ between reads; with
				// no handlers attached, the read throws.
				var args = InvokeUseParameter();
				if( args == null )
					throw new InvalidOperationException( "Can not access Parameter because noone could provide it. Use HasParameter property to see if Parameter is acessable" );
				return args.Parameter;
			}
		}

		public ValidationRuleOrder ValidationOrder { get; set; }

		/// <summary>
		/// The result type fills {0} and the value fills {1}. With the default text, Error and 5
		/// give "Error: Value can not be: 5.".
		/// </summary>
		protected virtual string FormatError( string errorText, object value, proValidationResultType invalidResultType ) {
			return string.Format( errorText, invalidResultType, value );
		}

		protected virtual string FormatError( string errorText, object value ) {
			return this.FormatError( errorText, value, this.InvalidResultType );
		}

		protected virtual string FormatError( object value ) {
			return this.FormatError( this.ErrorText, value, this.InvalidResultType );
		}

		/// <summary>
		/// Throws a <see cref="proValidationException"/> with <see cref="InvalidResultType"/> and <see cref="ErrorText"/>
		/// </summary>
		protected void ThrowInvalid() {
			System.Diagnostics.Debug.WriteLine( "Invalid - expecting exception" );
			// ErrorText is passed as stored; FormatError is not applied here.
			throw new proValidationException( this.InvalidResultType, this.ErrorText );
		}

		public abstract void Validate( object value, object dataContext );
	}
}
