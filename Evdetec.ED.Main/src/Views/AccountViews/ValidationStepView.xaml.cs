using System.Windows.Controls;

namespace Evdetec.ED.Main.Views.AccountViews
{
    /// <summary>
    /// Interaction logic for ValidationStepView.xaml
    /// </summary>
    public partial class ValidationStepView : UserControl
    {
        public ValidationStepView()
        {
            InitializeComponent();
        }
    }
}
