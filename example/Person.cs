/*
 * Holds an age, starting at 30, and raises PropertyChanged for "Age" each time it is set.
 */
using System.ComponentModel;

namespace Prometheus.Binding.Example
{
    public class Person : INotifyPropertyChanged
    {
        private int _age = 30;

        public int Age
        {
            get { return _age; }
            set
            {
                // There is no equality check, so setting the same age still notifies listeners.
                _age = value;
                var handler = PropertyChanged;
                if (handler != null) handler(this, new PropertyChangedEventArgs("Age"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
