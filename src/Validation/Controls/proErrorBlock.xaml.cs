using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Prometheus.UIUtility;

namespace Prometheus.Binding.Validation.Controls
{
    /// <summary>
    /// Interaction logic for proErrorBlock.xaml
    /// </summary>
    public partial class proErrorBlock
    {
        private proValidationForm _baseControl;
        private string _baseControlName;
        private bool _isLoaded;
        // The form whose FirstErrorChanged the block listens to.
        private proValidationForm _boundControl;
        public proErrorBlock()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        

        public string BindingGroupName { get; set; }

        
        /// <summary>
        /// After Loaded, the form bound so far is unsubscribed before the new one is bound, and a
        /// BaseControl keeps its precedence. Before Loaded, only the name is stored.
        /// </summary>
        public string BaseControlName
        {
            get { return _baseControlName; }
            set
            {
                if (_isLoaded)
                {
                    UnbindToBaseControl(_boundControl);
                }
                _baseControlName = value;
                if (_isLoaded)
                {
                    BindToBaseControl(_baseControl ?? FindNameAbove(_baseControlName) as proValidationForm);
                    
                }
            }
        }

        
        public proForm BaseControl
        {
            get { return (proForm)_baseControl; }
            set
            {
                if (_isLoaded)
                {
                    UnbindToBaseControl(_boundControl);
                }
                _baseControl = value;
                if (_isLoaded)
                {
                    BindToBaseControl(_baseControl);                    
                }
            }
        }

        /// <summary>
        /// BaseControl takes precedence over BaseControlName. When neither yields a form, the
        /// nearest proValidationForm ancestor is used. A name that resolves to something other than
        /// a proValidationForm throws here, whereas the setter ignores it.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            _isLoaded = true;
            proValidationForm baseControl = null;
            if (!string.IsNullOrEmpty(BaseControlName))
            {
                baseControl = (proValidationForm)FindNameAbove(BaseControlName);
            }
            if (BaseControl != null)
            {
                baseControl = BaseControl;
            }
            if (baseControl == null)
            {
                baseControl = this.FindAncestor<proValidationForm>();
            }
            BindToBaseControl(baseControl);            
        }

        /// <summary>
        /// The form lets go of the block while it is unloaded; the next Loaded binds it again.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            _isLoaded = false;
            UnbindToBaseControl(_boundControl);
        }

        /// <summary>
        /// The block's own XAML makes a name scope that holds only txt, so a name is looked up in
        /// the name scopes above the block; the first one that knows it wins.
        /// </summary>
        private object FindNameAbove(string name)
        {
            return this.GetVisualAncestorsAndSelf().Skip(1).OfType<FrameworkElement>()
                .Select(element => element.FindName(name)).FirstOrDefault(found => found != null);
        }
        private void BindToBaseControl(proValidationForm baseControl)
        {
            _boundControl = baseControl;
            if (baseControl != null)
            {
                baseControl.FirstErrorChanged += FirstErrorChanged;
                UpdateError(baseControl);
            }
        }

        /// <summary>
        /// The text is refreshed from the form being released. A following bind overwrites it.
        /// </summary>
        private void UnbindToBaseControl(proValidationForm baseControl)
        {
            if (baseControl != null)
            {
                baseControl.FirstErrorChanged -= FirstErrorChanged;
                UpdateError(baseControl);
            }
        }

        private void FirstErrorChanged(object sender, EventArgs e)
        {
            UpdateError((proValidationForm) sender);
        }

        /// <summary>
        /// A null BindingGroupName is passed through unchanged to GetFirstError.
        /// </summary>
        private void UpdateError(proValidationForm sender)
        {
            txt.Text = sender.GetFirstError(BindingGroupName);
        }

    }
}
