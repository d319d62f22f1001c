using System;
using System.Windows;

namespace Prometheus.Binding.Example
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = new Person();
        }

        /// <summary>
        /// Closes only a valid form; otherwise validation shows the error.
        /// </summary>
        private void OnOk(object sender, EventArgs e)
        {
            if (form.IsValid)
                Close();
            else
                form.Validate();
        }

        private void OnCancel(object sender, EventArgs e)
        {
            Close();
        }
    }
}
