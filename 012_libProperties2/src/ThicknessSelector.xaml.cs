using System.Windows.Controls;

namespace libProperties2
{
	/// <summary>
	/// Interaction logic for ThicknessSelector.xaml
	/// </summary>
	public partial class ThicknessSelector : UserControl
	{
		/// <summary>
		/// Constructs the empty grid control; the thickness views are elsewhere.
		/// </summary>
		public ThicknessSelector()
		{
			this.InitializeComponent();
		}
	}
}
