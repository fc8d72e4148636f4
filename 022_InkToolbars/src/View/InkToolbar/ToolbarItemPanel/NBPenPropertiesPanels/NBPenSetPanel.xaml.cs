/*
 * Builds a notebook pen picker with two grids: pen-type buttons generated from the current tool
 * set, and preset buttons for one chosen pen type. A click on either kind of button raises
 * ToolChanged with that pen's tool-change XML. Setting CurrentToolSet does not build anything by
 * itself. UpdateComponentSize stores the display utilities and size, sets the grid dimensions,
 * then builds the pen-type buttons, so the tool set must be set before it runs.
 * CheckButtonsForCurrentTool later checks the buttons that match CurrentTool. It rebuilds the
 * preset grid only when the matched pen type differs from the one recorded in _prePenToolConfig.
 */
using InkToolbars.Model.ToolsetConfig;
using InkToolbars.View.BoardAwareControls;
using DraveZo;
using DraleRix;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.NBPenPropertiesPanels
{
	/// <summary>
	/// Interaction logic for NBPenSetPanel.xaml
	/// </summary>
	public partial class NBPenSetPanel : UserControl, ISizingComponent
	{
		public event ToolbarToolSelectedWithXMLHandler ToolChanged;
		private NotebookToolSet _currentToolSet;
		private DisplayUtils _dispUtils;
		private ToolbarSize _size;
		/// <summary>
		/// Pen type whose presets are currently shown; null makes the next matching check rebuild
		/// the presets.
		/// </summary>
		private NotebookPenToolConfig _prePenToolConfig = null;

		public NBPenSetPanel()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Write-only; the new set appears only after the next UpdateComponentSize.
		/// </summary>
		public NotebookToolSet CurrentToolSet
		{
			set
			{
				this._currentToolSet = value;
			}
		}

		/// <summary>
		/// Must be set by the caller before CheckButtonsForCurrentTool, which compares every button
		/// against it.
		/// </summary>
		public InkTool CurrentTool
		{
			get;
			set;
		}

		#region ISizingComponent Members

		public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
		{
			this.FlowDirection = dispUtils.FlowDirection;

			this._dispUtils = dispUtils;
			this._size = size;

			double tabWidth = (double)dispUtils.GetResource(size, "PenPropertiesTabbedUIWidth");
			double penTypeW = (double)dispUtils.GetResource(size, "penTypeBtnWidth");
			double penTypeH = (double)dispUtils.GetResource(size, "penTypeBtnHeight");

			// The left column fits two pen-type columns plus 16, and the right column takes the
			// rest of four tab widths. With penTypeW 40 and tabWidth 100, the left is 96 and the
			// right is 304.
			this.mainGrid.ColumnDefinitions[0].Width = new GridLength(penTypeW * 2 + 16);
			this.mainGrid.ColumnDefinitions[1].Width = new GridLength((tabWidth * 4) - (penTypeW * 2) - 16);

			foreach (ColumnDefinition cd in this.penTypesGrid.ColumnDefinitions)
			{
				cd.Width = new GridLength(penTypeW);
			}

			foreach (RowDefinition rd in this.penTypesGrid.RowDefinitions)
			{
				rd.Height = new GridLength(penTypeH);
			}

			double presetW = (double)dispUtils.GetResource(size, "penPresetBtnWidth");
			double presetH = (double)dispUtils.GetResource(size, "penPresetBtnHeight");

			foreach (ColumnDefinition cd in this.penPresetsGrid.ColumnDefinitions)
			{
				cd.Width = new GridLength(presetW);
			}

			foreach (RowDefinition rd in this.penPresetsGrid.RowDefinitions)
			{
				rd.Height = new GridLength(presetH);
			}

			this.GeneratePenTypeUI();
			// The pen-type buttons were just recreated, so clearing this makes the next check
			// rebuild the presets at the new size even if the same pen type still matches.
			this._prePenToolConfig = null;
		}

		#endregion

		private void GeneratePenTypeUI()
		{
			// Both are needed to size and populate the buttons; until both are set the grid keeps
			// its old children.
			if (this._dispUtils == null || this._currentToolSet == null)
				return;

			this.penTypesGrid.Children.Clear();
			int i = 0;
			foreach (NotebookPenToolConfig config in this._currentToolSet.GetNBToolConfigs())
			{
				NBPenTypeButton ptb = new NBPenTypeButton(config);
				ptb.UpdateComponentSize(this._dispUtils, this._size);

				ptb.Click += this.bptb_Click;

				// Fills column by column, five buttons per column: button 7 goes to column 1, row
				// 2.
				Grid.SetColumn(ptb, i / 5);
				Grid.SetRow(ptb, i % 5);
				i++;
				this.penTypesGrid.Children.Add(ptb);

				// Added Automation ID so buttons can be recognized by UIAutomation tool
				AutomationProperties.SetAutomationId(ptb, "INK_NB_PEN_TYPE_" + config.PenTypeLabel.ToUpper());
			}
		}

		private void CreatePenPresetUI(NotebookPenToolConfig config)
		{
			if (this._dispUtils == null)
				return;

			this.penPresetsGrid.Children.Clear();
			int i = 0;
			// Hidden presets are skipped before i advances, so visible presets pack without gaps,
			// four per column: the sixth visible preset (i = 5) lands in column 1, row 1.
			foreach (NotebookPenConfig penConfig in config.GetPenConfigs())
			{
				if (!penConfig.ShouldBeDisplayed)
					continue;

				NBPenPresetButton tb = new NBPenPresetButton(penConfig);
				tb.UpdateComponentSize(this._dispUtils, this._size);

				Grid.SetColumn(tb, i / 4);
				Grid.SetRow(tb, i % 4);
				i++;
				this.penPresetsGrid.Children.Add(tb);

				tb.Click += this.preset_Click;

				// Added Automation ID so buttons can be recognized by UIAutomation tool
				AutomationProperties.SetAutomationId(tb, "INK_NB_PEN_" + penConfig.Color);
			}
		}

		private void bptb_Click(object sender, RoutedEventArgs e)
		{
			NBPenTypeButton senderButton = sender as NBPenTypeButton;
			if (senderButton == null)
				return;

			NotebookPenToolConfig penToolConfig = senderButton.PenToolConfig;

			// A pen-type click selects its first pen config; First throws
			// InvalidOperationException if that pen type has none.
			NotebookPenConfig penConfig = penToolConfig.GetPenConfigs().First();
			this.SendToolChange(penConfig.ToolChangeXML);
		}

		private void preset_Click(object sender, RoutedEventArgs e)
		{
			NBPenPresetButton senderButton = sender as NBPenPresetButton;
			if (senderButton == null)
				return;

			NotebookPenConfig penConfig = senderButton.PenToolConfig;
			this.SendToolChange(penConfig.ToolChangeXML);
		}

		private void SendToolChange(string xml)
		{
			if (this.ToolChanged != null)
			{
				// Listeners always receive a null sender and only the XML.
				this.ToolChanged(null, xml);
			}
		}

		public void CheckButtonsForCurrentTool()
		{
			bool shouldDefaultToZero = true;
			// The cast holds because GeneratePenTypeUI only adds NBPenTypeButton children.
			foreach (NBPenTypeButton ptb in this.penTypesGrid.Children)
			{
				ptb.IsChecked = ptb.Matches(this.CurrentTool);
				if (ptb.IsChecked == true)
				{
					// Presets are rebuilt only when the matched pen type changes, so repeated
					// checks for the same pen keep the existing preset buttons.
					if (this._prePenToolConfig == null || this._prePenToolConfig != ptb.PenToolConfig)
					{
						this._prePenToolConfig = ptb.PenToolConfig;
						this.PopulatePresetsForPenType(ptb);
					}

					shouldDefaultToZero = false;
				}
			}

			// With no matching pen type, the presets of the first pen type are shown. The record
			// is cleared so that a later match rebuilds the presets.
			if (shouldDefaultToZero && this.penTypesGrid.Children.Count > 0)
			{
				this.PopulatePresetsForPenType(this.penTypesGrid.Children[0] as NBPenTypeButton);
				this._prePenToolConfig = null;
			}

			// Runs after any rebuild above, so freshly created preset buttons also get their
			// checked state.
			foreach (NBPenPresetButton tb in this.penPresetsGrid.Children)
			{
				tb.IsChecked = tb.Matches(this.CurrentTool);
			}
		}

		private void PopulatePresetsForPenType(NBPenTypeButton penTypeButton)
		{
			this.CreatePenPresetUI(penTypeButton.PenToolConfig);
		}
		
	}
}
