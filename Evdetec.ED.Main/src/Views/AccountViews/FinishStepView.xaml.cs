using System.Windows.Controls;

namespace Evdetec.ED.Main.Views.AccountViews
{
    /// <summary>
    /// Interaction logic for FinishStepView.xaml
    /// </summary>
    public partial class FinishStepView : UserControl
    {
        public FinishStepView()
        {
            InitializeComponent();
        }
    }
}
