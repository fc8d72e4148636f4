using System.Windows.Controls;

namespace libProperties2
{
	/// <summary>
	/// Interaction logic for ThicknessSelector.xaml
	/// </summary>
	public partial class ThicknessSelector : UserControl
	{
		/// <summary>
		/// Lists the widths of its ThicknessSelectorViewModel DataContext and binds the chosen index.
		/// </summary>
		public ThicknessSelector()
		{
			this.InitializeComponent();
		}
	}
}
